// A plain stand-in for the Unity 4 engine, not the engine: the value types and maths that the game's
// scripts and the example call, under Unity's names.
namespace UnityEngine {
	/// <summary>
	/// Unity's == on Vector3 counts two vectors as equal when they differ by a tiny amount; this
	/// stub compares each component exactly, so Velocities and the test asserts see any change at
	/// all as a change.
	/// </summary>
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 back => new Vector3(0, 0, -1);
		public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);

		public float this[int i] {
			get => i == 0 ? x : i == 1 ? y : z;
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 v) => new Vector3(-v.x, -v.y, -v.z);
		public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
		public static Vector3 operator /(Vector3 v, float f) => new Vector3(v.x / f, v.y / f, v.z / f);
		public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		public override int GetHashCode() => (x, y, z).GetHashCode();
		public override string ToString() => System.FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})");
	}

	public struct Quaternion {
		public float x, y, z, w;

		public static Quaternion identity => new Quaternion { w = 1 };
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);
		public static float Abs(float f) => System.Math.Abs(f);
		public static float Min(float a, float b) => System.Math.Min(a, b);
	}

	public static class Random {
		private static System.Random random = new System.Random();

		public static float value => (float)random.NextDouble();
		/// <summary>
		/// The max is excluded.
		/// </summary>
		public static int Range(int min, int max) => random.Next(min, max);

		public static Vector2 insideUnitCircle {
			get {
				while (true) {
					Vector2 point = new Vector2(value * 2 - 1, value * 2 - 1);
					if (point.x * point.x + point.y * point.y <= 1) return point;
				}
			}
		}
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	/// <summary>
	/// The points p where dot(normal, p) + distance is 0.
	/// </summary>
	public struct Plane {
		public Vector3 normal;
		public float distance;

		/// <summary>
		/// Unity's Plane constructor normalizes inNormal; this stub stores it as given, so a normal
		/// that isn't unit length scales dot(normal, p) + distance.
		/// </summary>
		public Plane(Vector3 inNormal, float d) { normal = inNormal; distance = d; }

		public bool Raycast(Ray ray, out float enter) {
			float along = Dot(ray.direction, normal);
			enter = along == 0 ? 0 : -(Dot(ray.origin, normal) + distance) / along;
			return enter > 0;
		}

		private static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	}

	public struct RaycastHit {
		public Collider collider;
	}
}
