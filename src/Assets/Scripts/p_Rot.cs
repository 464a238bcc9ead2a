using UnityEngine;

public class p_Rot : MonoBehaviour {

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Turns 180 degrees per second about -Z regardless of frame rate, one full turn every 2
        // seconds.
        transform.Rotate(Vector3.back * Time.deltaTime * 180);
    }
}
