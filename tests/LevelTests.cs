/*
 * Drives level1 through the command line as a player would, then checks the game's objects,
 * private fields and timing. Play.Run reboots the game before its commands and Play.Then continues
 * from the current state, so each Run inside a test starts a fresh, independent scenario. The
 * commands are clicks at world x and y, "mana" to start a stream, "wait" in seconds, "esc",
 * "press" on a button and "send" of a message to a named object. The helpers below read state that
 * the game keeps private or nested, such as the relay pool through reflection and the rift's
 * particle rate through its first child.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    static int Pool()
    {
        // The pool is a private field, so it is read by reflection; it starts at 5 in a fresh
        // level, as the tests below show.
        return (int)Play.Field(ResourceManager.SINGLETON, "availableRelays").GetValue(ResourceManager.SINGLETON);
    }

    static float Emission()
    {
        // The emission rate is 60 while a stream is starting and 0 once it has stopped, as the
        // mana tests assert.
        return Play.Find("RiftParticles(Clone)").transform.GetChild(0).GetComponent<ParticleSystem>().emissionRate;
    }

    static Enemy Enemy()
    {
        return Play.Find("Enemy").GetComponent<Enemy>();
    }

    static Vector3[] StreamPath()
    {
        // The stream's path is a list of relay-like objects; only their positions are compared.
        return Play.Find("ManaStream(Clone)").GetComponent<ManaTrail>().movePath.Select(r => r.transform.position).ToArray();
    }

    [Fact]
    public void AClickOnTheGroundPlacesARelayFromThePool()
    {
        Play.Run("click -4 1");

        // The ground's face is at z 0; the relay sits offset in front of it.
        Assert.Equal(new Vector3(-4f, 1f, -0.2f), Play.Find("Relay(Clone)").transform.position);
        // Each placement spawns one sound object, which removes itself later (see the last test).
        Assert.Equal(1, Play.Count("RelaySound(Clone)"));
        Assert.Equal(4, Pool());
    }

    [Fact]
    public void OnlyAPlacedRelayIsTakenFromThePool()
    {
        // (20, 20) is off the ground, so nothing is placed and the pool stays full.
        Play.Run("click 20 20");
        Assert.Equal(5, Pool());

        // Six clicks yield five relays and an empty pool, so the pool never goes below zero.
        Play.Then("click -4 0", "click -2 0", "click 0 0", "click 2 0", "click 4 0", "click 0 3");
        Assert.Equal(5, Play.Count("Relay(Clone)"));
        Assert.Equal(0, Pool());
    }

    [Fact]
    public void NoRelayIsPlacedWhileAStreamFlowsOrPausedOrWithoutAPrefab()
    {
        // The stream from "mana" is still flowing when the second click arrives, so only the first
        // relay exists.
        Play.Run("click -4 0", "mana", "click 0 0");
        Assert.Equal(1, Play.Count("Relay(Clone)"));

        Play.Run("esc", "click 0 0");
        Assert.Equal(0, Play.Count("Relay(Clone)"));

        Play.Run();
        // The relay prefab is a private field, so it is cleared by reflection; the click then only
        // logs a message and leaves the pool untouched.
        Play.Field(GameController.SINGLETON, "relay").SetValue(GameController.SINGLETON, null);
        Assert.Contains("No relay object assigned!", Play.Then("click 0 0"));
        Assert.Equal(5, Pool());
    }

    [Fact]
    public void AClickOnAPlacedRelayReclaimsIt()
    {
        // (-4.3, 0.2) lies within the relay placed at (-4, 0), so the click takes it back instead
        // of placing a second one.
        Play.Run("click -4 0", "click -4.3 0.2");

        Assert.Equal(0, Play.Count("Relay(Clone)"));
        Assert.Equal(1, Play.Count("RelayReclaimSound(Clone)"));
        Assert.Equal(5, Pool());
    }

    [Fact]
    public void ManaStartsAStreamAtTheSource()
    {
        Play.Run("mana");

        Assert.True(GameController.SINGLETON.manaActive);
        Assert.Equal(new Vector3(-6f, 0f, -0.2f), Play.Find("ManaStream(Clone)").transform.position);
        Assert.Equal(1, Play.Count("ManaSound(Clone)"));
        Assert.Equal("Rift", Play.Find("Rift").GetComponent<Animator>().ToString());
        Assert.Equal(60f, Emission());

        // After half a second the rift's particles have stopped.
        Play.Then("wait 0.5");
        Assert.Equal(0f, Emission());
    }

    [Fact]
    public void ASecondStartWaitsForTheStreamToDieAndReusesTheParticles()
    {
        // The second "mana" comes while the first stream is still alive, so neither a new stream
        // nor a new sound appears.
        Play.Run("click -4 0", "mana", "wait 0.5", "mana");
        Assert.Equal(1, Play.Count("ManaStream(Clone)"));
        Assert.Equal(1, Play.Count("ManaSound(Clone)"));

        // Two seconds later the old stream is gone and a new one starts; the particle object is
        // reused rather than spawned again, and its rate is back at 60.
        Play.Then("wait 2", "mana");
        Assert.Equal(1, Play.Count("ManaStream(Clone)"));
        Assert.Equal(1, Play.Count("RiftParticles(Clone)"));
        Assert.Equal(60f, Emission());
    }

    [Fact]
    public void TheStreamRunsFromRelayToRelayAndDiesAtTheLast()
    {
        Play.Run("click -4 0", "click -2 0", "mana", "wait 0.1");
        // The path starts at the source with z 0, while placed relays sit at z -0.2.
        Assert.Equal(new[] { new Vector3(-6f, 0f, 0f), new Vector3(-4f, 0f, -0.2f), new Vector3(-2f, 0f, -0.2f) }, StreamPath());

        Play.Then("wait 1");
        Assert.True(Play.Find("ManaStream(Clone)").transform.position.x > -4f);

        // After two seconds in all the stream has run past its last relay and been destroyed,
        // which also clears manaActive.
        Play.Then("wait 1");
        Assert.Null(Play.Find("ManaStream(Clone)"));
        Assert.False(GameController.SINGLETON.manaActive);
    }

    [Fact]
    public void ThePathTakesTheNearestRelayInRangeUntilNoneIs()
    {
        // From the source (-6, 0) the relay at (-4.5, 0) is nearest at 1.5; from there (-4, 1) is
        // about 1.12 away and (0, 0) is 4.5 away; from (-4, 1), (0, 0) is about 4.12 away and out
        // of range, so the path ends there.
        Play.Run("click -4 1", "click -4.5 0", "click 0 0", "mana", "wait 0.1");
        Assert.Equal(new[] { new Vector3(-6f, 0f, 0f), new Vector3(-4.5f, 0f, -0.2f), new Vector3(-4f, 1f, -0.2f) }, StreamPath());

        // With no relays the stream has nowhere to go and is gone within half a second.
        Play.Run("mana", "wait 0.5");
        Assert.Null(Play.Find("ManaStream(Clone)"));
        Assert.False(GameController.SINGLETON.manaActive);
    }

    [Fact]
    public void TheEnemyPatrolsBetweenItsEndPoints()
    {
        // From x 1 the end point at x 4 is nearer; within destDist of it, it turns back.
        Play.Run("wait 1");
        // The third argument is a precision in decimal places, so after one second x rounds to 2
        // and the enemy is facing right.
        Assert.Equal(2f, Play.Find("Enemy").transform.position.x, 1);
        Assert.True(Play.Find("Enemy").GetComponent<SpriteRenderer>().flipX);

        Play.Then("wait 3");
        Assert.Equal(1f, Play.Find("Enemy").transform.position.x, 1);
        Assert.False(Play.Find("Enemy").GetComponent<SpriteRenderer>().flipX);

        Play.Run();
        // From x 0 the end point on the negative side is nearer, so after one second x is about
        // -1.
        Play.Find("Enemy").transform.position = new Vector3(0f, 2f, -0.2f);
        Play.Then("wait 1");
        Assert.Equal(-1f, Play.Find("Enemy").transform.position.x, 1);
    }

    [Fact]
    public void TheEnemyChasesAStreamHeadInRange()
    {
        // Two and a half seconds in, the stream head has come within the enemy's range, so the
        // enemy turns aggressive, plays one aggro sound and moves down below its patrol height of
        // about 2.
        Play.Run("click -4 0", "click -2 0", "click 0 0", "click 2 0", "mana", "wait 2.5");

        Assert.Equal(EnemyState.Aggro, Enemy().State);
        Assert.True(Play.Find("Enemy").GetComponent<Animator>().GetBool("isAggro"));
        Assert.Equal(1, Play.Count("AggroSound(Clone)"));
        Assert.True(Play.Find("Enemy").transform.position.y < 1.9f);
    }

    [Fact]
    public void WhenTheStreamDiesTheEnemyPatrolsOrWalksToItsGoal()
    {
        // After four seconds the stream has died, so the enemy drops back to idle.
        Play.Run("click -4 0", "click -2 0", "click 0 0", "click 2 0", "mana", "wait 4");
        Assert.Equal(EnemyState.Idle, Enemy().State);
        Assert.False(Play.Find("Enemy").GetComponent<Animator>().GetBool("isAggro"));

        // This stream's last relay is the tree, the enemy's goal.
        Play.Run("click -4 0", "click -2 0", "click 0 0", "click 2 0", "click 4 0", "mana", "wait 8");
        // Eight seconds in, the enemy is still aggressive and stands within 1 unit of the tree.
        Assert.Equal(EnemyState.Aggro, Enemy().State);
        Assert.True(Vector3.Distance(Play.Find("Enemy").transform.position, Play.Find("Tree").transform.position) <= 1f);

        // A stream ended at the tree out of the enemy's range; the next one, rerouted, does not.
        Play.Run("click -4 -1.5", "click -1.6 -1.5", "click 0.8 -1.5", "click 3.2 -1.5", "click 5 -1.5", "mana", "wait 6");
        // The first three clicks land on relays placed in the previous line and reclaim them; new
        // relays then bend the path upward before the last two.
        Play.Then("click 5 -1.5", "click 3.2 -1.5", "click 0.8 -1.5", "click 0.5 -0.5", "click 2.5 0.5", "mana", "wait 8");
        Assert.Equal(EnemyState.Idle, Enemy().State);
    }

    [Fact]
    public void ReachedGoalStopsTheEnemyAndResetSpeedStartsIt()
    {
        // ReachedGoal freezes the enemy in place; its x is recorded and must not change over the
        // next second.
        Play.Run("wait 0.5", "send Enemy ReachedGoal");
        float x = Play.Find("Enemy").transform.position.x;

        Play.Then("wait 1");
        Assert.Equal(x, Play.Find("Enemy").transform.position.x);

        Play.Then("send Enemy ResetSpeed", "wait 1");
        // Once ResetSpeed is received, the enemy covers more than 0.9 units in one second.
        Assert.True(Play.Find("Enemy").transform.position.x > x + 0.9f);
    }

    [Fact]
    public void PauseHoldsTheStreamEnemiesAndInvokesUntilResumed()
    {
        // Pausing sets the time scale to 0, so neither the stream nor the enemy moves during the
        // next second.
        Play.Run("click -4 0", "mana", "esc");
        Assert.NotNull(Play.Find("PauseScreen"));
        Assert.Equal(0f, Time.timeScale);
        Vector3 stream = Play.Find("ManaStream(Clone)").transform.position, enemy = Play.Find("Enemy").transform.position;

        Play.Then("wait 1");
        Assert.Equal(stream, Play.Find("ManaStream(Clone)").transform.position);
        Assert.Equal(enemy, Play.Find("Enemy").transform.position);
        // The rate stays at 60 past its half second, so the delayed stop is held while paused.
        Assert.Equal(60f, Emission());

        // A second "esc" resumes the game, and the delayed stop then runs.
        Play.Then("esc", "wait 0.5");
        Assert.Null(Play.Find("PauseScreen"));
        Assert.Equal(0f, Emission());

        // The pause screen's Resume button does the same as a second "esc", restoring full time
        // scale.
        Play.Then("esc", "press Resume");
        Assert.Null(Play.Find("PauseScreen"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ASoundRemovesItselfOnceItHasPlayed()
    {
        Play.Run("click -4 0");
        Assert.Equal(1, Play.Count("RelaySound(Clone)"));

        // The sound object is gone 0.6 seconds after it was spawned.
        Play.Then("wait 0.6");
        Assert.Equal(0, Play.Count("RelaySound(Clone)"));
    }
}
