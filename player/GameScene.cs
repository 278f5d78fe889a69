/*
 * Builds the Game and Result scenes and the prefabs that only they use. Game calls PlayField,
 * which fills a Field with the play area: score, song labels, background, the three knobs and
 * their hints, the note prefabs and their sprite sets. Game then copies each Field reference onto
 * GameMainScript and adds the judge effects, the gauge, the pause button and the pause popup.
 * Result builds ResultMainScript in the same way, and UnlockPanel supplies the message, song,
 * gauge and roulette prefabs that it holds. Both builders read the static prefabs that Register
 * sets, so they must run only after Register.
 */
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
	/// <summary>The parts that the Game and Tutorial scenes share.</summary>
	public class Field
	{
		public ScoreController scoreboard;
		public Text songName, diff, level;
		public SpriteRenderer background, mask_black, mask_white, topLeft, bottomRight;
		public AudioSource track;
		/// <summary>
		/// These array sizes must match PlayField's loops, which fill exactly three knobs, three
		/// centre hints and two gravitas hints.
		/// </summary>
		public KnobController[] knob = new KnobController[3];
		public CenterHintController[] centerHints = new CenterHintController[3];
		public GraHintController[] graHints = new GraHintController[2];
		public BackgroundVibrationControl bgControl;
		public GameObject hintSector, s_click, c_click, drag, s_hold, c_hold, d_hold;
		public Sprite[] s_clickSprite, dragSprite, c_baseSprite;
		public Sprite s_simulSprite, c_simulSprite, d_simulSprite;
	}

	/// <summary>The Game scene: the pause button at (-3.7, 2.1); dials at (-1.7, -0.1), (0, 0), (1.7, 0.1).</summary>
	public static void Game()
	{
		// The camera comes first, as it does in every scene builder here.
		Camera();
		GameMainScript game = Script<GameMainScript>("Game");
		// This source has no clip, and playOnAwake and loop stay false.
		Audio(game.gameObject);
		// Each Field reference is copied by hand. A field added to Field stays at its default on
		// GameMainScript unless it is also copied here.
		Field f = PlayField();
		game.scoreboard = f.scoreboard;
		game.songName = f.songName;
		game.diff = f.diff;
		game.level = f.level;
		game.background = f.background;
		game.mask_black = f.mask_black;
		game.mask_white = f.mask_white;
		game.track = f.track;
		game.knob = f.knob;
		game.centerHints = f.centerHints;
		game.graHints = f.graHints;
		// These five colours are repeated in Result as a separate array. A change to one list has
		// to be made in the other as well.
		game.diffColors = new[] { new Color(0.3f, 0.8f, 1f), new Color(0.4f, 1f, 0.4f), new Color(1f, 0.6f, 0f), new Color(1f, 0.3f, 0.3f), new Color(0.7f, 0.3f, 1f) };
		game.topLeft = f.topLeft;
		game.bottomRight = f.bottomRight;
		game.bgControl = f.bgControl;
		game.s_clickSprite = f.s_clickSprite;
		game.dragSprite = f.dragSprite;
		game.c_baseSprite = f.c_baseSprite;
		game.s_simulSprite = f.s_simulSprite;
		game.c_simulSprite = f.c_simulSprite;
		game.d_simulSprite = f.d_simulSprite;
		game.hintSector = f.hintSector;
		game.s_click = f.s_click;
		game.c_click = f.c_click;
		game.drag = f.drag;
		game.s_hold = f.s_hold;
		game.c_hold = f.c_hold;
		game.d_hold = f.d_hold;
		// Both effects use JudgeEffectController. Each is its own prefab with an "Effect" sprite
		// child.
		game.s_judgeEffect = JudgeEffect<JudgeEffectController>("Side Judge Effect");
		game.c_judgeEffect = JudgeEffect<JudgeEffectController>("Centre Judge Effect");
		// The gauge sits at world (0, -2.2). Host maps it to screen (0·100+400, -2.2·100+240) =
		// (400, 20).
		game.ctrlGauge = Script<GaugeController>("Control Gauge", null, 0, -2.2f);
		// Left and Right are children at the gauge's origin, so they move with it.
		game.ctrlGauge.left = Sprite("Left", game.ctrlGauge.gameObject).gameObject;
		game.ctrlGauge.right = Sprite("Right", game.ctrlGauge.gameObject).gameObject;
		// World (-3.7, 2.1) maps to screen (30, 450) under Host's x·100+400, y·100+240 mapping.
		game.pause = Sprite("Pause", null, -3.7f, 2.1f);
		// The idle and pressed looks are two distinct blank sprites.
		game.pauseSpr = Blank("pause");
		game.pause2Spr = Blank("pause pressed");
		// The hint sound has its own object, with a 0.1 s clip of 4410 samples.
		game.hintSfxSource = Audio(Obj("Hint Sound"), Clip("hint", 0.1f));
		// This takes the plain Gate. The Game Gate goes into gameGatePrefab below, so the two are
		// not interchangeable.
		game.gatePrefab = Gate;
		game.loadingLogo = LoadingLogo;
		game.gameGatePrefab = GameGate;
		game.pausePopup = PausePopup();
		game.endSfx = Clip("end", 1f);
		game.buttonSfx = Clip("button", 0.2f);
	}

	/// <summary>
	/// None of the objects built here has a parent unless one is passed. Their positions are
	/// therefore world positions.
	/// </summary>
	static Field PlayField()
	{
		Field f = new Field();
		// The score object sits at (2.4, 2.1). Its texts take local offsets: the score is at its
		// origin and the accuracy 0.4 lower, at world (2.4, 1.7).
		f.scoreboard = Script<ScoreController>("Score", null, 2.4f, 2.1f);
		f.scoreboard.scoreText = Text("Score Text", f.scoreboard.gameObject, 0, 0, 60);
		f.scoreboard.accurText = Text("Accuracy Text", f.scoreboard.gameObject, 0, -0.4f, 36);
		// Anim returns the clip, so Curve chains onto the 0.3 s ScoreAnimation, which already ends
		// in AnimationEnd.
		Anim(f.scoreboard.gameObject, "ScoreAnimation", 0.3f).Curve("lerp", 0f, 0.3f);
		f.songName = Text("Song Name", null, -2f, 2.2f, 24);
		f.diff = Text("Difficulty", null, -2f, 1.9f, 18);
		f.level = Text("Level", null, -1f, 1.9f, 18);
		// The background and both masks are at the origin with no sprite assigned.
		f.background = Sprite("Background", null);
		f.mask_black = Sprite("Mask Black", null);
		f.mask_white = Sprite("Mask White", null);
		// The track's source starts with no clip.
		f.track = Audio(Obj("Track"));
		// Each hint is a child of its knob at local (0, 0), so it follows that knob.
		for (int i = 0; i < 3; i++)
		{
			f.knob[i] = Knob(i);
			GameObject hint = Sprite("Centre Hint " + i, f.knob[i].gameObject).gameObject;
			f.centerHints[i] = hint.AddComponent<CenterHintController>();
			// Animator() reuses the hint's existing Animator, so CenterHintAnimation0, 1 and 2 all
			// land on one Animator. Each is 1 s long and ends in AnimationEnd.
			for (int j = 0; j < 3; j++) Anim(hint, "CenterHintAnimation" + j, 1f);
		}
		f.topLeft = Sprite("Top Left", null, -3.5f, 2f);
		f.bottomRight = Sprite("Bottom Right", null, 3.5f, -2f);
		// Hint 0 goes to x = -3 and hint 1 to x = 3, both at y = 0.
		for (int i = 0; i < 2; i++)
		{
			GameObject g = Sprite("Gravitas Hint " + i, null, i == 0 ? -3f : 3f, 0).gameObject;
			f.graHints[i] = g.AddComponent<GraHintController>();
			Anim(g, "GraHintAnimation", 0.5f);
		}
		// The pulse controller sits on its own sprite, and its 0.2 s clip is added to that object.
		f.bgControl = Sprite("Background Pulse", null).gameObject.AddComponent<BackgroundVibrationControl>();
		Anim(f.bgControl.gameObject, "BackgroundAnimation", 0.2f);
		// Blanks appends the index to the name, so this gives "side click0", "side click1" and
		// "side click2".
		f.s_clickSprite = Blanks("side click", 3);
		f.dragSprite = Blanks("drag", 3);
		f.c_baseSprite = Blanks("centre base", 3);
		f.s_simulSprite = Blank("side simul");
		f.c_simulSprite = Blank("centre simul");
		f.d_simulSprite = Blank("drag simul");
		// Holder adds a child sprite named "Sector" but assigns no image, because Sprite's sprite
		// argument is null.
		f.hintSector = Prefab(Holder("Hint Sector", "Sector"));
		// When the hold flag is false, NotePrefab yields only the head and the simul mark.
		f.s_click = NotePrefab("Side Click", "sclick", false);
		f.c_click = Prefab(Holder("Centre Click", "simul"));
		f.drag = NotePrefab("Drag", "drag", false);
		f.s_hold = NotePrefab("Side Hold", "sclick", true);
		// The extra Base sprite sits under a plain choldbase object and is added before Prefab
		// marks the hold, so it is part of the marked object.
		GameObject centreHold = Holder("Centre Hold", "simul");
		Sprite("Base", Obj("choldbase", centreHold));
		f.c_hold = Prefab(centreHold);
		f.d_hold = NotePrefab("Drag Hold", "drag", true);
		return f;
	}

	/// <summary>
	/// Every knob is created at the origin. The combo sits under a Canvas object that carries a
	/// CanvasGroup, and its two texts are 0.2 apart.
	/// </summary>
	static KnobController Knob(int i)
	{
		KnobController knob = Script<KnobController>("Knob " + i);
		Sprite("knob_shell", knob.gameObject);
		Sprite("knobbase", knob.gameObject);
		GameObject canvas = Obj("Canvas", knob.gameObject);
		canvas.AddComponent<CanvasGroup>();
		ComboController combo = Script<ComboController>("Combo", canvas);
		combo.comboText = Text("Combo Text", combo.gameObject, 0, 0, 30);
		combo.judgeText = Text("Judge Text", combo.gameObject, 0, -0.2f, 20);
		Anim(combo.gameObject, "ComboAnimation", 0.3f);
		knob.comboCtrl = combo;
		return knob;
	}

	/// <summary>
	/// Creates a named object holding one child sprite, returns the parent and does not mark it as
	/// a prefab.
	/// </summary>
	static GameObject Holder(string name, string child)
	{
		GameObject go = Obj(name);
		Sprite(child, go);
		return go;
	}

	/// <summary>A side note or drag: head, simul mark and, for holds, the bridge and the end.</summary>
	static GameObject NotePrefab(string name, string head, bool hold)
	{
		// Every sprite below is named after its part, and all of them start at the note's origin.
		GameObject go = Obj(name);
		SpriteRenderer top = Sprite(head, go);
		if (hold)
		{
			// A second head sprite is parented to the first, so the hold's head is two layers at
			// one spot.
			Sprite(head, top.gameObject);
			// The bridge base is nested inside the bridge and moves with it.
			Sprite("holdbridgebase", Sprite("holdbridge", go).gameObject);
			Sprite("sholdend", go);
		}
		Sprite("simul", go);
		return Prefab(go);
	}

	/// <summary>
	/// T must have a public field named "spr". Type.GetField with no flags returns null for a
	/// missing or non-public field, and SetValue on that null throws a NullReferenceException.
	/// </summary>
	static GameObject JudgeEffect<T>(string name) where T : MonoBehaviour, new()
	{
		GameObject go = Obj(name);
		T effect = go.AddComponent<T>();
		SpriteRenderer spr = Sprite("Effect", go);
		typeof(T).GetField("spr").SetValue(effect, spr);
		return Prefab(go);
	}

	/// <summary>Resume at (-1.6, 0), restart at (0, 0), quit at (1.6, 0).</summary>
	static GameObject PausePopup()
	{
		// The popup's clips come from PanelClips: PauseUIAnimation1 ends in AnimationEnd1, and
		// PauseUIAnimation2 ends in AnimationEnd2.
		GameObject go = Obj("Pause Popup");
		PausePanelController pause = go.AddComponent<PausePanelController>();
		Audio(go);
		PanelClips(go, "PauseUIAnimation");
		pause.gatePrefab = Gate;
		pause.titleText = Text("Title", go, 0, 1f, 36);
		pause.dialogPrefab = Dialog;
		pause.resumeSfx = Clip("resume", 0.2f);
		pause.restartSfx = Clip("restart", 0.2f);
		pause.quitSfx = Clip("quit", 0.2f);
		// Each button starts with its own idle sprite. The pressed sprites below are separate
		// blanks.
		pause.resume = Sprite("Resume", go, -1.6f, 0, "resume");
		pause.restart = Sprite("Restart", go, 0, 0, "restart");
		pause.quit = Sprite("Quit", go, 1.6f, 0, "quit");
		pause.resumeSpr = Blank("resume pressed");
		pause.restartSpr = Blank("restart pressed");
		pause.quitSpr = Blank("quit pressed");
		return Prefab(go);
	}

	/// <summary>
	/// The Result scene: back (-3.3, -2), screenshot (-3.3, -1.2), share (-3.3, -0.5), retry
	/// (-3.3, 0.3); a tap anywhere moves the unlock panel on.
	/// </summary>
	public static void Result()
	{
		// ResultMainScript sits at the origin, so its child texts' local positions are also world
		// positions.
		Camera();
		ResultMainScript result = Script<ResultMainScript>("Result");
		GameObject go = result.gameObject;
		Audio(go);
		result.gatePrefab = Gate;
		string[] judges = { "Miss", "Away", "Near", "Almost", "Exact" };
		// Rows step down by 0.4: Miss at y 1.0, Away 0.6, Near 0.2, Almost -0.2 and Exact -0.6.
		// The judgeNum array must hold at least five slots.
		for (int i = 0; i < 5; i++) result.judgeNum[i] = Text(judges[i], go, 0, 1f - 0.4f * i, 24);
		result.comboNum = Text("Max Combo", go, 2f, 1f, 24);
		result.plusJudgeNum = Text("Plus", go, 1f, -0.6f, 20);
		result.scoreNum = Text("Score", go, 2f, 0.2f, 48);
		result.accuracyNum = Text("Accuracy", go, 2f, -0.4f, 30);
		result.songName = Text("Song Name", go, 0, 2.1f, 28);
		result.diffAndLevel = Text("Difficulty", go, 0, 1.7f, 20);
		result.resultText = Text("Title", go, -3f, 2.1f, 30);
		// The three new-record labels at x 3.4 line up with score (y 0.2), accuracy (-0.4) and max
		// combo (1.0).
		result.newRecord_score = Text("New Score", go, 3.4f, 0.2f, 16);
		result.newRecord_accuracy = Text("New Accuracy", go, 3.4f, -0.4f, 16);
		result.newRecord_maxCombo = Text("New Max Combo", go, 3.4f, 1f, 16);
		result.gameMode = Sprite("Game Mode", go);
		result.fcStatus = Sprite("Combo Mark", go);
		result.clearStatus = Sprite("Clear Mark", go);
		result.rating = Sprite("Rating", go);
		// Back is a RawImage on a bare object, not a sprite like the other buttons.
		result.btnBack = Obj("Back", go, -3.3f, -2f).AddComponent<RawImage>();
		result.songsGatePrefab = Gate;
		result.loadingLogo = LoadingLogo;
		result.gameGatePrefab = GameGate;
		result.diffColors = new[] { new Color(0.3f, 0.8f, 1f), new Color(0.4f, 1f, 0.4f), new Color(1f, 0.6f, 0f), new Color(1f, 0.3f, 0.3f), new Color(0.7f, 0.3f, 1f) };
		// The sprite sets hold 3 game modes, 2 clear marks, 2 full-combo marks and 10 ratings.
		result.gameModeSprite = Blanks("game mode", 3);
		result.clearSprite = Blanks("clear", 2);
		result.fcSprite = Blanks("full combo", 2);
		result.ratingSprite = Blanks("rating", 10);
		// The rating controller and its 0.5 s RatingAnimation share the Rating sprite's object.
		result.ratingCtrl = result.rating.gameObject.AddComponent<RatingIconController>();
		Anim(result.rating.gameObject, "RatingAnimation", 0.5f);
		result.dialogPrefab = Dialog;
		result.unlockPanelPrefab = UnlockPanel();
		result.numSfx = Clip("number", 0.1f);
		result.num2Sfx = Clip("number2", 0.3f);
		result.startSfx = Clip("start", 0.5f);
		result.backSfx = Clip("back", 0.2f);
		result.btnSfx = Clip("button", 0.2f);
		// The 60 s result music has playOnAwake and loop both set.
		result.bgm = Audio(Obj("Result BGM"), Clip("result bgm", 60f), true, true);
		// One highlight object at (-3.3, 0) serves all four buttons, and the four sprites below
		// supply its looks.
		result.btnHighlight = Sprite("Button Highlight", null, -3.3f, 0).gameObject.AddComponent<ButtonHighlightAnimation>();
		result.retryHighlight = Blank("retry highlight");
		result.fbHighlight = Blank("share highlight");
		result.shotHighlight = Blank("screenshot highlight");
		result.quitHighlight = Blank("back highlight");
	}

	/// <summary>
	/// The panel and each of its four child prefabs are built without a parent and marked
	/// separately. The panel holds the children only through its fields.
	/// </summary>
	static GameObject UnlockPanel()
	{
		GameObject go = Obj("Unlock Panel");
		UnlockPanelController panel = go.AddComponent<UnlockPanelController>();
		Audio(go);
		PanelClips(go, "UnlockUIAnimation");
		panel.gatePrefab = Gate;
		panel.titleText = Text("Title", go, 0, 1.8f, 30);
		panel.sfx = Clip("next", 0.2f);
		// The message prefab comes from MessagePrefab and uses WithoutJacketUnlockPrefabScript.
		panel.ecsUnlockPrefab = MessagePrefab("Unlock Message");
		GameObject song = Obj("Song Unlock");
		WithJacketUnlockPrefabScript withJacket = song.AddComponent<WithJacketUnlockPrefabScript>();
		withJacket.jacket = Obj("Jacket", song).AddComponent<Image>();
		withJacket.text = Text("Text", song, 0, -0.8f, 24);
		withJacket.topLeft = Text("Top Left", song, -2f, 1f, 24);
		Anim(song, "SongUnlockAnimation", 0.5f);
		panel.songUnlockPrefab = Prefab(song);
		GameObject gauge = Obj("Gauge Unlock");
		GaugeUnlockPrefabScript g = gauge.AddComponent<GaugeUnlockPrefabScript>();
		g.titleText = Text("Title", gauge, 0, 0.6f, 24);
		g.amountText = Text("Amount", gauge, 0, -0.6f, 24);
		g.addValueText = Text("Added", gauge, 1.5f, 0, 20);
		g.gauge = Sprite("Gauge", gauge).gameObject;
		// The 1 s gauge clip ends in AnimationEnd, and Curve adds gaugeValue to the same clip.
		Anim(gauge, "GaugeUnlockAnimation", 1f).Curve("gaugeValue", 0.2f, 0.8f);
		panel.gaugeUnlockPrefab = Prefab(gauge);
		GameObject roulette = Obj("Roulette Unlock");
		RouletteUnlockPrefabScript r = roulette.AddComponent<RouletteUnlockPrefabScript>();
		Audio(roulette);
		r.rollObject = Obj("Roll", roulette);
		// The five items are spaced 0.4 apart from y 0.8 down to -0.8 under Roll, so moving
		// rollObject moves them together. The rollText array must hold at least five slots.
		for (int i = 0; i < 5; i++) r.rollText[i] = Text("Item " + i, r.rollObject, 0, 0.8f - 0.4f * i, 20);
		r.sfx = Clip("roulette", 2f);
		// The 3 s clip fires StartRoulette at 0.1 s and AnimationEnd at 3 s, and rollLerp is
		// chained on. The roulette sound lasts 2 s.
		Anim(roulette, "RouletteAnimation", 3f).Event(0.1f, "StartRoulette").Curve("rollLerp", 0.1f, 2.6f);
		panel.rouletteUnlockPrefab = Prefab(roulette);
		return Prefab(go);
	}

	/// <summary>A message that appears over half a second (its default clip ends in AnimationEnd).</summary>
	static GameObject MessagePrefab(string name)
	{
		GameObject go = Obj(name);
		WithoutJacketUnlockPrefabScript message = go.AddComponent<WithoutJacketUnlockPrefabScript>();
		message.text = Text("Text", go, 0, 0, 24);
		Anim(go, "MessageAnimation", 0.5f);
		return Prefab(go);
	}
}
