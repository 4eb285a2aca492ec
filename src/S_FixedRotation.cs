/*
 * Resets the object's world rotation to identity every frame, cancelling any inherited rotation.
 */
using UnityEngine;

public class S_FixedRotation : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
		transform.rotation = Quaternion.identity;
	}
}
