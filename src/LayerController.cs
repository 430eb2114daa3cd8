using UnityEngine;

//Scrolls the scene's background layers: while scrolling is on, each layer's texture offset moves
//every frame and wraps around, so that the picture loops.
public class LayerController : MonoBehaviour {
	public GameObject[] layers;
	public float speed = 0.1f;
	private bool scrolling = false;

	public void StartStopScolling(bool scroll) {
		scrolling = scroll;
	}

	void Update() {
		if(scrolling) {
			foreach(GameObject layer in layers) {
				Material material = layer.renderer.material;
				material.mainTextureOffset = new Vector2(Mathf.Repeat(material.mainTextureOffset.x + speed*Time.deltaTime, 1.0f), 0);
			}
		}
	}
}
