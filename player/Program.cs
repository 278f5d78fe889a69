using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host program: starts at scene Logo and reads typed commands, one a line, until
/// Application.Quit or the end of input. Options: --data DIR (persistentDataPath),
/// --platform android, --language en|hk|cn|jp, --seed N.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rhythm-player");
		RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		SystemLanguage language = SystemLanguage.English;
		int seed = Environment.TickCount;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--platform" && args[i + 1] == "android") platform = RuntimePlatform.Android;
			else if (args[i] == "--language") language = Host.Language(args[i + 1]);
			else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
		}
		Host host = new Host(data, platform, language, seed, Console.WriteLine);
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				host.Run(line);
			}
			catch (FormatException)
			{
				Console.WriteLine("? " + line);
			}
		}
		// At the end of input the player closes, and writes PlayerPrefs as the Unity player does.
		if (!Engine.quitRequested) PlayerPrefs.Save();
	}
}
