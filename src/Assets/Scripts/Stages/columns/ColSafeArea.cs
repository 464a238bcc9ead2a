/*
 * Tracks per physics step whether this trigger area touches "Bar" or "Flag" and whether it touches
 * anything tagged "Damage". Both flags are cleared in FixedUpdate and set again by trigger-stay,
 * and any "Damage" contact makes the area count as unsafe.
 */
using UnityEngine;

public class ColSafeArea : MonoBehaviour
{
    private bool    m_Touched = false;
    private bool    m_TouchedDamage = false;

    void Start()
    {
    }

    private void FixedUpdate()
    {
        m_Touched = false;
        m_TouchedDamage = false;
    }

    public void Reset(  )
    {
    }

    public bool isTouchedSafedBlock()
    {
        // A "Damage" contact overrides any "Bar" or "Flag" contact in the same step.
        if ( m_TouchedDamage == true )
        { 
            return false;
        }

        return m_Touched;
    }

    //------------------------------------------------------------
    private void OnTriggerStay2D(Collider2D col)
    {
        switch(col.gameObject.tag)
        {
            case "Bar":
            case "Flag":
            {
                m_Touched = true;
            } break;
            case "Damage":
            {
                m_TouchedDamage = true;
            } break;
        }
    }
}
