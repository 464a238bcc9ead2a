/*
 * A Block_normal variant that continuously spins its first child about z. Start, Update and
 * ResetBlock each call the base version first and then add the rotation handling. Because they are
 * declared with new, not as overrides, the versions here run only when called through a Block_Rot
 * reference or by Unity's own messages.
 */
using UnityEngine;

public class Block_Rot : Block_normal
{
    private float       time;
    private GameObject  m_RotTarget;
    //--------------------------------------------------------------------------------
    //method : Start
    //--------------------------------------------------------------------------------
    new void Start()
    {
        base.Start();

        {
            // The first child is the spinning part, so the prefab needs at least one child.
            m_RotTarget = this.transform.GetChild( 0 ).gameObject;
        }
    }
    //--------------------------------------------------------------------------------
    //method : Update
    //--------------------------------------------------------------------------------
    new void Update()
    {
        base.Update();

        // The angle grows by 360 degrees per second and is never wrapped; for example 0.5 s gives
        // 180 and 2 s gives 720.
        time += Time.deltaTime * 360.0f;
        m_RotTarget.transform.SetLocalEulerAnglesZ(time);

    }

    private void ResetRot( GameObject obj )
    {
        // Walks every descendant depth-first and zeroes each local z angle, so nested parts are
        // reset as well as the spinning child.
        for ( int i = 0; i < obj.transform.childCount; ++i )
        {
            var child = obj.transform.GetChild( i ).gameObject;

            child.transform.SetLocalEulerAnglesZ(0.0f);

            ResetRot( child );
        }
    }
    //========================================================================
    //method : ResetBlock
    //========================================================================
    new public void ResetBlock()
    {
        base.ResetBlock();

        // Zeroing time restarts the spin from angle 0 on the next Update.
        time = 0.0f;
        ResetRot( this.gameObject );


    }
}
