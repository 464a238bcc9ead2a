/*
 * Drives one pooled enemy's left-right patrol. Start finds the ColR and ColL sensor children and
 * starts a two-state machine that moves from Init to Idle on its first update; after that,
 * StateIdle runs every frame. StateIdle moves the enemy by its current SubState and turns to a
 * wait when the leading sensor loses the floor or the optional leg distance is used up. After the
 * wait it reverses direction. Collisions can halt the patrol or disable the collider, and EnemyMgr
 * configures the enemy through InitParam and ActiveCollider.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

		public class EnemyState : MonoBehaviour {

		private SubState m_SubState = SubState.MoveLeft;

		public enum SubState {
			None,
			MoveLeft,
			WaitLeft,
			MoveRight,
			WaitRight,
		}
		
		private SubState m_Reset;
		private float m_RepetitiveDistance = -1;
		private Vector3 m_ResetPos;
		float WAIT_TIME = 1;
		float MOVE_SPEED = 150;
		
		TState<State> m_State = new TState<State>();
		private Rigidbody2D m_rigid;

		private BoxCollider2D m_BoxCol;

		private float m_NowRepetitiveDistance;

		private float move_delta;
		private float m_WaitTime;

		private List<int> m_Touching = new List<int>();

		enum State {
			Init, Idle
		}

		private EnemyFloorCol m_FloorCol_R;
		private EnemyFloorCol m_FloorCol_L;

		private Vector3 m_RecoveryPos;
		private bool isRecoveryFlag;

		bool isFloorDecision = true; 
        bool isMove;
		bool OnAir;

		void Start()
		{
			GameObject colObjR = this.transform.FindChild ("ColR").gameObject;
			if( colObjR == null )
				Debug.Log(@"not found 「colObjR」");
			m_FloorCol_R = colObjR.GetComponent <EnemyFloorCol > ();
			if( m_FloorCol_R == null )
				Debug.Log(@"not found 「m_FloorCol_R」");

            GameObject colObjL = this.transform.FindChild("ColL").gameObject;
            if (colObjL == null)
                Debug.Log(@"not found 「colObjL」");
            m_FloorCol_L = colObjL.GetComponent<EnemyFloorCol>();
            if (m_FloorCol_L == null)
                Debug.Log(@"not found 「m_FloorCol_L」");

            m_State.Add(State.Init, this.StateInit);
			m_State.Add(State.Idle , this.StateIdle);
			m_State.Set ( State.Init, 0);
			
			m_BoxCol = this.GetComponent <BoxCollider2D> ();
			if( m_BoxCol == null )
				Debug.Log(@"not found 「m_BoxCol」");

			m_Reset = m_SubState;

			m_rigid = this.GetComponent <Rigidbody2D> ();
			m_ResetPos = this.gameObject.transform.localPosition;
		}
		
		void Update()
		{
			// ステート更新
			m_State.Update(Time.deltaTime);
		}

		void StateInit() {
			m_State.Set( State.Idle, 0);
		}

		void StateIdle() {
			OnAir = false;

			// With neither sensor on a Bar, the enemy counts as airborne and is not moved this
			// frame.
			if( m_FloorCol_L.isOnFloor() == false && m_FloorCol_R.isOnFloor() == false ){
				OnAir = true;
				return;
			}

			isFloorDecision = false;
			move_delta = MOVE_SPEED * Time.deltaTime;
			
			switch (m_SubState) {
			case SubState.MoveLeft:
				// Losing the floor under the leading sensor starts the wait and sets
				// isRecoveryFlag. Below, that flag snaps the enemy back to the position saved last
				// frame, so it stops short of the edge.
				if( m_FloorCol_L.isOnFloor() == false )
					isFloorDecision = true;
				if (isFloorDecision) {
					m_SubState = SubState.WaitLeft;
					m_WaitTime = WAIT_TIME;
					isFloorDecision = false;

					isRecoveryFlag = true;
				}
				break;
				
			case SubState.MoveRight:
				if( m_FloorCol_R.isOnFloor() == false )
					isFloorDecision = true;
				if (isFloorDecision) {
					m_SubState = SubState.WaitRight;
					m_WaitTime = WAIT_TIME;
					isFloorDecision = false;

					isRecoveryFlag = true;
				}
				break;
				
			case SubState.WaitLeft:
				// The timer is checked before it is decremented, so the direction flips on the
				// frame after it has reached zero or below.
				if (m_WaitTime <= 0)
					m_SubState = SubState.MoveRight;
				m_WaitTime -= Time.deltaTime;
				break;
				
			case SubState.WaitRight:
				if (m_WaitTime <= 0)
					m_SubState = SubState.MoveLeft;
				m_WaitTime -= Time.deltaTime;
				break;
			}
			
			// A limit of zero or more caps each leg. For example, with limit 100, 95 travelled and
			// a step of 10, the total is 105, so the count is set to -1 as a marker. The next
			// block then switches to the wait state and restarts the count at 0, and the enemy
			// does not move this frame because the translate below acts only in Move states.
			if (m_RepetitiveDistance >= 0) {
				switch( m_SubState ){
				case SubState.MoveLeft:
				case SubState.MoveRight:
					float old_distance = m_NowRepetitiveDistance;
					m_NowRepetitiveDistance += move_delta;
					
					if (m_NowRepetitiveDistance > m_RepetitiveDistance) {
						m_NowRepetitiveDistance -= move_delta;
						move_delta = m_RepetitiveDistance - old_distance;
						m_NowRepetitiveDistance = -1;
					}
					break;
				}
			
				// move_init_判定
				if( m_NowRepetitiveDistance < 0 ){
					switch( m_SubState ){
					case SubState.MoveLeft:
						m_SubState = SubState.WaitLeft;
						m_NowRepetitiveDistance = 0;
						m_WaitTime = WAIT_TIME;
						isFloorDecision = false;
						break;
						
					case SubState.MoveRight:
						m_SubState = SubState.WaitRight;
						m_NowRepetitiveDistance = 0;
						m_WaitTime = WAIT_TIME;
						isFloorDecision = false;
						break;
						
					}
				}
			}

			isMove = true;
			if (OnAir)
				return;


        if ( isMove == false ) {
				move_delta = 0;

            return;
			}
			
			// After either the recovery snap or a Translate in the current direction, the
			// resulting local position is stored as the point to snap back to next time.
			if (isRecoveryFlag) {
				this.transform.localPosition = new Vector3(
				m_RecoveryPos.x, m_RecoveryPos.y, m_RecoveryPos.z);
			}else{
				switch( m_SubState ){
				case SubState.MoveLeft:
					this.transform.Translate(-move_delta, 0, 0);
					break;
					
				case SubState.MoveRight:
					this.transform.Translate(move_delta, 0, 0);
					break;					
				}		
			}
			m_RecoveryPos.x = this.transform.localPosition.x;
			m_RecoveryPos.y = this.transform.localPosition.y;
			m_RecoveryPos.z = this.transform.localPosition.z;
			isRecoveryFlag = false;
		}
		void OnCollisionEnter2D(Collision2D coll)
		{
			switch (coll.gameObject.tag)
			{
			case "Bar":
					SetFloorTouching (coll.gameObject.GetInstanceID(), true);
					break;

			// SubState None matches no case in StateIdle, so the enemy stops patrolling until
			// InitParam or ResetBlock sets a new SubState.
			case "Player":
					this.m_SubState = SubState.None;
				break;

			case "Rock":
					LeaveEnemy();
					break;


			}
		}
		
		void OnCollisionExit2D(Collision2D coll)
		{
			switch (coll.gameObject.tag)
			{
			case "Bar":
					SetFloorTouching (coll.gameObject.GetInstanceID(), false);
					break;

			case "Player":
					this.m_SubState = SubState.None;
				break;
			case "Rock":
					LeaveEnemy();
					break;
			}
		}

		void OnCollisionStay2D(Collision2D coll)
		{
			switch (coll.gameObject.tag)
			{
			case "Bar":
					SetFloorTouching (coll.gameObject.GetInstanceID(), true);
					break;

			case "Player":
					this.m_SubState = SubState.None;
				break;
			case "Rock":
					LeaveEnemy();
					break;
			}
		}

		/// <summary>
		/// Keeps the instance IDs of touched Bar objects in m_Touching without duplicates.
		/// </summary>
		void SetFloorTouching(int id, bool touch)
		{
			if (touch) {
				if (m_Touching.Contains (id) == false) {
					m_Touching.Add (id);
				}
			} else {
				if (m_Touching.Contains (id) == true) {
					m_Touching.Remove (id);
				}
			}

		}

		/// <summary>
		/// Restores the start position, the rotation and the SubState captured in Start, restarts
		/// the state machine at Init, and re-enables physics and the collider.
		/// </summary>
		public void ResetBlock()
		{
			this.transform.SetLocalPosition (m_ResetPos.x, m_ResetPos.y, m_ResetPos.z);
			this.transform.SetEulerAnglesZ(0);
			
			m_State.Set ( State.Init, 0);
			m_SubState = m_Reset;

			if( m_rigid != null )
				m_rigid.isKinematic = false;

			if( m_BoxCol != null )
				m_BoxCol.enabled = true;
		}



		public void LeaveEnemy()
		{
			if( m_BoxCol != null )
				m_BoxCol.enabled = false;
		}

		public void ActiveCollider()
		{
			if( m_BoxCol != null )
				m_BoxCol.enabled = true;
		}

		/// <summary>
		/// Called by EnemyMgr.SetEnemy. It restarts the leg counter at zero, and a
		/// repetitive_distance below zero turns the distance limit off.
		/// </summary>
		public void InitParam(SubState state=SubState.MoveLeft, float repetitive_distance=-1, float wait_time=0, float move_speed=20)
		{
			m_SubState = state;
			m_RepetitiveDistance = repetitive_distance;
			m_NowRepetitiveDistance = 0;
			WAIT_TIME = wait_time;
			MOVE_SPEED = move_speed;
		}

	}
