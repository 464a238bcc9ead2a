// Unity's part for an Animator Controller whose default state's clip holds an animation event (what the .controller
// and .anim files hold): the state plays when the object is enabled, and once the clip passes the event's time the
// event's function is called on the object's scripts, as Unity's Animator does.
using System.Reflection;
using UnityEngine;

public class ClipEvent : MonoBehaviour
{
    [SerializeField] string m_State;
    [SerializeField] float m_Time;          // normalized time of the event in the clip
    [SerializeField] string m_Function;
    bool m_Fired;

    public static void Add(GameObject go, string state, float time, string function)
    {
        var clip = go.AddComponent<ClipEvent>();
        clip.m_State = state;
        clip.m_Time = time;
        clip.m_Function = function;
    }

    void OnEnable()
    {
        GetComponent<Animator>().Play(m_State, 0, 0f);
        m_Fired = false;
    }

    void Update()
    {
        var animator = GetComponent<Animator>();
        var info = animator.GetCurrentAnimatorStateInfo(0);
        if (m_Fired || !animator.enabled || !info.IsName(m_State) || info.normalizedTime < m_Time) return;
        m_Fired = true;
        foreach (var script in GetComponents<MonoBehaviour>())
            script.GetType().GetMethod(m_Function, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
    }
}
