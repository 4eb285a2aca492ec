/*
 * Sets the particle renderer's sorting order from renderOrder at start, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleRenderOrder : MonoBehaviour {
	
	public int renderOrder;
	

	// Use this for initialization
	void Start () {
		GetComponent<ParticleSystem> ().GetComponent<Renderer>().sortingOrder = renderOrder;
	}
}
