// Stand-in for Unity's native player loop: object registry, lifecycle messages, coroutines, destroy, instantiate, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string m_Name;
        internal bool m_Loaded = true;
        internal int m_Handle;
    }

    internal interface ITick { void Tick(float dt); }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> s_Tickers = new List<Component>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static readonly List<KeyValuePair<double, Object>> s_TimedDestroy = new List<KeyValuePair<double, Object>>();
        internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
        internal static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
        internal static readonly List<KeyValuePair<string, SceneManagement.LoadSceneMode>> s_PendingLoads = new List<KeyValuePair<string, SceneManagement.LoadSceneMode>>();
        internal static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        internal static SceneData s_ActiveScene, s_TargetScene, s_DontDestroy;
        internal static int s_Defer, s_Asset, s_SceneHandle;
        static double s_FixedAcc;
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        static Engine() { Clear(); }

        internal static List<GameObject> Objects() { return s_Objects.FindAll(g => !g.m_Destroyed); }

        internal static void Clear()
        {
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear(); s_Behaviours.Clear(); Camera.s_Enabled.Clear(); s_Tickers.Clear(); s_Coroutines.Clear(); s_PendingDestroy.Clear();
            s_TimedDestroy.Clear(); s_Scenes.Clear(); s_Ops.Clear(); s_PendingLoads.Clear(); s_SceneBuilders.Clear();
            s_Defer = s_Asset = 0; s_FixedAcc = 0; s_TargetScene = null;
            s_DontDestroy = new SceneData { m_Name = "DontDestroyOnLoad", m_Handle = ++s_SceneHandle };
            s_ActiveScene = new SceneData { m_Name = "", m_Handle = ++s_SceneHandle };
            s_Scenes.Add(s_ActiveScene);
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; break; }
            s_Methods[key] = m;
            return m;
        }

        internal static bool Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator ie) StartCoroutine(mb, ie);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException, mb.GetType().Name + "." + name); }
            catch (ArgumentException e) { LogException(e, mb.GetType().Name + "." + name); }
            return true;
        }

        internal static void LogException(Exception e, string where)
        {
            var sb = new System.Text.StringBuilder(e.GetType().Name + ": " + e.Message);
            int n = 0;
            foreach (var f in new StackTrace(e, true).GetFrames() ?? new StackFrame[0])
            {
                var mm = f.GetMethod();
                if (mm == null || mm.DeclaringType == null || mm.DeclaringType.Assembly == typeof(Engine).Assembly) continue;
                if (mm.DeclaringType.Assembly == typeof(object).Assembly) continue;
                sb.Append("\n  at " + mm.DeclaringType.Name + "." + mm.Name);
                if (f.GetFileLineNumber() > 0) sb.Append(" (" + System.IO.Path.GetFileName(f.GetFileName()) + ":" + f.GetFileLineNumber() + ")");
                n++;
            }
            if (n == 0 && where != null) sb.Append("\n  at " + where);
            EngineDriver.Print(sb.ToString());
        }

        static void Broadcast(string name)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Started && mb.m_Enabled && FindMethod(mb.GetType(), name) != null && mb.m_GameObject.activeInHierarchy)
                    Send(mb, name);
        }

        internal static void BroadcastAll(string name, object arg)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && FindMethod(mb.GetType(), name) != null && mb.m_GameObject.activeInHierarchy)
                    Send(mb, name, arg);
        }

        static void RunStarts()
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Started && mb.m_OnEnabled && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
        }

        // ---- frame ----
        internal static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            ProcessOps();
            RunStarts();
            s_FixedAcc = Math.Min(s_FixedAcc + Time.s_Delta, 0.3333);
            while (s_FixedAcc >= Time.s_FixedDelta - 1e-9)
            {
                s_FixedAcc -= Time.s_FixedDelta;
                Time.s_InFixed = true;
                Broadcast("FixedUpdate");
                Time.s_InFixed = false;
            }
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            foreach (var t in s_Tickers.ToArray())
                if (!t.m_Destroyed && (!(t is Behaviour b) || b.m_Enabled) && t.m_GameObject.activeInHierarchy) ((ITick)t).Tick((float)Time.s_Delta);
            for (int i = 0; i < s_TimedDestroy.Count; i++)
                if (s_TimedDestroy[i].Key <= Time.s_Time) { Destroy(s_TimedDestroy[i].Value, 0); s_TimedDestroy.RemoveAt(i--); }
            Broadcast("LateUpdate");
            RunCoroutines(true);
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            FlushDestroys();
            while (s_PendingLoads.Count > 0)
            {
                var l = s_PendingLoads[0];
                s_PendingLoads.RemoveAt(0);
                LoadSceneNow(l.Key, l.Value);
                FlushDestroys();
            }
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Tickers.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void FlushDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                var o = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // ---- creation and lifecycle ----
        internal static void InitGameObject(GameObject go, Type transformType, bool register)
        {
            go.m_IsAsset = s_Asset > 0;
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Add(t);
            if (!go.m_IsAsset && register) { go.m_Scene = s_TargetScene ?? s_ActiveScene; s_Objects.Add(go); }
        }

        static void Register(Component c)
        {
            if (c.m_GameObject.m_IsAsset) return;
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (c is ITick) s_Tickers.Add(c);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            // A destroyed GameObject or a null type gives null here with no exception, unlike
            // Unity, which throws MissingReferenceException when AddComponent is called on a
            // destroyed GameObject.
            if (go.m_Destroyed || type == null) return null;
            if (type == typeof(Transform)) return null;
            if (type == typeof(RectTransform))
            {
                if (!(go.m_Transform is RectTransform)) ReplaceTransform(go);
                return go.m_Transform;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1 })
                    if (rt != null && go.GetComponent(rt) == null) AddComponent(go, rt);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            InitSerialized(c, 0);
            go.m_Components.Add(c);
            Register(c);
            if (!go.m_IsAsset && s_Defer == 0 && go.activeInHierarchy) EnableComponent(c);
            return c;
        }

        static void ReplaceTransform(GameObject go)
        {
            var old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale, m_Parent = old.m_Parent };
            rt.m_Children.AddRange(old.m_Children);
            foreach (var c in rt.m_Children) c.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
        }

        static void EnableComponent(Component c)
        {
            var go = c.m_GameObject;
            if (c.m_Destroyed || !go.activeInHierarchy) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); }
                if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && go.activeInHierarchy) { mb.m_OnEnabled = true; Send(mb, "OnEnable"); }
            }
            else if (!c.m_EngineOn && (!(c is Behaviour b) || b.m_Enabled)) { c.m_EngineOn = true; c.EngineEnable(); }
        }

        static void DisableComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
            }
            else if (c.m_EngineOn) { c.m_EngineOn = false; c.EngineDisable(); }
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) { if (!go.activeInHierarchy) return; EnableComponent(c); }
            foreach (var ch in go.m_Transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (ch.m_GameObject.m_ActiveSelf) Activate(ch.m_GameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) DisableComponent(c);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsAsset) return;
            if (!nowActive) Deactivate(go);
            else if (s_Defer == 0) Activate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var go = b.m_GameObject;
            if (go == null || go.m_IsAsset || b.m_Destroyed || !go.activeInHierarchy) return;
            if (b is MonoBehaviour mb)
            {
                if (!mb.m_Awoken) return;
                if (mb.m_Enabled && !mb.m_OnEnabled) { mb.m_OnEnabled = true; Send(mb, "OnEnable"); }
                else if (!mb.m_Enabled && mb.m_OnEnabled) { mb.m_OnEnabled = false; Send(mb, "OnDisable"); }
            }
            else if (b.m_Enabled) EnableComponent(b);
            else DisableComponent(b);
        }

        internal static void ActivatePending()
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray()) { if (!go.activeInHierarchy) break; EnableComponent(c); }
            }
        }

        internal static void SetParent(Transform t, Transform p, bool worldStays)
        {
            if ((object)p == (object)t.m_Parent) return;
            if (p != null && p.IsChildOf(t)) { Debug.LogError("Cannot set the parent of " + t.name + " to one of its children."); return; }
            var go = t.m_GameObject;
            bool was = go.activeInHierarchy;
            Vector3 wp = t.position, ws = t.lossyScale;
            Quaternion wr = t.rotation;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            t.m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(t);
                if (!go.m_IsAsset && !p.m_GameObject.m_IsAsset) SetScene(go, p.m_GameObject.m_Scene);
            }
            if (worldStays)
            {
                t.position = wp;
                t.rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                t.m_LocalScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            if (was != go.activeInHierarchy) ActiveChanged(go, !was);
        }

        static void SetScene(GameObject go, SceneData s)
        {
            go.m_Scene = s;
            foreach (var c in go.m_Transform.m_Children) SetScene(c.m_GameObject, s);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.m_IsAsset) return;
            if (go.m_Transform.m_Parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            SetScene(go, s_DontDestroy);
        }

        // ---- destroy ----
        static bool IsAsset(Object o) { return (o as GameObject)?.m_IsAsset ?? (o as Component)?.m_GameObject?.m_IsAsset ?? false; }

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (IsAsset(obj)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (t > 0) s_TimedDestroy.Add(new KeyValuePair<double, Object>(Time.s_Time + t, obj));
            else if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void DestroyImmediate(Object obj, bool allowAssets)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (IsAsset(obj) && !allowAssets) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                if (c.m_GameObject.activeInHierarchy) DisableComponent(c);
                if (c is MonoBehaviour mb && mb.m_Awoken) Send(mb, "OnDestroy");
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) { StopCoroutines(mb); if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy"); }
            }
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src == null) { var o = original.CloneShallow(); o.name = original.name + "(Clone)"; return o; }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var order = new List<GameObject>();
            var root = CloneTree(src, null, map, order);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component sc) { CopyFields(sc, kv.Value, map); InitSerialized(kv.Value, 0); }
            root.name = src.name + "(Clone)";
            var rt = root.m_Transform;
            Vector3 wp = src.m_Transform.position;
            Quaternion wr = src.m_Transform.rotation;
            bool asset = s_Asset > 0 || (parent != null && parent.m_GameObject.m_IsAsset);
            var scene = parent != null ? parent.m_GameObject.m_Scene : (s_TargetScene ?? s_ActiveScene);
            foreach (var go in order)
            {
                go.m_IsAsset = asset;
                if (asset) continue;
                go.m_Scene = scene;
                s_Objects.Add(go);
                foreach (var c in go.m_Components) Register(c);
            }
            if (parent != null) { rt.m_Parent = parent; parent.m_Children.Add(rt); }
            if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
            else if (parent == null || worldStays) { rt.position = wp; rt.rotation = wr; }
            if (!asset && s_Defer == 0 && root.activeInHierarchy) Activate(root);
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> order)
        {
            var go = new GameObject(src.name, src.m_Transform.GetType(), false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            order.Add(go);
            foreach (var c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                var nc = c is Transform ? go.m_Transform : (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                if (!(c is Transform)) go.m_Components.Add(nc);
                map[c] = nc;
            }
            if (parent != null) { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
            foreach (var ch in src.m_Transform.m_Children) CloneTree(ch.m_GameObject, go.m_Transform, map, order);
            return go;
        }

        static FieldInfo[] SerializedFields(Type t)
        {
            if (s_Fields.TryGetValue(t, out var a)) return a;
            var l = new List<FieldInfo>();
            bool stub = t.Assembly == typeof(Engine).Assembly;
            foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsNotSerialized && !f.IsInitOnly && (stub || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                    l.Add(f);
            return s_Fields[t] = l.ToArray();
        }

        static bool Serializable(Type ft)
        {
            if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || typeof(Events.UnityEventBase).IsAssignableFrom(ft)) return true;
            if (typeof(Delegate).IsAssignableFrom(ft) || ft.IsPointer) return false;
            if (ft.IsArray) return ft.GetArrayRank() == 1 && Serializable(ft.GetElementType());
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(ft.GetGenericArguments()[0]);
            if (ft.Assembly == typeof(object).Assembly) return false;
            if (ft.Assembly == typeof(Engine).Assembly) return ft.IsValueType;
            return ft.IsSerializable && !ft.IsGenericType;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in SerializedFields(t)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        // Unity's serializer never leaves a serialized field null: "" strings, empty lists/arrays, new [Serializable] objects
        static void InitSerialized(object o, int depth)
        {
            if (depth > 7) return;
            for (var t = o.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in SerializedFields(t))
                {
                    var ft = f.FieldType;
                    if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || f.GetValue(o) != null) continue;
                    object v;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsAbstract || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
                    else { v = Activator.CreateInstance(ft, true); if (!(v is IList)) InitSerialized(v, depth + 1); }
                    f.SetValue(o, v);
                }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            var vt = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (vt.IsPrimitive || vt.IsEnum || v is string || depth > 8) return v;
            if (v is Events.UnityEventBase e) return e.CloneFor(map);
            if (v is Array a)
            {
                var na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && vt.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var x in list) nl.Add(CopyValue(x, map, depth + 1));
                return nl;
            }
            if (vt.IsValueType && vt.Assembly == typeof(Engine).Assembly) return v;
            var copy = vt.IsValueType || vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(vt) : Activator.CreateInstance(vt, true);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        internal static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var p in d.GetInvocationList())
            {
                var target = p.Target;
                object nt = null;
                if (target != null && map.TryGetValue(target, out var mapped)) nt = mapped;
                else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                {
                    nt = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
                    foreach (var f in nt.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (f.GetValue(nt) is object fv && map.TryGetValue(fv, out var fm)) f.SetValue(nt, fm);
                }
                result = Delegate.Combine(result, nt == null ? p : Delegate.CreateDelegate(p.GetType(), nt, p.Method));
            }
            return result;
        }

        // ---- find ----
        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.Split('/');
            bool rooted = name[0] == '/';
            int first = rooted ? 1 : 0;
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.name != parts[first] || (rooted && go.m_Transform.m_Parent != null)) continue;
                var hit = FindPath(go.m_Transform, parts, first + 1);
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject FindPath(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t.m_GameObject.activeInHierarchy ? t.m_GameObject : null;
            foreach (var c in t.m_Children)
                if (c.name == parts[i] && c.m_GameObject.m_ActiveSelf)
                {
                    var hit = FindPath(c, parts, i + 1);
                    if (hit != null) return hit;
                }
            return null;
        }

        internal static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> l, bool firstOnly)
        {
            if (includeInactive || go.activeInHierarchy) go.Collect(type, l);
            if (firstOnly && l.Count > 0) return;
            foreach (var c in go.m_Transform.m_Children)
            {
                CollectInChildren(c.m_GameObject, type, includeInactive, l, firstOnly);
                if (firstOnly && l.Count > 0) return;
            }
        }

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            var l = new List<Object>();
            var cl = new List<Component>();
            foreach (var go in s_Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) l.Add(go);
                else { cl.Clear(); go.Collect(type, cl); l.AddRange(cl); }
                if (firstOnly && l.Count > 0) break;
            }
            return l;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = mb, m_Routine = routine };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            object cur;
            try
            {
                if (!c.m_Routine.MoveNext()) { Finish(c); return; }
                cur = c.m_Routine.Current;
            }
            catch (Exception e) { LogException(e, c.m_Owner.GetType().Name + " coroutine"); Finish(c); return; }
            if (c.m_Done) return;
            c.m_Wait = cur;
            c.m_Frame = Time.s_Frame;
            if (cur is WaitForSeconds w) c.m_Until = Time.s_Time + w.m_Seconds;
            else if (cur is IEnumerator ie)
            {
                var child = StartCoroutine(c.m_Owner, ie);
                if (child == null || child.m_Done) c.m_Wait = null;
                else { child.m_Waiter = c; c.m_Wait = child; }
            }
            else if (cur is Coroutine k)
            {
                if (k.m_Done) c.m_Wait = null;
                else k.m_Waiter = c;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            var w = c.m_Waiter;
            if (w != null && !w.m_Done && w.m_Wait == c) Step(w);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || (c.m_Wait is WaitForEndOfFrame) != endOfFrame) continue;
                bool ready;
                switch (c.m_Wait)
                {
                    case WaitForSeconds _: ready = Time.s_Time >= c.m_Until - 1e-6 && c.m_Frame < Time.s_Frame; break;
                    case WaitForEndOfFrame _: ready = true; break;
                    case Coroutine k: ready = k.m_Done; break;
                    case AsyncOperation op: ready = op.isDone; break;
                    default: ready = c.m_Frame < Time.s_Frame; break;
                }
                if (ready) Step(c);
            }
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var c in s_Coroutines) if (c.m_Owner == (object)mb && !c.m_Done) c.m_Done = true;
        }

        // ---- scenes ----
        internal static bool LoadSceneNow(string name, SceneManagement.LoadSceneMode mode)
        {
            if (!s_SceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (var go in s_Objects.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene != s_DontDestroy) DestroyNow(go);
                foreach (var s in s_Scenes) s.m_Loaded = false;
                s_Scenes.Clear();
                Time.s_LevelStart = Time.s_Time;
            }
            var sd = new SceneData { m_Name = name, m_Handle = ++s_SceneHandle };
            s_Scenes.Add(sd);
            if (mode == SceneManagement.LoadSceneMode.Single || s_ActiveScene == null || !s_ActiveScene.m_Loaded) s_ActiveScene = sd;
            var prev = s_TargetScene;
            s_TargetScene = sd;
            s_Defer++;
            try { build(); }
            catch (Exception e) { LogException(e, "building scene " + name); }
            finally { s_Defer--; s_TargetScene = prev; }
            if (s_Defer == 0) ActivatePending();
            return true;
        }

        internal static bool UnloadScene(string name)
        {
            var sd = s_Scenes.Find(s => s.m_Name == name);
            if (sd == null) return false;
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene == sd) DestroyNow(go);
            sd.m_Loaded = false;
            s_Scenes.Remove(sd);
            // Unloading the only loaded scene succeeds here and leaves no active scene, unlike
            // Unity, which refuses to unload the last loaded scene.
            if (s_ActiveScene == sd) s_ActiveScene = s_Scenes.Count > 0 ? s_Scenes[0] : null;
            return true;
        }

        static void ProcessOps()
        {
            foreach (var op in s_Ops.ToArray())
            {
                // Progress moves on a fixed count of frames, whatever the scene holds: 0.3, then
                // 0.6, then 0.9 on the third frame, and the load can finish on the fourth frame at
                // the earliest. Unity's progress follows the real loading work instead, though it
                // also waits at 0.9 while allowSceneActivation is false.
                if (op.m_Steps < 3)
                {
                    op.m_Steps++;
                    op.m_Progress = op.m_Steps >= 3 ? 0.9f : op.m_Steps * 0.3f;
                    continue;
                }
                if (!op.allowSceneActivation) continue;
                s_Ops.Remove(op);
                op.m_Action?.Invoke();
                op.m_Progress = 1f;
                op.m_Done = true;
            }
        }
    }
}
