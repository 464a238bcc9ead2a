using UnityEngine;

public class PlayerRot : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update (){
        // Half a turn per second about the z axis, independent of frame rate.
        transform.Rotate(Vector3.forward * Time.deltaTime * -180f);
    }


}
