// A plain stand-in for the Unity 4 engine, not the engine: time, input, levels, a box-only physics
// and the frame loop that the example drives, one fixed step a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime => 0.02f;
		public static float time { get; internal set; }
	}

	/// <summary>
	/// The host sets the cursor, and the keys and mouse buttons ("mouse 0") that go down in the next frame.
	/// </summary>
	public static class Input {
		public static Vector3 mousePosition;
		public static readonly HashSet<string> pressed = new HashSet<string>();

		public static bool GetKeyDown(string name) => pressed.Contains(name);
		public static bool GetMouseButtonDown(int button) => pressed.Contains("mouse " + button);
	}

	public static class Application {
		public static void Quit() {
			Engine.quit = true;
		}

		/// <summary>
		/// The level that the host registered under that name replaces the scene at the end of the frame.
		/// </summary>
		public static void LoadLevel(string name) {
			Engine.levelToLoad = name;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Physics {
		private static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

		/// <summary>
		/// The nearest collider that the ray goes through.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (Collider collider in Engine.All<Collider>()) {
				float enter = 0, exit = float.MaxValue;
				for (int i = 0; i < 3; i++) {
					float half = collider.transform.localScale[i] / 2, offset = collider.transform.position[i] - ray.origin[i];
					if (ray.direction[i] == 0) {
						if (Math.Abs(offset) >= half) exit = -1;
						continue;
					}
					float t1 = (offset - half) / ray.direction[i], t2 = (offset + half) / ray.direction[i];
					enter = Math.Max(enter, Math.Min(t1, t2));
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				if (enter <= exit && enter < nearest) {
					nearest = enter;
					hitInfo.collider = collider;
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>
		/// Moves every rigidbody, then sends OnTriggerEnter or OnCollisionEnter to both sides of each
		/// pair of boxes that begins to overlap. A rigidbody in a collider that has none is put back out
		/// of it, its velocity into it reversed.
		/// </summary>
		internal static void Step(HashSet<(Collider, Collider)> touching) {
			foreach (Rigidbody body in Engine.All<Rigidbody>()) {
				if (body.useGravity) body.velocity += gravity * Time.deltaTime;
				body.transform.position += body.velocity * Time.deltaTime;
			}
			List<Collider> colliders = Engine.All<Collider>();
			HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					float[] gaps = Gaps(a.transform, b.transform);
					if ((!a.rigidbody && !b.rigidbody) || gaps.Max() >= 0) continue;
					overlapping.Add((a, b));
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !(a.rigidbody && b.rigidbody)) {
						PushOut(a.rigidbody ? a : b, a.rigidbody ? b : a, gaps);
					}
					if (touching.Contains((a, b))) continue;
					if (trigger) {
						Engine.Send(a, "OnTriggerEnter", b);
						Engine.Send(b, "OnTriggerEnter", a);
					} else {
						Engine.Send(a, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
						Engine.Send(b, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
					}
				}
			}
			touching.Clear();
			touching.UnionWith(overlapping);
		}

		/// <summary>
		/// The gap between the two boxes along each axis, negative where they overlap.
		/// </summary>
		private static float[] Gaps(Transform a, Transform b) {
			float[] gaps = new float[3];
			for (int i = 0; i < 3; i++) {
				gaps[i] = Math.Abs(a.position[i] - b.position[i]) - (a.localScale[i] + b.localScale[i]) / 2;
			}
			return gaps;
		}

		private static void PushOut(Collider moving, Collider still, float[] gaps) {
			int axis = Array.IndexOf(gaps, gaps.Max());
			float side = Math.Sign(moving.transform.position[axis] - still.transform.position[axis]);
			moving.transform.position[axis] -= gaps[axis] * side;
			if (moving.rigidbody.velocity[axis] * side < 0) {
				moving.rigidbody.velocity[axis] = -moving.rigidbody.velocity[axis];
			}
		}
	}

	/// <summary>
	/// The scene and its frame loop, which the host runs.
	/// </summary>
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		public static bool quit;
		internal static string levelToLoad;
		private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// Clears the scene and builds the level registered under that name.
		/// </summary>
		public static void Load(string level) {
			foreach (GameObject gameObject in objects) gameObject.destroyed = true;
			objects.Clear();
			touching.Clear();
			levels[level]();
		}

		public static List<T> All<T>() where T : Component => objects.SelectMany(o => o.components.OfType<T>()).ToList();

		internal static void Send(Component to, string message, object argument) {
			foreach (MonoBehaviour behaviour in to.gameObject.components.OfType<MonoBehaviour>().ToList()) {
				behaviour.Send(message, argument);
			}
		}

		/// <summary>
		/// Start where not yet called, FixedUpdate, physics, Update; then destroyed objects leave and a
		/// level asked for is loaded.
		/// </summary>
		public static void Frame() {
			Time.time += Time.deltaTime;
			List<MonoBehaviour> behaviours = All<MonoBehaviour>();
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started)) {
				behaviour.started = true;
				behaviour.Send("Start");
			}
			behaviours.ForEach(b => b.Send("FixedUpdate"));
			Physics.Step(touching);
			behaviours.ForEach(b => b.Send("Update"));
			foreach (GameObject gameObject in objects.Where(o => o.destroying).ToList()) {
				gameObject.destroyed = true;
				objects.Remove(gameObject);
			}
			Input.pressed.Clear();
			if (levelToLoad != null) {
				Load(levelToLoad);
				levelToLoad = null;
			}
		}
	}
}
