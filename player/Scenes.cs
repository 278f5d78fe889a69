/*
 * Holds the prefabs shared across scenes and registers every scene builder by name. It also builds
 * the Logo, Title and Mode scenes. Register must run after Engine.Reset: it creates the gate,
 * dialog and loading-logo prefabs first and only then hands the builders to Engine.AddScene. The
 * builders read these static fields when a scene loads. Logo creates DataManager, Session, input,
 * the Facebook adapter and the FPS counter. Title and Mode wire their scripts to shared music
 * sources, clips and the gates.
 */
using UnityEngine;
using UnityEngine.UI;
using static Kit;

/// <summary>
/// The scene builders and the shared prefabs: what the Unity editor's scene and prefab files
/// would hold. Public, so that tests build the same scenes.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// These fields are null until Register runs, and each scene builder reads them when its scene
	/// is loaded.
	/// </summary>
	public static GameObject Gate, TitleGate, GameGate, Dialog, LoadingLogo;

	/// <summary>Builds the shared prefabs and names every scene builder; call after Engine.Reset.</summary>
	public static void Register()
	{
		// GatePrefab compares these exact strings, so "TitleGate" and "Game Gate" get their
		// special controllers. Any other name gets a plain GateController.
		Gate = GatePrefab("Gate");
		TitleGate = GatePrefab("TitleGate");
		GameGate = GatePrefab("Game Gate");
		Dialog = DialogPrefab();
		// The loading logo is a sprite at the origin showing the "loading" blank.
		LoadingLogo = Prefab(Sprite("Loading Logo", null, 0, 0, "loading").gameObject);
		// These names are what Engine.LoadScene receives; Host starts with "Logo".
		Engine.AddScene("Logo", Logo);
		Engine.AddScene("Title", Title);
		Engine.AddScene("Mode", Mode);
		Engine.AddScene("Songs", Songs);
		Engine.AddScene("Game", Game);
		Engine.AddScene("Result", Result);
		Engine.AddScene("Store", Store);
		Engine.AddScene("Tutorial", Tutorial);
	}

	/// <summary>Closes in half a second (GateClose) and opens in half a second (GateOpen).</summary>
	static GameObject GatePrefab(string name)
	{
		GameObject go = Obj(name);
		GateController gate;
		// Every branch assigns gate, and the gate name text is then added to each kind alike.
		if (name == "TitleGate") gate = go.AddComponent<TitleGateController>();
		else if (name == "Game Gate")
		{
			// Only the Game Gate gains the song name and artist texts, 0.3 above and 0.3 below its
			// centre.
			GameGateController g = go.AddComponent<GameGateController>();
			g.songName = Text("Song Name", go, 0, 0.3f, 40);
			g.artist = Text("Artist", go, 0, -0.3f, 24);
			gate = g;
		}
		else gate = go.AddComponent<GateController>();
		gate.gateName = Text("Gate Name", go, 0, 0, 40);
		// Each clip is 0.5 s and ends in AnimationEnd, because Anim adds that event by default.
		Anim(go, "GateClose", 0.5f);
		Anim(go, "GateOpen", 0.5f);
		return Prefab(go);
	}

	/// <summary>OK at (0, -0.8); yes at (-1, -0.8) and no at (1, -0.8).</summary>
	static GameObject DialogPrefab()
	{
		GameObject go = Obj("Dialog");
		DialogController d = go.AddComponent<DialogController>();
		d.title = Text("Title", go, 0, 0.8f, 30);
		d.message = Text("Message", go, 0, 0.2f, 22);
		d.okButton = Obj("OK", go, 0, -0.8f);
		// Each button is a bare object with a Label text child at its origin, so the texts "OK",
		// "YES" and "NO" are its only content.
		Text("Label", d.okButton).text = "OK";
		d.yesButton = Obj("Yes", go, -1, -0.8f);
		Text("Label", d.yesButton).text = "YES";
		d.noButton = Obj("No", go, 1, -0.8f);
		Text("Label", d.noButton).text = "NO";
		return Prefab(go);
	}

	/// <summary>The first scene: the objects that live across scenes, and the logo animation.</summary>
	public static void Logo()
	{
		Camera();
		Script<DataManager>("DataManager");
		Script<Session>("Session");
		Script<CrossPlatformInput>("CrossPlatformInput");
		Script<FBUnityAdapter>("FBUnityAdapter");
		// The FPS counter sits at (-3.6, 2.2), has frame set to 30 and shows its value in an FPS
		// text child.
		FPSCounter fps = Script<FPSCounter>("FPSCounter", null, -3.6f, 2.2f);
		fps.frame = 30;
		Text("FPS", fps.gameObject, 0, 0, 14);

		LogoAnimation logo = Script<LogoAnimation>("Logo");
		Sprite("Logo Picture", logo.gameObject, 0, 0, "logo");
		logo.soundEffect = Clip("logo sound", 1f);
		logo.loadingLogo = LoadingLogo;
		logo.gatePrefab = TitleGate;
		// Built with AddClip rather than Anim, so this 2 s clip has no AnimationEnd. It fires
		// SoundEffect at 0.5 s and AnimationFinished at 2 s.
		Animator(logo.gameObject).AddClip("LogoAnimation", 2f).Event(0.5f, "SoundEffect").Event(2f, "AnimationFinished");
	}

	public static void Title()
	{
		Camera();
		GameObject bgmObj = Obj("Title BGM");
		// One looping 60 s source plays on awake, and both intro.title and main.titleBgm point to
		// it.
		AudioSource bgm = Audio(bgmObj, Clip("title bgm", 60f), true, true);

		TitleAnimationIn intro = Script<TitleAnimationIn>("Title Animation");
		GameObject canvas = Obj("Title Canvas", intro.gameObject);
		intro.titleCanvas = canvas.AddComponent<CanvasGroup>();
		intro.cq = Sprite("CQ", intro.gameObject, 0, 1, "cq");
		intro.startgame = Sprite("Start Game", intro.gameObject, 0, -1.5f, "startgame");
		intro.title = bgm;
		intro.titleGoIn = Clip("title in", 1f);
		// The 1.5 s intro fires AnimationStart at 0 s and AnimationEnd at 1.5 s.
		Animator(intro.gameObject).AddClip("TitleAnimationIn", 1.5f).Event(0f, "AnimationStart").Event(1.5f, "AnimationEnd");

		TitleMainScript main = Script<TitleMainScript>("Title");
		Audio(main.gameObject);
		main.modeGatePrefab = Gate;
		main.loadingLogo = LoadingLogo;
		// The prompt is a child of the Title Canvas under the intro object, not of
		// TitleMainScript's object.
		main.clickto = Text("Click To Start", canvas, 0, -1.5f, 24);
		main.titleBgm = bgm;
		main.startSfx = Clip("start", 1f);

		TitleLogoAnimation tiles = Script<TitleLogoAnimation>("Title Logo");
		for (int i = 0; i < 9; i++)
		{
			tiles.objects[i] = Sprite("Tile " + i, tiles.gameObject, 0, 0, "tile" + i).gameObject;
			// Speeds grow by 0.2 per tile and alternate in sign: tile 0 gets 0.2, tile 1 gets
			// -0.4, tile 2 gets 0.6, and tile 8 gets 1.8.
			tiles.speeds[i] = 0.2f * (i + 1) * (i % 2 == 0 ? 1 : -1);
		}

		BGAController bga = Script<BGAController>("BGA");
		bga.gameObject.AddComponent<SpriteRenderer>();
		bga.folderName = "Title BGA";
		bga.numFrames = 4;
		bga.maxLoadedFrames = 2;
	}

	public static void Mode()
	{
		Camera();
		ModeMainScript main = Script<ModeMainScript>("Mode");
		Audio(main.gameObject);
		main.gatePrefab = Gate;
		main.header = Text("Header", main.gameObject, -2.6f, 2.1f, 30);
		string[] blockNames = { "Free Mode", "Mode 2", "Mode 3" };
		for (int i = 0; i < 3; i++)
		{
			// The blocks sit at x -2, 0 and 2 at y 0.3. Each has two 0.3 s clips and an Info text
			// 0.6 below.
			GameObject block = Obj(blockNames[i], null, -2f + 2f * i, 0.3f);
			main.modes[i] = block.AddComponent<ModeBlockController>();
			Anim(block, "ModeAnimation1", 0.3f);
			Anim(block, "ModeAnimation2", 0.3f);
			main.infos[i] = Text("Info", block, 0, -0.6f, 20);
		}
		main.bgm = Audio(Obj("Mode BGM"), Clip("mode bgm", 60f), true, true);
		main.creditSfx = Clip("credit", 0.5f);
		main.decideSfx = Clip("decide", 0.5f);
		main.selModeSfx = Clip("select", 0.5f);
		main.startSfx = Clip("start", 0.5f);
		main.songsGatePrefab = Gate;
		main.loadingLogo = LoadingLogo;
		main.gameGatePrefab = GameGate;
		main.titleGatePrefab = TitleGate;

		GameObject panel = Obj("Credits Panel");
		// The controller and the script share one object and one Contents text, which sits under a
		// Viewport object.
		CreditsPanelController ctrl = panel.AddComponent<CreditsPanelController>();
		CreditsPanelScript credits = panel.AddComponent<CreditsPanelScript>();
		Audio(panel);
		Anim(panel, "CreditsAnimation1", 0.4f);
		Anim(panel, "CreditsAnimation2", 0.4f);
		Text contents = Text("Contents", Obj("Viewport", panel), 0, 0, 20);
		ctrl.contents = contents;
		credits.contents = contents;
		credits.control = ctrl;
		credits.parentInterface = main;
		credits.gatePrefab = Gate;
		credits.sfx = Clip("credits close", 0.5f);
		main.creditsPanelCtrl = ctrl;
		main.creditsPanel = credits;
		main.creditText = Text("Credits Button", main.gameObject, -3f, -2.1f, 20);

		// One highlight at (0, -2.08) serves the store, tutorial and back buttons.
		main.btnHighlight = Sprite("Button Highlight", null, 0, -2.08f).gameObject.AddComponent<ButtonHighlightAnimation>();
		main.storeHighlight = Blank("store highlight");
		main.tutorHighlight = Blank("tutorial highlight");
		main.backHighlight = Blank("flip highlight");
		// The tag sits at (3, -1.5), and its Hint script and text sit at the tag's origin.
		main.tutorialHintTag = Obj("Tutorial Hint Tag", null, 3f, -1.5f);
		HintTagController hint = Script<HintTagController>("Hint", main.tutorialHintTag);
		hint.text = Text("Text", hint.gameObject, 0, 0, 18);
		main.quitDialogPrefab = Dialog;
	}
}
