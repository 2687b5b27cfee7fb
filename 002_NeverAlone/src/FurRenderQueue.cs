using UnityEngine;

using System.Collections;

/*
 * Our simple Render Queue modifier on existing meshes
 * */
public class FurRenderQueue : MonoBehaviour {
	
	/// <summary>
	/// The base queue; FurGenerator adds the layer index to it before Start runs.
	/// </summary>
	public int queue = 3010;
	
	void Start() {
		// Accessing material makes an instance for this renderer, so the queue does not affect
		// other objects sharing the material.
		GetComponent<Renderer>().material.renderQueue = queue;
	}
	
	void Update () {
	}
}
