/*
 * Checks the rules the game rests on: stars lost as moves pass a limit, how level records are
 * stored and summed into pack stars, that each shipped level file matches the board it builds,
 * saving and loading level files, text lookup with parameters, and purchases granted only when
 * billing reports payment. Tests mix scripted input through drag and run with direct calls to
 * LevelPack, ProfileManager, FigureCollection and StringDictionary. The billing test switches the
 * static BillingService.paid and owned and resets them in finally blocks so that later tests start
 * unpaid.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules that the game rests on: stars and records, level files, texts, purchases.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void eachMovePastTheLimitCostsAStarUntilNoneAreLeft()
    {
        openLevel("pack1", 1);
        // Nine back-and-forth moves that leave the board as it was but each count toward the
        // limit.
        for (int move = 1; move <= 9; move++)
        {
            // F3 and F2 take turns, each sliding one cell and back.
            if (move % 4 == 1)
                drag((2, 1), (1, 1));
            else if (move % 4 == 3)
                drag((1, 1), (2, 1));
            else if (move % 4 == 2)
                drag((0, 2), (1, 2));
            else
                drag((1, 2), (0, 2));
            // Checked after every move, so a star falling early or late fails at that move; after
            // move 5, for example, only HudStar3 shows the fall.
            string[] fallen = { "HudStar3", "HudStar2", "HudStar1" };
            // Two moves are allowed (one step plus one); then a star falls at 3, 6 and 9.
            for (int star = 0; star < 3; star++)
                Assert.Equal(move >= 3 + 3 * star, show(fallen[star]).Contains("gameplay_starfall"));
        }
        // Past the limit the move counter turns red (255, 100, 100).
        Assert.Equal(CommonIncludes.ConvertColor(255, 100, 100, 255), Player.find("moves_count").GetComponent<UnityEngine.UI.Text>().color);
        // These two long drags solve the level.
        drag((3, 2), (3, 1), (3, 0), (2, 0), (1, 0), (0, 0));
        drag((3, 5), (2, 5), (1, 5), (0, 5), (0, 4));
        run("wait 2.5");
        Assert.Contains("\"Solved\"", show("title"));
        // The record's last digit holds the stars, as 81 below stands for 8 moves and 1 star; here
        // it is 0, matching the pack's 0 stars.
        Assert.Equal(90, ProfileManager.getProperty("pack1_Level_1_record", 0));
        Assert.Equal(0, LevelPack.getPackage("pack1").Stars);
    }

    [Fact]
    public void aRecordKeepsTheFewestMovesAndThePackCountsNewStarsOnce()
    {
        toMenu();
        // A record is stored as moves × 10 + stars: 8 moves and 1 star give 81.
        LevelPack.updateLevelRecord("pack2", 1, 8, 1);
        Assert.Equal(81, ProfileManager.getProperty("pack2_Level_1_record", 0));
        // More moves (9) leave 81 in place, yet the 3 stars still raise the pack's total to 3.
        LevelPack.updateLevelRecord("pack2", 1, 9, 3);
        Assert.Equal(81, ProfileManager.getProperty("pack2_Level_1_record", 0));
        Assert.Equal(3, LevelPack.getPackage("pack2").Stars);
        // Fewer moves (5) replace the record with 51, while the pack keeps 3 stars and the level
        // counts once as complete.
        LevelPack.updateLevelRecord("pack2", 1, 5, 1);
        Assert.Equal(51, ProfileManager.getProperty("pack2_Level_1_record", 0));
        Assert.Equal(3, LevelPack.getPackage("pack2").Stars);
        Assert.Equal(1, LevelPack.getPackage("pack2").CompleteLevels);

        LevelPack.updateLevelRecord("pack2", 2, 4, 2);
        run("click pack2", "wait 1");
        var level = show("Level_2");
        // Level 2 with 2 stars: a green button, the check shown, star2 lit yellow and star3
        // hidden; the unplayed Level_3 hides its check.
        Assert.Contains("Level_2 (-80, 160, 0) image #0EB210FF", level);
        Assert.Contains("[check image #00FF00FF]", level);
        Assert.Contains("[star2 image #FFEB04FF]", level);
        Assert.Contains("[star3 image #FFEB04FF hidden]", level);
        Assert.Contains("[check image #00FF00FF hidden]", show("Level_3"));
    }

    [Fact]
    public void everyShippedLevelOpensWithTheBlocksItsFileNames()
    {
        // The first three levels of pack1 and the first level of each other pack.
        foreach (var (pack, level) in new[] { ("pack1", 1), ("pack1", 2), ("pack1", 3), ("pack2", 1), ("pack3", 1), ("pack4", 1), ("pack5", 1), ("pack6", 1) })
        {
            openLevel(pack, level);
            var file = FigureCollection.Load($"{pack}/{pack}_level{level}");
            // Figure count, every figure's cell, the socket colours in order and a non-empty list
            // of solution steps must all agree with the file.
            Assert.Equal(file.Figures.Count, GameZone.Instance.figures.Count);
            Assert.All(file.Figures, f => Assert.Equal(new Vector2(f.X, f.Y), figure(f.Name).getCurrentCellPosition()));
            Assert.Equal(file.LampSockets.Select(s => s.Type), GameZone.Instance.getSocketColors());
            Assert.NotEmpty(file.Steps);
        }
    }

    [Fact]
    public void aLevelFileReadsBackAsItWasSavedFromItsFolder()
    {
        start("SortLevels");
        var saved = new FigureCollection { Desk_size = 5, Figures = { new FigureConfig("block_H_3", "F1", 1, 2) } };
        saved.Steps.Add(new FigureConfig(string.Empty, "F1", 0, 2));
        // Saved to the debug folder and read back with an empty package name, which reads from the
        // folder's root.
        saved.SaveToDebugFile("extra5_level1.xml");
        var loaded = FigureCollection.loadFromDebugFile("extra5_level1.xml", "");
        Assert.Equal(5, loaded.Desk_size);
        Assert.Equal(("block_H_3", "F1", 1, 2), (loaded.Figures[0].Type, loaded.Figures[0].Name, loaded.Figures[0].X, loaded.Figures[0].Y));
        Assert.Equal(0, loaded.Steps[0].X);

        // Once the file is moved into an extra5 subfolder, passing extra5 as the package name
        // finds it there.
        var package = Directory.CreateDirectory(Path.Combine(folder, "debug_levels", "extra5")).FullName;
        File.Move(Path.Combine(folder, "debug_levels", "extra5_level1.xml"), Path.Combine(package, "extra5_level1.xml"));
        Assert.Equal(5, FigureCollection.loadFromDebugFile("extra5_level1.xml", "extra5").Desk_size);
    }

    [Fact]
    public void textsAreLookedUpByKeyWithTheirParameters()
    {
        start();
        Assert.Equal("Buy", StringDictionary.getTextByKey("Buy"));
        // A missing key comes back as the key itself, with or without a parameter.
        Assert.Equal("NoSuchKey", StringDictionary.getTextByKey("NoSuchKey"));
        Assert.Equal("Level 7", StringDictionary.getTextWithParameter("CurrentLevel", 7));
        Assert.Equal("NoSuchKey", StringDictionary.getTextWithParameter("NoSuchKey", 7));
        Assert.Equal("Sound: On", StringDictionary.getTextWithKeyParameter("Sound", "On"));
        // A parameter given as a key is inserted after the label; here plain appears as given.
        Assert.Equal("Theme: plain", StringDictionary.getTextWithKeyParameter("Theme", "plain"));
        Assert.Contains("\n", StringDictionary.getTextByKey("pack1_description"));
        // Percent-wrapped text whose key is unknown is returned unchanged.
        Assert.Equal("%NoSuchKey%", StringDictionary.getText("%NoSuchKey%"));
    }

    [Fact]
    public void onlyAPaidPurchaseGrantsAndUpdatesWhatIsShown()
    {
        openLevel("pack1", 1);
        // Unpaid, the first market button leaves the count at 5.
        run("send LevelController showStorePanel true", "click MarketButton(Clone)#1");
        Assert.Contains("\"5\"", show("HintCount"));
        BillingService.paid = true;
        try
        {
            // Paid, the same button adds 10, so 5 + 10 = 15, and both the HUD and store labels
            // update.
            run("click MarketButton(Clone)#1");
            Assert.Equal(15, ProfileManager.getProperty("hint_count", 0));
            Assert.Contains("\"15\"", show("HintCount"));
            Assert.Contains("\"Hints: 15\"", show("StoreHints"));

            run("send LevelController goToMainMenu", "wait 1", "send MainMenuScene showPanelLeft Packs", "wait 1", "click pack4", "wait 1");
            run("send MainMenuScene buyPackageClick");
            Assert.True(LevelPack.getPackage("pack4").Purchased);
            Assert.DoesNotContain("locked", show("Level_6"));
            // The third button removes ads; its store entry then reads Ads are removed.
            run("click MarketButton(Clone)#3");
            Assert.Equal(1, ProfileManager.getProperty("ad_block", 0));
            Assert.Contains("\"Ads are removed\"", run("send MainMenuScene showPanelRight Store", "wait 1", "show MarketButton(Clone)#3"));
        }
        finally
        {
            // Reset even when an assert fails, since paid is static and would let later store
            // tests grant for free.
            BillingService.paid = false;
        }
        // Restore with hints10 owned grants another 10: 15 + 10 = 25.
        BillingService.owned.Add("hints10");
        try
        {
            run("send MainMenuScene restoreButtonClick");
            Assert.Equal(25, ProfileManager.getProperty("hint_count", 0));
        }
        finally
        {
            // Cleared in finally so an owned product does not leak into other tests.
            BillingService.owned.Clear();
        }
    }
}
