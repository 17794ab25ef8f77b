using UnityEngine;

/// <summary>
/// Plays the game's sound effects; kept across scenes like StringDictionary, so the clips set on
/// the first instance are the ones used.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    public AudioClip default_button_click;
    public AudioClip default_level_win;
    public AudioClip default_figure;
    public AudioClip default_lightup;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // A copy loaded with a later scene destroys itself so only the first instance remains.
            Destroy(gameObject);
        }
    }

    public static void play(AudioClip clip)
    {
        if (GameController.Instance.soundOn)
        {
            // PlayOneShot lets clips overlap, so a click does not cut off the win sound.
            instance.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }
}
