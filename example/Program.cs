/*
 * Starts either the ActionBOX example, when the first argument is actionbox, or the game. For the
 * game it builds the scene, runs thirty frames and then reads commands line by line until quit or
 * the end of input. Each line is split into words, Run carries out the command named by the first
 * word, and frames, key, tap and call advance the engine so the scripts can react. A bad number,
 * an unknown key name or a missing word raises an exception, which is caught and answered with the
 * help text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

/// <summary>
/// The console host: does the engine's part of loading the scene and running frames, and reads
/// one command a line from standard input.
/// </summary>
public static class Program
{
    const string Help = "commands: frames N | key K N | tap NAME | call NAME METHOD [ARG] | look | quit";

    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "actionbox")
        {
            ActionBoxExample.Run();
            return;
        }
        SceneBuilder.Load();
        Engine.Frames(30);
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A quoted part becomes one word without its quotes, so tap "Game Manager" gives the
            // two words tap and Game Manager.
            var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            if (words.Length == 0) continue;
            Console.WriteLine("> " + line);
            try
            {
                // Run returns false only for quit, which ends the loop.
                if (!Run(words)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine(Help);
            }
        }
    }

    static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                Engine.Frames(int.Parse(words[1]));
                break;
            case "key":
                // Key names ignore case. For example, key space 4 holds Space for four frames,
                // releases it and runs one more frame so the release is seen.
                var key = Enum.Parse<KeyCode>(words[1], true);
                Input.SetKey(key, true);
                Engine.Frames(int.Parse(words[2]));
                Input.SetKey(key, false);
                Engine.Frame();
                break;
            case "tap":
                EasyTouch.Tap(Engine.FindAny(words[1]));
                Engine.Frame();
                break;
            case "call":
                Call(Engine.FindAny(words[1]), words[2], words.Length > 3 ? words[3] : null);
                Engine.Frame();
                break;
            case "look":
                Look();
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    /// <summary>
    /// What a button does: the method on the object's scripts, its argument an object of that name
    /// (or its component of the parameter's type), else a number or text.
    /// </summary>
    static void Call(GameObject target, string method, string arg)
    {
        if (target == null)
        {
            Console.WriteLine("no such object");
            return;
        }
        object[] args = new object[0];
        if (arg != null)
        {
            // The parameter type comes from the first one-parameter method of that name found on
            // the object's MonoBehaviours, public or not. When no such method is found, the
            // argument stays text.
            var parameter = target.GetComponents<MonoBehaviour>()
                .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == 1)?.GetParameters()[0].ParameterType ?? typeof(string);
            GameObject named = Engine.FindAny(arg);
            // GameObject and Component parameters receive the object named by the argument. Other
            // types are converted with the invariant culture, so 1.5 reads as one and a half
            // whatever the machine's locale is.
            if (parameter == typeof(GameObject)) args = new object[] { named };
            else if (typeof(Component).IsAssignableFrom(parameter)) args = new object[] { named.GetComponent(parameter) };
            else args = new[] { Convert.ChangeType(arg, parameter, System.Globalization.CultureInfo.InvariantCulture) };
        }
        if (!Engine.Invoke(target, method, args)) Console.WriteLine("no method " + method + " on " + target.name);
    }

    static void Look()
    {
        var frontEnd = Engine.FindAny("Game Manager").GetComponent<FrontEndManager>();
        // Lists only the panels active in the hierarchy, then every enabled label that has text,
        // with line breaks shown as " / ".
        Console.WriteLine("panels: " + string.Join(", ", frontEnd.panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
        foreach (TextMeshProUGUI label in UnityEngine.Object.FindObjectsOfType(typeof(TextMeshProUGUI)))
            if (label.enabled && label.text.Length > 0) Console.WriteLine("  " + label.name + ": " + label.text.Replace("\n", " / "));
    }
}
