/*
 * Reports whether this object touched a "Bar"-tagged object during the latest physics step.
 * FixedUpdate clears the flag, and Unity runs the Enter and Stay collision and trigger callbacks
 * after FixedUpdate in the same step, so those callbacks set it again. A caller reading isOnFloor
 * from Update therefore sees the last step's contact; EnemyState polls two of these as sensors.
 */
using UnityEngine;

public class EnemyFloorCol : MonoBehaviour {

	private bool m_isOnFloor;

	void Start () {
        m_isOnFloor = false;
	}
	
	void Update () {
		
	}

    void FixedUpdate()
    {
        m_isOnFloor = false;
    }

    public bool isOnFloor()
    {
        return m_isOnFloor;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        switch (coll.gameObject.tag)
        {
            case "Bar": m_isOnFloor = true; break;
        }
    }
    void OnCollisionStay2D(Collision2D coll)
    {
        Debug.Log("cos");
        switch (coll.gameObject.tag)
        {
            case "Bar": m_isOnFloor = true; break;
        }
    }
    /// <summary>
    /// Leaving a collision clears the flag at once instead of waiting for the next FixedUpdate.
    /// </summary>
    void OnCollisionExit2D(Collision2D coll)
    {
        switch (coll.gameObject.tag)
        {
            case "Bar": m_isOnFloor = false; break;
        }
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        switch (coll.gameObject.tag)
        {
            case "Bar": m_isOnFloor = true; break;
        }
    }
    void OnTriggerStay2D(Collider2D coll)
    {
        switch (coll.gameObject.tag)
        {
            case "Bar": m_isOnFloor = true; break;
        }
    }
    void OnTriggerExit2D(Collider2D coll)
    {
        switch (coll.gameObject.tag)
        {
            case "Bar":
                break;
        }
    }
}
