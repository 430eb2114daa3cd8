//Stand-in of 2D Toolkit's animated sprite: Play(clip) makes that clip the current one; nothing is drawn.
using UnityEngine;

public class tk2dAnimatedSprite : MonoBehaviour {
	public string currentClip;

	public void Play(string name) {
		currentClip = name;
	}
}
