/*
 * Covers the level editor's line rules, path finding round drawn lines, the profile kept across
 * separate processes, the three-stage level generator and its save, the level sorter's renumbered
 * copy, and the moving decorations. openBoard writes a six-by-six board to debug_file.xml and then
 * opens LevelEditor, so the line and generator tests start from known sockets and one block.
 * Pointer commands take cell centres with y negated, so cell (x, y) is pressed at (x + 0.5, -y -
 * 0.5).
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The line rules on an open board, the profile across runs, the level editor, the level sorter
/// and the decorations.
/// </summary>
public class ToolTests : GameTest
{
    /// <summary>
    /// Returns the line's cells in cell_path order, which the checks below show runs from the
    /// newest cell back to the socket.
    /// </summary>
    static List<(int, int)> path(string colour) =>
        socket(colour).cell_path.Select(c => ((int)c.getCoordinates().x, (int)c.getCoordinates().y)).ToList();

    static LampSocketConfig pair(string colour, int sx, int sy, int lx, int ly) => new LampSocketConfig {
        Type = colour, SocketConfig = new FigureConfig { X = sx, Y = sy }, LampConfig = new FigureConfig { X = lx, Y = ly } };

    /// <summary>The editor's board read from debug_file.xml: red crosses row 1, blue goes down column 2.</summary>
    void openBoard()
    {
        start("SortLevels");
        new FigureCollection {
            Desk_size = 6,
            Figures = { new FigureConfig("block_V_1_2", "F1", 4, 2) },
            LampSockets = { pair("red", 0, 1, 5, 1), pair("blue", 2, 0, 2, 3) },
        }.SaveToDebugFile("debug_file.xml");
        // The editor is opened only after the file is written, so it loads this board.
        player = new Player("LevelEditor");
    }

    [Fact]
    public void linesCutOtherColoursBackUpAndArePickedUpAgain()
    {
        openBoard();
        // Pressing the red lamp at (5, 1) shows SimpleFinger instead of starting a line, and
        // releasing hides it.
        Assert.Contains("SimpleFinger", run("down 5.5 -1.5", "show Board"));
        run("up");
        Assert.False(Player.find("SimpleFinger").activeSelf);
        // Drawing red from its socket along row 1: FingerCircle shows while the line stops short
        // of the lamp and hides once it ends on the lamp, which lights the socket.
        run("down 0.5 -1.5", "move 1.5 -1.5", "move 2.5 -1.5", "move 3.5 -1.5", "move 4.5 -1.5");
        Assert.True(Player.find("FingerCircle").activeSelf);
        run("move 5.5 -1.5", "up");
        Assert.False(Player.find("FingerCircle").activeSelf);
        Assert.True(socket("red").isEnabled());
        // The lamp turns to face the line coming from the left.
        var facing = socket("red").lamp.gameObject.getChildGameObject("lamp").transform.rotation * Vector3.up;
        Assert.True(facing == new Vector3(1, 0, 0), facing.ToString());

        // Blue crosses red at (2, 1) and steps back to it: the step back trims blue to two cells,
        // and the crossing cut red to (1, 1)-(0, 1), turning red off.
        drag((2, 0), (2, 1), (2, 2), (2, 1));
        Assert.Equal(new List<(int, int)> { (2, 1), (2, 0) }, path("blue"));
        Assert.Equal(new List<(int, int)> { (1, 1), (0, 1) }, path("red"));
        Assert.False(socket("red").isEnabled());

        // Blue continues from (2, 1) to its lamp at (2, 3) and lights.
        drag((2, 1), (2, 2), (2, 3));
        Assert.True(socket("blue").isEnabled());
        // Taken up at its lit lamp, the line is cut back to the earlier cell of its own that is reached.
        drag((2, 3), (2, 2), (2, 1));
        Assert.False(socket("blue").isEnabled());
        // Red's cut left (3, 1) free, so blue can turn into it from (2, 1).
        drag((2, 1), (3, 1));
        Assert.Equal(new List<(int, int)> { (3, 1), (2, 1), (2, 0) }, path("blue"));
    }

    [Fact]
    public void wavePathsRunFromStartToTargetRoundLinesUnlessTheirColourIsExcluded()
    {
        openBoard();
        // Blue now fills column 2 from row 0 to its lamp, barring row 1 at (2, 1).
        drag((2, 0), (2, 1), (2, 2), (2, 3));
        // From (0, 1) to (3, 1) the path must go round blue, taking 10 cells instead of 4.
        var round = CellController.Instance.getWavePath(new Vector2(0, 1), new Vector2(3, 1));
        Assert.Equal(new Vector2(0, 1), round.First());
        Assert.Equal(new Vector2(3, 1), round.Last());
        Assert.Equal(10, round.Count);
        // Consecutive cells differ by exactly one in x or y, so there are no diagonal or skipped
        // steps.
        Assert.All(round.Zip(round.Skip(1)), p => Assert.Equal(1, Mathf.Abs(p.First.x - p.Second.x) + Mathf.Abs(p.First.y - p.Second.y)));
        Assert.DoesNotContain(round, c => CellController.Instance.getCell(c).getLineColor() == "blue");
        // Excluding blue lets the path cross it in a straight line of 4 cells.
        Assert.Equal(4, CellController.Instance.getWavePath(new Vector2(0, 1), new Vector2(3, 1), "blue").Count);
        // F1 on (4, 2)-(4, 3) and the red lamp on (5, 1) leave only the way round below.
        Assert.Equal(6, CellController.Instance.getWavePath(new Vector2(3, 2), new Vector2(5, 3)).Count);
    }

    [Fact]
    public void theProfileIsKeptBetweenRuns()
    {
        // A fresh HOME per call keeps this test's profile apart from any other.
        string home = Path.Combine(Path.GetTempPath(), "game-profile-" + System.Guid.NewGuid());
        string play(string commands)
        {
            var start = new ProcessStartInfo("dotnet", typeof(Player).Assembly.Location) {
                RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetTempPath() };
            start.Environment["HOME"] = home;
            using var process = Process.Start(start);
            process.StandardInput.Write(commands);
            process.StandardInput.Close();
            return process.StandardOutput.ReadToEnd();
        }
        play("wait 1.5\nsend MainMenuScene switchSound\nquit\n");
        // The first process writes the changed sound setting into profile.xml under HOME.
        Assert.Contains("sound_active",
            File.ReadAllText(Path.Combine(home, ".config/unity3d/DefaultCompany/Game/profile.xml")));
        // A second process sharing that HOME reads the setting back as Off.
        var second = play("wait 1.5\nsend MainMenuScene showPanelRight Settings\nwait 1\nshow SoundText\n");
        Assert.True(second.Contains("\"Sound: Off\""), second);
    }

    [Fact]
    public void theEditorGeneratesALevelAndSavesIt()
    {
        openBoard();
        // A single socket, so each stage's result can be checked against one colour.
        Player.find("Stage1").GetComponent<Stage1_generation>().socket_count = 1;
        run("send Stage1 generate", "wait 0.1");
        // Stage1 places the socket only; Stage2 then lights it by drawing its line; Stage3 adds
        // figures.
        Assert.Single(GameZone.Instance.sockets);
        Assert.Empty(GameZone.Instance.figures);
        run("send Stage2 generate", "wait 0.1");
        Assert.True(GameZone.Instance.sockets[0].isEnabled());
        run("send Stage3 generate", "wait 0.1");
        var figures = GameZone.Instance.figures;
        Assert.NotEmpty(figures);
        // No cell covered by a figure may lie on a drawn line.
        foreach (var f in figures)
            foreach (var offset in f.cell_map)
                Assert.Equal("", CellController.Instance.getCell(f.getCurrentCellPosition() + offset).getLineColor());

        var dragged = figures.Last();
        var name = dragged.name;
        var at = dragged.getCurrentCellPosition();
        // Pressing the last figure, hitting space and releasing changes the figure's name.
        run(FormattableString.Invariant($"down {at.x + 0.5f} {-at.y - 0.5f}"), "key space", "up", "wait 0.5");
        Assert.NotEqual(name, dragged.name);
        // Saved twice: the second save keeps the steps that the first one shared.
        run("send LevelController saveFigureCollection true", "send LevelController saveStepsCollection true",
            "send LevelController saveStepsCollection true");
        var saved = FigureCollection.loadFromDebugFile("debug_file.xml", "");
        Assert.Equal(figures.Count, saved.Figures.Count);
        // Saved types prefix the current names, so the changed figure is saved as it is now.
        Assert.Contains(saved.Figures, f => dragged.name.StartsWith(f.Type));
        Assert.Equal(dragged.figure_name, Assert.Single(saved.Steps).Name);
        Assert.Equal(GameZone.Instance.sockets[0].color, Assert.Single(saved.LampSockets).Type);

        // Cells 0 to 3 in a row: each half of a way is expanded through its middle vertex, and
        // cell 0 is a cell like any other.
        var middle = new float[4, 4];
        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 4; j++)
                middle[i, j] = -1;
        // middle[i, j] is the vertex between i and j, -1 meaning a direct step: 0→3 goes through 1
        // and 1→3 through 2, giving 0, 1, 2, 3; 3→0 goes through 2 and 2→0 through 1, giving 3, 2,
        // 1, 0.
        middle[0, 3] = middle[2, 0] = 1;
        middle[1, 3] = middle[3, 0] = 2;
        var stage2 = Player.find("Stage2").GetComponent<Stage2_generation>();
        var there = new List<float>();
        var back = new List<float>();
        stage2.way(0, 3, middle, there);
        stage2.way(3, 0, middle, back);
        Assert.Equal(new List<float> { 0, 1, 2, 3 }, there);
        Assert.Equal(new List<float> { 3, 2, 1, 0 }, back);
    }

    [Fact]
    public void theSorterCopiesAPackageRenumbered()
    {
        start("SortLevels");
        var package = Directory.CreateDirectory(Path.Combine(folder, "debug_levels", "extra1")).FullName;
        // 150 stub files whose text records their original number.
        for (int i = 1; i <= 150; i++)
            File.WriteAllText(Path.Combine(package, $"extra1_level{i}.xml"), "level " + i);
        run("wait 0.1");
        // Rows holds one child per file plus one more.
        Assert.Equal(150, Player.find("Rows").transform.childCount - 1);
        // Numbers 3 and 150 are swapped, then saving copies all files into pack1_sorted under
        // their new numbers, leaving unedited ones such as 7 in place.
        run("send Row(Clone)#3 endEdit 150", "send Row(Clone)#150 endEdit 3", "send SortLevels saveNewPackage");
        // An edited row is marked yellow.
        Assert.Contains("image #FFEB04FF", show("Row(Clone)#3"));
        var sorted = Path.Combine(folder, "debug_levels", "pack1_sorted");
        Assert.Equal(150, Directory.GetFiles(sorted).Length);
        Assert.Equal("level 3", File.ReadAllText(Path.Combine(sorted, "pack1_level150.xml")));
        Assert.Equal("level 150", File.ReadAllText(Path.Combine(sorted, "pack1_level3.xml")));
        Assert.Equal("level 7", File.ReadAllText(Path.Combine(sorted, "pack1_level7.xml")));
        // A second save writes the numbering in force over the first one's files.
        run("send Row(Clone)#3 endEdit 3", "send Row(Clone)#150 endEdit 150", "send SortLevels saveNewPackage");
        Assert.Equal("level 3", File.ReadAllText(Path.Combine(sorted, "pack1_level3.xml")));
    }

    [Fact]
    public void decorationsMoveOnTheirOwn()
    {
        toMenu();
        var lamp = Player.find("MenuLamp").GetComponent<LineRenderer>();
        var colour = lamp.startColor;
        var cube = Player.find("Cube").transform;
        run("wait 0.5");
        // Half a second is enough for the menu lamp's colour to change.
        Assert.NotEqual(colour, lamp.startColor);
        // Turning about y moves the x axis off itself, and back again once the direction is toggled.
        var turned = (cube.rotation * new Vector3(1, 0, 0)).x;
        // Below 0.999 the cube's x axis has turned away from itself.
        Assert.True(turned < 0.999f);
        run("send Cube ToggleRotationDirection", "wait 0.25");
        Assert.True((cube.rotation * new Vector3(1, 0, 0)).x > turned);

        openLevel("pack1", 1);
        var star = Player.find("HudStar3").GetComponent<Animator>();
        // The star's animator speed stays 0 until the star falls.
        Assert.Equal(0, star.GetFloat("speed"));
        for (int i = 0; i < 3; i++)
            drag((0, 2), (1, 2));
        drag((2, 1), (1, 1));
        drag((1, 2), (0, 2));
        drag((1, 1), (2, 1));
        var speed = star.GetFloat("speed");
        // Once the star has fallen its speed is set somewhere from 0.8 to 1.2.
        Assert.InRange(speed, 0.8f, 1.2f);
        // The second star's fall plays the third's again, with a speed rolled anew.
        drag((0, 2), (1, 2));
        drag((2, 1), (1, 1));
        Assert.NotEqual(speed, star.GetFloat("speed"));
    }
}
