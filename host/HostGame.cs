// The start, as a class the tests drive in-process: registers the scenes and prefabs, loads "Boot" as Unity
// loads the first scene, and runs the typed commands (see Program.cs for the list).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class HostGame
{
    public static readonly List<string> Log = new List<string>();
    public static bool Echo;    // also write each line to the console

    public static void Start(string lang = "en", bool keepData = false, string scene = "Boot")
    {
        EngineDriver.Reset(keepData);
        ResetStatics();
        Log.Clear();
        EngineDriver.Output = line =>
        {
            Log.Add(line);
            if (Echo) Console.WriteLine(line);
        };
        EngineDriver.Language = lang == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;
        s_Pending.Clear();
        s_Touching.Clear();
        var physics = new GameObject("(physics)");
        physics.AddComponent<PhysicsStep>();
        Object.DontDestroyOnLoad(physics);              // first of all behaviours: its Update comes right after FixedUpdate
        EngineDriver.RegisterScene("Boot", BootWorld.Build);
        EngineDriver.RegisterScene("Title", TitleWorld.Build);
        EngineDriver.RegisterScene("Result", ResultUi.Build);
        EngineDriver.RegisterScene("Config", () => { });
        EngineDriver.RegisterScene("AutoStageCapture", () =>
        {
            Build.Go("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Build.Go("AutoStageCapture", null, typeof(AutoStageCapture));
            Build.Go("UserGemPoint", null);             // what the flag parts look up (FlagJump.Start)
        });
        UiPrefabs.Register();
        StagePrefabs.Register();
        EngineDriver.LoadScene(scene);
    }

    // A new process starts without what the game kept in static fields: its caches and lists are emptied,
    // its references to objects and its callbacks dropped (values and names it starts with stay).
    static void ResetStatics()
    {
        foreach (var type in typeof(TitleScene).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsLiteral || field.IsInitOnly) continue;
                var value = field.GetValue(null);
                if (value is System.Collections.IDictionary dictionary) dictionary.Clear();
                else if (value is System.Collections.IList list && !list.IsFixedSize) list.Clear();
                else if (value is Object || value is Delegate) field.SetValue(null, null);
            }
        }
    }

    // Runs one command; returns what was printed meanwhile.
    public static string Do(string command)
    {
        int from = Log.Count;
        try
        {
            Run(command.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception e)
        {
            Print("error: " + (e.InnerException ?? e).Message);
        }
        return string.Join("\n", Log.Skip(from));
    }

    static void Print(string line)
    {
        EngineDriver.Output(line);
    }

    static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static void Run(string[] words)
    {
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        switch (words[0])
        {
        case "wait":
            EngineDriver.Run(words.Length > 1 ? Num(words[1]) : 1f);
            break;
        case "click":
            var target = Find(words[1]);
            if (target != null && !EngineDriver.Click(target)) Print("click refused: " + words[1]);
            break;
        case "tap":
            EngineDriver.Tap(words.Length > 2 ? new Vector2(Num(words[1]), Num(words[2])) : new Vector2(Screen.width / 2f, Screen.height / 2f));
            var jump = GameObject.Find("/TitleScene/Canvas/JumpButton");
            if (jump != null) EngineDriver.Click(jump);
            break;
        case "key":
            EngineDriver.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
            break;
        case "collide":
        case "trigger":
            if (words.Length < 4 || !new[] { "enter", "stay", "exit" }.Contains(words[1]))
            {
                Print("usage: " + words[0] + " enter|stay|exit PATH_A PATH_B");
                break;
            }
            var one = Find(words[2]);
            var held = words[1] == "enter" ? null : s_Touching.Concat(s_Pending.Where(c => c.phase != "exit"))
                .FirstOrDefault(c => c.a == one && words[3] == "@" + c.b.tag && c.trigger == (words[0] == "trigger"));
            var other = held != null ? held.b : Find(words[3]);
            if (one != null && other != null) s_Pending.Add(new Contact { trigger = words[0] == "trigger", phase = words[1], a = one, b = other });
            break;
        case "dialog":
            if (!PlatformDialog.Press(words[1] == "ok")) Print("no dialog to press " + words[1]);
            break;
        case "online":
            EngineDriver.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            break;
        case "offline":
            EngineDriver.Reachability = NetworkReachability.NotReachable;
            break;
        case "show":
            var shown = FindAny(words[1]);
            if (shown != null) Show(shown.transform, "");
            break;
        case "unload":
            SceneManager.UnloadScene(words[1]);
            break;
        case "quit":
            break;
        default:
            Print("unknown command: " + words[0]);
            break;
        }
    }

    // Contacts stand in for the physics step: each is sent during the next frame, after FixedUpdate and before
    // Update, as Unity's physics does; from enter (or stay) until exit the pair stays touching (stay every frame)
    // while both are active with their colliders on; a collision ends (exit) once either collider is a trigger.
    class Contact
    {
        public bool trigger;
        public string phase;
        public GameObject a, b;
    }
    static readonly List<Contact> s_Pending = new List<Contact>();
    static readonly List<Contact> s_Touching = new List<Contact>();

    class PhysicsStep : MonoBehaviour
    {
        void Update()
        {
            StepContacts();
        }
    }

    static bool On(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        var col = go.GetComponent<Collider2D>();
        return col == null || col.enabled;
    }

    static bool IsTrigger(GameObject go)
    {
        var col = go.GetComponent<Collider2D>();
        return col != null && col.isTrigger;
    }

    static void Send(Contact c, string phase)
    {
        if (c.trigger) EngineDriver.Trigger(phase, c.a, c.b);
        else EngineDriver.Collide(phase, c.a, c.b);
    }

    static void StepContacts()
    {
        s_Touching.RemoveAll(c => !On(c.a) || !On(c.b));
        foreach (var c in s_Touching.Where(c => !c.trigger && (IsTrigger(c.a) || IsTrigger(c.b))).ToArray())
        {
            s_Touching.Remove(c);
            Send(c, "exit");
        }
        var fresh = new List<Contact>();
        foreach (var c in s_Pending.ToArray())
        {
            s_Touching.RemoveAll(t => t.trigger == c.trigger && t.a == c.a && t.b == c.b);
            if (!On(c.a) || !On(c.b)) continue;
            Send(c, c.phase);
            if (c.phase != "exit") fresh.Add(c);
        }
        s_Pending.Clear();
        foreach (var c in s_Touching.ToArray()) Send(c, "stay");
        s_Touching.AddRange(fresh);
    }

    // A GameObject.Find path, or @TAG: the active object of that tag nearest the player (e.g. @Bar, @Damage).
    public static GameObject Find(string path)
    {
        GameObject found;
        if (path.StartsWith("@"))
        {
            var player = GameObject.Find("Player");
            float x = player != null ? player.transform.position.x : 0f;
            found = GameObject.FindGameObjectsWithTag(path.Substring(1)).Where(o => o.activeInHierarchy)
                .OrderBy(o => Mathf.Abs(o.transform.position.x - x)).FirstOrDefault();
            if (found != null) Print(path + " = " + PathOf(found.transform));
        }
        else if (path.Contains('#'))
        {
            // NAME#N: the Nth (from 0) of the children so named, e.g. .../Content/shopitem(Clone)#4/scaler/image
            int hash = path.IndexOf('#'), slash = path.LastIndexOf('/', hash), end = path.IndexOf('/', hash);
            var parent = GameObject.Find(path.Substring(0, slash));
            string name = path.Substring(slash + 1, hash - slash - 1);
            int n = int.Parse(path.Substring(hash + 1, (end < 0 ? path.Length : end) - hash - 1));
            var t = parent == null ? null : Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i)).Where(c => c.name == name).ElementAtOrDefault(n);
            if (t != null && end >= 0) t = t.Find(path.Substring(end + 1));
            found = t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
        else
        {
            found = GameObject.Find(path);
        }
        if (found == null) Print("not found: " + path);
        return found;
    }

    // Like Find, but the end of the path may be hidden (what Transform.Find reaches under an active object).
    static GameObject FindAny(string path)
    {
        var parts = path.Split('/');
        for (int i = parts.Length - 1; i > (path.StartsWith("/") ? 1 : 0) && !path.StartsWith("@"); i--)
        {
            var head = GameObject.Find(string.Join("/", parts, 0, i));
            var hit = head != null ? head.transform.Find(string.Join("/", parts, i, parts.Length - i)) : null;
            if (hit != null) return hit.gameObject;
        }
        return Find(path);
    }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
    }

    // The subtree as the player would see it: names, hidden parts, texts, pictures, numbers shown.
    static void Show(Transform t, string indent)
    {
        var go = t.gameObject;
        var line = indent + go.name + (go.activeSelf ? "" : " (inactive)");
        var text = go.GetComponent<Text>();
        if (text != null) line += " text=\"" + text.text.Replace("\n", "\\n") + "\"";
        var image = go.GetComponent<Image>();
        if (image != null && image.sprite != null) line += " image=" + image.sprite.name;
        var sr = go.GetComponent<SpriteRenderer>();
        if (sr != null && sr.sprite != null) line += " sprite=" + sr.sprite.name;
        var button = go.GetComponent<Button>();
        if (button != null && !button.interactable) line += " (not interactable)";
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null) line += " isOn=" + toggle.isOn;
        string number = Shown(go);
        if (number != null) line += " shows " + number;
        Print(line);
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), indent + "  ");
    }

    // The number a digit display (NumImgCtrl, DispNumMgr and its kinds, GemCounter) shows: its visible digits, left to right.
    public static string Shown(GameObject go)
    {
        IEnumerable<GameObject> digits;
        var num = go.GetComponent<NumImgCtrl>();
        if (num != null) digits = num.m_NumObjects;
        else if (go.GetComponent<DispNumMgr>() != null || go.GetComponent<GemCounter>() != null)
            digits = Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject);
        else return null;
        var s = "";
        foreach (var d in digits.Where(d => d.activeSelf).OrderBy(d => d.transform is RectTransform rt ? rt.anchoredPosition.x : d.transform.localPosition.x))
        {
            var name = d.GetComponent<Image>()?.sprite?.name ?? d.GetComponent<SpriteRenderer>()?.sprite?.name ?? d.GetComponent<Text>()?.text;
            s += string.IsNullOrEmpty(name) ? "?" : name.Substring(name.Length - 1);
        }
        return s;
    }
}
