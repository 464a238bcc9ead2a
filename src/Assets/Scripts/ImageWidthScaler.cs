/*
 * Sets the X scale to screen width over height divided by 750/1334, so a 750x1334 screen keeps
 * scale 1.
 */
using UnityEngine;

public class ImageWidthScaler : MonoBehaviour 
{
	private const float BaseImageAspect = 750f/1334f;

	private SpriteRenderer bg = null;
	private Vector2 Offset;
	
	void Start () {
		bg = gameObject.GetComponent<SpriteRenderer>();

		float width  = (float)Screen.width;
		float height = (float)Screen.height;
		float wh = width / height;
		float scale = wh / BaseImageAspect;
		gameObject.transform.SetLocalScaleX(scale);
	}
}
