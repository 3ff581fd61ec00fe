using UnityEngine;

/// <summary>
/// On the Main Camera: plays the kill sounds, and from stage 3 on kills the character under the
/// cursor with a click, or in stage 4 with the cursor alone.
/// </summary>
public class HUD : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		RaycastHit hit;
		if (Global.generation > 2 && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
			CubeMovement character = hit.collider.GetComponent<CubeMovement>();
			if (character) {
				if (Input.GetMouseButtonDown(0)) {
					character.MouseClickKill();
				} else if (Global.generation == 4) {
					character.MouseOverKill();
				}
			}
		}
	}

	/// <summary>
	/// Plays the clip once beside whatever the camera's AudioSource is playing.
	/// </summary>
	public void fireSoundEffect(AudioClip clip) {
		audio.PlayOneShot(clip);
	}
}
