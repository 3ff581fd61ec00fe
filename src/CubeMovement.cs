/*
 * Drives one character whose behaviour depends on the shared Global.generation stage. In stages 1
 * and 2 it steers by setting a stored velocity that Update copies onto the rigidbody, stage 3 adds
 * random impulses, and stages 4 to 6 apply forces in FixedUpdate. Wall hits, the Thwomp trigger
 * and the two public kill methods share one removal path: decrement this type's count in
 * Global.numCharsLeft, play a per-stage sound, and on reaching zero raise Global.generation and
 * call Global.startTransition before destroying the object. Update also cross-fades the
 * generations models while a transition runs.
 */
using UnityEngine;

public class CubeMovement : MonoBehaviour {
	/// <summary>
	/// Base magnitude for the four axis vectors built in Start, for the random impulses and for the
	/// stage 6 pushes.
	/// </summary>
	private float speed = 50f;
	/// <summary>
	/// Minimum speed along a wall's normal axis that a stage 5 wall hit needs to remove the
	/// character.
	/// </summary>
	public const float physicsImpactThreshold = 100f;
	/// <summary>
	/// Seconds between new random targets in stages 4 and 5.
	/// </summary>
	private const float SwitchInterval = 0.4f;
	/// <summary>
	/// Stage 1 and 2 heading, always one of the four axis vectors; Update writes it to
	/// rigidbody.velocity every frame.
	/// </summary>
	private Vector3 velocity;
	private Vector3 moveRight;
	private Vector3 moveDown;
	private Vector3 moveLeft;
	private Vector3 moveUp;
	/// <summary>
	/// One-based character type; every count lookup uses charNumber - 1.
	/// </summary>
	public int charNumber;
	/// <summary>
	/// Timer shared by Gen2Movement, Gen3Movement and the stage 6 branches, each of which resets it
	/// to zero after acting.
	/// </summary>
	private float elapsedTimeSinceChange;
	private int startDir;
	/// <summary>
	/// One model per stage, indexed by generation - 1; Update fades between neighbouring entries
	/// during a transition.
	/// </summary>
	public GameObject[] generations = new GameObject[7];
	public Transform ps2Explosion;

	/// <summary>
	/// Plane through the origin with normal (0, 0, -1), that is z = 0; stage 4 intersects the mouse
	/// ray with it.
	/// </summary>
	private Plane _plane;
	/// <summary>
	/// Time since the last target change; stages 4 and 5 subtract the interval rather than zeroing
	/// it.
	/// </summary>
	private float _accumulation;
	private Vector3 _targetPosition;

	private float spinRotation;
	/// <summary>
	/// Six teleport destinations for one stage 6 type, the same points CubeSpawner uses for later
	/// spawns.
	/// </summary>
	private Vector3[] pikaBlinkLocs = new Vector3[6];

