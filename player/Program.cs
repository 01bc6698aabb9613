// The host's part: loads the first scene of Assets/scenes.json, then reads one command a line
// from standard input and runs frames between commands as the engine would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Print numbers same-named siblings the same way, so a name#N read off show works as a PATH
    /// segment.
    /// </summary>
    const string Help = @"commands:
  frames N | wait SECONDS            run frames (30 a second)
  call PATH METHOD [ARG...]          invoke a method on the object's component that has it
  press X Y | move X Y | release X Y mouse button 0 at a screen point
  key NAME                           a key down for one frame (Escape, Return)
  show [PATH]                        print the object tree with active flags, toggles, texts and screen points
  set PATH TEXT                      type into an input field
  scene NAME                         load a scene
PATH: a/b/c from a root; name#N is the N-th child named name (clones all are X(Clone))";

    public static int Main(string[] args)
    {
        // Invariant culture keeps "0.5" a valid float, and keeps the 0.## output using a dot, on
        // machines whose locale uses a comma.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Engine.BuildScene(Engine.SceneNames[0]);
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // These lines are skipped without an echo, so command files can carry # comments.
            if (line == "" || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            // A failing command prints its error and the loop goes on. Exceptions from a method
            // run by Call arrive as TargetInvocationException, so the inner one is printed.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e)); }
        }
        Engine.Quit();
        return 0;
    }

    static void Run(string line)
    {
        // Splits on any whitespace and drops empty entries. Blank lines never get here, so w[0]
        // exists; a missing argument throws and Main prints it.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w[0] == "call" || w[0] == "set") Engine.StartPending();
        switch (w[0])
        {
            case "frames": Engine.RunFrames(int.Parse(w[1])); break;
            // Seconds round up to whole frames: at 30 a second, wait 0.51 is 15.3, so 16 frames
            // run.
            case "wait": Engine.RunFrames((int)Math.Ceiling(float.Parse(w[1]) / Engine.FrameTime)); break;
            // Each input command runs one frame so its effect is processed before the next
            // command.
            case "press": Input.Press(Point(w)); Engine.Frame(); break;
            case "move": Input.Move(Point(w)); Engine.Frame(); break;
            case "release": Input.Release(Point(w)); Engine.Frame(); break;
            case "key": Input.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); Engine.Frame(); break;
            case "scene": SceneManager.LoadScene(w[1]); Engine.Frame(); break;
            case "show": Show(w.Length > 1 ? Find(w[1]).transform : null); break;
            case "set":
            {
                GameObject go = Find(w[1]);
                string text = string.Join(" ", w.Skip(2));
                // An InputField is preferred, then the first Text; with neither, the command
                // fails. Runs of spaces in TEXT arrive as one space.
                InputField input = go.GetComponents<InputField>().FirstOrDefault();
                if (input != null) input.text = text;
                else (go.GetComponents<Text>().FirstOrDefault() ?? throw new Exception(w[1] + " has no input")).text = text;
                Engine.Frame();
                break;
            }
            case "call": Call(Find(w[1]), w[2], w.Skip(3).ToArray()); Engine.Frame(); break;
            case "help": Console.WriteLine(Help); break;
            default: Console.WriteLine("unknown command; " + Help); break;
        }
    }

    static Vector3 Point(string[] w) => new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0);

    static GameObject Find(string path) => Engine.Lookup(path) ?? throw new Exception("no object " + path);

    static void Call(GameObject go, string method, string[] args)
    {
        // Components are tried in order, and the first one having any method of that name is used,
        // even if a later one matches better.
        foreach (Component c in go.GetComponents<Component>())
        {
            // The overload whose parameter count is nearest the word count wins: with Move(float)
            // and Move(float, float) and two words, the second is chosen.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == method).OrderBy(x => Math.Abs(x.GetParameters().Length - args.Length)).FirstOrDefault();
            if (m == null) continue;
            ParameterInfo[] ps = m.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                // A last string parameter takes all remaining words joined: Say(int n, string s)
                // with 3 hello world gets n = 3, s = "hello world". With no words left it gets "",
                // not its default.
                string a = i == ps.Length - 1 && ps[i].ParameterType == typeof(string) ? string.Join(" ", args.Skip(i))
                         : i < args.Length ? args[i] : null;
                values[i] = a == null ? (ps[i].HasDefaultValue ? ps[i].DefaultValue : null) : Parse(ps[i].ParameterType, a);
            }
            object ret = m.Invoke(c, values);
            // An IEnumerator result is started as a coroutine on its component.
            if (ret is System.Collections.IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            return;
        }
        throw new Exception(Engine.PathOf(go) + " has no method " + method);
    }

    static object Parse(Type t, string a)
    {
        if (t == typeof(string)) return a;
        if (t == typeof(int)) return int.Parse(a);
        if (t == typeof(float)) return float.Parse(a);
        if (t == typeof(bool)) return bool.Parse(a);
        if (t.IsEnum) return Enum.Parse(t, a);
        // "3,4" becomes (3, 4, 0). An event-data parameter gets a PointerEventData whose position
        // and pressPosition are both that point.
        if (t == typeof(Vector2) || t == typeof(Vector3) || typeof(BaseEventData).IsAssignableFrom(t))
        {
            float[] n = a.Split(',').Select(float.Parse).ToArray();
            Vector3 v = new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (t == typeof(Vector2)) return (Vector2)v;
            if (t == typeof(Vector3)) return v;
            return new PointerEventData { position = v, pressPosition = v };
        }
        if (t == typeof(GameObject)) return Find(a);
        // Uses the first component on that object that is an instance of the parameter type.
        if (typeof(Component).IsAssignableFrom(t)) return Find(a).GetComponents<Component>().FirstOrDefault(t.IsInstanceOfType) ?? throw new Exception(a + " has no " + t.Name);
        throw new Exception("cannot pass a " + t.Name);
    }

    static void Show(Transform root)
    {
        if (root != null) { Print(root, 0); return; }
        foreach (GameObject go in Engine.Roots.ToArray()) Print(go.transform, 0);
    }

    static void Print(Transform t, int depth)
    {
        GameObject go = t.gameObject;
        string scripts = string.Join(",", go.GetComponents<MonoBehaviour>().Select(m => m.GetType().Name).Where(n => n != "Text" && n != "Image"));
        string text = go.GetComponents<InputField>().Select(i => i.text).Concat(go.GetComponents<Text>().Select(x => x.text))
            .Concat(go.GetComponents<TextMesh>().Select(x => x.text)).FirstOrDefault();
        // Clones sharing a name are numbered as PATH takes them: name#N.
        var same = t.parent == null ? new List<Transform> { t } : t.parent.Cast<Transform>().Where(c => c.gameObject.name == go.name).ToList();
        // This is the 1-based position among same-named siblings, shown only when there are two or
        // more; roots are never numbered.
        string nth = same.Count > 1 ? "#" + (same.IndexOf(t) + 1) : "";
        // Two spaces per depth, then name, #N, [off], [on] for a Toggle that is on, {scripts}, the
        // text with newlines as \n, and @x,y unless the world position is the origin.
        Console.WriteLine(new string(' ', depth * 2) + go.name + nth + (go.activeSelf ? "" : " [off]") + (go.GetComponents<Toggle>().Any(x => x.isOn) ? " [on]" : "")
                          + (scripts == "" ? "" : " {" + scripts + "}") + (text == null ? "" : " \"" + text.Replace("\n", "\\n") + "\"")
                          + (t.position == Vector3.zero ? "" : $" @{t.position.x:0.##},{t.position.y:0.##}"));
        foreach (Transform c in t) Print(c, depth + 1);
    }
}
