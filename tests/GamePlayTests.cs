/*
 * Plays the first level of the first pack through the player's text commands, then checks the
 * board, what `show` prints and the saved profile. Every test first calls toMenu or openLevel,
 * which start a new player on a fresh profile, so no test relies on another. drag presses at the
 * centre of its first cell and passes through the rest: cell (x, y) becomes the point (x + 0.5, -y
 * - 0.5), so rows grow downward.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The gameplay, on the first level of the first pack: a board of 6 x 6 whose block
/// F3 on (2, 1)-(3, 1) must slide one cell left before the red line can run from its socket on
/// (3, 2) up and along the top row to its lamp on (0, 0); blue runs from (3, 5) to (0, 4).
/// </summary>
public class GamePlayTests : GameTest
{
    /// <summary>
    /// Its second cell (3, 1) holds the right half of F3 at the start, so this path only completes
    /// once F3 has moved left.
    /// </summary>
    static readonly (int, int)[] red_line = { (3, 2), (3, 1), (3, 0), (2, 0), (1, 0), (0, 0) };
    /// <summary>
    /// It runs left along row 5 and turns up into the lamp's cell.
    /// </summary>
    static readonly (int, int)[] blue_line = { (3, 5), (2, 5), (1, 5), (0, 5), (0, 4) };

    /// <summary>
    /// The asserts show this is the top or left end of the block, given as (column, row).
    /// </summary>
    static Vector2 cellOf(Figure f) => f.getCurrentCellPosition();

    [Fact]
    public void levelStartsWithItsBoardHudAndStore()
    {
        toMenu();
        // The theme is set before the level opens, so the scene and the block prefabs are the wood
        // ones.
        GameController.Instance.theme = THEME_TYPE.WOOD;
        run("click pack1", "wait 1", "click Level_1", "wait 1.5");
        Assert.Equal("GamePlay_wood", scene);
        Assert.Equal(8, GameZone.Instance.figures.Count);
        Assert.Equal("wood_block_H_2(Clone)", figure("F3").name);
        // World x is the column, world y is minus the row, and blocks sit at z -2.
        Assert.Equal(new Vector3(2, -1, -2), figure("F3").transform.position);
        Assert.Equal(new Vector3(3, -2, -2), socket("red").transform.position);
        Assert.Equal(new Vector3(0, 0, -2), socket("red").lamp.transform.position);
        Assert.False(CellController.Instance.getCell(0, 0).free);
        Assert.Contains("\"Level 1\"", show("LevelText"));
        Assert.Contains("\"Record: -\"", show("RecordText"));
        Assert.Contains("\"2\"", show("moves_max"));
        // A fresh profile starts with 5 hints; the hint test sees 4 after using one.
        Assert.Contains("\"5\"", show("HintCount"));
        Assert.Equal(3, LevelController.Instance.market_products_holder.transform.childCount);
    }

    [Fact]
    public void blocksSlideAlongTheirAxisUntilStoppedAndCountMoves()
    {
        openLevel("pack1", 1);
        // The target lies off the board, so the block stops at column 0.
        drag((2, 1), (-5, 1));
        Assert.Equal(new Vector2(0, 1), cellOf(figure("F3")));
        Assert.Equal(new Vector3(0, -1, -2), figure("F3").transform.position);
        drag((0, 1), (9, 4));
        // Stopped by F6 on (4, 0)-(4, 2); the other axis is ignored.
        Assert.Equal(new Vector2(2, 1), cellOf(figure("F3")));
        // Two drags that take F3 away and back to its start cell leave the count at 1.
        Assert.Contains("\"1\"", show("moves_count"));
        drag((0, 2), (5, 2));
        // Stopped by the red socket on (3, 2).
        Assert.Equal(new Vector2(1, 2), cellOf(figure("F2")));
        // F4 runs upward past the top row, stops at row 0 and frees (5, 2).
        drag((5, 1), (5, -3));
        Assert.Equal(new Vector2(5, 0), cellOf(figure("F4")));
        Assert.True(CellController.Instance.getCell(5, 2).free);
        Assert.False(CellController.Instance.getCell(5, 0).free);
        Assert.Contains("\"3\"", show("moves_count"));
        // Three moves exceed the 2 shown by moves_max, and the third HUD star plays its falling
        // animation.
        Assert.Contains("animator gameplay_starfall", show("HudStar3"));
    }

    [Fact]
    public void linesAreDrawnRoundBlocksAndLightTheirLamps()
    {
        openLevel("pack1", 1);
        // With F3 still on (3, 1), the red line cannot be drawn, so the socket stays off.
        drag(red_line);
        Assert.False(socket("red").isEnabled());
        // One cell left moves F3 to (1, 1)-(2, 1) and clears (3, 1).
        drag((2, 1), (1, 1));
        drag(red_line);
        Assert.True(socket("red").isEnabled());
        Assert.Equal(6, socket("red").cell_path.Count);
        Assert.Contains("[light #FF0000FF]", show("lamp_red(Clone)"));
        // The blue line jumps from its socket to (1, 4): the cells between are found round F7.
        drag((3, 5), (2, 5), (1, 4), (0, 4));
        Assert.Equal(new[] { (0, 4), (1, 4), (1, 5), (2, 5), (3, 5) },
            socket("blue").cell_path.Select(c => ((int)c.getCoordinates().x, (int)c.getCoordinates().y)).ToArray());
        Assert.True(socket("blue").isEnabled());
    }

    [Fact]
    public void winningLocksTheBoardAndShowsTheResult()
    {
        openLevel("pack1", 1);
        drag((2, 1), (1, 1));
        drag(red_line);
        // The wait of 2.5 seconds gives the result panel time to appear; each run clears the
        // output, so the two strings are joined.
        var printed = drag(blue_line) + run("wait 2.5");
        Assert.Contains("Sound: level_win", printed);
        Assert.True(LevelController.Instance.level_complete);
        var result = show("ResultPanel");
        Assert.Contains("\"Perfect!\"", result);
        Assert.Contains("cleared_count (60, 50, 0) \"1\"", result);
        Assert.Contains("\"New record!\"", result);
        Assert.Contains("star3 image", result);
        Assert.Contains("collider off", show("socket_red(Clone)"));
        // A won board ignores drags, so F3 stays where it was.
        drag((1, 1), (0, 1));
        Assert.Equal(new Vector2(1, 1), cellOf(figure("F3")));
        Assert.Equal(13, ProfileManager.getProperty("pack1_Level_1_record", 0));
        Assert.Equal(1, LevelPack.getPackage("pack1").CompleteLevels);
        Assert.Equal(3, LevelPack.getPackage("pack1").Stars);
    }

    [Fact]
    public void navigationMovesBetweenLevelsAndBackToTheMenu()
    {
        openLevel("pack1", 1);
        // There is no level before the first, so the current level stays 1.
        run("send LevelController startPrevLevel", "wait 0.1");
        Assert.Equal(1, GameController.Instance.current_level);
        run("send LevelController startNextLevel", "wait 1");
        Assert.Contains("\"Level 2\"", show("LevelText"));
        drag((2, 1), (1, 1));
        run("send LevelController restartGame", "wait 1");
        Assert.Contains("\"0\"", show("moves_count"));
        run("send LevelController startPrevLevel", "wait 1");
        Assert.Contains("\"Level 1\"", show("LevelText"));
        run("send LevelController goToMainMenu", "wait 1");
        // This test set no theme, and the menu loads in its metal version with the Levels panel
        // open.
        Assert.Equal("MainMenu_metal", scene);
        Assert.True(Player.find("Levels").activeSelf);

        openLevel("pack4", 1);
        // From level 5 of pack4, startNextLevel returns to the main menu rather than opening
        // another level.
        GameController.Instance.current_level = 5;
        run("send LevelController startNextLevel", "wait 1");
        Assert.Equal("MainMenu_metal", scene);
    }

    [Fact]
    public void aHintGuidesTheStepsAndNoneLeftOpensTheStore()
    {
        openLevel("pack1", 1);
        // Showing a hint spends one of the 5 hints.
        run("send LevelController showHelpHint", "wait 1");
        Assert.Equal(4, ProfileManager.getProperty("hint_count", 0));
        Assert.True(HelpHint.Instance.hint_enabled);
        Assert.Contains("[arrows", show("block_H_2(Clone)#3"));
        Assert.DoesNotContain("[arrows", show("block_H_2(Clone)#1"));
        Assert.Contains("[mark", show("cell(Clone)#8"));
        Assert.True(Player.find("HelpArrow").activeInHierarchy);
        // This is the hinted move; afterwards the hint ends and the arrows pass to another block.
        drag((2, 1), (1, 1));
        Assert.False(HelpHint.Instance.hint_enabled);
        Assert.Contains("[arrows", show("block_H_2(Clone)#1"));
        Assert.DoesNotContain("[mark", show("cell(Clone)#8"));

        // With the count set to 0 in the profile, updateHints changes the HUD to Buy and
        // showHelpHint opens the store instead.
        ProfileManager.setProperty("hint_count", 0);
        run("send LevelController updateHints", "send LevelController showHelpHint");
        Assert.Contains("\"Buy\"", show("HintCount"));
        Assert.Contains("\"Hints: 0\"", show("StorePanel"));
    }

    [Fact]
    public void soundsPlayOnlyWhileSoundIsOn()
    {
        toMenu();
        run("click pack1", "wait 1");
        Assert.Contains("Sound: button_click", run("click Level_1", "wait 1.5"));
        Assert.Contains("Sound: figure", drag((2, 1), (1, 1)));
        // switchSound turns sound off, after which opening a level and moving blocks print no
        // Sound line.
        run("send LevelController goToMainMenu", "wait 1", "send MainMenuScene switchSound");
        Assert.DoesNotContain("Sound:", run("click Level_1", "wait 1.5") + drag((2, 1), (1, 1)) + drag(red_line));
    }
}
