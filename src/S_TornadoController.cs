/*
 * Moves the tornado to the player and shows it, or hides it; the last controller to wake is the
 * shared instance.
 */
using UnityEngine;

public class S_TornadoController : MonoBehaviour {

	public static S_TornadoController instance;

	public GameObject tornado;

	void Awake()
	{
		instance = this;
	}

	public void Activate ()
	{
		tornado.transform.position = S_Player.instance.transform.position;
		tornado.SetActive (true);
	}

	public void Deactivate ()
	{
		tornado.SetActive (false);
	}
}
