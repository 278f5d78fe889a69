// Stand-in for the Unity engine's value types and maths helpers: only what the game's scripts call.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && this == v; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		/// <summary>
		/// Compares the four channels exactly, whereas Unity compares colours as four-component
		/// vectors with a small tolerance, so nearly equal colours count as equal there but not
		/// here.
		/// </summary>
		public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }
		public override bool Equals(object o) { return o is Color c && this == c; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
		public override string ToString() { return "RGBA(" + r.ToString("0.000") + ", " + g.ToString("0.000") + ", " + b.ToString("0.000") + ", " + a.ToString("0.000") + ")"; }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 57.29578f;
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(params int[] values)
		{
			int m = values.Length > 0 ? values[0] : 0;
			foreach (int v in values) if (v > m) m = v;
			return m;
		}
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Clamp01(float f) { return f < 0 ? 0 : (f > 1 ? 1 : f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
	}

	public static class Random
	{
		/// <summary>
		/// Draws from System.Random, so a given seed yields other numbers than Unity's own
		/// generator would.
		/// </summary>
		static System.Random rng = new System.Random();
		/// <summary>Stand-in only: the host seeds the generator so that runs repeat.</summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }
		/// <summary>Integer range: min inclusive, max exclusive.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>Float range: both ends inclusive.</summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}
