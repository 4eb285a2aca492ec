/*
 * Singleton holding prefab references that S_GameHandler reads to spawn the player, scenery,
 * secrets and river parts; Awake keeps the first instance.
 */
using UnityEngine;

public class S_PrefabManager : MonoBehaviour {

	public static S_PrefabManager instance;

	public GameObject player;
	public GameObject explosionEffect;
	public GameObject deathEffect;

	public GameObject segment;
	public GameObject coin;

	public GameObject ark;
	public GameObject burningBush;

	public GameObject[] trees;
	public GameObject[] rocks;
	public GameObject[] riverParts;

	void Awake()
	{
		if (!instance)
			instance = this;
		else
			Destroy (gameObject);		
	}
}
