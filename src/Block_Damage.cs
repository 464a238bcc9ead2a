/*
 * Runs a 2D block through a state machine held in m_State. Player contact moves it from Default to
 * Touched, and when that player collision ends the block is dropped to y = -9000 as Destroyed.
 * Hitting a "Rock" sets Break and records which side the rock was on. The next FixedUpdate pushes
 * and spins the block through OnPlayerExit, and Update stops the fall at y = -9000. ResetBlock
 * restores the pose captured in Start.
 */
using System;
using UnityEngine;

public class Block_Damage : MonoBehaviour {
	/// <summary>
	/// Only Default accepts new player contact, and ResetBlock is the only way back to Default.
	/// </summary>
	private enum State
	{
		Default		= 0,
		Touched		= 1,
		Released	= 2,
		Break		= 3,
		Fall		= 4,
		Destroyed	= 5,
	}

	private Vector3		ResetPos;

	private Collider2D	m_Col;
	private Rigidbody2D	m_rigid;

	private State		m_State;
	/// <summary>
	/// Side of the last contact, -1 or 1, with a zero x offset giving 1.
	/// </summary>
	private	float		m_Dir;

	// --------------------------------------------------------
	void Start () {
		ResetPos = new Vector3 (transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		m_Col = GetComponent<Collider2D>();
		m_rigid = GetComponent<Rigidbody2D>();
	}

	// --------------------------------------------------------
	void Update () {
		if (m_State == State.Released)
		{
		}
		else if (m_State == State.Fall)
		{
			// Holding the block at -9000 and leaving Fall ends this check.
			if (transform.localPosition.y < -9000f)
			{
				transform.SetLocalPosition(transform.localPosition.x, -9000f, 0);
				m_State = State.Destroyed;
			}
		}
	}

	//-----------------------------------------------------------
	void FixedUpdate()
	{
		// Break is left at once, so the push is applied in one physics step only.
		if (m_State == State.Break)
		{
			OnPlayerExit( m_Dir );
			m_State = State.Fall;
		}
	}

	// --------------------------------------------------------
	private void OnPlayerExit( float dir )
	{
		Rigidbody2D rb = GetComponent<Rigidbody2D>();

		rb.isKinematic = false;
		rb.AddForce(Vector2.down * 40000, ForceMode2D.Force);
		// With dir = 1 (rock to the right) the torque lies between -1000 and 0, turning the block
		// clockwise.
		rb.AddTorque(-1000 * UnityEngine.Random.Range(0, 1.0f) * dir , ForceMode2D.Force);

		// A disabled collider lets the block fall through everything.
		GetComponent<Collider2D>().enabled = false;

	}


	// --------------------------------------------------------
	public void ResetBlock() {
		transform.SetLocalPosition(ResetPos.x, ResetPos.y, ResetPos.z );
		transform.rotation = Quaternion.identity;
		if (m_rigid != null)
		{
			// Kinematic again with velocities cleared, so the block stays put until the next
			// break.
			m_rigid.isKinematic = true;
			m_rigid.velocity = Vector2.zero;
			m_rigid.angularVelocity = 0;
		}
		if (m_Col != null)
		{
			m_Col.enabled = true;
		}
		m_State = State.Default;
	}

	// --------------------------------------------------------
	void OnTriggerEnter2D(Collider2D coll)
	{
		switch (coll.gameObject.tag)
		{
			case "Player":
				if (m_State == State.Default)
				{
					m_State = State.Touched;
				}
				break;
			default:
				break;
		}
	}

	// --------------------------------------------------------
	void OnCollisionEnter2D(Collision2D coll)
	{
		switch (coll.gameObject.tag)
		{
			case "Player":
				if (m_State == State.Default)
				{
					m_State = State.Touched;
				}
				break;
			case "Rock":
				// Unlike OnCollisionStay2D, this case applies in any state; a rock at x 3 and the
				// block at x 1 give 2, so m_Dir = 1.
				m_Dir = coll.transform.position.x - transform.position.x;

				if(m_Dir < 0)
					m_Dir = -1;
				else
					m_Dir = 1;

				m_State = State.Break;

				break;
			default:
				break;
		}
	}

	// --------------------------------------------------------
	void OnCollisionStay2D(Collision2D coll)
	{
		if (m_State != State.Default)
		{
			return;
		}

		switch (coll.gameObject.tag)
		{
			case "Player":
				m_State = State.Touched;
				break;
			case "Rock":
				m_Dir = coll.transform.position.x - transform.position.x;

				if(m_Dir < 0)
					m_Dir = -1;
				else
					m_Dir = 1;

				m_State = State.Break;
				break;
			default:
				break;
		}
	}

	// --------------------------------------------------------
	void OnCollisionExit2D(Collision2D coll)
	{
		if (m_State != State.Touched)
		{
			return;
		}
		switch (coll.gameObject.tag)
		{
			case "Player":
				m_Dir = coll.transform.position.x - transform.position.x;

				if(m_Dir < 0)
					m_Dir = -1;
				else
					m_Dir = 1;

				transform.SetLocalPosition(transform.localPosition.x, -9000f, 0);
				m_State = State.Destroyed;

				break;
			case "Rock":
				m_Dir = coll.transform.position.x - transform.position.x;

				if(m_Dir < 0)
					m_Dir = -1;
				else
					m_Dir = 1;

				m_State = State.Break;
				break;
			default:
				break;
		}
	}
}
