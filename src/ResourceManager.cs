using UnityEngine;

/*
 * Script handles the relays the player can still place in this level
 */
public class ResourceManager : MonoBehaviour
{
    /**** Public static variables for referencing ****/
    public static ResourceManager SINGLETON = null;

    /**** Debugging info ****/
    [SerializeField] private bool isDebugResourceManager;
    private string debugScriptNameResourceManager = "ResourceManager";

    /**** Variables ****/
    [SerializeField] private int availableRelays;

    /**** Main Functions ****/
    void Awake()
    {
        PrintDebugMsg("Debugging enabled.");

        if (SINGLETON == null)
        {
            SINGLETON = this;
        }
        else
        {
            PrintErrorDebugMsg("More than one ResourceManager singleton found!");
        }
    }

    /**** Help Functions ****/
    /// <summary>
    /// Takes one relay from the pool; false when none is left.
    /// </summary>
    public bool UseAvailableRelay()
    {
        if (this.availableRelays > 0)
        {
            this.availableRelays--;
            PrintDebugMsg("Relay used, " + this.availableRelays + " left.");
            return true;
        }

        PrintDebugMsg("No relays left!");
        return false;
    }

    public void ReturnRelay()
    {
        this.availableRelays++;
        PrintDebugMsg("Relay returned, " + this.availableRelays + " left.");
    }


    /**** DEBUG FUNCTIONS ****/
    public virtual void PrintDebugMsg(string msg)
    {
        if (this.isDebugResourceManager)
        {
            Debug.Log((GetType().Name != debugScriptNameResourceManager ? this.GetType().Name + "->" : string.Empty) + debugScriptNameResourceManager + "(" + gameObject.name + "): " + msg);
        }
    }

    public virtual void PrintErrorDebugMsg(string msg)
    {
        Debug.LogError((GetType().Name != debugScriptNameResourceManager ? this.GetType().Name + "->" : string.Empty) + debugScriptNameResourceManager + "(" + gameObject.name + "): " + msg);
    }
}
