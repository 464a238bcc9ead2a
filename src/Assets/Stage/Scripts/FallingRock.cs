/*
 * Each time the rock hits a "Bar"-tagged object, it spawns and plays a particle effect at its own
 * position, parented to that object's parent. The impact sound plays only once until Reset clears
 * m_SEPlayed.
 */
using UnityEngine;

	public class FallingRock : MonoBehaviour {

		[SerializeField]
		private GameObject prefabEffect;

		private bool m_SEPlayed = false;

		void Start () {
		
		}
		
		void Update () {
		
		}

		void OnCollisionEnter2D(Collision2D coll)
		{
			if (coll.gameObject.tag == "Bar") {
				GameObject effect = Instantiate(prefabEffect);
				effect.transform.position = this.transform.position;
				effect.transform.SetParent(coll.transform.parent);
				effect.GetComponent<ParticleSystem> ().Play ();
				if( m_SEPlayed == false ){
					Sound.player.Play("rock__umbrella_def3", 1, 1, false, 0, 0);
					m_SEPlayed = true;
				}
			}
		}

		public void Reset()
		{
			m_SEPlayed = false;
		}
	}
