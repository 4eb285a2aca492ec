// Stand-in for the engine's math types, written from what the scripts call.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public static readonly Vector3 zero = new Vector3 (0, 0, 0);
		public static readonly Vector3 one = new Vector3 (1, 1, 1);
		public static readonly Vector3 up = new Vector3 (0, 1, 0);

		public Vector3 (float x, float y, float z = 0) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public float magnitude {
			get { return Mathf.Sqrt (x * x + y * y + z * z); }
		}

		public Vector3 normalized {
			get { return magnitude > 1e-5f ? this * (1 / magnitude) : zero; }
		}

		public static Vector3 Scale (Vector3 a, Vector3 b) {
			return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 Cross (Vector3 a, Vector3 b) {
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			return a + (b - a) * Mathf.Clamp01 (t);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public static readonly Quaternion identity = new Quaternion (0, 0, 0, 1);

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Vector3.Cross (u, v) * 2;
			return v + t * q.w + Vector3.Cross (u, t);
		}

		public static Quaternion Inverse (Quaternion q) {
			return new Quaternion (-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			float half = angle * Mathf.Deg2Rad / 2;
			Vector3 a = axis.normalized * Mathf.Sin (half);
			return new Quaternion (a.x, a.y, a.z, Mathf.Cos (half));
		}

		// Rotates z degrees around z, then x around x, then y around y, as the engine does.
		public static Quaternion Euler (float x, float y, float z) {
			return AngleAxis (y, Vector3.up) * AngleAxis (x, new Vector3 (1, 0, 0)) * AngleAxis (z, new Vector3 (0, 0, 1));
		}

		public static Quaternion LookRotation (Vector3 forward) {
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross (Vector3.up, f).normalized;
			if (f.magnitude == 0 || r.magnitude == 0)
				return identity;
			Vector3 u = Vector3.Cross (f, r);
			float trace = r.x + u.y + f.z;
			if (trace > 0) {
				float s = Mathf.Sqrt (trace + 1) * 2;
				return new Quaternion ((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			if (r.x > u.y && r.x > f.z) {
				float s = Mathf.Sqrt (1 + r.x - u.y - f.z) * 2;
				return new Quaternion (s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			if (u.y > f.z) {
				float s = Mathf.Sqrt (1 + u.y - r.x - f.z) * 2;
				return new Quaternion ((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			float s2 = Mathf.Sqrt (1 + f.z - r.x - u.y) * 2;
			return new Quaternion ((f.x + r.z) / s2, (f.y + u.z) / s2, s2 / 4, (r.y - u.x) / s2);
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01 (t);
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			var q = new Quaternion (a.x + (b.x * sign - a.x) * t, a.y + (b.y * sign - a.y) * t, a.z + (b.z * sign - a.z) * t, a.w + (b.w * sign - a.w) * t);
			float n = Mathf.Sqrt (q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion (q.x / n, q.y / n, q.z / n, q.w / n);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public static readonly Color white = new Color (1, 1, 1);

		public Color (float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color Lerp (Color a, Color b, float t) {
			t = Mathf.Clamp01 (t);
			return new Color (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString () {
			return "RGBA(" + r.ToString ("F3") + ", " + g.ToString ("F3") + ", " + b.ToString ("F3") + ", " + a.ToString ("F3") + ")";
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180;

		public static float Sin (float f) {
			return (float)Math.Sin (f);
		}

		public static float Cos (float f) {
			return (float)Math.Cos (f);
		}

		public static float Atan (float f) {
			return (float)Math.Atan (f);
		}

		public static float Sqrt (float f) {
			return (float)Math.Sqrt (f);
		}

		public static float Abs (float f) {
			return Math.Abs (f);
		}

		public static int Clamp (int value, int min, int max) {
			// System.Math.Clamp throws ArgumentException when min is greater than max, where
			// Unity's Mathf.Clamp returns a bound without throwing, so GetPixel on a texture of
			// zero width throws here.
			return Math.Clamp (value, min, max);
		}

		public static float Clamp01 (float value) {
			return Math.Clamp (value, 0f, 1f);
		}

		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Clamp01 (t);
		}

		public static int FloorToInt (float f) {
			return (int)Math.Floor (f);
		}
	}

	public static class Random {
		static int currentSeed = Environment.TickCount;
		static System.Random generator = new System.Random (currentSeed);

		public static int seed {
			get { return currentSeed; }
			set {
				currentSeed = value;
				generator = new System.Random (value);
			}
		}

		// From 0 to 1, both included.
		public static float value {
			get { return generator.Next (0x1000001) / (float)0x1000000; }
		}

		public static float Range (float min, float max) {
			return min + value * (max - min);
		}

		public static int Range (int min, int max) {
			return min < max ? generator.Next (min, max) : min;
		}
	}
}
