//Stand-in of the Unity engine's API (UnityEngine.dll): the value types, enums and styles that the
//game uses, with only the members that it calls.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	//Kept as given; nothing here turns objects
	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;
		public Vector3 eulerAngles;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
			eulerAngles = new Vector3();
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1.0f;
		}
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public static float Floor(float f) {
			return (float)Math.Floor(f);
		}

		//Halves go to the even number, as in Unity
		public static float Round(float f) {
			return (float)Math.Round(f);
		}

		public static float Repeat(float t, float length) {
			return t - (float)Math.Floor(t / length) * length;
		}
	}

	public enum KeyCode {
		Q, W, E, R, T, Y, U, Alpha2, Alpha3, Alpha5, Alpha6, Alpha7
	}

	public enum ScaleMode {
		StretchToFill
	}

	public class GUIStyle {
		public bool stretchHeight;
		public bool stretchWidth;
	}
}
