/*
 * Plays one Animator state, named by prefixing the state with the layer name, and lets callers
 * poll isStable to see whether it has run to its end. Stop disables the Animator and forgets the
 * state.
 */
using UnityEngine;

// Animator のステートを1つ（レイヤー内の名前で）再生し、最後まで再生し終えたかを返す
public class AnimatorEx
{
    Animator m_Animator;
    string m_LayerName;
    string m_StateName = null;

    public AnimatorEx(Animator animator, string layerName)
    {
        m_Animator = animator;
        m_LayerName = layerName;
    }

    public void Play(string state)
    {
        // For example, layer "Base Layer." and state "Open" give "Base Layer.Open". No separator
        // is added.
        m_StateName = m_LayerName + state;
        m_Animator.enabled = true;
        // Layer -1 plays the first state with that name, and time 0 restarts it even if it is
        // already playing.
        m_Animator.Play(m_StateName, -1, 0.0f);
    }

    public void Stop()
    {
        m_StateName = null;
        m_Animator.enabled = false;
    }

    // 何も再生していないか、再生したステートが最後まで進んだ
    public bool isStable
    {
        get
        {
            if (m_StateName == null || !m_Animator.enabled)
            {
                return true;
            }
            AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
            // Only layer 0 is checked. normalizedTime 0.5 means halfway, which is false, and 1.0
            // or more means the end has been reached at least once.
            return info.IsName(m_StateName) && info.normalizedTime >= 1.0f;
        }
    }
}
