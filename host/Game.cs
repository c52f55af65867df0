using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Runs the player loop and turns typed commands into what a player's clicks, taps and keys do.
/// </summary>
public static class Game
{
    public const float Frame = 0.05f;

    /// <summary>
    /// Runs the game for that many seconds of game time, in frames of 50 ms of real time as a
    /// device's frames are: at a slowed time scale a frame advances less game time. While time
    /// stands still a frame counts its real length, so the wait ends.
    /// </summary>
    public static void Run(float seconds)
    {
        float elapsed = 0;
        do
        {
            Engine.RunFrame(Frame);
            elapsed += Time.deltaTime > 0 ? Time.deltaTime : Frame;
        }
        while (elapsed < seconds - Frame / 2);
    }

    /// <summary>Every live object, roots in the order they were made, each followed by its children.</summary>
    public static IEnumerable<GameObject> Hierarchy()
    {
        return Engine.objects.Where(go => go.transform.parent == null).ToList().SelectMany(Tree);
    }

    private static IEnumerable<GameObject> Tree(GameObject go)
    {
        return new[] { go }.Concat(go.transform.children.ToList().SelectMany(t => Tree(t.gameObject)));
    }

    /// <summary>The live components of a type on objects that are shown, in hierarchy order.</summary>
    public static List<Component> Active(Type type)
    {
        return Hierarchy().Where(go => go.activeInHierarchy).SelectMany(go => go.components)
            .Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToList();
    }

    public static string Path(GameObject go)
    {
        return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
    }

    private static (string name, int index) Indexed(string word)
    {
        int hash = word.LastIndexOf('#');
        return hash < 0 ? (word, 0) : (word.Substring(0, hash), int.Parse(word.Substring(hash + 1)));
    }

    /// <summary>Runs one command line; returns what went wrong, or null.</summary>
    public static string Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string error = null;
        switch (words[0])
        {
            case "wait":
                Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return null;
            case "press":
                (string name, int index) = Indexed(words[1]);
                List<Button> buttons = Active(typeof(Button)).Cast<Button>().Where(b => b.name == name).ToList();
                error = index >= buttons.Count ? "no shown button " + words[1] : buttons[index].Press() ? null : words[1] + " can't be clicked now";
                break;
            case "tap":
                Input.Tap(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            default:
                error = Call(words);
                break;
        }
        Engine.RunFrame(Frame);
        return error;
    }

    private static string Call(string[] words)
    {
        (string typeName, int index) = Indexed(words[0]);
        Type type = new[] { typeof(PlayerStats).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
        if (type == null || words.Length < 2)
        {
            return "unknown command " + words[0];
        }
        List<Component> targets = Active(type);
        if (index >= targets.Count)
        {
            return "no shown " + words[0];
        }
        Component target = targets[index];
        string[] args = words.Skip(2).ToArray();
        foreach (MethodInfo method in type.GetMethods().Where(m => m.Name == words[1]
            && m.GetParameters().Count(p => p.ParameterType != typeof(PointerEventData)) == args.Length))
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            List<Toggle> toggles = new List<Toggle>();
            bool parsed = true;
            for (int i = 0, a = 0; i < parameters.Length && parsed; i++)
            {
                parsed = parameters[i].ParameterType == typeof(PointerEventData)
                    ? (values[i] = new PointerEventData()) != null
                    : TryParse(args[a++], parameters[i].ParameterType, toggles, out values[i]);
            }
            if (parsed)
            {
                toggles.ForEach(t => t.isOn = !t.isOn);
                return Click(target, method, values);
            }
        }
        return "no method " + words[1] + " taking " + string.Join(" ", args);
    }

    private static bool TryParse(string text, Type type, List<Toggle> toggles, out object value)
    {
        value = null;
        if (type == typeof(string))
        {
            value = text;
        }
        else if (type == typeof(int) && int.TryParse(text, out int i))
        {
            value = i;
        }
        else if (type == typeof(float) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
        {
            value = f;
        }
        else if (type == typeof(bool) && bool.TryParse(text, out bool b))
        {
            value = b;
        }
        else if (type.IsEnum && Enum.TryParse(type, text, true, out object e) && Enum.IsDefined(type, e))
        {
            value = e;
        }
        else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            GameObject go = Hierarchy().FirstOrDefault(o => o.name == text);
            value = go == null || type == typeof(GameObject) ? go : go.components.FirstOrDefault(c => type.IsInstanceOfType(c));
            if (value is Toggle toggle)
            {
                toggles.Add(toggle);
            }
        }
        return value != null;
    }

    /// <summary>
    /// A method that a button in the scene is wired to is called by clicking that button, so a
    /// hidden or locked button refuses it as the player's click would be refused.
    /// </summary>
    private static string Click(Component target, MethodInfo method, object[] values)
    {
        object argument = values.Length == 1 ? values[0] : null;
        List<Button> wired = Hierarchy().Select(go => go.GetComponent<Button>()).Where(b => b != null && b.onClick.persistent
            .Any(call => ReferenceEquals(call.target, target) && call.method == method.Name && Equals(call.argument, argument))).ToList();
        if (wired.Count > 0)
        {
            return wired.Any(b => b.Press()) ? null : Path(wired[0].gameObject) + " can't be clicked now";
        }
        PointerEventData pointer = values.OfType<PointerEventData>().FirstOrDefault();
        if (method.Name == "OnPointerClick" && pointer != null)
        {
            (target as IPointerDownHandler)?.OnPointerDown(pointer);
            (target as IPointerUpHandler)?.OnPointerUp(pointer);
        }
        try
        {
            method.Invoke(target, values);
        }
        catch (TargetInvocationException e)
        {
            Engine.Report(e);
        }
        return null;
    }
}
