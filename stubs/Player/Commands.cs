// Stands in for the engine's player: the typed commands a user gives instead of a screen, a mouse
// and an eye tracker (README lists them).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using Tobii.StreamEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Run(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        try
        {
            switch (w[0])
            {
                case "wait":
                    // Steps the frames at once, 60 per second of game time, so wait 0.5 runs 30
                    // frames, instead of letting real time pass as the engine's player does.
                    for (int n = (int)Math.Round(F(w[1]) * 60); n > 0 && !EngineHost.QuitRequested; n--) EngineHost.Step();
                    break;
                case "show": Console.Write(Show()); break;
                case "call": Call(w[1], w.Skip(2).ToArray()); break;
                case "set": Set(w[1], string.Join(" ", w.Skip(2))); break;
                case "click": Click(string.Join(" ", w.Skip(1))); break;
                case "key": EngineHost.PressKey(Enum.Parse<KeyCode>(w[1], true)); EngineHost.Step(); break;
                case "mouse": EngineHost.MousePosition = new Vector3(F(w[1]), F(w[2]), 0); break;
                case "gaze":
                    if (w[1] == "off") SimulatedDevice.SetGazeOff();
                    else if (w.Length >= 5) SimulatedDevice.SetGaze(F(w[1]), F(w[2]), F(w[3]), F(w[4]));
                    else SimulatedDevice.SetGaze(F(w[1]), F(w[2]));
                    break;
                case "head": SimulatedDevice.SetHead(F(w[1]), F(w[2]), F(w[3])); break;
                case "tracker": SimulatedDevice.SetPluggedIn(w[1] == "on"); break;
                case "scene": SceneManager.LoadScene(w[1]); EngineHost.Step(); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("unknown command: " + w[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
        {
            Console.WriteLine("command failed: " + line + ": " + e.Message);
        }
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // The scene's component of that type, found as the engine finds it.
    static Component Find(string typeName)
    {
        Type type = typeof(GameSystem).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
        return (Component)UnityEngine.Object.FindObjectOfType(type) ?? throw new InvalidOperationException("no " + typeName + " in the scene");
    }

    static void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        Component component = Find(target.Substring(0, dot));
        MethodInfo method = component.GetType().GetMethods(AnyInstance | BindingFlags.Static)
            .First(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
        ParameterInfo[] ps = method.GetParameters();
        object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(method.IsStatic ? null : component, values);
    }

    static object Convert(string value, Type type) =>
        type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

    static void Set(string target, string value)
    {
        int dot = target.LastIndexOf('.');
        Component component = Find(target.Substring(0, dot));
        FieldInfo info = component.GetType().GetField(target.Substring(dot + 1), AnyInstance);
        object field = info.GetValue(component);
        if (field is TMP_InputField input)
        {
            input.ActivateInputField();
            input.text = value;
        }
        else if (field is Toggle toggle) toggle.isOn = value == "on" || value == "true" || value == "1";
        else if (field is TMP_Dropdown dropdown) dropdown.value = int.Parse(value);
        else if (field is string) info.SetValue(component, value);
        else throw new ArgumentException(target + " is not an input field, toggle, dropdown or text");
    }

    // "path #N" is the N-th of several objects at that path (rows of a list), in the order show prints them.
    static void Click(string path)
    {
        int hash = path.LastIndexOf(" #"), n = 1;
        if (hash > 0 && int.TryParse(path.Substring(hash + 2), out n)) path = path.Substring(0, hash);
        GameObject target = EngineHost.RootObjects().SelectMany(Walk).Where(g => g.activeInHierarchy && Path(g) == path).Skip(Math.Max(n, 1) - 1).FirstOrDefault()
            ?? throw new ArgumentException("nothing active at " + path);
        // Flips the toggle or fires onClick even when it is not interactable, whereas Unity's
        // Toggle and Button ignore a click then.
        if (target.TryGetComponent(out Toggle toggle)) toggle.isOn = !toggle.isOn;
        else if (!target.TryGetComponent(out Button button)) throw new ArgumentException(path + " is not a button or toggle");
        else button.onClick.Invoke();
    }

    static System.Collections.Generic.IEnumerable<GameObject> Walk(GameObject g)
    {
        yield return g;
        foreach (Transform child in g.transform)
            foreach (GameObject d in Walk(child.gameObject)) yield return d;
    }

    static string Path(GameObject g) => g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;

    // The screen: every active object as a path, with what it shows.
    public static string Show()
    {
        var text = new StringBuilder("-- " + SceneManager.GetActiveScene().name + "\n");
        if (Cursor.texture != null) text.Append("cursor: " + Cursor.texture.name + "\n");
        foreach (GameObject g in EngineHost.RootObjects().SelectMany(Walk).Where(g => g.activeInHierarchy))
        {
            text.Append(Path(g));
            foreach (Component c in g.GetComponents<Component>())
            {
                switch (c)
                {
                    case TMP_InputField f: text.Append(" [input \"" + f.text + "\"]"); break;
                    case Toggle t: text.Append(t.isOn ? " [x]" : " [ ]"); break;
                    case Button b: text.Append(" [button]"); break;
                    case TMP_Dropdown d: text.Append(" [dropdown " + string.Join("|", d.options.Select(o => o.text)) + " = " + d.value + "]"); break;
                    case TextMeshProUGUI t: if (!string.IsNullOrEmpty(t.text)) text.Append(" \"" + t.text.Replace("\n", "\\n") + "\""); break;
                    case Image i: if (i.color != Color.white) text.Append(" [colour " + i.color + "]"); break;
                    case Line2D.Line2DRenderer l: text.Append(" [line " + l.points.Count + " points]"); break;
                }
            }
            if (g.transform.localPosition != Vector3.zero) text.Append(" at " + g.transform.localPosition);
            if (g.transform.localEulerAngles != Vector3.zero) text.Append(" turned " + g.transform.localEulerAngles);
            text.Append('\n');
        }
        return text.ToString();
    }
}
