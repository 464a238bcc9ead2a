/*
 * Destroys its GameObject once its ParticleSystem has started and then stopped, first waiting for
 * playback to begin.
 */
using UnityEngine;

public class ParticleAutoDestroy : MonoBehaviour {
	static GameObject root = null;

	ParticleSystem m_ParticleSystem;
	bool isPlayed = false;

	void Awake () {
		m_ParticleSystem = GetComponent<ParticleSystem>();
	}

	void Update () {
		if( ! isPlayed ) {
			isPlayed = ! m_ParticleSystem.isStopped;
		} else if( ( m_ParticleSystem != null ) && m_ParticleSystem.isStopped ) {
			Destroy(gameObject);
			isPlayed = false;
		}
	}
}
