// The host's part: what a player does on the phone's screen, typed as commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const string Help = "Commands: show | click PATH METHOD [ARG] | type PATH TEXT | scroll PATH VALUE | key escape | wait SECONDS | quit";

    /// <summary>Runs one command and returns what it prints; "wait" and "quit" are the loop's.</summary>
    public static string Execute(string line)
    {
        // The command is split from the rest once, and the rest into at most three parts, so a
        // click ARG keeps its spaces: "click A/B Go x y" gives rest = [A/B, Go, x y].
        string[] words = line.Trim().Split(' ', 2);
        string[] rest = words.Length > 1 ? words[1].Split(' ', 3) : new string[0];
        try
        {
            // An empty line, "wait", "quit" and any unknown word all reach default and return
            // Help, so the loop must handle wait and quit before calling here.
            switch (words[0])
            {
                case "show":
                    return string.Join("\n", Show());
                case "click":
                    Click(rest[0], rest[1], rest.Length > 2 ? rest[2] : null);
                    return null;
                case "type":
                    // TEXT comes from the raw remainder, not rest[1], so it keeps all its spaces:
                    // "type A/Name Ann Lee" sets "Ann Lee", where rest[1] would be "Ann".
                    Find(rest[0]).GetComponent<InputField>().text = words[1].Split(' ', 2)[1];
                    return null;
                case "scroll":
                    Find(rest[0]).GetComponent<ScrollRect>().verticalNormalizedPosition = float.Parse(rest[1], CultureInfo.InvariantCulture);
                    return null;
                // Any other key, or no key, falls through to default.
                case "key" when rest.Length > 0 && rest[0] == "escape":
                    Input.Press(KeyCode.Escape);
                    return null;
                default:
                    return Help;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is NullReferenceException || e is FormatException || e is ArgumentException)
        {
            // The usage line follows every error, so the caller always gets it back.
            return "error: " + e.Message + "\n" + Help;
        }
    }

    /// <summary>A PATH is the names from the root joined by '/'; NAME#N is the Nth of same-named siblings.</summary>
    public static GameObject Find(string path)
    {
        // The walk starts at the scene's root objects and narrows one level per path part.
        // Inactive objects are found too, though Show does not list them.
        IEnumerable<Transform> level = PlayerLoop.Roots;
        Transform found = null;
        foreach (string part in path.Split('/'))
        {
            int hash = part.LastIndexOf('#');
            // Only a '#' after the first character counts, so "#x" is a plain name. "Row#2" gives
            // name Row and nth 2, hence ElementAtOrDefault(1). A count of 0 or one beyond the
            // siblings gives null and the error below, and a non-number after '#' throws
            // FormatException.
            int nth = hash > 0 ? int.Parse(part.Substring(hash + 1)) : 1;
            string name = hash > 0 ? part.Substring(0, hash) : part;
            found = level.Where(t => t.gameObject.name == name).ElementAtOrDefault(nth - 1);
            if (found == null)
                throw new ArgumentException("no object " + path);
            level = Children(found);
        }
        return found.gameObject;
    }

    /// <summary>Each active object, by its path, with its text, input text, picture, or button off.</summary>
    public static List<string> Show()
    {
        List<string> lines = new List<string>();
        Walk(PlayerLoop.Roots, string.Empty, lines);
        return lines;
    }

    /// <summary>Calls METHOD on a component of the object, or on the object itself, as a wired button would.</summary>
    public static void Click(string path, string method, string arg)
    {
        GameObject target = Find(path);
        // Components are tried in their order on the object, with the object itself last. Only the
        // first holder that has a public method of that name is called, and the method must take
        // no parameter without ARG or one parameter with it.
        foreach (object holder in target.GetComponents<Component>().Cast<object>().Append(target))
        {
            MethodInfo call = holder.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
            if (call == null)
                continue;
            // The single ARG is converted to the parameter's type, so a method taking an int gets
            // "3" as 3.
            object[] args = arg == null ? new object[0] : new[] { Argument(arg, call.GetParameters()[0].ParameterType) };
            try
            {
                call.Invoke(holder, args);
            }
            catch (TargetInvocationException e)
            {
                // An exception inside the called method is printed to the error stream, and the
                // command still counts as done.
                Console.Error.WriteLine(e.InnerException);
            }
            return;
        }
        throw new ArgumentException("no method " + method + " on " + path);
    }

    static object Argument(string arg, Type type)
    {
        if (type == typeof(GameObject))
            return Find(arg);
        // The invariant culture makes "0.5" parse the same way on any machine.
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static void Walk(IEnumerable<Transform> level, string prefix, List<string> lines)
    {
        Dictionary<string, int> seen = new Dictionary<string, int>();
        // ToList takes a snapshot of the level before recursing into it.
        foreach (Transform transform in level.ToList())
        {
            GameObject obj = transform.gameObject;
            // The count is updated before the active check, so inactive siblings still take a
            // number. That way the #N printed here matches what Find counts.
            seen[obj.name] = seen.TryGetValue(obj.name, out int count) ? count + 1 : 1;
            if (!obj.activeSelf)
                continue;
            // The first object of a name has no suffix, and the second becomes NAME#2.
            string path = prefix + obj.name + (seen[obj.name] > 1 ? "#" + seen[obj.name] : string.Empty);
            lines.Add(path + Describe(obj));
            Walk(Children(transform), path + "/", lines);
        }
    }

    static string Describe(GameObject obj)
    {
        string shown = string.Empty;
        Text text = obj.GetComponent<Text>();
        if (text != null)
            shown += " \"" + text.text.Replace("\n", "\\n") + "\"";
        InputField input = obj.GetComponent<InputField>();
        if (input != null)
            shown += " input \"" + input.text + "\"";
        RawImage image = obj.GetComponent<RawImage>();
        if (image != null)
            shown += " picture " + (image.texture != null ? image.texture.name : "none");
        Button button = obj.GetComponent<Button>();
        if (button != null && !button.interactable)
            shown += " (off)";
        return shown;
    }

    public static IEnumerable<Transform> Children(Transform transform)
    {
        // Children come in sibling order, which is the order that Find and Walk number them by.
        return Enumerable.Range(0, transform.childCount).Select(transform.GetChild);
    }
}
