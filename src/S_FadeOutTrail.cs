/*
 * Shortens the trail's lifetime each frame, easing it toward zero so the trail fades away.
 */
using UnityEngine;

public class S_FadeOutTrail : MonoBehaviour {

	private TrailRenderer tr;
	private float length = 5;

	void Start () {
		tr = GetComponent <TrailRenderer> ();
		length = tr.time;
	}

	void Update () {
		length = Mathf.Lerp (length, 0, Time.deltaTime);
		tr.time = length;
	}
}
