using UnityEngine;

/// <summary>
/// On the Thwomp, which follows the cursor in its own plane; the characters it touches die.
/// </summary>
public class PlayerControls : MonoBehaviour {
	private Plane _plane;

	// Use this for initialization
	void Start () {
		_plane = new Plane(Vector3.back, transform.position.z);
	}

	// Update is called once per frame
	void Update () {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		float distance;
		if (_plane.Raycast(ray, out distance)) {
			transform.position = ray.origin + ray.direction * distance;
		}
	}

	public void killThwomp() {
		Destroy(gameObject);
	}
}
