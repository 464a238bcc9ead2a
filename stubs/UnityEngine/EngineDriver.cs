// Stand-in for what the Unity player does around the scripts: the host's handle to run frames, scenes, input and events.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineDriver
    {
        static string s_DataPath;
        static readonly List<string> s_TempDirs = new List<string>();

        public static Action<string> Output = Console.WriteLine;
        public static string PersistentDataPath { get; set; }
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        static EngineDriver()
        {
            Reset();
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                foreach (var d in s_TempDirs)
                    try { Directory.Delete(d, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            };
        }

        internal static void Print(string line) { Output?.Invoke(line); }

        public static string DataPath
        {
            get
            {
                if (s_DataPath != null) return s_DataPath;
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets"))) return s_DataPath = Path.Combine(d.FullName, "src", "Assets");
                return s_DataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            }
            set { s_DataPath = value; Resources.ClearCache(); }
        }

        public static void Reset() { Reset(false); }

        public static void Reset(bool keepPersistentData)
        {
            Engine.Clear();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Application.targetFrameRate = -1;
            Random.InitState(Environment.TickCount);
            Language = SystemLanguage.English;
            Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            if (keepPersistentData && PersistentDataPath != null) return;
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "journey-data-" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Directory.CreateDirectory(PersistentDataPath);
            s_TempDirs.Add(PersistentDataPath);
        }

        public static void RegisterScene(string name, Action build) { Engine.s_SceneBuilders[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { Resources.RegisterPrefab(path, build); }
        public static GameObject Prefab(string path) { return Resources.PrefabAsset(path); }
        public static void LoadScene(string name) { Engine.LoadSceneNow(name, SceneManagement.LoadSceneMode.Single); Engine.EndOfFrame(); }

        public static void Frame() { Engine.Frame(); }
        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / Time.Step);
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        public static void Key(KeyCode key) { Input.QueueKey(key); }
        public static void Tap(Vector2 screen) { Input.QueueTap(screen); }

        public static void Pause(bool paused) { Engine.BroadcastAll("OnApplicationPause", paused); Engine.EndOfFrame(); }

        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            var sel = (UI.Selectable)go.GetComponent<UI.Button>() ?? go.GetComponent<UI.Toggle>();
            if (sel == null || !sel.enabled || !sel.interactable) return false;
            UI.GraphicRaycaster ray = null;
            for (var t = go.transform; t != null && ray == null; t = t.parent)
                if (t.GetComponent<Canvas>() != null) ray = t.GetComponent<UI.GraphicRaycaster>();
            if (ray == null || !ray.enabled) return false;
            try
            {
                if (sel is UI.Button b) b.onClick.Invoke();
                else ((UI.Toggle)sel).isOn = !((UI.Toggle)sel).isOn;
            }
            catch (Exception e) { Engine.LogException(e, "click " + go.name); }
            Engine.EndOfFrame();
            return true;
        }

        public static void Collide(string phase, GameObject a, GameObject b)
        {
            string m = "OnCollision" + Phase(phase) + "2D";
            SendTo(a, m, new Collision2D(b));
            SendTo(b, m, new Collision2D(a));
            Engine.EndOfFrame();
        }

        public static void Trigger(string phase, GameObject a, GameObject b)
        {
            string m = "OnTrigger" + Phase(phase) + "2D";
            SendTo(a, m, b.GetComponent<Collider2D>());
            SendTo(b, m, a.GetComponent<Collider2D>());
            Engine.EndOfFrame();
        }

        static string Phase(string phase)
        {
            switch (phase.ToLowerInvariant())
            {
                case "enter": return "Enter";
                case "stay": return "Stay";
                case "exit": return "Exit";
                default: throw new ArgumentException("phase must be enter, stay or exit: " + phase);
            }
        }

        static void SendTo(GameObject go, string method, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>()) if (mb) Engine.Send(mb, method, arg);
        }
    }
}
