/*
 * Supplies frame time that ignores Time.timeScale, including while paused at a timeScale of 0.
 */
using UnityEngine;

public class S_Timekeeper : MonoBehaviour {

	public static S_Timekeeper instance;

	private float prevRealTime;
	private float thisRealTime;

	void Awake()
	{
		if (!instance)
			instance = this;
		else
			Destroy (gameObject);
	}

	void Update()
	{
		prevRealTime = thisRealTime;
		thisRealTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// At scale 0.5 a scaled delta of 0.01 becomes 0.02; at scale 0 it uses real time since the
	/// previous Update's sample.
	/// </summary>
	public float deltaTime {
		get {
			if (Time.timeScale > 0.0f)
				return Time.deltaTime / Time.timeScale;
			else
				return Time.realtimeSinceStartup - prevRealTime;
		}
	}
}
