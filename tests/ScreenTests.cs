/*
 * Checks the moves between scenes: level1 to level2 to the end screen on wins, the lose screen and
 * its buttons, the pause screen's restart, and the start screen. A scene change is checked through
 * the active scene's name, and the objects that must persist across loads are checked by count,
 * identity and singleton fields. Wins and losses are triggered by sending WinGame or LoseGame to
 * the tree, followed by a wait long enough for the delayed load. A "press" of a quit button makes
 * Program.Run return false.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    static string Scene()
    {
        return SceneManager.GetActiveScene().name;
    }

    // The end screen's shown buttons, and what the next-level button reads.
    static string EndScreen()
    {
        var next = Play.Find("NextLevelButton");
        // The names are joined in a fixed order, and only the buttons that are found are kept, so
        // a hidden button simply drops out of the string.
        return string.Join(" ", new[] { "ReplayButton", "NextLevelButton", "StartScreenButton", "QuitButton" }.Where(b => Play.Find(b) != null))
            + (next == null ? "" : ": " + next.GetComponentInChildren<Text>().text + ", " + next.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void WinningLoadsTheNextLevelThenTheEndScreen()
    {
        // The win loads its next scene only after a delay, hence the 1.1 second wait.
        Play.Run("send Tree WinGame", "wait 1.1");
        Assert.Equal("level2", Scene());
        Assert.Equal("level2", CrossSceneInfo.SINGLETON.SceneName);
        // The persistent info object is not duplicated by the new scene, and the singletons point
        // at the objects in the loaded scene.
        Assert.Equal(1, Play.Count("CrossSceneInfo"));
        Assert.Equal(GameController.SINGLETON, Play.Find("GameController").GetComponent<GameController>());
        Assert.Equal(ResourceManager.SINGLETON, Play.Find("ResourceManager").GetComponent<ResourceManager>());

        Play.Then("send Tree WinGame", "wait 1.1");
        Assert.Equal("endScreen", Scene());
        // After the last level the next-level button is relabelled "Start Screen" with
        // StartMenuSprite, and the replay button is hidden.
        Assert.Equal("NextLevelButton QuitButton: Start Screen, StartMenuSprite", EndScreen());

        Play.Then("press NextLevelButton");
        Assert.Equal("startScreen", Scene());
    }

    [Fact]
    public void LosingShowsTheLooseScreenOrTheEndScreen()
    {
        Play.Run("send Tree LoseGame");
        Assert.Equal(1, Play.Count("TreeDieSound(Clone)"));
        Assert.True(Play.Find("Tree").GetComponent<Animator>().GetBool("GameOver"));
        // The lose screen is not shown at once; it appears after a second.
        Assert.Null(Play.Find("LooseScreen"));

        Play.Then("wait 1");
        Assert.NotNull(Play.Find("LooseScreen"));

        Play.Then("send Tree WinGame", "wait 1.1", "send Tree LoseGame", "wait 1.1");
        Assert.Equal("endScreen", Scene());
        // A loss hides the next button; the start screen button stays as the scene has it.
        Assert.Equal("ReplayButton StartScreenButton QuitButton", EndScreen());

        Play.Then("press ReplayButton", "wait 0.1");
        Assert.Equal("level2", CrossSceneInfo.SINGLETON.SceneName);
    }

    [Fact]
    public void TheLooseScreensButtonsRetryGoToTheMenuOrQuit()
    {
        // Retry reloads level1 from scratch, so the relay placed before the loss is gone.
        Play.Run("click -4 0", "send Tree LoseGame", "wait 1", "press Retry", "wait 0.1");
        Assert.Equal("level1", Scene());
        Assert.Null(Play.Find("LooseScreen"));
        Assert.Equal(0, Play.Count("Relay(Clone)"));

        Play.Then("send Tree LoseGame", "wait 1", "press Menu");
        Assert.Equal("startScreen", Scene());
        // The check uses == rather than Assert.Null, so any equality operator defined for the
        // engine's objects decides it.
        Assert.True(CrossSceneInfo.SINGLETON == null);

        Play.Run("send Tree LoseGame", "wait 1");
        // Quit makes Program.Run return false.
        Assert.False(Program.Run("press Quit"));
    }

    [Fact]
    public void RestartFromThePauseScreenRunsTheLevelAgainAtFullSpeed()
    {
        Play.Run("esc", "press Restart", "wait 1");

        Assert.Null(Play.Find("PauseScreen"));
        Assert.Equal(1f, Time.timeScale);
        // After a restart, the enemy is back at x about 2 one second in, as in a fresh level.
        Assert.Equal(2f, Play.Find("Enemy").transform.position.x, 1);
    }

    [Fact]
    public void TheEndScreenAfterAWinOffersTheNextLevel()
    {
        // LoadEndScreen with true stands for a win: the next-level button reads "Next Level" with
        // NextSprite, and the replay button is hidden.
        Play.Run("send CrossSceneInfo LoadEndScreen true", "wait 0.1");
        Assert.Equal("NextLevelButton StartScreenButton QuitButton: Next Level, NextSprite", EndScreen());

        Play.Then("press NextLevelButton");
        Assert.Equal("level2", Scene());

        Play.Then("send CrossSceneInfo LoadEndScreen true", "wait 0.1", "press StartScreenButton");
        Assert.Equal("startScreen", Scene());
        Assert.True(CrossSceneInfo.SINGLETON == null);

        // Loading the end screen directly, with no win or loss, still leaves a working start
        // screen button.
        Play.Then("load endScreen", "press StartScreenButton");
        Assert.Equal("startScreen", Scene());

        Play.Then("load endScreen");
        Assert.False(Program.Run("press QuitButton"));
    }

    [Fact]
    public void OneMusicObjectPlaysAcrossScenes()
    {
        Play.Run();
        var music = Play.Find("Music");

        Play.Then("send Tree WinGame", "wait 1.1", "send CrossSceneInfo ReloadCurrent", "wait 0.1");
        Assert.Equal(1, Play.Count("Music"));
        // Across two scene loads the very same music object survives, and no copy is made.
        Assert.Same(music, Play.Find("Music"));
        Assert.True(music.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void ASecondCrossSceneInfoLogsItsError()
    {
        // Loading level2 over a running level1 brings in a second info object, which logs the
        // error while the first keeps its scene name.
        Assert.Contains("Error: CrossSceneInfo(CrossSceneInfo): More than one CrossSceneInfo singleton found!", Play.Run("load level2"));
        Assert.Equal("level1", CrossSceneInfo.SINGLETON.SceneName);
    }
}
