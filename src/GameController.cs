/*
 * Reads player input each frame and runs a level. The "StartMana" button spawns the stream at the
 * object tagged "Mana", a primary click removes a placed relay or places one where it hits the
 * relay layer, and Escape toggles pause. Relays can be edited only while no stream is active and
 * the game is unpaused, with each placement or removal counted through ResourceManager.SINGLETON.
 * manaActive is set here and cleared by ManaTrail.Die, and Enemy reads it to decide when to chase.
 * Start finds the rift animator that StartMana plays.
 */
using UnityEngine;

public class GameController : MonoBehaviour {

    [SerializeField] private bool isDebugGameController;
    private string debugScriptNameGameController = "GameController";

    /**** Public static variables for referencing ****/
    [Header("Properties")]
    public static GameController SINGLETON = null;

    /**** Public variables ****/
    public GameObject manaStream;
    /// <summary>
    /// Guards StartMana so a new stream is spawned only while this is false.
    /// </summary>
    public bool manaActive;
    public bool paused;
    public GameObject riftPartical;

    /* Soundeffects */
    [Header("Soundeffects")]
    public GameObject manaSound;
    public GameObject relaySound;
    public GameObject relayReclaimSound;

    /* References */
    [Header("Refrence")]
    [SerializeField] private LayerMask relayLayer;
    [SerializeField] private LayerMask relayObjLayer;

    // GameObjects
    [SerializeField] private GameObject relay;
    private GameObject spawnedRiftPartical;
    public Canvas pauseScreen;

    // Components
    private Animator riftAnimator;

    /// <summary>
    /// Added to z of the spawned stream and of placed relays.
    /// </summary>
    public float offset = -0.2f;
    /// <summary>
    /// Seconds after StartMana before rift particles stop emitting.
    /// </summary>
    public float particalCalmTime = 0.5f;

    /**** Functions ****/
    private void StartMana()
    {
        if (!manaActive)
        {
            PrintDebugMsg("Starting mana stream...");

            // instantiate a new stream at the position of the mana source
            var mStream = Instantiate(manaStream, GameObject.FindGameObjectWithTag("Mana").transform.position, new Quaternion());
            // Example: a mana source at (2, 1, 0) with offset -0.2 puts the stream at (2, 1,
            // -0.2).
            Vector3 newPos = new Vector3(mStream.transform.position.x, mStream.transform.position.y, mStream.transform.position.z + offset);
            mStream.transform.position = newPos;

            manaActive = true;

            if (manaSound != null)
            {
                Instantiate(manaSound, this.transform.position, new Quaternion());
            }

            riftAnimator.Play("Rift", 0, 0f);
            // The first start creates the particle object; later starts reuse it, setting emission
            // back to 60 on each child ParticleSystem after CalmRiftPartical set it to 0.
            if (spawnedRiftPartical == null)
            {
                spawnedRiftPartical = Instantiate(riftPartical, riftAnimator.transform.position, Quaternion.identity);
            }
            else
            {
                for (int i = 0; i < spawnedRiftPartical.transform.childCount; i++)
                {
                    var p = spawnedRiftPartical.transform.GetChild(i).GetComponent<ParticleSystem>();
                    if (p != null)
                    {
                        p.emissionRate = 60;
                    }
                }
            }

            // Calls CalmRiftPartical by name after particalCalmTime seconds of scaled time.
            Invoke("CalmRiftPartical", particalCalmTime);
        }
    }

    private void CalmRiftPartical()
    {
        for(int i = 0; i < spawnedRiftPartical.transform.childCount; i++)
        {
            var p = spawnedRiftPartical.transform.GetChild(i).GetComponent<ParticleSystem>();
            if(p != null)
            {
                p.emissionRate = 0;
            }
        }
    }

