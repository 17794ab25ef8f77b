/*
 * Drives the game from typed commands. The constructor registers the scenes once per process,
 * resets the engine, loads a scene and steps two frames. run parses one command line, turns it
 * into mouse, key, button or method input, and for most commands then steps one frame. find
 * resolves object names for click, send and show, and also resolves GameObject arguments for send.
 * send picks a public method by name and argument count through reflection, and show prints the
 * active hierarchy, with describe adding each component's visible state.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: registers the scenes and prefabs, loads the first scene, runs frames
/// and passes on the commands a person types.
/// </summary>
public class Player
{
    /// <summary>
    /// Static, so Scenes.register runs only for the first Player in a process; a later Player still
    /// resets the engine and loads its scene, reusing what the first registered.
    /// </summary>
    static bool registered;

    public Player(string scene)
    {
        if (!registered)
        {
            Scenes.register();
            registered = true;
        }
        Engine.reset();
        SceneManager.LoadScene(scene);
        // The first frame loads the scene, the second starts it.
        Engine.frame();
        Engine.frame();
    }

    /// <summary>
    /// wait S | down X Y | move X Y | up | key space | rclick | click NAME | send NAME METHOD [ARG] | show [NAME]
    /// </summary>
    public void run(string command)
    {
        var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // Reads word i as a float in the invariant culture, so the decimal mark is always '.', as
        // in "0.5".
        float number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "wait":
                // Steps 60 frames per second given, rounded: wait 0.5 steps 30 frames, wait 0.01
                // rounds 0.6 up to 1, and zero or a negative time steps none. It returns at once,
                // so no extra frame follows.
                for (int i = (int)Math.Round(number(1) * 60); i > 0; i--)
                    Engine.frame();
                return;
            case "down":
            case "move":
                // down presses at the new position; move passes null instead of a button state.
                Input.setMouse(new Vector2(number(1), number(2)), words[0] == "down" ? true : (bool?)null);
                break;
            case "up":
                Input.setMouse(Input.mousePosition, false);
                break;
            case "key":
                Input.pressKey(KeyCode.Space);
                break;
            case "rclick":
                Input.rightClick();
                break;
            case "click":
                // A name that find cannot resolve also leaves button null, so a missing object and
                // an object without Button print the same message. A locked button is skipped
                // silently, though a frame still runs.
                var button = find(words[1])?.GetComponent<Button>();
                if (button == null)
                    Console.WriteLine("No button " + words[1]);
                else if (button.interactable)
                    button.onClick.Invoke();
                break;
            case "send":
                // Every word after the method name is joined with single spaces into one argument,
                // e.g. "send Panel say hello   there" passes "hello there"; with no fourth word
                // the argument is null.
                send(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "show":
                if (words.Length > 1 && find(words[1]) == null)
                    Console.WriteLine("No object " + words[1]);
                else
                    foreach (var root in words.Length > 1 ? new[] { find(words[1]) } : Engine.rootObjects())
                        show(root, 0);
                return;
            default:
                Console.WriteLine("Unknown command: " + command);
                return;
        }
        Engine.frame();
    }

    /// <summary>NAME#N picks the Nth object of that name, active ones first.</summary>
    public static GameObject find(string name)
    {
        var parts = name.Split('#');
        // The number after # counts from 1: "Star#2" gives index 1, a bare "Star" index 0.
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        // Searches every object under every root, inactive ones included. OrderBy is stable, so
        // within the active and the inactive group objects keep hierarchy order. Past the last
        // match the result is null.
        var all = Engine.rootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject)
            .Where(g => g.name == parts[0]).OrderBy(g => g.activeInHierarchy ? 0 : 1).ToArray();
        return index < all.Length ? all[index] : null;
    }

    static void send(string name, string method_name, string argument)
    {
        int given = argument == null ? 0 : 1;
        var target = find(name);
        // A method matches when it can take the given count: at least that many parameters and no
        // more required ones than given. With no argument, Open() or Open(int n = 1) match; with
        // one, Open(int n) matches but Open(int a, int b) does not. The first match over the
        // object's components wins.
        var found = target?.GetComponents<Component>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == method_name && m.GetParameters().Length >= given && m.GetParameters().Count(p => !p.IsOptional) <= given)
            .Select(m => (c, m))).FirstOrDefault();
        // found is null when the object is missing and holds (null, null) when no method matches,
        // so this one test covers both.
        if (found?.m == null)
        {
            Console.WriteLine($"No method {method_name} on {name}");
            return;
        }
        var (component, method) = found.Value;
        // Parameters not given take their defaults, as a button wired without an argument does.
        var args = method.GetParameters().Select(p => p.DefaultValue).ToArray();
        if (argument != null)
        {
            var type = method.GetParameters()[0].ParameterType;
            // Only the first parameter gets the argument; later ones are optional by the match
            // rule and keep their defaults. A GameObject parameter takes the object find names,
            // other types convert from the text, e.g. "2.5" to a float.
            args[0] = type == typeof(GameObject) ? find(argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        }
        try
        {
            method.Invoke(component, args);
        }
        catch (TargetInvocationException e)
        {
            // Reflection wraps what the method throws; logging the inner exception shows the
            // game's own error and keeps the command loop running.
            Debug.LogException(e.InnerException);
        }
    }

    static void show(GameObject go, int depth)
    {
        if (!go.activeSelf)
            return;
        var line = new string(' ', depth * 2) + go.name + " " + go.transform.position + describe(go);
        // Leaves such as a cell's sprites are shown on their parent's line.
        var children = go.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();
        // Childless objects without Text join the parent's line in brackets; the rest get their
        // own lines one level deeper. The Where is copied to a list so children can be removed
        // while looping.
        foreach (var leaf in children.Where(g => g.transform.childCount == 0 && !g.GetComponent<Text>()).ToList())
        {
            line += " [" + leaf.name + describe(leaf) + "]";
            children.Remove(leaf);
        }
        Console.WriteLine(line);
        children.ForEach(child => show(child, depth + 1));
    }

    static string describe(GameObject go)
    {
        var rotation = go.transform.rotation;
        // A unit quaternion with |w| near 1 is a turn near zero, so only real rotations are
        // printed, as Euler angles.
        var line = Mathf.Abs(rotation.w) < 0.999999f ? " turned " + rotation.eulerAngles : "";
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case Text t: line += $" \"{t.text.Replace("\n", "~")}\"" + (t.enabled ? "" : " hidden"); break;
                case Image i: line += $" image {i.color}" + (i.enabled ? "" : " hidden"); break;
                case SpriteRenderer s: line += $" {s.color}" + (s.enabled ? "" : " hidden"); break;
                case LineRenderer l:
                    line += $" line {l.startColor} {l.endColor}" + string.Concat(Enumerable.Range(0, l.positionCount).Select(p => " " + (Vector2)l.GetPosition(p)));
                    break;
                case Button b: line += b.interactable ? " button" : " button locked"; break;
                case Animator a: line += $" animator {a.state}" + string.Concat(a.floatParameters.Select(f => $" {f.Key} {f.Value:0.##}")); break;
                case Collider2D col: if (!col.enabled) line += " collider off"; break;
                case InputField f: line += $" input \"{f.text}\""; break;
            }
        }
        return line;
    }
}
