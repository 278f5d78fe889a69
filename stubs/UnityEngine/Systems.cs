// Stand-in for the Unity engine's static services (time, input, screen, application, saved prefs,
// resources, logging, camera): only the members that the game's scripts call, plus the few
// host-only members that say so.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale = 1f;
		internal static void Reset() { deltaTime = 0; time = 0; timeScale = 1f; }
		/// <summary>Every frame lasts 1/60 s of game time, scaled by timeScale.</summary>
		internal static void Advance() { deltaTime = timeScale / 60f; time += deltaTime; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool down, held, up;
		static readonly SortedList<int, Touch> fingers = new SortedList<int, Touch>();
		public static Vector3 mousePosition { get; private set; }

		internal static void Reset() { keysDown.Clear(); down = held = up = false; fingers.Clear(); mousePosition = Vector3.zero; }

		/// <summary>Stand-in only: a key pressed in the coming frame.</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		/// <summary>
		/// Stand-in only: a finger for the coming frame in screen pixels, as the touch with that
		/// fingerId, held until its release; finger 0 is also mouse button 0 (a press and release
		/// in one frame is a click).
		/// </summary>
		public static void SetPointer(int finger, Vector3 screenPos, bool pressed, bool released)
		{
			if (finger == 0) { mousePosition = screenPos; down = pressed; held = !released; up = released; }
			TouchPhase phase = released ? TouchPhase.Ended : (pressed ? TouchPhase.Began : TouchPhase.Moved);
			fingers[finger] = new Touch { fingerId = finger, position = screenPos, phase = phase };
		}

		/// <summary>Released fingers lift; the others stay down, stationary.</summary>
		internal static void EndFrame()
		{
			keysDown.Clear(); down = up = false;
			for (int i = fingers.Count - 1; i >= 0; i--)
			{
				Touch t = fingers.Values[i];
				if (t.phase == TouchPhase.Ended) fingers.RemoveAt(i);
				else fingers[t.fingerId] = new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary };
			}
		}

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && (held || down); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>Only on the Android setting: the desktop player has no touches.</summary>
		public static int touchCount { get { return Application.platform == RuntimePlatform.Android ? fingers.Count : 0; } }
		public static Touch GetTouch(int index) { return fingers.Values[index]; }
	}

	public class Camera : Behaviour
	{
		/// <summary>The first active camera of the scene.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.Components<Camera>()) return c;
				return null;
			}
		}

		/// <summary>An 800 x 480 screen onto world x -4..4, y -2.4..2.4, 100 pixels a unit, centred on the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - 400f) / 100f + c.x, (p.y - 240f) / 100f + c.y, p.z);
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }

	public static class Screen
	{
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		public static string persistentDataPath { get; internal set; } = ".";

		/// <summary>Ends the host: the frame ends, PlayerPrefs are written and no more frames run.</summary>
		public static void Quit() { Engine.quitRequested = true; }

		/// <summary>The renderer's stand-in: writes a blank image of that name under persistentDataPath.</summary>
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(Path.Combine(persistentDataPath, filename), Resources.BlankPng);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.log?.Invoke(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
	}

	/// <summary>Ints and strings, written to a file under persistentDataPath by Save and read back by the next start.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
			}
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in values)
				lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}

		public static void SetInt(string key, int value) { values[key] = "i" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { values[key] = "s" + value; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v;
			return values.TryGetValue(key, out v) && v.StartsWith("i") ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return values.TryGetValue(key, out v) && v.StartsWith("s") ? v.Substring(1) : defaultValue;
		}
	}
}
