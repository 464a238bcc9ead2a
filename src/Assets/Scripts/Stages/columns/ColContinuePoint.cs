/*
 * Reports whether a continue point is standing on safe ground. Contact with "Bar" or "Flag"
 * triggers is recorded by trigger-stay and cleared every physics step. The child "seek_safe_area"
 * ColSafeArea must also report safe ground for isTouchedSafedBlock to return true.
 */
using UnityEngine;

public class ColContinuePoint : MonoBehaviour
{
    private bool m_Touched = false;

    private ColSafeArea m_SafeCol;

    void Start()
    {
        m_SafeCol = this.gameObject.transform.FindChild("seek_safe_area").gameObject.GetComponent<ColSafeArea>();
        if ( m_SafeCol == null )
        {
            Debug.Log("Notfound component ColSafeArea");
        }
    }

    private void FixedUpdate()
    {
        // Unity runs FixedUpdate before the physics step's trigger callbacks, so after the reset
        // the flag holds only contacts from the current step.
        m_Touched = false;
    }

    public void Reset(  )
    {
    }

    public bool isTouchedSafedBlock()
    {
        // Both checks must pass: the child area must see safe ground with no "Damage", and this
        // collider must itself touch "Bar" or "Flag".
        if ( m_SafeCol.isTouchedSafedBlock() == false )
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
        }
    }
}
