/*
 * Runs the main menu scene: it numbers the level buttons, builds one button per level pack and per
 * market product, fills the settings panel from the saved profile, and slides panels in and out as
 * the user navigates. Choosing a pack goes through LevelPack.configLevelsList, which locks or
 * unlocks the level buttons for that pack. Awake stores the scene object in the static Instance,
 * so the static update methods can refresh hints, the ad block text and the level list from code
 * that holds no reference to the menu. Theme changes and progress resets are saved to the profile,
 * then fade to black and reload the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuScene : MonoBehaviour
{
    public GameObject current_panel;

    /// <summary>
    /// Cleared while Start reopens the remembered pack, so that automatic panel change plays no
    /// click sound.
    /// </summary>
    [HideInInspector] bool enable_button_sound = true;
    public List<GameObject> all_panels;

    public GameObject level_buttons_holder;
    public GameObject packages_holder;
    public GameObject market_products_holder;
    public Button package_button_prefab;
    public Button market_button_prefab;
    public GameObject black_panel;
    public GameObject buy_pack_panel;
    public Text current_hits_text;
    public GameObject restore_market_button;

    LevelButton[] level_buttons;

    Text sound_button_text;
    Text theme_button_text;
    GameObject sound_button_wave;

    /// <summary>
    /// Slide time in seconds for panels shown through showPanelRight and showPanelLeft.
    /// </summary>
    float show_default_timer = 0.35f; 

    Button adblock_button;

    /// <summary>
    /// Sum of Stars across all packs; it is filled in Start and passed to configLevelsList, where
    /// it can unlock packs by star price.
    /// </summary>
    int received_stars_count; //can be calculated
    public Text fps_text;
    float deltaTime = 0;

    void Awake()
    {
        // The first menu becomes Instance; any later copy destroys its own GameObject, leaving the
        // static methods bound to the first.
        if (Instance == null)
        {
            Instance = this;

        }

        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        StartCoroutine(CommonIncludes.showBlackPanel(black_panel, 0.5f, false));
        // Passing true includes inactive buttons; their order in the hierarchy sets the level
        // numbers.
        level_buttons = level_buttons_holder.GetComponentsInChildren<LevelButton>(true);
        int ind = 1;
        foreach (LevelButton level in level_buttons)
        {
            // The name Level_n is part of the profile key configLevelsList reads, matching the key
            // updateLevelRecord writes.
            level.name = "Level_" + ind;
            // The copy gives each listener its own number; capturing ind directly would share one
            // variable, and every button would open the level after the last.
            var tmp_index = ind;
            level.GetComponent<Button>().onClick.AddListener(() =>
            {
                goToGamePlay(tmp_index);
            });
            level.main_text.text = "" + ind;
            ++ind;
        }
        int full_stars = 0;
        received_stars_count = 0;
        foreach (LevelPack pack in LevelPack.packages)
        {
            Button currentButton = Instantiate(package_button_prefab, packages_holder.transform);
            currentButton.name = pack.Name;
            CommonIncludes.getChildGameObject(currentButton.gameObject, "title").GetComponent<Text>().text = pack.Title;
            CommonIncludes.getChildGameObject(currentButton.gameObject, "description").GetComponent<Text>().text = pack.Description;
            CommonIncludes.getChildGameObject(currentButton.gameObject, "complete_text").GetComponent<Text>().text =
                pack.CompleteLevels.ToString() + "/"+ pack.LevelsCount.ToString();
            if (pack.CompleteLevels == 0) CommonIncludes.getChildGameObject(currentButton.gameObject, "star_image").SetActive(false);
            else
            {
                CommonIncludes.getChildGameObject(currentButton.gameObject, "stars_text").GetComponent<Text>().text = pack.Stars.ToString();
            }
            // Each level is worth up to three stars, so six packs of 150 levels give a total of
            // 2700.
            full_stars += pack.LevelsCount * 3;
            received_stars_count += pack.Stars;
            
            currentButton.onClick.AddListener(() =>packButtonPress(pack));
        }
        CommonIncludes.getChildGameObject(all_panels.Find(p => p.name == "Packs"), "allstars_text").GetComponent<Text>().text =
            received_stars_count + "/" + full_stars;
        // A pack remembered in GameController, as when coming back from gameplay, is reopened at
        // once; otherwise the starting panel is shown.
        if (GameController.Instance.current_package != string.Empty)
        {
            enable_button_sound = false;
            packButtonPress(LevelPack.getPackage(GameController.Instance.current_package));
            enable_button_sound = true;
        }
        else
        {
            current_panel.SetActive(true);
        }
        current_hits_text.text = StringDictionary.getTextWithParameter("current_hints", ProfileManager.getProperty("hint_count", 0));
        foreach (MarketProduct prod in MarketProduct.products)
        {
            if(Application.platform == RuntimePlatform.Android)
            {
                restore_market_button.SetActive(false);
            }
            Button market_button = Instantiate(market_button_prefab, market_products_holder.transform);

            CommonIncludes.getChildGameObject(market_button.gameObject, "title").GetComponent<Text>().text = prod.Title;
            CommonIncludes.getChildGameObject(market_button.gameObject, "description").GetComponent<Text>().text = prod.Description;
            CommonIncludes.getChildGameObject(market_button.gameObject, "price").GetComponent<Text>().text = prod.Price;
            if (prod.hasMarker())
            {
                GameObject star = CommonIncludes.getChildGameObject(market_button.gameObject, "star");
                star.GetComponentInChildren<Text>().text = prod.getMarkerString();
                star.SetActive(true);
            }
            market_button.onClick.AddListener(()=>prod.productButtonPress());
            // The ad block button is kept so updateAdBlockButton can rewrite its description
            // later.
            if (prod.isAdBlockProduct())
            {
                adblock_button = market_button;
            }
        }
        // A missing sound setting counts as on.
        bool from_save = ProfileManager.getProperty("sound_active", 1) == 1;
        GameObject settings_panel = all_panels.Find(p => p.name == "Settings");
        sound_button_text = CommonIncludes.getChildGameObject(settings_panel, "SoundText").GetComponent<Text>();
        sound_button_text.text = StringDictionary.getTextWithKeyParameter("Sound", from_save ? "On" : "Off");
        sound_button_wave = CommonIncludes.getChildGameObject(settings_panel, "SoundWave");
        sound_button_wave.SetActive(from_save);
        
        theme_button_text = CommonIncludes.getChildGameObject(settings_panel, "ThemeText").GetComponent<Text>();
        theme_button_text.text = StringDictionary.getTextWithKeyParameter("Theme",
                CommonIncludes.getThemeString(GameController.Instance.theme));
        // updateTheme raises this flag before reloading, so the menu comes back on the settings
        // panel; clearing it makes this happen once, and showPanel with zero times jumps there
        // without sliding.
        if (GameController.Instance.show_settings_panel)
        {
            GameController.Instance.show_settings_panel = false;
            StartCoroutine(CommonIncludes.doAfterSeconds(0, ()=>
            {
                showPanel(settings_panel, false);
            }));
        }


    }

    public void packButtonPress(LevelPack pack)
    {
        GameController.Instance.current_package = pack.Name;
        // Configuring runs before the panel slides in, using the star total from Start.
        LevelPack.configLevelsList(level_buttons, received_stars_count, pack.Name, buy_pack_panel);
        // There are thirty levels per page, so returning from level 45 opens page (45 - 1) / 30 =
        // 1.
        level_buttons_holder.GetComponentInParent<ScrollSnapRect>().SetPage((GameController.Instance.current_level-1)/30);
        CommonIncludes.getChildGameObject(all_panels.Find(p => p.name == "Levels"), "Description").GetComponent<Text>().text =
                            pack.Description;
        showPanelRight(all_panels.Find(p => p.name == "Levels"));
        
        // The reset comes after the page is chosen, so opening a pack from the pack list later
        // starts at page 0.
        GameController.Instance.current_level = 1;
    }
    public void showPanelRight(GameObject _panel)
    {
        showPanel(_panel, true, show_default_timer, show_default_timer);
    }
    public void showPanelLeft(GameObject _panel)
    {
        showPanel(_panel, false, show_default_timer, show_default_timer);
    }
    void showPanel(GameObject _panel, bool from_right_to_left, float show_time = 0, float hide_time = 0)
    {
        // Asking for the panel already shown does nothing, so the same object is never hidden and
        // shown at once.
        if (current_panel == _panel) return;
        StartCoroutine(hide(current_panel, from_right_to_left, hide_time));
        StartCoroutine(show(_panel, from_right_to_left, show_time));
        // current_panel switches before the animations finish, so a new request during the slide
        // hides the incoming panel.
        current_panel = _panel;
        if (enable_button_sound)
        {
            SoundManager.play(SoundManager.instance.default_button_click);
        }
    }
    IEnumerator show(GameObject _panel, bool from_right_to_left, float anim_time)
    {
        // Unity objects compare as false when null or destroyed, so a missing panel is skipped.
        if (!_panel) yield break;
        yield return new WaitForEndOfFrame();
        _panel.SetActive(true);
        // The panel's Image takes no raycasts during the slide and takes them again at the end.
        _panel.GetComponent<Image>().raycastTarget = false;
        RectTransform rect = _panel.GetComponent<RectTransform>();
        // With from_right_to_left, the new panel enters from 450 and the old one leaves toward
        // -450; otherwise the sides are mirrored.
        float from = from_right_to_left ? 450 : -450;
        float to = 0;
        float elapsed_time = 0;
        while (elapsed_time < anim_time)
        {
            elapsed_time += Time.deltaTime;
            rect.anchoredPosition = new Vector2(Mathf.Lerp(from, to, elapsed_time / anim_time), rect.anchoredPosition.y);
            yield return new WaitForEndOfFrame();
        }
        // The final position is set explicitly, which also covers a zero anim_time where the loop
        // never runs.
        rect.anchoredPosition = new Vector2(to, rect.anchoredPosition.y);
        Array.ForEach(_panel.GetComponentsInChildren<TextShift>(), t => t.enableShift(from_right_to_left));
        _panel.GetComponent<Image>().raycastTarget = true;
        yield break;
    }
    IEnumerator hide(GameObject _panel, bool from_right_to_left, float anim_time)
    {
        if (!_panel) yield break;
        yield return new WaitForEndOfFrame();
        RectTransform rect = _panel.GetComponent<RectTransform>();
        // The hidden panel stays active and keeps raycasts off; only its position moves it out of
        // view.
        _panel.GetComponent<Image>().raycastTarget = false;
        float from = 0;
        float to = from_right_to_left ? -450 : 450;
        float elapsed_time = 0;
        while (elapsed_time < anim_time)
        {
            elapsed_time += Time.deltaTime;
            rect.anchoredPosition = new Vector2(Mathf.Lerp(from, to, elapsed_time / anim_time), rect.anchoredPosition.y);
            yield return new WaitForEndOfFrame();
        }
        rect.anchoredPosition = new Vector2(to, rect.anchoredPosition.y);
        yield break;
    }


    public void goToGamePlay(int level_number)
    {
        SoundManager.play(SoundManager.instance.default_button_click);
        // The level number stays in GameController for the gameplay scene and for the page choice
        // on return.
        GameController.Instance.current_level = level_number;
        SceneManager.LoadScene("GamePlay_"+CommonIncludes.getThemeString(GameController.Instance.theme));
        AdMarket.nextSceneTransition();
    }



    #region SETTINGS
    public void switchSound()
    {
        int last_sound_setting = ProfileManager.getProperty("sound_active",1);
        // (x + 1) % 2 flips 1 to 0 and 0 to 1.
        int new_setting = (last_sound_setting + 1) % 2;
        sound_button_text.text = StringDictionary.getTextWithKeyParameter("Sound", new_setting == 1 ? "On" : "Off");
        sound_button_wave.SetActive(new_setting == 1);
        ProfileManager.setProperty("sound_active", new_setting);
        ProfileManager.saveProfile();
        GameController.Instance.soundOn = (new_setting == 1);
        if(GameController.Instance.soundOn)
        {
            // The click plays only when sound was just turned on.
            SoundManager.play(SoundManager.instance.default_button_click);
        }
    }
    public void showThemePanel(bool b)
    {
        // The back button is hidden while the theme panel is open.
        CommonIncludes.getChildGameObject(all_panels.Find(p => p.name == "Settings"), "BackButton").SetActive(!b);
        CommonIncludes.getChildGameObject(all_panels.Find(p => p.name == "Settings"), "ThemePanel").SetActive(b);
    }
    public void updateTheme(int type)
    {
        // type is cast to THEME_TYPE and saved as its integer.
        GameController.Instance.theme = (THEME_TYPE)type;
        ProfileManager.setProperty("theme", type);
        ProfileManager.saveProfile();
        theme_button_text.text = StringDictionary.getTextWithKeyParameter("Theme",
            CommonIncludes.getThemeString((THEME_TYPE)type));
        GameController.Instance.show_settings_panel = true;
        // Clearing the pack keeps the reloaded menu from reopening a level list instead of
        // settings.
        GameController.Instance.current_package = string.Empty;
        StartCoroutine(CommonIncludes.showBlackPanel(black_panel, 0.5f, true));
        // The scene loads after the 0.5 second fade to black.
        StartCoroutine(CommonIncludes.doAfterSeconds(0.5f, ()=>
        SceneManager.LoadScene("MainMenu_"+ CommonIncludes.getThemeString(GameController.Instance.theme)) ));
    }
    public void resetProgress()
    {
        // Only hints, ad block, sound, theme and purchase flags are written back after
        // removeAllProperty.
        int hint_count = ProfileManager.getProperty("hint_count",0);
        int ad_block = ProfileManager.getProperty("ad_block", 0);
        List<LevelPack> purchased_packages = new List<LevelPack>();
        // Purchased reads the profile, so owned packs must be collected before the profile is
        // cleared.
        foreach(LevelPack i in LevelPack.packages)
        {
            if (i.Purchased) purchased_packages.Add(i);
        }
        ProfileManager.removeAllProperty();
        ProfileManager.setProperty("hint_count", hint_count);
        ProfileManager.setProperty("sound_active", GameController.Instance.soundOn ? 1 : 0);
        ProfileManager.setProperty("theme", (int)GameController.Instance.theme);
        ProfileManager.setProperty("ad_block", ad_block );
        foreach (LevelPack i in purchased_packages)
        {
            i.Purchased = true; //comeback paid packages
        }
        ProfileManager.saveProfile();
        GameController.Instance.current_package = string.Empty;
        StartCoroutine(CommonIncludes.showBlackPanel(black_panel, 0.5f, true));
        // The current scene reloads by index once the fade finishes.
        StartCoroutine(CommonIncludes.doAfterSeconds(0.5f, ()=>
        SceneManager.LoadScene( Application.loadedLevel )));
    }

    #endregion
    public void clickFirstTime(GameObject tutor_panel)
    {
        // The tutorial shows only while the stored flag is 0, and the flag is saved at once.
        if(ProfileManager.getProperty("click_first_time" , 0 ) == 0)
        {
            tutor_panel.SetActive(true);
            ProfileManager.setProperty("click_first_time", 1);
            ProfileManager.saveProfile();
        }
    }
    public void playButtonClick()
    {
        SoundManager.play(SoundManager.instance.default_button_click);
    } 

    public void restoreButtonClick()
    {
        Purchaser.restore();
    }

    public void buyPackageClick()
    {
        LevelPack.buyPackage(GameController.Instance.current_package);
    }

    static MainMenuScene Instance = null;
    
    public static void updateHints()
    {
        // Static updates do nothing while no menu exists.
        if (Instance)
        {
            Instance.current_hits_text.text = StringDictionary.getTextWithParameter("current_hints", ProfileManager.getProperty("hint_count", 0));
        }
    }

    public static void updateAdBlockButton()
    {
        if(Instance && Instance.adblock_button != null)
        {
            CommonIncludes.getChildGameObject(Instance.adblock_button.gameObject, "description").GetComponent<Text>().text = MarketProduct.getAdBlockDescription();
        }
    }
    public static void updateLevelsList(string pack_name)
    {
        if (Instance)
        {
            // The list is rebuilt only when the Levels panel is showing the given pack, as after
            // LevelPack.purchaseSuccess.
            if ((Instance.current_panel == Instance.all_panels.Find(p => p.name == "Levels")) && GameController.Instance.current_package == pack_name )
            {
                LevelPack.configLevelsList(Instance.level_buttons, Instance.received_stars_count, pack_name, Instance.buy_pack_panel);
            }
        }
    }


}
