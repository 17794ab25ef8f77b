/*
 * Drives the running game through text commands and checks the menu scenes: the loading screen and
 * its theme, translated texts, the pack and level lists, sliding panels, settings, the store and
 * the ad counter. Each test begins with start() or toMenu(), acts through run (send, click, wait)
 * and reads results back through show dumps, the scene name and profile properties. Profile values
 * written before saveProfile or a reload are the ones the later steps observe, so the order of
 * set, save and run in each test matters.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Loading, texts, the menu's panels, settings, store and ads.</summary>
public class MenuTests : GameTest
{
    [Fact]
    public void loadingSpellsTheWordAndOpensTheMenuInTheSavedTheme()
    {
        start();
        ProfileManager.setProperty("theme", 2);
        ProfileManager.saveProfile();
        // reloadTest restarts the loading scene within the same run; after only 0.1 s the scene is
        // still Loading, which lets its text be inspected.
        run("send LoadingScene reloadTest", "wait 0.1");
        Assert.Equal("Loading", scene);
        var letters = show("LoadingText");
        // Keeps, in order, the letters of Loading that appear quoted in the dump, so every letter
        // must be its own text element; one missing letter shortens the result and fails the
        // comparison.
        Assert.Equal("Loading", string.Concat("Loading".Where(c => letters.Contains($"\"{c}\""))));
        // Loading leaves 5 hints in the profile, the same starting count the store test checks
        // later.
        Assert.Equal(5, ProfileManager.getProperty("hint_count", 0));
        run("wait 1.5");
        // The persistent GameController read the theme on the first start, so the reload keeps metal.
        Assert.Equal("MainMenu_metal", scene);
        // A second GameController created by the reload would fail this, so the controller must
        // outlive scene changes as a single instance.
        Assert.Single(Object.FindObjectsOfType<GameController>());
    }

    [Fact]
    public void sceneTextsAreTranslatedAtEachLoad()
    {
        toMenu();
        Assert.Contains("\"Packs\"", show("PacksTitle"));
        Assert.Contains("\"Restore purchases\"", show("RestoreButton"));
        // Theme 1 loads MainMenu_wood, a new scene, so the texts are checked again after that
        // load.
        run("send MainMenuScene updateTheme 1", "wait 1");
        Assert.Equal("MainMenu_wood", scene);
        Assert.Contains("\"Packs\"", show("PacksTitle"));
        Assert.Contains("\"Theme: Wood\"", show("ThemeText"));
    }

    [Fact]
    public void packListShowsEachPackAndTheStarsEarned()
    {
        start();
        // Level 4 of pack2 recorded with 7 moves and 2 stars: the pack row then shows 1 of 150
        // levels and 2 stars, and the total reads 2 of 2700, that is 6 packs × 150 levels × 3
        // stars.
        LevelPack.updateLevelRecord("pack2", 4, 7, 2);
        run("wait 1.5");
        var packs = show("PacksHolder");
        // Counts dump lines naming a button, one per pack, so six packs give six.
        Assert.Equal(6, packs.Split('\n').Count(l => l.Contains(" button")));
        Assert.Contains("\"Easy\"", packs);
        Assert.Contains("\"1/150\"", show("pack2"));
        Assert.Contains("stars_text (0, 0, 0) \"2\"", show("pack2"));
        // pack1 has no stars, so its row shows no star image at all.
        Assert.DoesNotContain("star_image", show("pack1"));
        Assert.Contains("\"2/2700\"", show("allstars_text"));
    }

    [Fact]
    public void levelListLocksAnUnpaidPackAndOpensALevel()
    {
        toMenu();
        // pack4 is unpaid: Level_5 stays open, Level_6 is locked, and the buy panel offers it for
        // 200 stars or 1.99$.
        run("click pack4", "wait 1");
        Assert.Contains("button locked", show("Level_6"));
        Assert.DoesNotContain("locked", show("Level_5"));
        var buy = show("BuyPack");
        Assert.Contains("\"200\"", buy);
        Assert.Contains("\"1.99$\"", buy);
        // A locked level ignores the click and the menu stays in place.
        run("click Level_6");
        Assert.Equal("MainMenu_metal", scene);
        run("send MainMenuScene showPanelLeft Packs", "wait 1");
        // With current_level set to 31 before pack1 opens, the level list is expected scrolled to
        // x = -450 rather than 0.
        GameController.Instance.current_level = 31;
        run("click pack1", "wait 1");
        Assert.Equal(-450, Player.find("LevelsHolder").transform.localPosition.x);
        // Opening level 2 loads gameplay in the saved theme and overwrites current_level with 2.
        run("click Level_2", "wait 0.1");
        Assert.Equal("GamePlay_metal", scene);
        Assert.Equal(2, GameController.Instance.current_level);
    }

    [Fact]
    public void panelsSlideAndTheirTextsShift()
    {
        toMenu();
        // After 0.15 s the panel is mid-slide, strictly between 0 and 450.
        run("send MainMenuScene showPanelRight Settings", "wait 0.15");
        var x = Player.find("Settings").transform.localPosition.x;
        Assert.InRange(x, 1, 449);
        run("wait 0.3");
        Assert.Equal(0, Player.find("Settings").transform.localPosition.x);
        // Packs has slid out to -450 as Settings takes its place at 0.
        Assert.Equal(-450, Player.find("Packs").transform.localPosition.x);
        // The title lags its panel: it is still right of 0 after the panel stops and only reaches
        // 0 after another 0.5 s.
        Assert.True(Player.find("SettingsTitle").transform.localPosition.x > 0);
        run("wait 0.5");
        Assert.Equal(0, Player.find("SettingsTitle").transform.localPosition.x);
    }

    [Fact]
    public void settingsSwitchSoundChangeThemeAndResetProgressButKeepPurchases()
    {
        toMenu();
        // Hints, ad_block, a purchased pack5 and a pack1 record are set first so the reset below
        // can be checked for what it keeps.
        ProfileManager.setProperty("hint_count", 9);
        ProfileManager.setProperty("ad_block", 1);
        LevelPack.getPackage("pack5").Purchased = true;
        LevelPack.updateLevelRecord("pack1", 1, 3, 3);
        run("send MainMenuScene showPanelRight Settings", "wait 1", "send MainMenuScene switchSound");
        Assert.Contains("\"Sound: Off\"", show("SoundText"));
        Assert.Equal(0, ProfileManager.getProperty("sound_active", 1));
        run("send MainMenuScene showThemePanel true");
        Assert.Contains("ThemePanel", show("Settings"));
        run("send MainMenuScene updateTheme 2", "wait 1");
        Assert.Equal("MainMenu_paper", scene);
        Assert.Contains("\"Theme: Paper\"", show("Settings"));
        // The reset clears level records and pack stars; the checks after it show that hints,
        // ad_block, sound, theme and purchases survive.
        run("send MainMenuScene resetProgress", "wait 1");
        Assert.Equal(-1, ProfileManager.getProperty("pack1_Level_1_record", -1));
        Assert.Equal(0, LevelPack.getPackage("pack1").Stars);
        Assert.Equal(9, ProfileManager.getProperty("hint_count", 0));
        Assert.Equal(1, ProfileManager.getProperty("ad_block", 0));
        Assert.Equal(0, ProfileManager.getProperty("sound_active", 1));
        Assert.Equal(2, ProfileManager.getProperty("theme", 0));
        Assert.True(LevelPack.getPackage("pack5").Purchased);
        // clickFirstTime opens the panel only on the first call; once it is hidden, a second call
        // leaves it hidden.
        run("send MainMenuScene clickFirstTime Tutorial");
        Assert.True(Player.find("Tutorial").activeSelf);
        Player.find("Tutorial").SetActive(false);
        run("send MainMenuScene clickFirstTime Tutorial");
        Assert.False(Player.find("Tutorial").activeSelf);
    }

    [Fact]
    public void storeGrantsNothingUnpaidAndStarsOpenAPaidPack()
    {
        toMenu();
        run("send MainMenuScene showPanelRight Store", "wait 1");
        var store = show("StoreHolder");
        Assert.Contains("\"0.99$\"", store);
        Assert.Contains("\"-40%\"", store);
        // With no payment, the first and third market buttons and restore print a failure and
        // grant neither hints nor ad_block.
        var printed = run("click MarketButton(Clone)#1", "click MarketButton(Clone)#3", "send MainMenuScene restoreButtonClick");
        Assert.Contains("Purchase failed: hints10", printed);
        Assert.Equal(5, ProfileManager.getProperty("hint_count", 0));
        Assert.Equal(0, ProfileManager.getProperty("ad_block", 0));
        // Buying pack4 without payment leaves it unpurchased.
        run("send MainMenuScene showPanelLeft Packs", "wait 1", "click pack4", "wait 1", "send MainMenuScene buyPackageClick");
        Assert.False(LevelPack.getPackage("pack4").Purchased);

        // A new start with 200 stars saved on pack1, the star price shown earlier: opening pack4
        // then unlocks it, marks it purchased and hides BuyPack.
        start();
        LevelPack.getPackage("pack1").Stars = 200;
        ProfileManager.saveProfile();
        run("wait 1.5", "click pack4", "wait 1");
        Assert.DoesNotContain("locked", show("Level_6"));
        Assert.True(LevelPack.getPackage("pack4").Purchased);
        Assert.False(Player.find("BuyPack").activeInHierarchy);
    }

    [Fact]
    public void anAdShowsEveryFewTransitionsButNeverWithTheAdBlock()
    {
        toMenu();
        // Plays level 1, returns to the menu and plays it again; the Skip(2) tail starts at the
        // return, so the first run makes five transitions (three level opens, two returns) and the
        // ad must appear within them.
        string[] three_levels = { "click Level_1", "wait 1.5", "send LevelController goToMainMenu", "wait 1", "click Level_1", "wait 1.5" };
        run("click pack1", "wait 1");
        Assert.Contains("Advertisement shown", run(three_levels.Concat(three_levels.Skip(2)).ToArray()));
        ProfileManager.setProperty("ad_block", 1);
        // With ad_block set, two more return-and-play rounds, four transitions, show no ad.
        Assert.DoesNotContain("Advertisement shown", run(three_levels.Skip(2).Concat(three_levels.Skip(2)).ToArray()));
    }
}
