using UnityEngine;

/// <summary>
/// A one-shot sound object: it plays its AudioSource once and removes itself when playback ends.
/// </summary>
public class PlaySound : MonoBehaviour
{
    private AudioSource audS;

    // Start is called before the first frame update
    void Start()
    {
        this.audS = GetComponent<AudioSource>();
        if (!audS.isPlaying)
        {
            audS.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // isPlaying is also false while the source is paused, so pausing the audio removes the
        // object too.
        if (!audS.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
