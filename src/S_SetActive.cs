/*
 * Lets other code hide or show this GameObject.
 */
using UnityEngine;

public class S_SetActive : MonoBehaviour {

	public void Deactivate ()
	{
		gameObject.SetActive (false);
	}

	public void Activate ()
	{
		gameObject.SetActive (true);
	}
}
