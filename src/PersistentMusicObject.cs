using UnityEngine;

public class PersistentMusicObject : MonoBehaviour
{
    public static PersistentMusicObject inst;
    private void Awake()
    {
        // If there is not already an instance, set it to this.
        if (inst == null)
        {
            inst = this;
        }
        //If an instance already exists, and it's not this one, destroy this one. This enforces our singleton pattern, meaning there can only ever be one instance.
        else
        {
            // Destroy takes effect at the end of the frame; the line below acts on the kept
            // instance, not this one.
            Destroy(gameObject);
        }

        //Set the instance to not be destroyed when reloading scene.
        DontDestroyOnLoad(inst.gameObject);
    }

}
