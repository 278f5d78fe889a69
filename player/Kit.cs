using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small builders for the host's scenes: objects, texts, sprites, audio and animation clips, in
/// the place of the Unity editor's scene and prefab files.
/// </summary>
public static class Kit
{
	public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform);
		go.transform.localPosition = new Vector3(x, y);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component, new()
	{
		return go.AddComponent<T>();
	}

	public static T Script<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component, new()
	{
		return Obj(name, parent, x, y).AddComponent<T>();
	}

	public static Text Text(string name, GameObject parent, float x = 0, float y = 0, int fontSize = 20)
	{
		Text t = Obj(name, parent, x, y).AddComponent<Text>();
		t.fontSize = fontSize;
		return t;
	}

	public static SpriteRenderer Sprite(string name, GameObject parent, float x = 0, float y = 0, string sprite = null)
	{
		SpriteRenderer r = Obj(name, parent, x, y).AddComponent<SpriteRenderer>();
		if (sprite != null) r.sprite = Blank(sprite);
		return r;
	}

	/// <summary>A distinct blank sprite.</summary>
	public static Sprite Blank(string name)
	{
		return UnityEngine.Sprite.Blank(name);
	}

	public static Sprite[] Blanks(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++) sprites[i] = Blank(name + i);
		return sprites;
	}

	/// <summary>A silent clip of the given length at 44.1 kHz.</summary>
	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	public static AudioSource Audio(GameObject go, AudioClip clip = null, bool playOnAwake = false, bool loop = false)
	{
		AudioSource s = go.AddComponent<AudioSource>();
		s.clip = clip;
		s.playOnAwake = playOnAwake;
		s.loop = loop;
		return s;
	}

	public static Animator Animator(GameObject go)
	{
		return go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
	}

	/// <summary>A clip that calls the method at its end.</summary>
	public static Animator.Clip Anim(GameObject go, string name, float length, string endEvent = "AnimationEnd")
	{
		Animator.Clip clip = Animator(go).AddClip(name, length);
		if (endEvent != null) clip.Event(length, endEvent);
		return clip;
	}

	/// <summary>
	/// A panel's two clips of 0.3 s: NAME1, the default, ends in AnimationEnd1 (opened) and NAME2
	/// in AnimationEnd2 (closed).
	/// </summary>
	public static void PanelClips(GameObject go, string name)
	{
		Animator(go).AddClip(name + "1", 0.3f).Event(0.3f, "AnimationEnd1");
		Animator(go).AddClip(name + "2", 0.3f).Event(0.3f, "AnimationEnd2");
	}

	/// <summary>
	/// A song or product list's two page-turn clips of 0.3 s, UnselectedAnimation1 and 2: ChangeData
	/// half way, AnimationEnd at the end.
	/// </summary>
	public static void ListClips(GameObject go)
	{
		Animator(go).AddClip("UnselectedAnimation1", 0.3f).Event(0.15f, "ChangeData").Event(0.3f, "AnimationEnd");
		Animator(go).AddClip("UnselectedAnimation2", 0.3f).Event(0.15f, "ChangeData").Event(0.3f, "AnimationEnd");
	}

	public static GameObject Prefab(GameObject go)
	{
		return Engine.MarkPrefab(go);
	}

	public static GameObject Camera()
	{
		GameObject cam = Obj("Main Camera");
		cam.AddComponent<Camera>();
		return cam;
	}
}
