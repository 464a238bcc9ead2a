using UnityEngine;

/// <summary>
/// Attaching this component adds no behaviour; both callbacks are empty.
/// </summary>
public class CharaAnim_Walk : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
