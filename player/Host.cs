using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the engine stand-in as the Unity player would: builds the scenes, feeds typed input in world
/// coordinates and runs frames. Tests drive the same class.
/// </summary>
public class Host
{
	readonly Action<string> output;
	readonly Dictionary<int, Vector3> pointers = new Dictionary<int, Vector3>();

	public Host(string dataPath, RuntimePlatform platform, SystemLanguage language, int seed, Action<string> output)
	{
		this.output = output;
		Engine.Reset(dataPath, platform, language, seed);
		Facebook.Unity.FB.Reset();
		Engine.log = output;
		Engine.SceneLoaded += name => output("scene " + name);
		Scenes.Register();
		Engine.LoadScene("Logo");
	}

	public static SystemLanguage Language(string code)
	{
		switch (code)
		{
			case "hk": return SystemLanguage.ChineseTraditional;
			case "cn": return SystemLanguage.ChineseSimplified;
			case "jp": return SystemLanguage.Japanese;
			default: return SystemLanguage.English;
		}
	}

	/// <summary>
	/// Runs one typed command: tap, press, drag, release (each with an optional finger number, 0
	/// unless given), key escape, wait, show.
	/// </summary>
	public void Run(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0])
		{
			case "tap": Tap(Number(w, 1), Number(w, 2), Finger(w, 3)); break;
			case "press": Pointer(Number(w, 1), Number(w, 2), true, false, Finger(w, 3)); break;
			case "drag": Pointer(Number(w, 1), Number(w, 2), false, false, Finger(w, 3)); break;
			case "release":
				int finger = Finger(w, 1);
				Vector3 at;
				pointers.TryGetValue(finger, out at);
				Pointer(at.x, at.y, false, true, finger);
				break;
			case "key":
				if (w.Length < 2 || w[1] != "escape") throw new FormatException();
				Input.PressKey(KeyCode.Escape);
				Frame();
				break;
			case "wait": Wait(Number(w, 1)); break;
			case "show": Show(); break;
			default: throw new FormatException();
		}
	}

	static float Number(string[] w, int i)
	{
		if (w.Length <= i) throw new FormatException();
		return float.Parse(w[i], CultureInfo.InvariantCulture);
	}

	/// <summary>Fingers 0 to 15: a touch's fingerId on Android; on the desktop only finger 0, the mouse, acts.</summary>
	static int Finger(string[] w, int i)
	{
		int finger = w.Length > i ? int.Parse(w[i], CultureInfo.InvariantCulture) : 0;
		if (finger < 0 || finger > 15) throw new FormatException();
		return finger;
	}

	/// <summary>Press and release within one frame (on Android, a frame each, as touches come).</summary>
	public void Tap(float x, float y, int finger = 0)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			Pointer(x, y, true, false, finger);
			Pointer(x, y, false, true, finger);
		}
		else Pointer(x, y, true, true, finger);
	}

	/// <summary>One frame with the finger down (or moved, or lifted) at world (x, y).</summary>
	public void Pointer(float x, float y, bool down, bool up, int finger = 0)
	{
		pointers[finger] = new Vector3(x, y);
		Input.SetPointer(finger, new Vector3(x * 100f + 400f, y * 100f + 240f), down, up);
		Frame();
	}

	public void Wait(float seconds)
	{
		int frames = (int)Math.Round(seconds * 60);
		for (int i = 0; i < frames && !Engine.quitRequested; i++) Frame();
	}

	public void Frame()
	{
		if (!Engine.quitRequested) Engine.Frame();
	}

	/// <summary>The scene's name and every active Text, by object path.</summary>
	public void Show()
	{
		output("scene " + Engine.sceneName);
		foreach (string line in Texts()) output(line);
	}

	public static List<string> Texts()
	{
		List<string> lines = new List<string>();
		foreach (Text t in Engine.Active<Text>())
			lines.Add(Path(t.transform) + ": " + t.text.Replace("\n", "\\n"));
		return lines;
	}

	public static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
