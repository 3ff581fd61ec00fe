/*
 * Spawns the seven prefab types in turn: in stage 1 one every 0.7 seconds at this spawner's
 * position, and after SpawnNewRound one per frame at six fixed points, skipping extinct types and
 * adding each to Global.numCharsLeft. charNumber and numSpawns are static, so SpawnNewRound and
 * every spawner share one cycle.
 */
using UnityEngine;

public class CubeSpawner : MonoBehaviour {
	public GameObject[] prefabs = new GameObject[7];
	private float nextSpawn;
	private float spawnRate = 0.7f;
	private static int charNumber;
	private static int numSpawns;
	private Vector3[] spawnArr = new Vector3[6];
	private static bool spawnMore;
	private int spawnLocIndex;

	// Use this for initialization
	void Start () {
		spawnArr[0] = new Vector3(-60, 40, 20);
		spawnArr[1] = new Vector3(0, 40, 20);
		spawnArr[2] = new Vector3(60, 40, 20);
		spawnArr[3] = new Vector3(-60, -40, 20);
		spawnArr[4] = new Vector3(0, -40, 20);
		spawnArr[5] = new Vector3(60, -40, 20);
	}
	
	// Update is called once per frame
	void Update () {		
		if (Global.generation == 1 && Time.time > nextSpawn && numSpawns < Global.numOfEachCharacter) {
			nextSpawn = Time.time + spawnRate;
			Instantiate(prefabs[charNumber], transform.position, Quaternion.identity);
			charNumber++;
			if (charNumber == 7) {
				charNumber = 0;
				numSpawns++;
			}
		} else if (spawnMore) {
			if (numSpawns < Global.numOfEachCharacter) {
				if (!Global.characterExtinct[charNumber]) {
					Instantiate(prefabs[charNumber], spawnArr[spawnLocIndex++], Quaternion.identity);
					Global.numCharsLeft[charNumber]++;
				}
				if (spawnLocIndex >= 6) {
					spawnLocIndex = 0;
				}
				charNumber++;
				if (charNumber == 7) {
					charNumber = 0;
					numSpawns++;
				}
			} else {
				spawnMore = false;
			}
		}
	}

	public static void SpawnNewRound() {
		// Stage 1 counted all its characters up front; those it had not spawned when it ended never come.
		if (Global.generation == 2) {
			// Example: with 3 of each type and the cycle stopped at numSpawns 1, charNumber 4,
			// slots 11 to 20 never spawned, so ten counts are removed, one per slot, from type i %
			// 7.
			for (int i = numSpawns * 7 + charNumber; i < Global.numOfEachCharacter * 7; i++) {
				Global.numCharsLeft[i % 7]--;
			}
		}
		spawnMore = true;
		numSpawns = 0;
		if (Global.generation > 3) {
			Global.numOfEachCharacter--;
		}
		Debug.Log("spawned " + Global.numOfEachCharacter + " on level " + Global.generation);
	}
}
