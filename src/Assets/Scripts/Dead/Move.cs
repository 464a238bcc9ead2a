using UnityEngine;

public class Move : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Scaling by deltaTime keeps the drift at 160 local units per second at any frame rate.
        transform.SetLocalPosition(transform.localPosition.x + 160 * Time.deltaTime, transform.localPosition.y,transform.localPosition.z);
	    
	}
}
