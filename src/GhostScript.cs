using UnityEngine;

//The ghost that a miss leaves: Main clones the player and enables the clone's GhostScript, which
//plays the "wrong" clip, rises and drifts back, and destroys its object after one second.
public class GhostScript : MonoBehaviour {
	public float lifetime = 1.0f;
	public float rise = 2.0f;
	public float drift = 5.0f;
	private float startTime;

	void Start() {
		startTime = Time.time;
		GetComponent<tk2dAnimatedSprite>().Play("wrong");
	}

	void Update() {
		transform.Translate(-drift*Time.deltaTime, rise*Time.deltaTime, 0);
		if(Time.time >= startTime + lifetime) {
			Destroy(gameObject);
		}
	}
}
