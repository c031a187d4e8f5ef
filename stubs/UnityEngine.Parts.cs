// Stand-in for the rest of the Unity engine that the scripts call (UnityEngine, UnityEngine.UI,
// UnityEngine.SceneManagement, UnityEngine.SocialPlatforms): values, time, input set by the start,
// components that only hold what the scripts give them, scene loading by name, and social reports kept
// in a list where Unity would send them to a leaderboard service.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public struct Vector3 {

		public float x, y, z;

		public static readonly Vector3 zero = new Vector3 (0f, 0f, 0f);

		public Vector3 (float X, float Y, float Z) { x = X; y = Y; z = Z; }

		public static Vector3 operator + (Vector3 A, Vector3 B) { return new Vector3 (A.x + B.x, A.y + B.y, A.z + B.z); }

		public static Vector3 operator - (Vector3 A, Vector3 B) { return new Vector3 (A.x - B.x, A.y - B.y, A.z - B.z); }

		public static Vector3 operator * (Vector3 A, float B) { return new Vector3 (A.x * B, A.y * B, A.z * B); }
	}

	// Only the turn that Transform.Rotate adds up, as Euler angles.
	public struct Quaternion {

		internal Vector3 EulerAngles;

		public static readonly Quaternion identity = new Quaternion ();
	}

	public struct Color {

		public float r, g, b, a;

		public Color (float R, float G, float B, float A) { r = R; g = G; b = B; a = A; }
	}

	public static class Mathf {

		public static int FloorToInt (float Value) { return (int)Math.Floor (Value); }

		public static float Clamp (float Value, float Min, float Max) { return Math.Min (Math.Max (Value, Min), Max); }
	}

	public static class Random {

		private static readonly System.Random Source = new System.Random ();

		// The maximum is left out.
		public static int Range (int Min, int Max) { return Source.Next (Min, Max); }

		public static float Range (float Min, float Max) { return Min + (float)Source.NextDouble () * (Max - Min); }
	}

	public static class Time {

		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, Escape }

	// Keys and tilt are set by the start; GetKeyDown is true only in the frame after the key went down.
	public static class Input {

		public static Vector3 acceleration;
		private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode> ();
		private static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode> ();

		public static bool GetKey (KeyCode Key) { return Held.Contains (Key); }

		public static bool GetKeyDown (KeyCode Key) { return Pressed.Contains (Key); }

		public static void SetKey (KeyCode Key, bool IsDown) {
			if (!IsDown) {
				Held.Remove (Key);
			} else if (Held.Add (Key)) {
				Pressed.Add (Key);
			}
		}

		internal static void EndFrame () { Pressed.Clear (); }

		internal static void Reset () {
			Held.Clear ();
			Pressed.Clear ();
			acceleration = Vector3.zero;
		}
	}

	public static class Application {

		// The folder named by PERSISTENT_DATA_PATH, else PersistentData under the working folder.
		public static string persistentDataPath {
			get {
				string Folder = Environment.GetEnvironmentVariable ("PERSISTENT_DATA_PATH") ?? Path.Combine (Directory.GetCurrentDirectory (), "PersistentData");
				Directory.CreateDirectory (Folder);
				return Folder;
			}
		}
	}

	public class WaitForSeconds {

		internal float Seconds;

		public WaitForSeconds (float Seconds) { this.Seconds = Seconds; }
	}

	public class Camera : Component {

		public static Camera main {
			get {
				GameObject Item = GameObject.FindGameObjectWithTag ("MainCamera");
				return Item == null ? null : Item.GetComponent<Camera> ();
			}
		}
	}

	public class AudioSource : Component {

		public float volume = 1f;
		public bool mute;
		// Not Unity's: how often Play was called, for the start to show.
		public int PlayCount;

		public void Play () { PlayCount++; }
	}

	public class Material : Object { }

	public class Renderer : Component {

		public Material material;
	}

	// Moves its object at once; no physics is simulated.
	public class Rigidbody : Component {

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void MovePosition (Vector3 Position) { transform.position = Position; }
	}

	public class ParticleSystem : Component {

		public int maxParticles;
	}

	public class Light : Component { }

	public class Sprite : Object { }

	// Leaderboards and sign-in are not rebuilt: each report is kept, and the callback told it went.
	public static class Social {

		public static void ReportScore (long Score, string Board, Action<bool> Callback) { Report (Board, Score, Callback); }

		public static void ReportProgress (string Achievement, double Progress, Action<bool> Callback) { Report (Achievement, Progress, Callback); }

		private static void Report (string Id, double Value, Action<bool> Callback) {
			SocialPlatforms.Local.Reports.Add (Id + " " + Value);
			if (Callback != null) {
				Callback (true);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms {

	// The local platform that Social reports to: it keeps each report (id and value) so that a run can show it.
	public class Local {

		public static readonly List<string> Reports = new List<string> ();
	}
}

namespace UnityEngine.SceneManagement {

	public static class SceneManager {

		// The scene registered under this name is built at the end of the frame.
		public static void LoadScene (string Name) { Engine.PendingScene = Name; }
	}
}

namespace UnityEngine.UI {

	public class Text : Component {

		public string text = "";
	}

	public class Image : Component {

		public Sprite sprite;
		public Color color = new Color (1f, 1f, 1f, 1f);
	}

	public class Button : Component {

		public Image image { get { return GetComponent<Image> (); } }
	}
}
