/*
 * Persistent settings singleton: the first instance survives scene loads and later copies destroy
 * themselves. Start loads sound and theme from the profile.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController Instance;

    public bool soundOn = true;
    public THEME_TYPE theme;
    public int current_level = 1;
    public string current_package = string.Empty;
    public bool show_hints;
    public bool show_settings_panel;

    const int default_hints_count = 5;

    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // -111 marks a missing hint count, so the first launch stores the default of 5 and saves.
        if (ProfileManager.getProperty("hint_count", -111) == -111)
        {
            ProfileManager.setProperty("hint_count", default_hints_count);
            ProfileManager.saveProfile();
        }
        soundOn = ProfileManager.getProperty("sound_active", 1) == 1;
        theme = (THEME_TYPE)ProfileManager.getProperty("theme", 0);
    }
}
