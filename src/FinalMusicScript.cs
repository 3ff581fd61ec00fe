using UnityEngine;

/// <summary>
/// Keeps the final track looping, and Escape stops it before quitting.
/// </summary>
public class FinalMusicScript : MonoBehaviour {
	public AudioClip clip;
	public GameObject global;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Restarts the clip every time it ends, so the track loops.
		if (!transform.audio.isPlaying) {
			transform.audio.Play();
		}
		if (Input.GetKeyDown("escape")) {
			if (transform.audio.isPlaying) {
				transform.audio.Stop();
			}
			Application.Quit();
		}
	}
}
