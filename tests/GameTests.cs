/*
 * Drives the game through the engine in stubs/UnityEngine: each test restores Global's and
 * CubeSpawner's statics from a snapshot, loads the main level, then steps frames while setting
 * Input.mousePosition or Input.pressed as a player would. Helpers turn this into clicks, stage
 * openings and frame-by-frame velocity traces. Sounds are checked by counting the lines that
 * AudioSource prints into the captured console output. Results are read back through Engine.All,
 * GameObject.Find and the implicit bool, which turns false once a character's object has been
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a new game in the example's main level and runs the stand-in's frame loop, as the
/// example's commands do. Global and CubeSpawner keep their state in statics, so the tests stay in this
/// one class, which xunit runs one test at a time.
/// </summary>
public class GameTests {
	/// <summary>
	/// Speed 50 along each screen direction, listed clockwise from right, as the stage 1 and 2
	/// traces expect.
	/// </summary>
	private static readonly Vector3 Right = new Vector3(50, 0, 0), Down = new Vector3(0, -50, 0), Left = new Vector3(-50, 0, 0), Up = new Vector3(0, 50, 0);
	/// <summary>
	/// Global's and CubeSpawner's statics as a new game has them, taken before the first test.
	/// </summary>
	private static readonly Dictionary<FieldInfo, object> newGame = new[] { typeof(Global), typeof(CubeSpawner) }
		.SelectMany(type => type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
		.Where(field => !field.IsLiteral).ToDictionary(field => field, field => Copy(field.GetValue(null)));
	private readonly StringWriter output = new StringWriter();

	public GameTests() {
		foreach (KeyValuePair<FieldInfo, object> field in newGame) {
			// The copy is cloned again because the test writes into the restored arrays; without
			// this, the next test would start from this test's counts.
			field.Key.SetValue(null, Copy(field.Value));
		}
		Engine.quit = false;
		Input.mousePosition = new Vector3(0, -150, 0);
		// Each test gets its own writer, so Count sees only the lines printed since this test
		// began.
		Console.SetOut(output);
		Program.RegisterLevels();
		Engine.Load("main");
	}

	private static object Copy(object value) => value is Array array ? array.Clone() : value;

	/// <summary>
	/// This is rebuilt from the scene on each read, in the order the objects joined it, so index 0
	/// is the oldest character still alive.
	/// </summary>
	private static List<CubeMovement> Characters => Engine.All<CubeMovement>();

	private static void Run(float seconds) => Program.Run(seconds);

	/// <summary>
	/// Opens the stage as an extinction does: the Thwomp goes from stage 3 on, and a round spawns.
	/// </summary>
	private static void StartStage(int generation) {
		Global.generation = generation;
		GameObject thwomp = GameObject.Find("Thwomp");
		// A Find that comes up empty gives null, which the implicit bool turns into false, so
		// stages after the Thwomp has gone skip this.
		if (generation > 2 && thwomp) {
			thwomp.GetComponent<PlayerControls>().killThwomp();
		}
		CubeSpawner.SpawnNewRound();
		Run(0.6f);
	}

	/// <summary>
	/// In the stub, ScreenPointToRay takes the cursor's x and y as world coordinates and casts
	/// along +z, so the ray goes through the character's box; Frame clears pressed, so the click
	/// lasts this one frame.
	/// </summary>
	private static void Click(CubeMovement character) {
		Input.mousePosition = character.transform.position;
		Input.pressed.Add("mouse 0");
		Engine.Frame();
	}

	/// <summary>
	/// The character's velocities frame by frame, each change once.
	/// </summary>
	private static List<Vector3> Velocities(CubeMovement character, float seconds) {
		List<Vector3> velocities = new List<Vector3>();
		// The frame count is seconds over the fixed 0.02 step, e.g. 15 s gives 750 frames and 3.5
		// s gives 175.
		for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) {
			Engine.Frame();
			if (velocities.Count == 0 || velocities[velocities.Count - 1] != character.rigidbody.velocity) {
				velocities.Add(character.rigidbody.velocity);
			}
		}
		return velocities;
	}

	/// <summary>
	/// Splitting on the whole line leaves one more piece than there are matches, so two plays give
	/// 3 pieces and a count of 2.
	/// </summary>
	private int Count(string line) => output.ToString().Split(line + "\n").Length - 1;

	[Fact]
	public void Stage1SpawnsEachTypeInTurnAtTheSpawnerThenStops() {
		Run(0.1f);
		CubeMovement first = Assert.Single(Characters);
		Assert.Equal("Character 1(Clone)", first.name);
		Assert.Equal(new Vector3(10, 10, 10), first.transform.localScale);
		Run(0.7f);
		Assert.Equal("Character 2(Clone)", Characters[1].name);
		// Run(0.1f) is 5 frames; localScale 10 is Global.characterScale on every axis.
		Assert.InRange(Characters[1].transform.position.x, -100, -95);
		Run(25);
		Assert.Equal(7 * 4, Characters.Count);
		for (int i = 0; i < Characters.Count; i++) {
			Assert.Equal(i % 7 + 1, Characters[i].charNumber);
		}
	}

	[Fact]
	public void Stage1MovesRightTheWallsTurnItClockwiseAndStage2TurnsEachSecond() {
		Run(0.1f);
		Assert.Equal(new[] { Right, Down, Left, Up, Right }, Velocities(Characters[0], 15));
		Global.generation = 2;
		CubeSpawner.SpawnNewRound();
		Engine.Frame();
		CubeMovement spawned = Characters[Characters.Count - 1];
		Assert.Equal(new[] { Right, Down, Left, Up }, Velocities(spawned, 3.5f));
	}

	[Fact]
	public void Stages3To6MoveByTheirOwnRules() {
		StartStage(3);
		CubeMovement character = Characters[0];
		float speed = character.rigidbody.velocity.magnitude;
		Run(1);
		Assert.NotEqual(speed, character.rigidbody.velocity.magnitude);
		Global.generation = 4;
		// The cursor sits 15 units left of the character, and two frames later its x velocity must
		// have grown.
		Input.mousePosition = character.transform.position - new Vector3(15, 0, 0);
		float awayFromCursor = character.rigidbody.velocity.x;
		Run(0.04f);
		Assert.True(character.rigidbody.velocity.x > awayFromCursor);
		StartStage(6);
		Run(5);
		foreach (CubeMovement each in Characters) {
			// Index 10 of "Character N(Clone)" is the digit N, so types 1, 2, 5 and 6 are expected
			// to fall and 3, 4 and 7 not.
			Assert.Equal("1256".Contains(each.name[10]), each.rigidbody.useGravity);
		}
		Assert.Contains(Characters, c => c.charNumber == 3 && c.rigidbody.velocity.magnitude == 50);
	}

	[Fact]
	public void TheThwompFollowsTheCursorKillsWhatItTouchesAndGoesWhenStage3Opens() {
		Run(1);
		CubeMovement first = Characters[0], second = Characters[1];
		// Just ahead of the first, in the characters' plane at z 20, which is the Thwomp's too.
		Vector3 ahead = first.transform.position + new Vector3(20, 10, 0);
		Input.mousePosition = ahead;
		Run(0.4f);
		// The Thwomp's plane is z = its own z, so the ray from the cursor's x and y meets it
		// exactly at ahead.
		Assert.Equal(ahead, GameObject.Find("Thwomp").transform.position);
		Assert.False(first);
		Assert.Equal(3, Global.numCharsLeft[0]);
		// With one of type 2 left, the Thwomp's touch ends that type, generation goes from 2 to 3,
		// and the Thwomp is removed.
		Global.generation = 2;
		Global.numCharsLeft[1] = 1;
		Input.mousePosition = second.transform.position;
		Run(0.1f);
		Assert.Equal(3, Global.generation);
		Assert.Null(GameObject.Find("Thwomp"));
	}

	[Fact]
	public void FromStage3AClickKillsAndInStage4TheCursorAlone() {
		StartStage(3);
		int count = Characters.Count;
		// In stage 3 a hover alone does nothing, since HUD acts on the cursor alone only when
		// generation is 4.
		Input.mousePosition = Characters[0].transform.position;
		Engine.Frame();
		Assert.Equal(count, Characters.Count);
		Click(Characters[0]);
		Assert.Equal(count - 1, Characters.Count);
		Global.generation = 4;
		Input.mousePosition = Characters[0].transform.position;
		Engine.Frame();
		Assert.Equal(count - 2, Characters.Count);
	}

	[Fact]
	public void InStage5OnlyAHitFasterThan100AcrossTheWallKills() {
		Global.generation = 5;
		GameObject prefab = Engine.All<CubeSpawner>()[0].prefabs[0];
		CubeMovement fast = ((GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(100, 40, 20), Quaternion.identity)).GetComponent<CubeMovement>();
		CubeMovement slow = ((GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(110, -40, 20), Quaternion.identity)).GetComponent<CubeMovement>();
		fast.rigidbody.velocity = new Vector3(150, 0, 0);
		// The slow one moves at about 208.8 overall, but only 60 across the wall, so it bounces
		// back with negative x instead of dying.
		slow.rigidbody.velocity = new Vector3(60, 200, 0);
		Run(0.3f);
		Assert.False(fast);
		Assert.Single(Engine.objects, o => o.name == "Explosion(Clone)");
		Assert.True(slow);
		Assert.True(slow.rigidbody.velocity.x < 0);
		Assert.Equal(3, Global.numCharsLeft[0]);
	}

	[Fact]
	public void TheLastOfATypeKilledOpensTheNextStageAndANewRoundWithoutIt() {
		Run(1);
		CubeMovement second = Characters[1];
		Global.numCharsLeft[0] = 1;
		Input.mousePosition = Characters[0].transform.position;
		Run(0.1f);
		// The cursor moves off so that the Thwomp kills nothing more during the transition.
		Input.mousePosition = new Vector3(0, -150, 0);
		Assert.Equal(2, Global.generation);
		Run(1);
		GameObject[] visuals = second.generations;
		// transitionLerpT climbs by 0.02 / 2 a frame, so about 1 s into the 2 s transition both
		// visuals sit near half alpha.
		Assert.InRange(visuals[0].renderer.material.color.a, 0.4f, 0.6f);
		Assert.True(visuals[1].renderer.enabled);
		Assert.InRange(visuals[1].renderer.material.color.a, 0.4f, 0.6f);
		Run(2);
		// After 2 more seconds the transition has ended, with the old visual hidden and the new
		// one opaque.
		Assert.False(visuals[0].renderer.enabled);
		Assert.Equal(1f, visuals[1].renderer.material.color.a);
		Assert.Equal(4, Characters.Count(c => c.charNumber == 3));
		Assert.DoesNotContain(Characters, c => c.charNumber == 1);
		// Each count left is the characters alive of that type: those stage 1 never spawned are not counted.
		Assert.Equal(Enumerable.Range(2, 6).Select(n => Characters.Count(c => c.charNumber == n)), Global.numCharsLeft.Skip(1));
	}

	[Fact]
	public void RoundsSpawnAtTheSixPlacesWithOneFewerOfEachFromStage4() {
		Global.generation = 3;
		CubeSpawner.SpawnNewRound();
		List<Vector3> places = new List<Vector3>();
		for (int i = 0; i < 7; i++) {
			Engine.Frame();
			places.Add(Characters[Characters.Count - 1].transform.position);
		}
		Assert.Equal(new Vector3(-60, 40, 20), places[0]);
		Assert.Equal(6, places.Distinct().Count());
		// The seventh spawn lands back on the first place, so the places repeat every six spawns.
		Assert.Equal(places[0], places[6]);
		Run(0.6f);
		Assert.Equal(4, Global.numOfEachCharacter);
		StartStage(4);
		Assert.Equal(3, Global.numOfEachCharacter);
		// 7 * 4 from stage 3 plus 7 * 3 from stage 4 makes 49.
		Assert.Equal(7 * 4 + 7 * 3, Characters.Count);
	}

	[Fact]
	public void AKillPlaysThatCharactersSoundForTheStageItHappenedIn() {
		StartStage(3);
		Global.numCharsLeft[0] = 1;
		Click(Characters[0]);
		Assert.Equal(4, Global.generation);
		// The sound carries 3, the stage of the kill, even though generation is already 4.
		Assert.Equal(1, Count("playing Character 1 kill sound 3 once"));
	}

	[Fact]
	public void EachStagesTrackPlaysRestartsWhenItEndsAndChangesWithTheStage() {
		Run(31);
		// Over 31 s the stage 1 track has ended once and been played again.
		Assert.Equal(2, Count("playing stage 1 music"));
		Global.generation = 2;
		Engine.Frame();
		Assert.EndsWith("stopped stage 1 music\nplaying stage 2 music\n", output.ToString());
	}

	[Fact]
	public void TheSixthExtinctionEndsTheGameOnTheFinalTrackUntilEscape() {
		StartStage(6);
		Global.numCharsLeft[0] = 1;
		Click(Characters[0]);
		// LoadLevel only takes effect at the end of a frame, so one more frame is needed before
		// the final level replaces the scene.
		Engine.Frame();
		Assert.Empty(Characters);
		Run(31);
		Assert.Equal(2, Count("playing final music"));
		Input.pressed.Add("escape");
		Engine.Frame();
		Assert.EndsWith("stopped final music\n", output.ToString());
		Assert.True(Engine.quit);
	}
}
