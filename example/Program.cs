using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The host's part: builds the levels as the game's scenes hold them, with blank clips for the missing
/// sound, and turns typed commands into the cursor, clicks, keys and frames.
/// </summary>
public static class Program {
	private const string Usage = "commands: mouse X Y | click | key NAME | run SECONDS | state";

	public static void Main() {
		RegisterLevels();
		Engine.Load("main");
		// The cursor starts off the arena, where the Thwomp touches no one.
		Input.mousePosition = new Vector3(0, -150, 0);
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try {
				// A blank line becomes "" and falls to default. The when guards also send a known
				// command with the wrong word count to the usage line.
				switch (words.Length > 0 ? words[0] : "") {
				case "mouse" when words.Length == 3:
					Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
					break;
				case "click":
					Input.pressed.Add("mouse 0");
					break;
				case "key" when words.Length == 2:
					Input.pressed.Add(words[1]);
					break;
				case "run" when words.Length == 2:
					Run(Number(words[1]));
					break;
				case "state":
					State();
					break;
				default:
					Console.WriteLine(Usage);
					break;
				}
			} catch (FormatException) {
				Console.WriteLine(Usage);
			}
		}
	}

	/// <summary>
	/// Runs the frames of that many seconds, or until the game quits.
	/// </summary>
	public static void Run(float seconds) {
		// Time.deltaTime is a fixed 0.02, so run 1 gives 50 frames. Zero, negative values, or
		// anything under half a step rounds to no frames.
		for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0 && !Engine.quit; i--) {
			Engine.Frame();
		}
	}

	public static void RegisterLevels() {
		// Engine.Load("main") in Main and Global's LoadLevel("final") look these keys up, so
		// renaming one breaks that lookup.
		Engine.levels["main"] = MainLevel;
		Engine.levels["final"] = FinalLevel;
	}

	/// <summary>
	/// The camera sits at z -500 and ScreenPointToRay casts along +z, so screen x and y map
	/// straight onto the arena.
	/// </summary>
	private static void MainLevel() {
		GameObject camera = new GameObject("Main Camera");
		camera.transform.position = new Vector3(0, 0, -500);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		MusicScript music = camera.AddComponent<MusicScript>();
		for (int i = 0; i < 6; i++) {
			music.levelMusicFiles[i] = Clip("stage " + (i + 1) + " music", 30);
		}
		camera.AddComponent<HUD>();
		new GameObject("global").AddComponent<Global>();
		GameObject spawner = new GameObject("Spawner");
		spawner.transform.position = new Vector3(-100, 0, 20);
		CubeSpawner cubeSpawner = spawner.AddComponent<CubeSpawner>();
		for (int i = 0; i < 7; i++) {
			cubeSpawner.prefabs[i] = Character(i + 1);
		}
		// The arena is x -120..120, y -90..90.
		Box("Right Wall", new Vector3(170, 0, 20), new Vector3(100, 380, 800));
		// Each wall is 100 thick, so its inner face is 50 in from its centre: for example 170 - 50
		// gives the arena edge at x 120, and 140 - 50 gives y 90.
		Box("Bottom Wall", new Vector3(0, -140, 20), new Vector3(440, 100, 800));
		Box("Left Wall", new Vector3(-170, 0, 20), new Vector3(100, 380, 800));
		Box("Top Wall", new Vector3(0, 140, 20), new Vector3(440, 100, 800));
		// The Thwomp has no Rigidbody but the characters do, so Physics.Step still tests those
		// pairs. Because it is a trigger, they get OnTriggerEnter and are not pushed out.
		Collider thwomp = Box("Thwomp", new Vector3(0, -150, 20), new Vector3(20, 20, 20));
		thwomp.isTrigger = true;
		thwomp.gameObject.AddComponent<PlayerControls>();
	}

	private static void FinalLevel() {
		GameObject final = new GameObject("Final Music");
		final.AddComponent<AudioSource>().clip = Clip("final music", 30);
		final.AddComponent<FinalMusicScript>();
	}

	private static Collider Box(string name, Vector3 position, Vector3 size) {
		GameObject box = new GameObject(name);
		box.transform.position = position;
		box.transform.localScale = size;
		return box.AddComponent<Collider>();
	}

	/// <summary>
	/// A character prefab, out of the scene; its name holds the type's digit at index 10.
	/// </summary>
	private static GameObject Character(int type) {
		GameObject character = Prefab("Character " + type);
		character.AddComponent<Rigidbody>();
		character.AddComponent<Collider>();
		CubeMovement movement = character.AddComponent<CubeMovement>();
		movement.charNumber = type;
		for (int i = 0; i < 7; i++) {
			movement.generations[i] = Prefab("Character " + type + " visual " + (i + 1));
			// Only the first generation's visual starts out drawn.
			movement.generations[i].AddComponent<Renderer>().enabled = i == 0;
		}
		movement.ps2Explosion = Prefab("Explosion").transform;
		SoundEffect sound = character.AddComponent<SoundEffect>();
		for (int i = 0; i < 6; i++) {
			sound.soundEffects[i] = Clip("Character " + type + " kill sound " + (i + 1), 1);
		}
		return character;
	}

	private static GameObject Prefab(string name) {
		GameObject prefab = new GameObject(name);
		// The constructor adds every GameObject to the scene. Removing it keeps the prefab out of
		// frames, physics and All, leaving it only as a source for Instantiate.
		Engine.objects.Remove(prefab);
		return prefab;
	}

	private static AudioClip Clip(string name, float length) {
		// The length is in seconds, and AudioSource.isPlaying stays true that long after Play.
		return new AudioClip { name = name, length = length };
	}

	private static float Number(string word) {
		// Invariant culture makes "1.5" parse the same on any locale.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The generation, the counts left, and each character with its shown visuals.
	/// </summary>
	private static void State() {
		Console.WriteLine("generation " + Global.generation + ", left " + string.Join(" ", Global.numCharsLeft));
		// Prefabs are not in Engine.objects, so only spawned characters are listed.
		foreach (CubeMovement character in Engine.All<CubeMovement>()) {
			string shown = "";
			foreach (GameObject visual in character.generations) {
				if (visual.renderer.enabled) {
					shown += ", " + visual.name + " alpha " + visual.renderer.material.color.a.ToString("0.00", CultureInfo.InvariantCulture);
				}
			}
			Console.WriteLine(character.name + " at " + character.transform.position + shown);
		}
	}
}
