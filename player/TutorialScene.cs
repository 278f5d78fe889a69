/*
 * Builds the tutorial scene in code. The tutorial script takes the scoreboard, masks, track, knob,
 * hints, note prefabs and note sprites from the play field that PlayField returns, and gets its
 * own music, end sound, judge effects, gate, loading logo and panel prefab.
 */
using UnityEngine;
using static Kit;

public static partial class Scenes
{
	/// <summary>The Tutorial scene: a tap anywhere moves the instruction panel on.</summary>
	public static void Tutorial()
	{
		Camera();
		TutorialMainScript tutorial = Script<TutorialMainScript>("Tutorial");
		Audio(tutorial.gameObject);
		Field f = PlayField();
		tutorial.scoreboard = f.scoreboard;
		tutorial.songName = f.songName;
		tutorial.mask_black = f.mask_black;
		tutorial.mask_white = f.mask_white;
		tutorial.track = f.track;
		// Replaces the clip on the field's track source with the guide track.
		tutorial.track.clip = Clip("guide track", 66f);
		tutorial.bgmTrack = Audio(Obj("Tutorial BGM"), Clip("tutorial bgm", 120f), false, true);
		tutorial.sfx = Clip("end", 1f);
		tutorial.topLeft = f.topLeft;
		tutorial.bottomRight = f.bottomRight;
		tutorial.knob = f.knob;
		tutorial.centerHints = f.centerHints;
		tutorial.graHints = f.graHints;
		tutorial.bgControl = f.bgControl;
		tutorial.gatePrefab = Gate;
		tutorial.loadingLogo = LoadingLogo;
		tutorial.tutorialPrefab = TutorialPanel();
		tutorial.hintSector = f.hintSector;
		tutorial.s_click = f.s_click;
		tutorial.c_click = f.c_click;
		tutorial.drag = f.drag;
		tutorial.s_hold = f.s_hold;
		tutorial.c_hold = f.c_hold;
		tutorial.d_hold = f.d_hold;
		// The judge effects are made here rather than taken from the field, and both use
		// JudgeEffectController2.
		tutorial.s_judgeEffect = JudgeEffect<JudgeEffectController2>("Side Judge Effect");
		tutorial.c_judgeEffect = JudgeEffect<JudgeEffectController2>("Centre Judge Effect");
		tutorial.s_clickSprite = f.s_clickSprite;
		tutorial.dragSprite = f.dragSprite;
		tutorial.c_baseSprite = f.c_baseSprite;
		tutorial.s_simulSprite = f.s_simulSprite;
		tutorial.c_simulSprite = f.c_simulSprite;
		tutorial.d_simulSprite = f.d_simulSprite;
	}

	/// <summary>
	/// Builds the panel that the tutorial script receives as tutorialPrefab, with a title text, a
	/// message prefab, a next sound and the gate, and hands it to Prefab before returning it.
	/// </summary>
	static GameObject TutorialPanel()
	{
		GameObject go = Obj("Tutorial Panel");
		TutorialPanelScript panel = go.AddComponent<TutorialPanelScript>();
		Audio(go);
		PanelClips(go, "UnlockUIAnimation");
		panel.gatePrefab = Gate;
		panel.titleText = Text("Title", go, 0, 1.8f, 30);
		panel.msgPrefab = MessagePrefab("Tutorial Message");
		panel.sfx = Clip("next", 0.2f);
		return Prefab(go);
	}
}
