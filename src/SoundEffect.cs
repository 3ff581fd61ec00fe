using UnityEngine;

/// <summary>
/// Holds kill sounds by stage; CubeMovement plays the entry at generation - 1.
/// </summary>
public class SoundEffect : MonoBehaviour {
	public AudioClip[] soundEffects = new AudioClip[6];
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
}
