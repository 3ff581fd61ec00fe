using UnityEngine;

/// <summary>
/// The game's state, shared by the scripts in static fields. On the scene's "global" object, whose
/// Update carries the transition from one stage to the next.
/// </summary>
public class Global : MonoBehaviour {
	public static int generation = 1;
	public static float characterScale = 10f;
	public static bool isTransitioning;
	public static float transitionLerpT;
	public static int numOfEachCharacter = 4;
	/// <summary>
	/// Stage 1 spawns numOfEachCharacter of each type without counting them, so the counts start there.
	/// </summary>
	public static int[] numCharsLeft = {4, 4, 4, 4, 4, 4, 4};
	public static bool[] characterExtinct = new bool[7];
	private const float TransitionTime = 2f;

	// Update is called once per frame
	void Update () {
		if (isTransitioning) {
			// transitionLerpT stays at exactly 1 for one frame, so that CubeMovement hides the old visual.
			if (transitionLerpT == 1f) {
				isTransitioning = false;
				CubeSpawner.SpawnNewRound();
			} else {
				transitionLerpT = Mathf.Min(transitionLerpT + Time.deltaTime / TransitionTime, 1f);
			}
		}
	}

	/// <summary>
	/// Called after generation++ with the index of the type that died out; past stage 6 the game ends.
	/// </summary>
	public static void startTransition(int extinctCharacter) {
		characterExtinct[extinctCharacter] = true;
		if (generation > 6) {
			Application.LoadLevel("final");
		} else {
			transitionLerpT = 0f;
			isTransitioning = true;
		}
	}
}
