/*
 * Plays levelMusicFiles[generation - 1] on the attached AudioSource, restarting it whenever it
 * stops, and when the generation changes while a clip plays, stops it and starts the new level's
 * clip.
 */
using UnityEngine;

public class MusicScript : MonoBehaviour {
	private int currentPlayingLevel;
	public AudioClip[] levelMusicFiles = new AudioClip[6];
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (currentPlayingLevel == (Global.generation - 1)) {
			if (!transform.audio.isPlaying) {
				currentPlayingLevel = Global.generation - 1;
				transform.audio.clip = levelMusicFiles[currentPlayingLevel];
				transform.audio.Play();
			}
		} else { 
			if (transform.audio.isPlaying) {
				transform.audio.Stop();
				currentPlayingLevel = Global.generation - 1;
				transform.audio.clip = levelMusicFiles[currentPlayingLevel];
				transform.audio.Play();
			}
		}
	}
}
