/*
 * Keeps one component alive across scene loads so the end screen can learn which level was played,
 * which scene follows and whether the player won. Awake registers the first instance in the static
 * SINGLETON, records the active scene's name and hides the optional lose panel. Most level-ending
 * calls load a scene and destroy this object. Heading to the scene named "endScreen" instead keeps
 * it alive with won set, so the end screen can read SceneName, NextSceneName and Won.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/*
 * Script handles information that spans across scenes
 */
public class CrossSceneInfo : MonoBehaviour
{
    /**** Public static variables for referencing ****/
    public static CrossSceneInfo SINGLETON = null;

    /**** Debugging info ****/
    [SerializeField] private bool isDebugCrossSceneInfo;
    /// <summary>
    /// Compared against GetType().Name in the print helpers, so a subclass's log lines gain a
    /// "Subclass-&gt;" prefix.
    /// </summary>
    private string debugScriptNameCrossSceneInfo = "CrossSceneInfo";

    /**** Variables ****/
    [SerializeField] private GameObject looseScreen;
    [SerializeField] private string nextSceneName;

    /**** Private variables ****/
    private string sceneName;
    /// <summary>
    /// Set only by LoadEndScreen and LoadNextScene, and false until one of them runs.
    /// </summary>
    private bool won;

    /**** Getter & Setter ****/
    public string SceneName { get { return this.sceneName; } }
    public string NextSceneName { get { return this.nextSceneName; } }
    public bool Won { get { return this.won; } }

    /**** Main Functions ****/
    void Awake()
    {
        PrintDebugMsg("Debugging enabled.");

        // Only the first instance becomes SINGLETON; later ones only log an error.
        if (SINGLETON == null)
        {
            SINGLETON = this;
        }
        else
        {
            PrintErrorDebugMsg("More than one CrossSceneInfo singleton found!");
        }

        // Captured in Awake while the level itself is active, so ReloadCurrent and the end screen
        // reload that level rather than a scene loaded later.
        this.sceneName = SceneManager.GetActiveScene().name;

        // Without this the object would be unloaded with the level, and the end screen could not
        // read Won or the scene names.
        DontDestroyOnLoad(this.gameObject);

        if (looseScreen != null)
        {
            this.looseScreen.SetActive(false);
        }
    }

    /**** Help Functions ****/
    public void LoadEndScreen(bool win)
    {
        // The load is asynchronous, so won is assigned in the same frame, before the loaded end
        // screen's Start can read it.
        SceneManager.LoadSceneAsync("endScreen");
        this.won = win;
    }

    /// <summary>
    /// Falls back to the end screen with a loss when no lose panel is assigned.
    /// </summary>
    public void ShowLooseScreen()
    {
        if (this.looseScreen != null)
        {
            this.looseScreen.SetActive(true);
        }
        else
        {
            this.LoadEndScreen(false);
        }
    }

    public void LoadNextScene()
    {
        SceneManager.LoadSceneAsync(nextSceneName);

        // Example: with nextSceneName "endScreen" the object survives, Won becomes true and
        // NextSceneName turns into "startScreen", which EndScreen uses to offer the start screen
        // instead of another level; any other name destroys this object.
        if (nextSceneName == "endScreen")
        {
            this.won = true;
            this.nextSceneName = "startScreen";
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void ReloadCurrent()
    {
        // Resets timeScale, which TogglePause may have left at 0, before reloading.
        Time.timeScale = 1f;
        SceneManager.LoadScene(this.SceneName);
        Destroy(this.gameObject);
    }

    public void LoadStartScreen()
    {
        SceneManager.LoadScene("startScreen");
        Destroy(this.gameObject);
    }

    public void QuitGame()
    {
        Application.Quit();
    }


    /**** DEBUG FUNCTIONS ****/
    public virtual void PrintDebugMsg(string msg)
    {
        if (this.isDebugCrossSceneInfo)
        {
            Debug.Log((GetType().Name != debugScriptNameCrossSceneInfo ? this.GetType().Name + "->" : string.Empty) + debugScriptNameCrossSceneInfo + "(" + gameObject.name + "): " + msg);
        }
    }

    public virtual void PrintWarningDebugMsg(string msg)
    {
        Debug.LogWarning((GetType().Name != debugScriptNameCrossSceneInfo ? this.GetType().Name + "->" : string.Empty) + debugScriptNameCrossSceneInfo + "(" + gameObject.name + "): " + msg);
    }

    public virtual void PrintErrorDebugMsg(string msg)
    {
        Debug.LogError((GetType().Name != debugScriptNameCrossSceneInfo ? this.GetType().Name + "->" : string.Empty) + debugScriptNameCrossSceneInfo + "(" + gameObject.name + "): " + msg);
    }
}