    private void SpawnRelay()
    {
        if (this.relay == null)
        {
            PrintErrorDebugMsg("No relay object assigned!");
            return;
        }
        else{ PrintDebugMsg("Trying to spawn relay..."); }

        // Relay editing is locked while the stream runs or the game is paused.
        if (!manaActive && !paused)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // A click on an existing relay takes priority: it removes the relay and returns it to
            // ResourceManager, so one click never both removes and places.
            if (Physics.Raycast(ray, out RaycastHit relayHit, 100f, relayObjLayer))
            {
                PrintDebugMsg("Hit a relay.");

                if (relayReclaimSound != null)
                {
                    Instantiate(relayReclaimSound, relayHit.transform.position, new Quaternion());
                }

                Destroy(relayHit.transform.gameObject);
                ResourceManager.SINGLETON.ReturnRelay();
            }
            else if (Physics.Raycast(ray, out RaycastHit relayLayerHit, 100f, relayLayer) && ResourceManager.SINGLETON.UseAvailableRelay())
            {
                // UseAvailableRelay runs only after the raycast hits, so a missed click uses
                // nothing, and a false result places nothing.
                PrintDebugMsg("Hit the relay layer.");

                // instantiate a relay at the hit position
                Vector3 newPos = new Vector3(relayLayerHit.point.x, relayLayerHit.point.y, relayLayerHit.point.z + offset);
                Instantiate(this.relay, newPos, Quaternion.identity);
                    
                if(relaySound != null)
                {
                    Instantiate(relaySound, newPos, Quaternion.identity);
                }
            }
        }
    }

    public void TogglePause()
    {
        // Pause follows the pause screen's visibility; timeScale 0 freezes the deltaTime-based
        // movement of enemies and the stream, while Update still runs so Escape can unpause.
        if (!pauseScreen.gameObject.activeInHierarchy)
        {
            pauseScreen.gameObject.SetActive(true);
            Time.timeScale = 0f;
            this.paused = true;
        }
        else
        {
            pauseScreen.gameObject.SetActive(false);
            Time.timeScale = 1f;
            this.paused = false;
        }
    }

    /* Input check */
    void CheckInput()
    {
        if (Input.GetButtonDown("StartMana"))
        {
            StartMana();
        }
        

        if (Input.GetButtonDown("Fire1"))
        {
            SpawnRelay();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TogglePause();
        }
    }

    /**** DEBUG FUNCTIONS ****/
    public virtual void PrintDebugMsg(string msg)
    {
        if (this.isDebugGameController)
        {
            Debug.Log((GetType().Name != debugScriptNameGameController ? this.GetType().Name + "->" : string.Empty) + debugScriptNameGameController + "(" + gameObject.name + "): " + msg);
        }
    }

    public virtual void PrintWarningDebugMsg(string msg)
    {
        Debug.LogWarning((GetType().Name != debugScriptNameGameController ? this.GetType().Name + "->" : string.Empty) + debugScriptNameGameController + "(" + gameObject.name + "): " + msg);
    }

    public virtual void PrintErrorDebugMsg(string msg)
    {
        Debug.LogError((GetType().Name != debugScriptNameGameController ? this.GetType().Name + "->" : string.Empty) + debugScriptNameGameController + "(" + gameObject.name + "): " + msg);
    }

    void Awake()
    {
        PrintDebugMsg("Debugging enabled.");

        // First instance wins, as in CrossSceneInfo; without DontDestroyOnLoad it goes with its
        // scene, so the next scene's controller can register.
        if (SINGLETON == null)
        {
            SINGLETON = this;
        }
        else
        {
            PrintErrorDebugMsg("More than one GameController singleton found!");
        }
    }

    private void Start()
    {
        GameObject start = GameObject.Find("Start");
        // If several children have an Animator, the last one found is kept.
        for (int i = 0; i < start.transform.childCount; i++)
        {
            var child = start.transform.GetChild(i);
            var animChild = child.GetComponent<Animator>();
            if (animChild != null)
            {
                riftAnimator = animChild;
            }
        }
    }

    // Update is called once per frame
    void Update () {
        CheckInput();
    }
}
