/*
 * Pools two falling rocks loaded from Resources and drops them on request. SetTrap places idle
 * rocks at random table positions under a parent, with staggered delays. Update releases each rock
 * to gravity once its delay has run out and it is left of the camera's right edge, then parks it
 * again after it falls below DEATH_HIGTH. ResetTrap parks rocks that are already below that
 * height.
 */
using UnityEngine;
using System.Collections.Generic;

	public class FallingRockMgr : MonoBehaviour {

		private const float CONST_POS_Y = 600;
		private const int FALL_ROCK_MAX = 2;
		
		private class FallRockInfo
		{
			public GameObject m_Obj;
			public Rigidbody2D m_Rigi;
			public float m_DelayTime;
			public bool m_IsFalling;
					
			public FallRockInfo(GameObject rocks, Rigidbody2D rigi, bool isFalling)
			{
				m_Obj = rocks;
				m_Rigi = rigi;
				m_DelayTime = 0;
				m_IsFalling = isFalling;
			}
		}
				
		/// <summary>
		/// Four start positions; at Start and when parking, only the first two are used, one per
		/// rock.
		/// </summary>
		private Vector2[] FALL_START_POS_TBL = new Vector2[]{new Vector2(150, CONST_POS_Y),
			new Vector2(450, CONST_POS_Y),
			new Vector2(750, CONST_POS_Y),
			new Vector2(1050, CONST_POS_Y),
		};
		
		private float DEATH_HIGTH = -1000;
		
		private List<FallRockInfo> m_Rocks;		
		

		void Start()
		{
			if (m_Rocks == null) {
				m_Rocks = new List<FallRockInfo> ();
			} else {
				for( int i=0; i<m_Rocks.Count; i++ ){
					Destroy( m_Rocks[i].m_Obj );
					m_Rocks[i].m_Obj = null;
				}
				m_Rocks.Clear();
			}

			GameObject resTemp  = Resources.Load("Stage/Object/FallingRock") as GameObject;
			
			for (int i=0; i<FALL_ROCK_MAX; i++) {
				GameObject rocks = Instantiate(resTemp
				                               ,new Vector3(FALL_START_POS_TBL[i].x, FALL_START_POS_TBL[i].y, 1)
				                               ,Quaternion.identity);
				
				if( rocks == null )
					Debug.Log(@"Not found 「m_Obj」");
				
				
				Rigidbody2D rigi = rocks.GetComponent<Rigidbody2D> ();
				
				if (rigi == null)
					Debug.Log(@"Not found 「m_Ridi」");
				
				FallRockInfo fr_info = new FallRockInfo(rocks, rigi, false);
				
				m_Rocks.Add(fr_info);
			}
		}
		
		void FixedUpdate()
		{
		}
		
		void Update()
		{
			for (int i=0; i<m_Rocks.Count; i++) {
				if( m_Rocks[i].m_IsFalling ){
					m_Rocks[i].m_DelayTime -= Time.deltaTime;
					
					m_Rocks[i].m_Obj.transform.SetLocalPosition(
						m_Rocks[i].m_Obj.transform.localPosition.x,
						m_Rocks[i].m_Obj.transform.localPosition.y,
						m_Rocks[i].m_Obj.transform.localPosition.z);
					Vector3 pos = Camera.main.WorldToViewportPoint(m_Rocks[i].m_Obj.transform.position);
					// A viewport x below 1 means the rock is left of the screen's right edge;
					// until then, and until its delay ends, it stays kinematic.
					if( 1 > pos.x && m_Rocks[i].m_DelayTime <= 0 )
						m_Rocks[i].m_Rigi.isKinematic = false;
				}
				
				// Parking puts the rock back at its own table entry i, not the random entry
				// SetTrap chose, and leaves its current parent unchanged.
				if( m_Rocks[i].m_Obj.transform.localPosition.y < DEATH_HIGTH ){
					m_Rocks[i].m_Obj.GetComponent<FallingRock>().Reset();
					m_Rocks[i].m_Obj.transform.SetLocalPosition(
						FALL_START_POS_TBL[i].x, FALL_START_POS_TBL[i].y, 1);
					m_Rocks[i].m_IsFalling = false;
					m_Rocks[i].m_Rigi.isKinematic = true;
					m_Rocks[i].m_Rigi.velocity = Vector2.zero;
					m_Rocks[i].m_Rigi.angularVelocity = 0;
				}
			}
		}

		public void SetTrap( GameObject parent, int fall_num, float delay )
		{
			for (int i=0; i<m_Rocks.Count; i++) {

				// fall_num caps how many rocks are used: 0 drops none, 1 only the first, and 2 or
				// more both.
				if( fall_num <= i )
					return;

				// A rock that is still falling keeps its current drop; only idle rocks are set up
				// again.
				if( m_Rocks[i].m_IsFalling )
					continue;

				// Random.Range with ints excludes the upper bound, so the index is 0 to 3.
				int start_pos_index = Random.Range(0, FALL_START_POS_TBL.Length);

				m_Rocks[i].m_Obj.transform.SetParent(parent.transform);
				m_Rocks[i].m_Obj.transform.SetLocalPosition(FALL_START_POS_TBL[start_pos_index].x, FALL_START_POS_TBL[start_pos_index].y, 1);

				Vector3 pos = Camera.main.WorldToViewportPoint(m_Rocks[i].m_Obj.transform.position);
				
				// Delays are staggered by index: with delay 0.5, the first rock may drop at once
				// and the second after 0.5 seconds.
				m_Rocks[i].m_DelayTime = delay*i;
				m_Rocks[i].m_IsFalling = true;
			}
		}
		
		public void ResetTrap()
		{
			for (int i=0; i<m_Rocks.Count; i++) {
				if( m_Rocks[i].m_Obj.transform.localPosition.y < DEATH_HIGTH ){
					m_Rocks[i].m_Obj.GetComponent<FallingRock>().Reset();
					m_Rocks[i].m_Obj.transform.SetParent(null);
					m_Rocks[i].m_Obj.transform.SetLocalPosition(
						                   FALL_START_POS_TBL[i].x, FALL_START_POS_TBL[i].y, 1);
					m_Rocks[i].m_IsFalling = false;
					m_Rocks[i].m_Rigi.isKinematic = true;
					m_Rocks[i].m_Rigi.velocity = Vector2.zero;
					m_Rocks[i].m_Rigi.angularVelocity = 0;
				}
			}
		}
		
		public int GetRockNum()
		{
			return m_Rocks.Count;
		}
	}
