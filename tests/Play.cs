using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine and host with its own data folder, driven by typed commands.</summary>
public class Play : IDisposable
{
	public readonly string data = Path.Combine(Path.GetTempPath(), "rhythm-test-" + Guid.NewGuid().ToString("N"));
	public readonly List<string> log = new List<string>();
	public Host host;

	public Play(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, SystemLanguage language = SystemLanguage.English)
	{
		Directory.CreateDirectory(data);
		Start(platform, language);
	}

	/// <summary>Launches the player again on the same data folder.</summary>
	public void Start(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, SystemLanguage language = SystemLanguage.English)
	{
		host = new Host(data, platform, language, 7, log.Add);
	}

	/// <summary>Saves these prefs and launches the player again.</summary>
	public void Relaunch(params (string key, int value)[] prefs)
	{
		foreach (var pref in prefs) PlayerPrefs.SetInt(pref.key, pref.value);
		PlayerPrefs.Save();
		Start();
	}

	public Play Run(params string[] commands)
	{
		foreach (string c in commands) host.Run(c);
		return this;
	}

	public string Scene { get { return Engine.sceneName; } }

	/// <summary>The text of the active Text at the object path.</summary>
	public string Text(string path)
	{
		Text t = Engine.Active<Text>().FirstOrDefault(x => Host.Path(x.transform) == path);
		Assert.True(t != null, "no text " + path);
		return t.text;
	}

	public T Find<T>() where T : Component { return Engine.Active<T>().FirstOrDefault(); }

	/// <summary>Launch to the title, tap, wait for Mode.</summary>
	public Play ToMode() { return Run("wait 4", "tap 0 0", "wait 3"); }

	/// <summary>On to the song list through the free-mode block.</summary>
	public Play ToSongs() { return ToMode().Run("tap -2 0.3", "wait 0.5", "tap -2 0.3", "wait 3"); }

	/// <summary>On from the song list into play: the selected song starts.</summary>
	public Play ToGame()
	{
		ToSongs().Run("tap -3 0").UntilScene("Game");
		for (int i = 0; i < 1200 && GameMainScript.gameStatus != 1; i++) host.Frame();
		Assert.Equal(1, GameMainScript.gameStatus);
		return this;
	}

	/// <summary>Runs frames until the judged track time reaches ms.</summary>
	public Play Until(int ms)
	{
		for (int i = 0; i < 3000 && GameMainScript.trackTime < ms; i++) host.Frame();
		return this;
	}

	/// <summary>Runs frames until the named scene has loaded and started.</summary>
	public Play UntilScene(string name)
	{
		for (int i = 0; i < 3000 && Scene != name; i++) host.Frame();
		Assert.Equal(name, Scene);
		host.Frame();
		return this;
	}

	/// <summary>Taps through the unlock panel and waits for the result screen to take input.</summary>
	public Play ThroughPanel()
	{
		ResultMainScript result = Find<ResultMainScript>();
		for (int i = 0; i < 60 && !result.interactable; i++)
		{
			if (GameObject.Find("Dialog(Clone)") != null) return this;
			Run("wait 1", "tap 0 2");
		}
		return this;
	}

	public void Dispose()
	{
		try { Directory.Delete(data, true); } catch (IOException) { }
	}
}
