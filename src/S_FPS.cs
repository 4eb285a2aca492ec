/*
 * Shows a smoothed frame rate; each frame halves the gap, so 60 then a 30 fps frame gives 45.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_FPS : MonoBehaviour {
	public Text text;

	private float average = 60;

	void Start () {
	
	}

	void Update () {
		// Skipped while paused, when deltaTime is zero.
		if (Time.timeScale > 0) {
			average = (average + (1f / Time.deltaTime)) / 2;
			text.text = "FPS: " + Mathf.FloorToInt (average);
		}
	}
}
