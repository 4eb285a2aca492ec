using UnityEngine;
using UnityEngine.UI;

public class S_GUIFadeInOut : MonoBehaviour {

	public float fadeTime = 0.3f;

	private bool shown;

	void Awake()
	{
		// A FadeIn that came while a parent was inactive stands.
		shown = shown || GetComponent<CanvasGroup> ().alpha > 0;
	}

	// Fades on the timekeeper's unscaled time, so panels still fade while the game is paused.
	void Update () {
		CanvasGroup group = GetComponent<CanvasGroup> ();
		float step = S_Timekeeper.instance.deltaTime / fadeTime;
		group.alpha = Mathf.Clamp01 (group.alpha + (shown ? step : -step));

		if (!shown && group.alpha <= 0) {
			gameObject.SetActive (false);
		}
	}

	public void FadeIn () {
		if (!gameObject.activeSelf) {
			GetComponent<CanvasGroup> ().alpha = 0;
			gameObject.SetActive (true);
		}
		shown = true;
	}

	public void FadeOut () {
		if (gameObject.activeSelf) {
			shown = false;
		}
	}
}