	// Use this for initialization
	void Start () {
		_plane = new Plane(Vector3.back, 0);
		// Random.value lies in 0..1, so x = v * 230 - 115 spans -115..115 and y = v * 170 - 84
		// spans -84..86, with z = 0.
		_targetPosition = new Vector3(Random.value * 230 - 115, Random.value * 170 - 84);
		moveRight = new Vector3(speed, 0, 0);
		moveDown = new Vector3(0, -speed, 0);
		moveLeft = new Vector3(-speed, 0, 0);
		moveUp = new Vector3(0, speed, 0);
		pikaBlinkLocs [0] = new Vector3(-60, 40, 20);
		pikaBlinkLocs [1] = new Vector3(0, 40, 20);
		pikaBlinkLocs [2] = new Vector3(60, 40, 20);
		pikaBlinkLocs [3] = new Vector3(-60, -40, 20);
		pikaBlinkLocs [4] = new Vector3(0, -40, 20);
		pikaBlinkLocs [5] = new Vector3(60, -40, 20);
		switch(Global.generation) {
		case 1:
			velocity = moveRight;
			break;
		case 2:
			// startDir is per instance and starts at 0, so a new character takes case 0 and heads
			// right.
			switch(startDir) { 
			case 0:
				velocity = moveRight;
				startDir++;
				break;
			case 1:
				velocity = moveUp;
				startDir++;
				break;
			case 3:
				velocity = moveDown;
				startDir++;
				break;
			case 4:
				velocity = moveLeft;
				startDir++;
				break;
			}
			if (startDir > 4) {
				startDir = 0;
			}
			break;
		case 3:
			// One impulse of up to speed in a random XY direction; further impulses come from
			// Gen3Movement.
			Vector2 newVel = Random.insideUnitCircle * speed;
			rigidbody.AddForce(newVel, ForceMode.Impulse);
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Set every frame so a change to Global.characterScale reaches every character at once.
		transform.localScale = new Vector3(Global.characterScale, Global.characterScale, Global.characterScale);
		switch(Global.generation) {
		case 1:
			Gen1Movement ();
			// Overwrites any physics response each frame so stage 1 and 2 motion follows the
			// stored heading exactly.
			rigidbody.velocity = velocity;
			break;
		case 2:
			Gen2Movement ();
			rigidbody.velocity = velocity;
			break;
		case 3:
			Gen3Movement ();
			break;
		}
		// Example at generation 3: model 0 is hidden, model 1 fades from alpha 1 toward 0 and
		// model 2 fades in as transitionLerpT goes from 0 to 1; the fade runs only below
		// generation 6.
		if (Global.isTransitioning) {
			for (int i = 0; i < Global.generation - 2; i++) {
				generations[i].renderer.enabled = false;
			}
			if (Global.generation < 6) {
				Color currentColor = generations [Global.generation - 2].renderer.material.color;
				float newAlpha = Mathf.Lerp (1.0f, 0.0f, Global.transitionLerpT);
				Color setColor = new Color (currentColor.r, currentColor.g, currentColor.b, newAlpha);
				generations [Global.generation - 2].renderer.material.color = setColor;
				if (newAlpha == 0f) {
					generations [Global.generation - 2].renderer.enabled = false;
				}
				// The incoming model may start disabled, so it is enabled before its alpha is
				// raised.
				if (!generations [Global.generation - 1].renderer.enabled) {
					generations [Global.generation - 1].renderer.enabled = true;
				}
				Color currentColor2 = generations [Global.generation - 1].renderer.material.color;
				float newAlpha2 = Mathf.Lerp (0.0f, 1.0f, Global.transitionLerpT);
				Color setColor2 = new Color (currentColor2.r, currentColor2.g, currentColor2.b, newAlpha2);
				generations [Global.generation - 1].renderer.material.color = setColor2;
			}
		} 
	}

	void Gen1Movement() {
	}
	
	/// <summary>
	/// After each full second the heading turns right, down, left, up, right. Exact vector
	/// comparison works because velocity holds only the four axis vectors, and negating one in
	/// OnCollisionEnter gives its opposite, which is also in the set.
	/// </summary>
	void Gen2Movement() {
		elapsedTimeSinceChange += Time.deltaTime;
		if (elapsedTimeSinceChange > 1) {
			if (velocity == moveRight) {
				velocity = moveDown;
			}	
			else if (velocity == moveDown) {
				velocity = moveLeft;
			}
			else if (velocity == moveLeft) {
				velocity = moveUp;
			}
			else if (velocity == moveUp) {
				velocity = moveRight;
			}
			elapsedTimeSinceChange = 0;
		}
	}

	/// <summary>
	/// Adds a new random impulse each second on top of the current motion, so speed is not capped
	/// here.
	/// </summary>
	void Gen3Movement() {
		elapsedTimeSinceChange += Time.deltaTime;

		if (elapsedTimeSinceChange > 1) {
			Vector2 newVel = Random.insideUnitCircle * speed;
			rigidbody.AddForce(newVel, ForceMode.Impulse);
			elapsedTimeSinceChange = 0;
		}
	}

	/// <summary>
	/// In stages 1 and 2 each wall sets the heading in the same order Gen2Movement uses, so the
	/// right wall turns the character downward. In stage 5 a wall removes the character only if its
	/// speed along that wall's normal exceeds physicsImpactThreshold: left and right walls test x,
	/// top and bottom test y.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.name == "Right Wall") {
			if (Global.generation < 3) {
				velocity = moveDown;
			}
			else if (Global.generation == 5) {
				Vector3 ps2VelVec = transform.rigidbody.velocity;
				if (Mathf.Abs(ps2VelVec.x) > physicsImpactThreshold) {
					// Example: with 3 of this type left a hard hit leaves 2; the extinction branch
					// below runs only when this removes the last one.
					Global.numCharsLeft[charNumber - 1] = Global.numCharsLeft[charNumber - 1] - 1;
					Camera.main.transform.GetComponent<HUD>().fireSoundEffect(gameObject.GetComponent<SoundEffect>().soundEffects[Global.generation - 1]);
					if(ps2Explosion){
						Instantiate(ps2Explosion, transform.position, transform.rotation);
					}
					Debug.Log(charNumber + " has " + Global.numCharsLeft[charNumber - 1] + " left.");
					if (Global.numCharsLeft[charNumber - 1] == 0) {
						Debug.Log("EXTINCT");
						// generation is raised before startTransition is called with the
						// zero-based type index.
						Global.generation++;
						Global.startTransition(charNumber - 1);
					}
					// Destroyed whether or not the type went extinct.
					Destroy(gameObject);
				}
			}
		} else if (collision.gameObject.name == "Bottom Wall") {
			if (Global.generation < 3) {
				velocity = moveLeft;
			} if (Global.generation == 5) {
				Vector3 ps2VelVec = transform.rigidbody.velocity;
				if (Mathf.Abs(ps2VelVec.y) > physicsImpactThreshold) {
					Global.numCharsLeft[charNumber - 1] = Global.numCharsLeft[charNumber - 1] - 1;
					Camera.main.transform.GetComponent<HUD>().fireSoundEffect(gameObject.GetComponent<SoundEffect>().soundEffects[Global.generation - 1]);
					if(ps2Explosion){
						Instantiate(ps2Explosion, transform.position, transform.rotation);
					}
					Debug.Log(charNumber + " has " + Global.numCharsLeft[charNumber - 1] + " left.");
					if (Global.numCharsLeft[charNumber - 1] == 0) {
						Debug.Log("EXTINCT");
						Global.generation++;
						Global.startTransition(charNumber - 1);
					}
					Destroy(gameObject);
				}
			}
		} else if (collision.gameObject.name == "Left Wall") {
			if (Global.generation < 3) {
				velocity = moveUp;
			} if (Global.generation == 5) {
				Vector3 ps2VelVec = transform.rigidbody.velocity;
				if (Mathf.Abs(ps2VelVec.x) > physicsImpactThreshold) {
					Global.numCharsLeft[charNumber - 1] = Global.numCharsLeft[charNumber - 1] - 1;
					Camera.main.transform.GetComponent<HUD>().fireSoundEffect(gameObject.GetComponent<SoundEffect>().soundEffects[Global.generation - 1]);
					if(ps2Explosion){
						Instantiate(ps2Explosion, transform.position, transform.rotation);
					}
					Debug.Log(charNumber + " has " + Global.numCharsLeft[charNumber - 1] + " left.");
					if (Global.numCharsLeft[charNumber - 1] == 0) {
						Debug.Log("EXTINCT");
						Global.generation++;
						Global.startTransition(charNumber - 1);
					}
					Destroy(gameObject);
				}
			}
		} else if (collision.gameObject.name == "Top Wall") {
			if (Global.generation < 3) {
				velocity = moveRight;
			} if (Global.generation == 5) {
				Vector3 ps2VelVec = transform.rigidbody.velocity;
				if (Mathf.Abs(ps2VelVec.y) > physicsImpactThreshold) {
					Global.numCharsLeft[charNumber - 1] = Global.numCharsLeft[charNumber - 1] - 1;
					Camera.main.transform.GetComponent<HUD>().fireSoundEffect(gameObject.GetComponent<SoundEffect>().soundEffects[Global.generation - 1]);
					if(ps2Explosion){
						Instantiate(ps2Explosion, transform.position, transform.rotation);
					}
					Debug.Log(charNumber + " has " + Global.numCharsLeft[charNumber - 1] + " left.");
					if (Global.numCharsLeft[charNumber - 1] == 0) {
						Debug.Log("EXTINCT");
						Global.generation++;
						Global.startTransition(charNumber - 1);
					}
					Destroy(gameObject);
				}
			}
		} else if (collision.gameObject.name != "FrontPlane" && 
		collision.gameObject.name != "RearPlane" && 
		collision.gameObject.name.Substring(0, 13) == "Gen1Character") {
			// Bumping into an object whose name begins with Gen1Character reverses the stored
			// heading; FrontPlane and RearPlane are excluded first.
			velocity = -velocity;
		}
	}

	/// <summary>
	/// Contact with the object named Thwomp removes this character by the same counting path; if
	/// that extinction moves play into stage 3, the Thwomp's PlayerControls.killThwomp is called
	/// before the transition starts.
	/// </summary>
	void OnTriggerEnter(Collider collider) {
		if (collider.name == "Thwomp") {
			Global.numCharsLeft[charNumber - 1]--;
			Camera.main.transform.GetComponent<HUD>().fireSoundEffect(gameObject.GetComponent<SoundEffect>().soundEffects[Global.generation - 1]);
			Debug.Log(charNumber + " has " + Global.numCharsLeft[charNumber - 1] + " left.");
			if (Global.numCharsLeft[charNumber - 1] == 0) {
				Debug.Log("EXTINCT");
				Global.generation++;
				if (Global.generation == 3) {
					GameObject Thwomp = GameObject.Find("Thwomp");
					Thwomp.GetComponent<PlayerControls>().killThwomp();
				}
				Global.startTransition(charNumber - 1);
			} 
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Public removal entry points for other scripts: counting, sound, possible stage advance and
	/// destroy as in a wall kill, but with no explosion.
	/// </summary>
	public void MouseOverKill() {
		Global.numCharsLeft[charNumber - 1]--;
		Debug.Log(charNumber + " has " + Global.numCharsLeft[charNumber - 1] + " left.");
		Camera.main.transform.GetComponent<HUD>().fireSoundEffect(gameObject.GetComponent<SoundEffect>().soundEffects[Global.generation - 1]);
		if (Global.numCharsLeft[charNumber - 1] == 0) {
			Debug.Log("EXTINCT");
			Global.generation++;
			Global.startTransition(charNumber - 1);
		} 
		Destroy(gameObject);
	}

	public void MouseClickKill() {
		Global.numCharsLeft[charNumber - 1]--;
		Debug.Log(charNumber + " has " + Global.numCharsLeft[charNumber - 1] + " left.");
		Camera.main.transform.GetComponent<HUD>().fireSoundEffect(gameObject.GetComponent<SoundEffect>().soundEffects[Global.generation - 1]);
		if (Global.numCharsLeft[charNumber - 1] == 0) {
			Debug.Log("EXTINCT");
			Global.generation++;
			Global.startTransition(charNumber - 1);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Spawns the explosion prefab at this character's position and rotation when one is assigned.
	/// </summary>
	public void firePS2Particle() {
		if(ps2Explosion){
			Instantiate(ps2Explosion, transform.position, transform.rotation);
		}
	}

	/// <summary>
	/// Force-based behaviour for stages 4 to 6; earlier stages move in Update. Inside FixedUpdate
	/// Time.deltaTime returns the fixed timestep, so these timers count physics time.
	/// </summary>
	void FixedUpdate() {
		if (Global.generation == 6) {
			// Stage 6 chooses a behaviour from the single character at index 10 of this object's
			// name.
			string characterName = name.Substring(10, 1);
			if (characterName == "3") {
				elapsedTimeSinceChange += Time.deltaTime;
				
				if (elapsedTimeSinceChange > 1) {
					// Integer Random.Range excludes the upper bound, so this rolls 0 to 4; a roll
					// with no case keeps the current velocity.
					int randomMove = Random.Range(0, 5);
					switch (randomMove)
					{
						case 0:
						rigidbody.velocity = moveRight;
						break;
						
						case 1:
						rigidbody.velocity = moveLeft;
						break;
						
						case 3:
						rigidbody.velocity = moveUp;
						break;
						
						case 4:
						rigidbody.velocity = moveDown;
						break;
					}
					elapsedTimeSinceChange = 0;
				}
			} else if (characterName == "4") {
				elapsedTimeSinceChange += Time.deltaTime;
				if (elapsedTimeSinceChange > 1.5f) {
					// Range(0, 6) gives 0 to 5, one index per blink location; the teleport is
					// followed by a random impulse.
					int randomBlinkMove = Random.Range(0, 6);
					rigidbody.transform.position = pikaBlinkLocs[randomBlinkMove];
					Vector2 newVel = Random.insideUnitCircle * speed;
					rigidbody.AddForce(newVel, ForceMode.Impulse);
					elapsedTimeSinceChange = 0;
				}
			} else if (characterName == "1" || characterName == "5") {
				// These types fall under gravity and every 1.5 seconds may get a sideways
				// acceleration of 75 (50 * 1.5) or an upward one of 2500 (50 * 50).
				rigidbody.useGravity = true;
				elapsedTimeSinceChange += Time.deltaTime;
				if (elapsedTimeSinceChange > 1.5f) {
					int randomMove = Random.Range(0, 4);
					switch (randomMove)
					{
						case 0:
						rigidbody.AddForce(moveRight * 1.5f, ForceMode.Acceleration);
						break;
						
						case 1:
						rigidbody.AddForce(moveLeft * 1.5f, ForceMode.Acceleration);
						break;
						
						case 3:
						rigidbody.AddForce(moveUp * speed, ForceMode.Acceleration);
						break;
					}
					elapsedTimeSinceChange = 0;
				}
			} else if (characterName == "2" || characterName == "6") {
				// Same pattern with stronger pushes: 125 sideways or 3750 upward.
				rigidbody.useGravity = true;
				elapsedTimeSinceChange += Time.deltaTime;
				if (elapsedTimeSinceChange > 1.5f) {
					int randomMove = Random.Range(0, 4);
					switch (randomMove)
					{
						case 0:
						rigidbody.AddForce(moveRight * 2.5f, ForceMode.Acceleration);
						break;
						
						case 1:
						rigidbody.AddForce(moveLeft * 2.5f, ForceMode.Acceleration);
						break;
						
						case 3:
						rigidbody.AddForce(moveUp * speed * 1.5f, ForceMode.Acceleration);
						break;
					}
					elapsedTimeSinceChange = 0;
				}
			}
		} else if (Global.generation == 5) {
			_accumulation += Time.deltaTime;
			if (_accumulation >= SwitchInterval) {
				// Keeping the leftover time holds target changes to a steady 0.4 second rhythm
				// instead of drifting later.
				_accumulation -= SwitchInterval;
				_targetPosition = new Vector3(Random.value * 230 - 115, Random.value * 170 - 84);
			}
			var direction = _targetPosition - transform.position;
			var distance = direction.magnitude;
			direction /= distance;
			// Pull toward the target is twice the distance, capped at 100: 30 units away gives 60,
			// 80 away gives 100.
			direction *= Mathf.Min(distance * 2, 100);
			rigidbody.AddForce(direction);
		} else if (Global.generation == 4) {
			_accumulation += Time.deltaTime;
			if (_accumulation >= SwitchInterval) {
				_accumulation -= SwitchInterval;
				_targetPosition = new Vector3(Random.value * 230 - 115, Random.value * 170 - 84);
			}
			// Where the mouse ray meets the z = 0 plane gives the cursor's world position, which
			// the character is pushed away from.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			float rayDistance;
			_plane.Raycast(ray, out rayDistance);
			var direction = _targetPosition - transform.position;
			var direction2 = transform.position - (ray.origin + ray.direction * rayDistance);
			var distance = direction.magnitude;
			direction /= distance;
			direction *= Mathf.Min(distance * 2, 50);
			var distance2 = direction2.magnitude;
			direction2 /= distance2;
			// Repulsion falls off linearly with distance: 20 units away gives 400 - 100 = 300, and
			// 80 or more gives zero or less, replaced by 0.01.
			distance2 = 400 - distance2 * 5;
			if (distance2 < 0) { distance2 = 0.01f; }
			direction2 *= Mathf.Min(distance2, 400);
			var direction3 = direction + direction2;
			var distance3 = direction3.magnitude;
			direction3 /= distance3;
			// The attraction (capped at 50) and repulsion are summed, then scaled to twice the
			// sum's length and capped at 200; a sum of length 150 yields 200.
			direction3 *= Mathf.Min(distance3 * 2, 200);
			rigidbody.AddForce(direction3);
		}
	}
}
