/*
 * Coin pickup: first 2D trigger contact spawns an explosion removed after 5 seconds, counts a coin
 * and destroys the coin; pickedUp blocks repeat contacts.
 */
using UnityEngine;

public class S_Point : MonoBehaviour {

	private bool pickedUp;

	public void OnTriggerEnter2D (Collider2D other)
	{
		if (!pickedUp) {
			pickedUp = true;
			GameObject ef = (GameObject)Instantiate (S_PrefabManager.instance.explosionEffect, transform.position, Quaternion.identity);
			Destroy (ef, 5);
			S_GameHandler.instance.AddCoin ();
			Destroy (gameObject);
		}
	}
}
