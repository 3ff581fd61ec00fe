// A plain stand-in for the Unity 4 engine, not the engine: the objects and components that the game's
// scripts and the example call, under Unity's names.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		private string _name;

		public virtual string name { get => _name; set => _name = value; }

		/// <summary>
		/// False once the object's GameObject has left the scene.
		/// </summary>
		public static implicit operator bool(Object o) => o != null && !(Owner(o)?.destroyed ?? false);

		private static GameObject Owner(Object o) => o as GameObject ?? (o as Component)?.gameObject;

		/// <summary>
		/// Puts a copy of the object's GameObject and its components' fields into the scene.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = Owner(original);
			GameObject copy = new GameObject(source.name + "(Clone)");
			foreach (Component component in source.components) {
				Component target = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
				for (System.Type type = component.GetType(); type != typeof(Component); type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						field.SetValue(target, field.GetValue(component));
					}
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return original is GameObject ? copy : copy.GetComponent(original.GetType());
		}

		/// <summary>
		/// The object's GameObject leaves the scene at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) {
			Owner(obj).destroying = true;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool destroying, destroyed;

		public GameObject(string name) {
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform => GetComponent<Transform>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Renderer renderer => GetComponent<Renderer>();

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(System.Type type) => components.Find(type.IsInstanceOfType);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(System.Type type) {
			Component component = (Component)System.Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public AudioSource audio => GetComponent<AudioSource>();
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component {
		internal bool started;

		/// <summary>
		/// Calls the script's method of that name, if it has one; what it throws is printed.
		/// </summary>
		internal void Send(string message, params object[] args) {
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try {
				method?.Invoke(this, args);
			} catch (TargetInvocationException e) {
				System.Console.WriteLine(e.InnerException);
			}
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);
	}

	public enum ForceMode { Force, Acceleration, Impulse }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool useGravity;

		/// <summary>
		/// The mass is 1, so a force acts as an acceleration and an impulse as a change of velocity.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
		}
	}

	public class Material {
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
	}

	/// <summary>
	/// A box at the transform's position, sized by its localScale.
	/// </summary>
	public class Collider : Component {
		public bool isTrigger;
	}

	public class Collision {
		public GameObject gameObject;
	}

	public class Camera : Component {
		public static Camera main => Engine.All<Camera>().FirstOrDefault();

		/// <summary>
		/// A ray from the camera's plane straight into the scene; one screen unit is one world unit.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
	}

	public class AudioClip : Object {
		public float length;
	}

	/// <summary>
	/// Stands in for the speaker: prints what it starts and stops.
	/// </summary>
	public class AudioSource : Component {
		public AudioClip clip;
		private float end;

		public bool isPlaying => Time.time < end;

		public void Play() {
			end = Time.time + clip.length;
			System.Console.WriteLine("playing " + clip.name);
		}

		public void Stop() {
			end = 0;
			System.Console.WriteLine("stopped " + clip.name);
		}

		public void PlayOneShot(AudioClip clip) {
			System.Console.WriteLine("playing " + clip.name + " once");
		}
	}
}
