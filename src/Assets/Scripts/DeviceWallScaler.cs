/*
 * Scales the object's X by screen aspect over 750:1334, so a 1125x2436 screen gives about 0.82.
 */
using UnityEngine;

public class DeviceWallScaler : MonoBehaviour {

	private const float BaseAspect = 750f/1334f;

	void Start () {
		float width  = (float)Screen.width;
		float height = (float)Screen.height;
		float wh = width / height;
		float scale = wh / BaseAspect;
		gameObject.transform.SetLocalScaleX(scale);
	}
}
