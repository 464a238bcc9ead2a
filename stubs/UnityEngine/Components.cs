// Stand-in for UnityEngine's built-in components (state only, no rendering or physics): Camera, renderers, 2D physics
// bodies/colliders/joints, AudioSource, Animator, ParticleSystem, Canvas.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Enabled = new List<Camera>();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Read-only and always the whole screen's ratio here, while Unity's aspect can be set and
        /// follows the camera's viewport rect.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (var c in s_Enabled) if (c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        internal override void EngineEnable() { s_Enabled.Add(this); }
        internal override void EngineDisable() { s_Enabled.Remove(this); }

        /// <summary>
        /// Treats every camera as orthographic, even with orthographic false, while Unity uses a
        /// perspective projection for such a camera.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2 * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { var v = WorldToViewportPoint(w); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] internal Material m_Material;
        [NonSerialized] bool m_Instanced;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null) { m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" }; m_Instanced = true; }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = false; }
        }
        /// <summary>
        /// Base renderer bounds are an empty box at the position, while Unity's enclose the
        /// rendered geometry.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var sb = sprite.bounds;
                var b = new Bounds(transform.TransformPoint(sb.min), Vector3.zero);
                var mn = sb.min;
                var mx = sb.max;
                b.Encapsulate(transform.TransformPoint(new Vector3(mx.x, mn.y, mn.z)));
                b.Encapsulate(transform.TransformPoint(new Vector3(mn.x, mx.y, mn.z)));
                b.Encapsulate(transform.TransformPoint(new Vector3(mx.x, mx.y, mn.z)));
                b.Encapsulate(transform.TransformPoint(new Vector3(mn.x, mn.y, mx.z)));
                b.Encapsulate(transform.TransformPoint(mx));
                return b;
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 1) };
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            else m_Positions[index] = position;
        }
    }

    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public RigidbodyConstraints2D constraints { get; set; }
        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set { constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0) return;
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }
        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic || mass <= 0) return;
            // Divides torque by mass, while Unity divides it by the body's rotational inertia.
            angularVelocity += torque / mass * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }
    }

    public sealed class PhysicsMaterial2D : Object
    {
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        internal virtual Vector2 Extents { get { return Vector2.zero; } }
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                var e = Extents;
                // The size uses the scale only and ignores rotation, while Unity's bounds enclose
                // the rotated shape.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(e.x * s.x) * 2, Math.Abs(e.y * s.y) * 2, 0));
            }
        }
        public bool OverlapPoint(Vector2 point)
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            Vector2 local = (Vector2)transform.InverseTransformPoint(point) - offset;
            return Inside(local);
        }
        internal virtual bool Inside(Vector2 local) { var e = Extents; return Math.Abs(local.x) <= e.x && Math.Abs(local.y) <= e.y; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Extents { get { return size * 0.5f; } }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 Extents { get { return new Vector2(radius, radius); } }
        /// <summary>
        /// Tests in local space, so a non-uniform scale stretches the circle into an ellipse, while
        /// Unity scales the radius by the larger axis scale and keeps the collider round.
        /// </summary>
        internal override bool Inside(Vector2 local) { return local.sqrMagnitude <= radius * radius; }
    }

    public class Collision2D
    {
        internal Collision2D(GameObject go) { gameObject = go; }
        public GameObject gameObject { get; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Joint2D : Behaviour { }
    public sealed class HingeJoint2D : Joint2D { }
    public sealed class SpringJoint2D : Joint2D { }
    public sealed class SliderJoint2D : Joint2D { }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour, ITick
    {
        [NonSerialized] float m_Left;
        [NonSerialized] bool m_Playing, m_Paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Not advanced while the clip plays, while Unity's AudioSource.time reports the playback
        /// position.
        /// </summary>
        public float time { get; set; }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_Playing = true;
            m_Paused = false;
            m_Left = Math.Max(0f, clip.length - time) / Math.Max(0.01f, Math.Abs(pitch));
            time = 0;
            EngineDriver.Print("[Sound] Play " + clip.name + (loop ? " (loop)" : ""));
        }
        public void Stop() { m_Playing = m_Paused = false; }
        public void Pause() { if (m_Playing) m_Paused = true; }

        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() { Stop(); }
        void ITick.Tick(float dt)
        {
            if (AudioListener.pause) return;
            float real = (float)Time.Step;
            if (!m_Playing || m_Paused) return;
            m_Left -= real;
            if (m_Left <= 0)
            {
                if (loop && clip != null) m_Left += clip.length / Math.Max(0.01f, Math.Abs(pitch));
                else m_Playing = false;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Time, m_Length;
        public bool IsName(string name) { return Animator.Strip(name) == m_Name; }
        public float normalizedTime { get { return m_Length > 0 ? m_Time / m_Length : 0; } }
        public float length { get { return m_Length; } }
    }

    public sealed class Animator : Behaviour, ITick
    {
        /// <summary>
        /// Every state lasts one second here, while Unity takes a state's length from its clip.
        /// </summary>
        internal const float StateLength = 1f;
        [NonSerialized] string m_State = "";
        [NonSerialized] float m_Time;
        public float speed { get; set; } = 1f;

        internal static string Strip(string name)
        {
            if (name == null) return "";
            return name.StartsWith("Base Layer.", StringComparison.Ordinal) ? name.Substring(11) : name;
        }
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var s = Strip(stateName);
            if (float.IsNegativeInfinity(normalizedTime)) { if (s != m_State) m_Time = 0; }
            else m_Time = normalizedTime * StateLength;
            // Any name is accepted, while Unity warns and keeps the current state when the
            // controller has no such state.
            m_State = s;
        }
        /// <summary>
        /// layerIndex is ignored, so one state serves every layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_Name = m_State, m_Time = m_Time, m_Length = StateLength }; }
        void ITick.Tick(float dt) { m_Time += dt * speed; }
    }

    public sealed class ParticleSystem : Component, ITick
    {
        [NonSerialized] float m_Elapsed;
        [NonSerialized] bool m_Playing, m_Paused;
        const float Duration = 1f;    // plays once on awake for this long
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var ps in Family(withChildren)) { if (!ps.m_Playing || ps.m_Paused) { if (!ps.m_Paused) ps.m_Elapsed = 0; ps.m_Playing = true; ps.m_Paused = false; } }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var ps in Family(withChildren)) ps.m_Playing = ps.m_Paused = false; }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var ps in Family(withChildren)) if (ps.m_Playing) ps.m_Paused = true; }
        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

        internal override void EngineEnable() { Play(false); }
        internal override void EngineDisable() { m_Playing = m_Paused = false; }
        void ITick.Tick(float dt)
        {
            if (!m_Playing || m_Paused) return;
            m_Elapsed += dt;
            if (m_Elapsed >= Duration) m_Playing = false;
        }
    }


    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }
}
