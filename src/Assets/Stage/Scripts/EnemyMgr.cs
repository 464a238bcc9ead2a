/*
 * Pools four enemies loaded from Resources, parked at DEFAULT_POS under this object as kinematic
 * bodies. SetEnemy activates the first idle one on a given parent and configures its patrol
 * through EnemyState.InitParam. Update returns an active enemy to the pool through Reset once its
 * world position passes the left or bottom threshold, and ResetTrap returns all of them. Each
 * entry's isActive flag is what separates pooled enemies from placed ones.
 */
using UnityEngine;
using System.Collections.Generic;

	public class EnemyMgr : MonoBehaviour {

		const int ENEMY_MAX = 4;

		private class EnemyInfo
		{
			public GameObject m_Obj;
			public Rigidbody2D m_Rig;
			public EnemyState m_State;
			public bool isActive;
			public EnemyInfo(GameObject enemy_obj, Rigidbody2D rigid, EnemyState state)
			{
				m_Obj = enemy_obj;
				m_Rig = rigid;
				m_State = state;
			}
		}
		
		private List<EnemyInfo> m_Enemys;

		private float OFFSET_SPEED = 200 * 2;
		private Vector3 DEFAULT_POS = new Vector3 (1000 * 2, 400, 1);
		private float RESET_THRE_Y = -500;
		private float RESET_THRE_X = -700;

		public float RepetitiveDistance = 0;
		void Start()
		{
			if (m_Enemys == null) 
				m_Enemys = new List<EnemyInfo> ();
			else {
				for( int i=0; i<m_Enemys.Count; i++ ){
					Destroy( m_Enemys[i].m_Obj );
					m_Enemys[i].m_Obj = null;
				}
				m_Enemys.Clear();
			}

			GameObject resTemp = Resources.Load<GameObject>("Stage/Object/Enemy");

			if (resTemp == null)
				Debug.Log (@"Not found 「resTemp」");

			for (int i=0; i<ENEMY_MAX; i++) {
				GameObject enemy_obj = Instantiate (resTemp);

				if (enemy_obj == null)
					Debug.LogError (@"Not found 「m_Obj」");

				enemy_obj.transform.SetParent(this.gameObject.transform);
				enemy_obj.transform.localPosition = DEFAULT_POS;

				Rigidbody2D ri = enemy_obj.GetComponent<Rigidbody2D>();
				if (ri == null)
					Debug.LogError (@"Not found 「ri」");

				EnemyState state = enemy_obj.GetComponent<EnemyState> ();


				EnemyInfo ei = new EnemyInfo (enemy_obj, ri, state);
				m_Enemys.Add (ei);
			}
		}
		
		void FixedUpdate()
		{
		}
		
		void Update()
		{
			for (int i=0; i<m_Enemys.Count; i++) {
				if( m_Enemys[i].isActive == false )
					continue;

				if( m_Enemys[i].m_Obj.transform.position.x < RESET_THRE_X ){
					Debug.Log("Reset by -x.");
					Reset(i);
				}
				else if( m_Enemys[i].m_Obj.transform.position.y < RESET_THRE_Y ){
					Debug.Log("Reset by -y.");
					Reset(i);
				}
			}
		}

		/// <summary>
		/// When all four enemies are active, the call places nothing. A repetitive_distance below
		/// zero leaves the patrol bounded only by the floor sensors in EnemyState.
		/// </summary>
		public void SetEnemy(GameObject parent, float x_pos, float y_pos=390, EnemyState.SubState state=EnemyState.SubState.MoveLeft
		                     , float repetitive_distance=-1, float wait_time=0, float move_speed=20 )
		{
			for (int i=0; i<m_Enemys.Count; i++) {
				if( m_Enemys[i].isActive )
					continue;

				m_Enemys[i].m_State.InitParam(state, repetitive_distance, wait_time, move_speed);
				// The enemy is attached to the parent's first child, so that child must exist; x
				// is set locally relative to it, and y goes through SetPositionY.
				m_Enemys[i].m_Obj.transform.SetParent(parent.transform.GetChild(0));

				m_Enemys[i].m_Obj.transform.SetLocalPositionX(x_pos);
				m_Enemys[i].m_Obj.transform.SetPositionY(y_pos);
				m_Enemys[i].m_Obj.transform.SetLocalEulerAngles(0,0,0);

				// Turning off kinematic hands the body to physics only after it has been placed
				// and rotated.
				m_Enemys[i].m_Rig.isKinematic = false;

				m_Enemys[i].isActive = true;

				return;
			}
		}
		
		public void ResetTrap()
		{
			for (int i=0; i<m_Enemys.Count; i++) {
				Reset(i);
			}
			Debug.Log ("Reset by ResetTrap().");
		}

		private void Reset(int index)
		{
			if (0 > index || index >= m_Enemys.Count)
				return;

			m_Enemys [index].m_Obj.transform.SetParent (this.gameObject.transform);
			m_Enemys [index].m_Obj.transform.localPosition = DEFAULT_POS;
			m_Enemys[index].m_Obj.transform.SetLocalEulerAngles(0,0,0);

			m_Enemys [index].m_Rig.velocity = Vector2.zero;
			m_Enemys [index].m_Rig.angularVelocity = 0;

			// Velocities are cleared before the body becomes kinematic, so it is parked
			// motionless. ActiveCollider then re-enables the box collider that a Rock contact may
			// have disabled.
			m_Enemys [index].m_Rig.isKinematic = true;

			m_Enemys[index].isActive = false;

			m_Enemys[index].m_State.ActiveCollider();
		}
		public int GetEnemyNum()
		{
			return m_Enemys.Count;
		}
	}
