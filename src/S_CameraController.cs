/*
 * Keeps the camera at a fixed offset from the target every frame; PanInstantly applies that
 * position on demand.
 */
using UnityEngine;

public class S_CameraController : MonoBehaviour {
	public Transform target;
	public Vector3 offset;

	void Start () {
	
	}

	void Update () {
		transform.position = target.position + offset;
	}

	public void PanInstantly () {
		transform.position = target.position + offset;
	}
}
