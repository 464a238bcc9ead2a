/*
 * Boot sequence: after m_IntervalSeconds since the scene loaded, it starts the device activity
 * indicator, records the first boot once, starts the async load of Title, and switches to it once
 * SceneLoader reports it is loaded.
 */
using System.Collections.Generic;
using UnityEngine;

public class BootScene : MonoBehaviour {
	enum Step {
		Nop,
		WaitSys,
		WaitAsync,
	}

	public float m_IntervalSeconds = 0.5f;

	Step m_Step = Step.WaitSys;

	void Start() {
		Input.simulateMouseWithTouches = false;

		Application.targetFrameRate = 60;
	}

	void _StartHandheldIndicator() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator();
	}

	void Update() {
		switch( m_Step ) {
		case Step.WaitSys:
			if( Time.timeSinceLevelLoad >= m_IntervalSeconds ) {
				_StartHandheldIndicator();
				// The flag is set and saved right after the event, so the first-boot event is sent
				// only on a run where it has not yet been saved.
				if( ! UserData.savedata.mark_1stboot ) {
					UserData.savedata.mark_1stboot = true;
					ElnebexAnalytics.CustomEvent("User", new Dictionary<string, object>{{"1stboot", 1}});
					SingletonMono<UserData>.I().Save();
				}

				SceneLoader.LoadAsync("Title");
				m_Step = Step.WaitAsync;
			}
			break;

		case Step.WaitAsync:
			if( SceneLoader.isLoaded ) {
				SceneLoader.TransScene();
				m_Step = Step.Nop;
			}
			break;
		}
	}
}
