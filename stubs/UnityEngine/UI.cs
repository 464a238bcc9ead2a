// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.UI (Image, Text, Button, Toggle,
// GraphicRaycaster): components that keep state; Button/Toggle events fire through EngineDriver.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Persistent = new List<Delegate>();
        internal readonly List<Delegate> m_Runtime = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) (Engine.s_Defer > 0 || Engine.s_Asset > 0 ? m_Persistent : m_Runtime).Add(d); }
        protected Delegate[] Calls() { var l = new List<Delegate>(m_Persistent); l.AddRange(m_Runtime); return l.ToArray(); }
        public void RemoveAllListeners() { m_Runtime.Clear(); }

        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in m_Persistent) e.m_Persistent.Add(Engine.Remap(d, map));
            return e;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction d in Calls()) d(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Calls()) d(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn = true;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (Engine.s_Defer == 0 && Engine.s_Asset == 0) onValueChanged.Invoke(value);
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : Behaviour { }

}
