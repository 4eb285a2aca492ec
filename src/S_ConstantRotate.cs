/*
 * Spins the object about its own up axis at 1500 degrees per second; after SlowDown the speed
 * eases toward zero.
 */
using UnityEngine;

public class S_ConstantRotate : MonoBehaviour {

	private bool spin = true;
	private float speed = 1500;

	void Start () {
	
	}

	void Update () {
		transform.RotateAround (transform.position, transform.up, Time.deltaTime * speed);
		if (!spin) {
			speed = Mathf.Lerp (speed, 0, Time.deltaTime);

		}
	}

	public void SlowDown () {
		spin = false;
	}
}
