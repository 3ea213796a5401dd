/*
 * Sets up the end-screen buttons from the state left by CrossSceneInfo.SINGLETON. Start picks the
 * button layout from Won and NextSceneName. The public load methods each load a scene by name and
 * then destroy the persistent CrossSceneInfo object. Once destroyed, Unity's null comparison
 * treats SINGLETON as null, so the next level's CrossSceneInfo.Awake can register itself again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndScreen : MonoBehaviour
{
    [SerializeField] private bool isDebugEndScreen;
    private string debugScriptNameEndScreen = "EndScreen";

    [SerializeField] private Button replayButton;
    [SerializeField] private Button nextLevelButton;
    [SerializeField] private Sprite startMenuButtonSprite;
    [SerializeField] private Sprite nextButtonSprite;
    [SerializeField] private Button startScreenButton;

    /**** Help Functions ****/
    public void ReloadLevel()
    {
        // SceneName is the level the persistent object was created in, so this replays the level
        // that just ended.
        SceneManager.LoadScene(CrossSceneInfo.SINGLETON.SceneName);
        Destroy(CrossSceneInfo.SINGLETON.gameObject);
    }

    public void LoadNextLevel()
    {
        // NextSceneName is "startScreen" after CrossSceneInfo.LoadNextScene moved to "endScreen",
        // so the same button returns to the start screen in that case.
        SceneManager.LoadScene(CrossSceneInfo.SINGLETON.NextSceneName);
        Destroy(CrossSceneInfo.SINGLETON.gameObject);
    }

    public void LoadStartScreen()
    {
        SceneManager.LoadScene("startScreen");

        // Guarded so this also works when no CrossSceneInfo exists.
        if (CrossSceneInfo.SINGLETON != null)
        {
            Destroy(CrossSceneInfo.SINGLETON.gameObject);
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }


    /**** DEBUG FUNCTIONS ****/
    public virtual void PrintDebugMsg(string msg)
    {
        if (this.isDebugEndScreen)
        {
            Debug.Log((GetType().Name != debugScriptNameEndScreen ? this.GetType().Name + "->" : string.Empty) + debugScriptNameEndScreen + "(" + gameObject.name + "): " + msg);
        }
    }

    public virtual void PrintWarningDebugMsg(string msg)
    {
        Debug.LogWarning((GetType().Name != debugScriptNameEndScreen ? this.GetType().Name + "->" : string.Empty) + debugScriptNameEndScreen + "(" + gameObject.name + "): " + msg);
    }

    public virtual void PrintErrorDebugMsg(string msg)
    {
        Debug.LogError((GetType().Name != debugScriptNameEndScreen ? this.GetType().Name + "->" : string.Empty) + debugScriptNameEndScreen + "(" + gameObject.name + "): " + msg);
    }

    /**** Main Functions ****/
    private void Awake()
    {
        PrintDebugMsg("Debugging enabled.");
    }

    private void Start()
    {
        // Three layouts: a loss shows only replay; a win whose NextSceneName is "startScreen"
        // turns the next button into a start-screen button and hides the separate one; any other
        // win shows "Next Level" plus the start-screen button.
        if (!CrossSceneInfo.SINGLETON.Won)
        {
            this.replayButton.gameObject.SetActive(true);
            this.nextLevelButton.gameObject.SetActive(false);
        }
        else if (CrossSceneInfo.SINGLETON.NextSceneName == "startScreen")
        {

            this.replayButton.gameObject.SetActive(false);
            this.nextLevelButton.gameObject.SetActive(true);
            // Label and sprite are set in each win branch because the one button serves as both
            // "Start Screen" and "Next Level".
            this.nextLevelButton.GetComponentInChildren<Text>().text = "Start Screen";
            this.nextLevelButton.GetComponent<Image>().sprite = this.startMenuButtonSprite;
            this.startScreenButton.gameObject.SetActive(false);
        }
        else
        {
            this.replayButton.gameObject.SetActive(false);
            this.nextLevelButton.gameObject.SetActive(true);
            this.nextLevelButton.GetComponentInChildren<Text>().text = "Next Level";
            this.nextLevelButton.GetComponent<Image>().sprite = this.nextButtonSprite;
            this.startScreenButton.gameObject.SetActive(true);
        }
    }
}
