// Stand-in only: the frame loop that the Unity player would run. The host program (player/) and
// the tests drive it; nothing in the game's scripts calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		internal interface ICloneState { void AfterClone(); }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static long order;
		static string pendingScene;

		/// <summary>The name of the scene loaded last.</summary>
		public static string sceneName { get; private set; }
		/// <summary>Set by Application.Quit.</summary>
		public static bool quitRequested { get; internal set; }
		/// <summary>Frames run since the reset.</summary>
		public static int frameCount { get; private set; }
		/// <summary>Called with the scene's name after each load.</summary>
		public static event Action<string> SceneLoaded;
		/// <summary>Receives what Debug.Log and print say.</summary>
		public static Action<string> log = Console.WriteLine;

		internal static long NextOrder() { return ++order; }

		/// <summary>Drops every object, coroutine and setting: a fresh engine with its data in dataPath.</summary>
		public static void Reset(string dataPath, RuntimePlatform platform = RuntimePlatform.LinuxPlayer,
			SystemLanguage language = SystemLanguage.English, int seed = 1)
		{
			foreach (GameObject go in objects) go.destroyed = true;
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); scenes.Clear();
			SceneLoaded = null; pendingScene = null; sceneName = null; quitRequested = false; frameCount = 0;
			Application.persistentDataPath = dataPath;
			Application.platform = platform;
			Application.systemLanguage = language;
			Random.InitState(seed);
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Load();
			Resources.Reset();
			UnityEngine.Purchasing.UnityPurchasing.Reset();
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}

		/// <summary>Names a scene builder for SceneManager.LoadSceneAsync.</summary>
		public static void AddScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Keeps an object out of every scene: never started, updated, found or unloaded.</summary>
		public static GameObject MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			foreach (Transform child in go.transform.children) MarkPrefab(child.gameObject);
			return go;
		}

		/// <summary>Unloads the scene's objects and builds the named scene at once.</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name)) { log?.Invoke("no scene " + name); return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.isPrefab && !Root(go).keepOnLoad) Kill(go);
			sceneName = name;
			scenes[name]();
			SceneLoaded?.Invoke(name);
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>Runs one frame: time, Starts, Updates, coroutines, animators, audio, then end of frame (and PlayerPrefs written on a quit).</summary>
		public static void Frame()
		{
			frameCount++;
			Time.Advance();
			foreach (AudioSource s in Components<AudioSource>()) s.Awake();
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && Live(b)) { b.started = true; b.Call("Start"); }
			}
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && Live(b)) b.Call("Update");
			}
			foreach (Coroutine co in coroutines.OrderBy(c => c.order).ToArray())
			{
				if (!co.done && co.lastFrame < frameCount) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (Animator a in Components<Animator>()) a.Tick(Time.deltaTime);
			foreach (AudioSource s in Components<AudioSource>()) s.Tick(1f / 60f);
			foreach (GameObject go in destroyQueue.ToArray()) Kill(go);
			destroyQueue.Clear();
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			Input.EndFrame();
			// The Unity player writes PlayerPrefs when it closes.
			if (quitRequested) PlayerPrefs.Save();
		}

		static bool Live(Behaviour b) { return b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && !b.gameObject.isPrefab; }

		/// <summary>The components of a type on the scene's active objects, in creation order.</summary>
		public static List<T> Active<T>() where T : Component { return Components<T>(); }

		static List<MonoBehaviour> Behaviours() { return Components<MonoBehaviour>(); }

		internal static List<T> Components<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in objects.ToArray())
				if (!go.isPrefab && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) if (c is T t) list.Add(t);
			return list;
		}

		internal static void Step(Coroutine co)
		{
			co.lastFrame = frameCount;
			if (co.done) return;
			if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
			try
			{
				if (!co.routine.MoveNext()) co.done = true;
			}
			catch (Exception e)
			{
				co.done = true;
				Debug.LogError(e);
			}
		}

		internal static void Register(GameObject go) { go.order = NextOrder(); objects.Add(go); }

		internal static void ActiveChanged(GameObject go, bool active)
		{
			foreach (Transform t in Tree(go.transform))
			{
				if (!t.gameObject.activeFlag) continue;
				foreach (Component c in t.gameObject.components)
				{
					if (c is Animator a) a.Restart();
					if (!active && c is MonoBehaviour m) m.StopAllCoroutines();
					if (c is AudioSource s) { if (active) s.awoke = false; else s.Stop(); }
				}
			}
		}

		static IEnumerable<Transform> Tree(Transform t)
		{
			yield return t;
			foreach (Transform child in t.children.ToArray())
				foreach (Transform d in Tree(child)) yield return d;
		}

		static GameObject Root(GameObject go)
		{
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			return go;
		}

		static void Kill(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform t in Tree(go.transform).ToArray())
			{
				t.gameObject.destroyed = true;
				foreach (Component c in t.gameObject.components)
				{
					c.destroyed = true;
					if (c is AudioSource s) s.Stop();
				}
				objects.Remove(t.gameObject);
			}
			go.transform.SetParent(null);
			foreach (Coroutine co in coroutines) if (co.owner.destroyed) co.done = true;
		}
	}
}
