/*
 * Removes its own game object one second after it starts.
 */
using UnityEngine;

public class DestroyScript : MonoBehaviour {

	void Start () {
		Invoke ("Derstroy", 1);
	
	}

	public void Derstroy(){
		Destroy (this.gameObject);
	}
}
