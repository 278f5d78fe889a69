using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
	/// <summary>The Game scene: the pause button at (-3.7, 2.1); dials at (-1.7, -0.1), (0, 0), (1.7, 0.1).</summary>
	public static void Game()
	{
		Camera();
		GameMainScript game = Script<GameMainScript>("Game");
		Audio(game.gameObject);
		PlayField(game);
		game.gatePrefab = Gate;
		game.loadingLogo = LoadingLogo;
		game.gameGatePrefab = GameGate;
		game.pausePopup = PausePopup();
		game.endSfx = Clip("end", 1f);
		game.buttonSfx = Clip("button", 0.2f);
		for (int i = 0; i < 2; i++)
		{
			GameObject g = Sprite("Gravitas Hint " + i, null, i == 0 ? -3f : 3f, 0).gameObject;
			game.graHints[i] = g.AddComponent<GraHintController>();
			Anim(g, "GraHintAnimation", 0.5f);
		}
		game.bgControl = Sprite("Background Pulse", null).gameObject.AddComponent<BackgroundVibrationControl>();
		Anim(game.bgControl.gameObject, "BackgroundAnimation", 0.2f);
		game.s_simulSprite = Blank("side simul");
		game.c_simulSprite = Blank("centre simul");
		game.d_simulSprite = Blank("drag simul");
		game.hintSector = Prefab(Holder("Hint Sector", "Sector"));
		game.s_click = NotePrefab("Side Click", "sclick", false);
		game.c_click = Prefab(Holder("Centre Click", "simul"));
		game.drag = NotePrefab("Drag", "drag", false);
		game.s_hold = NotePrefab("Side Hold", "sclick", true);
		GameObject centreHold = Holder("Centre Hold", "simul");
		Sprite("Base", Obj("choldbase", centreHold));
		game.c_hold = Prefab(centreHold);
		game.d_hold = NotePrefab("Drag Hold", "drag", true);
		game.s_judgeEffect = JudgeEffect<JudgeEffectController>("Side Judge Effect");
		game.c_judgeEffect = JudgeEffect<JudgeEffectController>("Centre Judge Effect");
	}

	/// <summary>What the Game and Tutorial scenes share: score, dials, hints, gauge, track and decorations.</summary>
	static void PlayField(GameMainScript game)
	{
		game.scoreboard = Script<ScoreController>("Score", null, 2.4f, 2.1f);
		game.scoreboard.scoreText = Text("Score Text", game.scoreboard.gameObject, 0, 0, 60);
		game.scoreboard.accurText = Text("Accuracy Text", game.scoreboard.gameObject, 0, -0.4f, 36);
		Anim(game.scoreboard.gameObject, "ScoreAnimation", 0.3f).Curve("lerp", 0f, 0.3f);
		game.songName = Text("Song Name", null, -2f, 2.2f, 24);
		game.diff = Text("Difficulty", null, -2f, 1.9f, 18);
		game.level = Text("Level", null, -1f, 1.9f, 18);
		game.background = Sprite("Background", null);
		game.mask_black = Sprite("Mask Black", null);
		game.mask_white = Sprite("Mask White", null);
		game.track = Audio(Obj("Track"));
		for (int i = 0; i < 3; i++)
		{
			game.knob[i] = Knob(i);
			GameObject hint = Sprite("Centre Hint " + i, game.knob[i].gameObject).gameObject;
			game.centerHints[i] = hint.AddComponent<CenterHintController>();
			for (int j = 0; j < 3; j++) Anim(hint, "CenterHintAnimation" + j, 1f);
		}
		game.diffColors = new[] { new Color(0.3f, 0.8f, 1f), new Color(0.4f, 1f, 0.4f), new Color(1f, 0.6f, 0f), new Color(1f, 0.3f, 0.3f), new Color(0.7f, 0.3f, 1f) };
		game.topLeft = Sprite("Top Left", null, -3.5f, 2f);
		game.bottomRight = Sprite("Bottom Right", null, 3.5f, -2f);
		game.ctrlGauge = Script<GaugeController>("Control Gauge", null, 0, -2.2f);
		game.ctrlGauge.left = Sprite("Left", game.ctrlGauge.gameObject).gameObject;
		game.ctrlGauge.right = Sprite("Right", game.ctrlGauge.gameObject).gameObject;
		game.pause = Sprite("Pause", null, -3.7f, 2.1f);
		game.pauseSpr = Blank("pause");
		game.pause2Spr = Blank("pause pressed");
		game.s_clickSprite = Blanks("side click", 3);
		game.dragSprite = Blanks("drag", 3);
		game.c_baseSprite = Blanks("centre base", 3);
		game.hintSfxSource = Audio(Obj("Hint Sound"), Clip("hint", 0.1f));
	}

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

	static GameObject Holder(string name, string child)
	{
		GameObject go = Obj(name);
		Sprite(child, go);
		return go;
	}

	/// <summary>A side note or drag: head, simul mark and, for holds, the bridge and the end.</summary>
	static GameObject NotePrefab(string name, string head, bool hold)
	{
		GameObject go = Obj(name);
		SpriteRenderer top = Sprite(head, go);
		if (hold)
		{
			Sprite(head, top.gameObject);
			Sprite("holdbridgebase", Sprite("holdbridge", go).gameObject);
			Sprite("sholdend", go);
		}
		Sprite("simul", go);
		return Prefab(go);
	}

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
		GameObject go = Obj("Pause Popup");
		PausePanelController pause = go.AddComponent<PausePanelController>();
		Audio(go);
		Animator(go).AddClip("PauseUIAnimation1", 0.3f).Event(0.3f, "AnimationEnd1");
		Animator(go).AddClip("PauseUIAnimation2", 0.3f).Event(0.3f, "AnimationEnd2");
		pause.gatePrefab = Gate;
		pause.titleText = Text("Title", go, 0, 1f, 36);
		pause.dialogPrefab = Dialog;
		pause.resumeSfx = Clip("resume", 0.2f);
		pause.restartSfx = Clip("restart", 0.2f);
		pause.quitSfx = Clip("quit", 0.2f);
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
		Camera();
		ResultMainScript result = Script<ResultMainScript>("Result");
		GameObject go = result.gameObject;
		Audio(go);
		result.gatePrefab = Gate;
		string[] judges = { "Miss", "Away", "Near", "Almost", "Exact" };
		for (int i = 0; i < 5; i++) result.judgeNum[i] = Text(judges[i], go, 0, 1f - 0.4f * i, 24);
		result.comboNum = Text("Max Combo", go, 2f, 1f, 24);
		result.plusJudgeNum = Text("Plus", go, 1f, -0.6f, 20);
		result.scoreNum = Text("Score", go, 2f, 0.2f, 48);
		result.accuracyNum = Text("Accuracy", go, 2f, -0.4f, 30);
		result.songName = Text("Song Name", go, 0, 2.1f, 28);
		result.diffAndLevel = Text("Difficulty", go, 0, 1.7f, 20);
		result.resultText = Text("Title", go, -3f, 2.1f, 30);
		result.newRecord_score = Text("New Score", go, 3.4f, 0.2f, 16);
		result.newRecord_accuracy = Text("New Accuracy", go, 3.4f, -0.4f, 16);
		result.newRecord_maxCombo = Text("New Max Combo", go, 3.4f, 1f, 16);
		result.gameMode = Sprite("Game Mode", go);
		result.fcStatus = Sprite("Combo Mark", go);
		result.clearStatus = Sprite("Clear Mark", go);
		result.rating = Sprite("Rating", go);
		result.btnBack = Obj("Back", go, -3.3f, -2f).AddComponent<RawImage>();
		result.songsGatePrefab = Gate;
		result.loadingLogo = LoadingLogo;
		result.gameGatePrefab = GameGate;
		result.diffColors = new[] { new Color(0.3f, 0.8f, 1f), new Color(0.4f, 1f, 0.4f), new Color(1f, 0.6f, 0f), new Color(1f, 0.3f, 0.3f), new Color(0.7f, 0.3f, 1f) };
		result.gameModeSprite = Blanks("game mode", 3);
		result.clearSprite = Blanks("clear", 2);
		result.fcSprite = Blanks("full combo", 2);
		result.ratingSprite = Blanks("rating", 10);
		result.ratingCtrl = result.rating.gameObject.AddComponent<RatingIconController>();
		Anim(result.rating.gameObject, "RatingAnimation", 0.5f);
		result.dialogPrefab = Dialog;
		result.unlockPanelPrefab = UnlockPanel();
		result.numSfx = Clip("number", 0.1f);
		result.num2Sfx = Clip("number2", 0.3f);
		result.startSfx = Clip("start", 0.5f);
		result.backSfx = Clip("back", 0.2f);
		result.btnSfx = Clip("button", 0.2f);
		result.bgm = Audio(Obj("Result BGM"), Clip("result bgm", 60f), true, true);
		result.btnHighlight = Sprite("Button Highlight", null, -3.3f, 0).gameObject.AddComponent<ButtonHighlightAnimation>();
		result.retryHighlight = Blank("retry highlight");
		result.fbHighlight = Blank("share highlight");
		result.shotHighlight = Blank("screenshot highlight");
		result.quitHighlight = Blank("back highlight");
	}

	static GameObject UnlockPanel()
	{
		GameObject go = Obj("Unlock Panel");
		UnlockPanelController panel = go.AddComponent<UnlockPanelController>();
		Audio(go);
		Animator(go).AddClip("UnlockUIAnimation1", 0.3f).Event(0.3f, "AnimationEnd1");
		Animator(go).AddClip("UnlockUIAnimation2", 0.3f).Event(0.3f, "AnimationEnd2");
		panel.gatePrefab = Gate;
		panel.titleText = Text("Title", go, 0, 1.8f, 30);
		panel.sfx = Clip("next", 0.2f);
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
		Anim(gauge, "GaugeUnlockAnimation", 1f).Curve("gaugeValue", 0.2f, 0.8f);
		panel.gaugeUnlockPrefab = Prefab(gauge);
		GameObject roulette = Obj("Roulette Unlock");
		RouletteUnlockPrefabScript r = roulette.AddComponent<RouletteUnlockPrefabScript>();
		Audio(roulette);
		r.rollObject = Obj("Roll", roulette);
		for (int i = 0; i < 5; i++) r.rollText[i] = Text("Item " + i, r.rollObject, 0, 0.8f - 0.4f * i, 20);
		r.sfx = Clip("roulette", 2f);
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
