using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the player from a fresh profile, in a folder of its own, gives it commands as a person
/// would and reads what it prints.
/// </summary>
public abstract class GameTest
{
    static readonly StringWriter output = new StringWriter();
    static readonly string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    static GameTest()
    {
        Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "home"));
        Console.SetOut(output);
    }

    protected Player player;
    protected string folder;

    protected void start(string scene = "Loading")
    {
        folder = Path.Combine(root, Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(folder, "debug_levels"));
        Environment.CurrentDirectory = folder;
        ProfileManager.removeAllProperty();
        ProfileManager.saveProfile();
        player = new Player(scene);
    }

    /// <summary>Runs the commands and returns what the player printed meanwhile.</summary>
    protected string run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (var command in commands)
            player.run(command);
        return output.ToString();
    }

    protected string show(string name) => run("show " + name);

    protected static string scene => SceneManager.GetActiveScene().name;

    protected void toMenu()
    {
        start();
        run("wait 1.5");
    }

    protected void openLevel(string pack, int level)
    {
        toMenu();
        run("click " + pack, "wait 1");
        GameController.Instance.current_level = level;
        run("send MainMenuScene goToGamePlay " + level, "wait 1.5");
    }

    /// <summary>Presses at a cell's centre, passes over the cells given and lets go.</summary>
    protected string drag(params (int x, int y)[] cells) =>
        run(cells.Select((c, i) => (i == 0 ? "down " : "move ") + FormattableString.Invariant($"{c.x + 0.5f} {-c.y - 0.5f}"))
            .Append("up").Append("wait 0.5").ToArray());

    protected static Figure figure(string name) => GameZone.Instance.getFigureByName(name);
    protected static LampSocket socket(string colour) => GameZone.Instance.sockets.Find(s => s.color == colour);
}
