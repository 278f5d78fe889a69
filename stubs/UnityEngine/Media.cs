// Stand-in for the Unity engine's assets and media components: resources, sprites, text assets,
// audio clips and sources, sprite renderers, canvas groups and animators. Nothing is drawn or
// heard; clocks, states and events behave as the game's scripts expect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class Texture : Object { }
	public class Texture2D : Texture { }

	/// <summary>A blank placeholder: no pixels are read.</summary>
	public class Sprite : Object
	{
		Texture2D blankTexture;
		public Texture2D texture { get { return blankTexture ?? (blankTexture = new Texture2D { name = name }); } }

		/// <summary>Stand-in only: a blank sprite for the host's scenes.</summary>
		public static Sprite Blank(string name) { return new Sprite { name = name }; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public float length { get { return frequency == 0 ? 0 : samples / (float)frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}

		/// <summary>The length and frequency of an Ogg Vorbis file, read with NVorbis.</summary>
		internal static AudioClip FromOgg(string name, string file)
		{
			using (NVorbis.VorbisReader reader = new NVorbis.VorbisReader(file))
				return Create(name, (int)reader.TotalSamples, reader.Channels, reader.SampleRate, false);
		}
	}

	public sealed class ResourceRequest
	{
		internal int readyFrame;
		internal Object loaded;
		public bool isDone { get { return Engine.frameCount >= readyFrame; } }
		public Object asset { get { return isDone ? loaded : null; } }
	}

	/// <summary>Paths without extension under the Resources folder beside the program; a missing file gives null.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		internal static readonly byte[] BlankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		static readonly string[] textExt = { "", ".txt", ".xml", ".bytes", ".json", ".csv" };
		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg" };
		static readonly string[] audioExt = { ".ogg" };

		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Reset() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			Object asset;
			string key = type.Name + ":" + path;
			if (cache.TryGetValue(key, out asset)) return asset;
			asset = Find(path, type);
			if (asset != null) cache[key] = asset;
			return asset;
		}

		static Object Find(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (Wants(type, typeof(TextAsset)))
				foreach (string ext in textExt)
					if (File.Exists(Path.Combine(root, path + ext)))
						return new TextAsset { name = name, text = File.ReadAllText(Path.Combine(root, path + ext)) };
			if (Wants(type, typeof(Sprite)))
				foreach (string ext in imageExt)
					if (File.Exists(Path.Combine(root, path + ext))) return new Sprite { name = name };
			if (Wants(type, typeof(AudioClip)))
				foreach (string ext in audioExt)
					if (File.Exists(Path.Combine(root, path + ext))) return AudioClip.FromOgg(name, Path.Combine(root, path + ext));
			return null;
		}

		static bool Wants(Type asked, Type kind) { return asked.IsAssignableFrom(kind); }

		/// <summary>Finished by the next frame.</summary>
		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest { loaded = Load(path, type), readyFrame = Engine.frameCount + 1 };
		}

		public static void UnloadUnusedAssets() { }
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class AudioSource : Behaviour, Engine.ICloneState
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		/// <summary>Plays the clip when the object first becomes active, as Unity's Play On Awake.</summary>
		public bool playOnAwake;
		bool playing, paused;
		float position;
		internal bool awoke;

		public bool isPlaying { get { return playing && !paused; } }
		public float time { get { return position; } set { position = value; } }
		public int timeSamples
		{
			get { return clip == null ? 0 : (int)(position * clip.frequency); }
			set { if (clip != null) position = value / (float)clip.frequency; }
		}

		public void Play()
		{
			if (clip == null) return;
			if (playing) position = 0;
			playing = true; paused = false;
		}

		public void Stop() { playing = false; paused = false; position = 0; }
		public void Pause() { if (playing) paused = true; }
		public void UnPause() { paused = false; }
		public void PlayOneShot(AudioClip oneShot) { }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip oneShot, Vector3 position) { }

		internal void Awake()
		{
			if (!awoke) { awoke = true; if (playOnAwake) Play(); }
		}

		internal void Tick(float dt)
		{
			if (!isPlaying) return;
			position += dt;
			if (position >= clip.length)
			{
				if (loop) position -= clip.length; else Stop();
			}
		}

		void Engine.ICloneState.AfterClone() { playing = paused = awoke = false; position = 0; }
	}

	/// <summary>
	/// Plays clips that the host defines per object: a length, events (a method name at a time,
	/// called on every behaviour of the object) and linear 0-to-1 curves on a behaviour's float field.
	/// The default clip plays from 0 when the object becomes active.
	/// </summary>
	public class Animator : Behaviour, Engine.ICloneState
	{
		/// <summary>Stand-in only: a clip definition.</summary>
		public sealed class Clip
		{
			public string name;
			public float length;
			public readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
			public readonly List<Tuple<string, float, float>> curves = new List<Tuple<string, float, float>>();

			/// <summary>Calls the method on the object's behaviours when the clip reaches the time.</summary>
			public Clip Event(float time, string method) { events.Add(new KeyValuePair<float, string>(time, method)); events.Sort((a, b) => a.Key.CompareTo(b.Key)); return this; }
			/// <summary>Moves the float field from 0 to 1 between the two times.</summary>
			public Clip Curve(string field, float from, float to) { curves.Add(Tuple.Create(field, from, to)); return this; }
		}

		public float speed = 1f;
		List<Clip> clips = new List<Clip>();
		Clip current;
		float clock, fired;
		bool pendingDefault = true;

		/// <summary>Stand-in only: adds a clip; the first added is the default clip.</summary>
		public Clip AddClip(string name, float length)
		{
			Clip clip = new Clip { name = name, length = length };
			clips = new List<Clip>(clips) { clip };
			return clip;
		}

		/// <summary>Stand-in only: the clip playing.</summary>
		public string currentClip { get { return current == null ? null : current.name; } }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			Clip clip = clips.Find(c => c.name == stateName);
			if (clip == null) { Debug.LogWarning("Animator has no state " + stateName); return; }
			pendingDefault = false;
			Begin(clip, normalizedTime * clip.length);
		}

		void Begin(Clip clip, float at)
		{
			current = clip;
			clock = at;
			fired = at - 1e-4f;
			ApplyCurves();
		}

		internal void Restart() { pendingDefault = true; current = null; }

		internal void Tick(float dt)
		{
			if (pendingDefault)
			{
				pendingDefault = false;
				if (clips.Count > 0) Begin(clips[0], 0);
			}
			if (current == null || dt * speed <= 0) return;
			Clip playing = current;
			float target = clock + dt * speed;
			clock = Math.Min(target, playing.length);
			ApplyCurves();
			foreach (KeyValuePair<float, string> ev in playing.events.ToArray())
			{
				if (ev.Key > fired && ev.Key <= target)
				{
					fired = ev.Key;
					foreach (MonoBehaviour b in gameObject.components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c))
						b.Call(ev.Value);
					if (current != playing || clock != Math.Min(target, playing.length)) return;
				}
			}
			fired = Math.Max(fired, Math.Min(target, playing.length));
		}

		void ApplyCurves()
		{
			foreach (Tuple<string, float, float> curve in current.curves)
			{
				float value = Mathf.Clamp01((clock - curve.Item2) / Math.Max(curve.Item3 - curve.Item2, 1e-6f));
				foreach (Component c in gameObject.components)
				{
					FieldInfo f = c.GetType().GetField(curve.Item1, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (f != null && f.FieldType == typeof(float)) f.SetValue(c, value);
				}
			}
		}

		void Engine.ICloneState.AfterClone() { pendingDefault = true; current = null; speed = 1f; }
	}
}
