/*
 * Builds the song selection scene. SongsMainScript holds three pages: the song list, the filter
 * and sort page and the statistics page. The twelve tiles are built under the
 * UnselectedController, which is then moved under the Song List so the tiles follow it.
 * SongsInterfaceScript gets the tiles, sounds, gates and the selected song's info group.
 * SettingsPanel, FilterSortPage and StatisticsPage then wire their pages. All of them share one
 * ButtonHighlightAnimation and draw on the static gate and dialog prefabs from Register.
 */
using UnityEngine;
using UnityEngine.UI;
using static Kit;

public static partial class Scenes
{
	/// <summary>
	/// The song list (tiles at x -0.8, 0.8, 2.4 and y 0.98, -1.22; play at x below -2; back,
	/// filter and sort, statistics and settings down the right edge), with the settings panel, the
	/// filter and sort page and the statistics page.
	/// </summary>
	public static void Songs()
	{
		Camera();
		SongsMainScript main = Script<SongsMainScript>("Songs");
		// The tiles start before the list's script, whose Start highlights the cursor's tile.
		UnselectedController list = Script<UnselectedController>("Unselected", null, 0.8f, 0);
		// The twelve tiles form four rows of three, and only the middle two rows fall on the
		// visible y values.
		UnselectedSongDisplay[] tiles = new UnselectedSongDisplay[12];
		for (int i = 0; i < 12; i++)
		{
			// Integer division picks the row. Tile 7 gets local x -1.6 + 1.6·1 = 0 (world 0.8 with
			// the list at 0.8) and y 3.18 - 2.2·2 = -1.22. Rows fall at 3.18, 0.98, -1.22 and
			// -3.42.
			UnselectedSongDisplay d = Script<UnselectedSongDisplay>("Slot " + i, list.gameObject, -1.6f + 1.6f * (i % 3), 3.18f - 2.2f * (i / 3));
			d.songNameText = Text("Name", d.gameObject, 0, -0.3f, 16);
			d.diffText = Text("Difficulty", d.gameObject, 0, -0.5f, 14);
			d.bg = Sprite("Jacket", d.gameObject);
			d.diffCorner = Sprite("Corner", d.gameObject);
			d.plate = Sprite("Plate", d.gameObject);
			d.ratingPic = Sprite("Rating", d.gameObject);
			// The slot index is part of each name, so every tile gets its own blanks, such as
			// "slot7 diff0". Each tile has 5 difficulty, 4 plate and 10 rating sprites.
			d.diffColor = Blanks("slot" + i + " diff", 5);
			d.plateKind = Blanks("slot" + i + " plate", 4);
			d.ratingKind = Blanks("slot" + i + " rating", 10);
			tiles[i] = d;
		}
		SongsInterfaceScript songs = Script<SongsInterfaceScript>("Song List");
		// The list is moved under the Song List only after its tiles exist, so the tiles travel
		// with it.
		list.transform.SetParent(songs.transform);
		songs.songDisplay = tiles;
		FilterSortInterfaceScript filter = Script<FilterSortInterfaceScript>("Filter Sort");
		StatisticsInterfaceScript stats = Script<StatisticsInterfaceScript>("Statistics");
		main.songsInterface = songs;
		main.filterSortInterface = filter;
		main.statisticsInterface = stats;
		// This one highlight at (3.7, 0) is handed to the list, the settings panel, the filter
		// page and the statistics page.
		ButtonHighlightAnimation highlight = Sprite("Button Highlight", null, 3.7f, 0).gameObject.AddComponent<ButtonHighlightAnimation>();

		Audio(songs.gameObject);
		songs.gatePrefab = Gate;
		songs.parentScript = main;
		list.mainControl = main;
		// Both page-turn clips fire ChangeData at 0.15 s and AnimationEnd at 0.3 s on the list
		// object.
		ListClips(list.gameObject);
		songs.unselectedPrefab = list;
		// Three PendingTextures loaders are children of the Song List. The loadingTextures array
		// must hold at least three slots.
		for (int i = 0; i < 3; i++) songs.loadingTextures[i] = Script<PendingTextures>("Loader " + i, songs.gameObject);
		songs.selectSfx = Clip("select", 0.3f);
		songs.pageSfx = Clip("page", 0.3f);
		songs.startSfx = Clip("start", 0.5f);
		songs.functionSfx = Clip("function", 0.3f);
		songs.gameGatePrefab = GameGate;
		songs.songsGatePrefab = Gate;
		songs.loadingLogo = LoadingLogo;
		songs.preview = Audio(Obj("Preview"));
		// The info group sits at (-3, 0), so its children's offsets are relative to it. The score
		// ends up at world (-3, -1).
		GameObject info = Obj("Selected", songs.gameObject, -3f, 0);
		songs.score = Text("Score", info, 0, -1f, 36);
		songs.accuracy = Text("Accuracy", info, 0, -1.4f, 24);
		// The name text sits in a Name Box 1.6 above the group's centre. The marquee goes on that
		// box, not on the text.
		songs.songName = Text("Song Name", Obj("Name Box", info, 0, 1.6f), 0, 0, 28);
		SongNameMarquee marquee = songs.songName.transform.parent.gameObject.AddComponent<SongNameMarquee>();
		marquee.text = songs.songName;
		marquee.speed = 60f;
		marquee.haltTime = 1f;
		// The marquee uses a speed of 60, halts for 1 s and works within a 200 by 40 area.
		marquee.mWidth = 200f;
		marquee.mHeight = 40f;
		songs.artist = Text("Artist", info, 0, 1.2f, 20);
		songs.level = Text("Level", info, 0.6f, 0.8f, 28);
		songs.diff = Text("Difficulty", info, 0, 0.8f, 20);
		songs.bpm = Text("BPM", info, 0, -1.8f, 20);
		songs.jacket = Sprite("Jacket", info);
		songs.diffBg = Sprite("Difficulty Plate", info);
		songs.diffPlates = Blanks("difficulty plate", 5);
		songs.cl = Sprite("Clear Mark", info);
		songs.hc = Sprite("Hard Clear Mark", info);
		songs.fc = Sprite("Full Combo Mark", info);
		songs.fla = Sprite("Flawless Mark", info);
		songs.settingLabel = Text("Settings Label", songs.gameObject, 3.7f, 1f, 16);
		songs.btnHighlight = highlight;
		songs.statsHighlight = Blank("statistics highlight");
		songs.filterHighlight = Blank("filter highlight");
		songs.backHighlight = Blank("back highlight");
		// The play button at (-3, 0) is the one part of the list left of x = -2.
		songs.playBtn = Sprite("Play", songs.gameObject, -3f, 0, "play");
		songs.play2 = Blank("play pressed");

		// The three pages are wired last, after the list script and the highlight exist.
		SettingsPanel(songs, highlight);
		FilterSortPage(main, filter, highlight);
		StatisticsPage(main, stats, highlight);
	}

	/// <summary>
	/// Sliders at y 1.65 (side speed), 1.15 (centre speed) and 0 (tap sound), brightness up (3.7,
	/// 1.69) and down (3.7, 1.01), game modes at (-1, 0.2), (-1, 0) and (-1, -0.2), the latency
	/// knob centred at (1, 1.1).
	/// </summary>
	static void SettingsPanel(SongsInterfaceScript songs, ButtonHighlightAnimation highlight)
	{
		// The controller and the script share the panel object, and each gets its own 0.3 s open
		// and close clip.
		GameObject panel = Obj("Settings Panel");
		SettingsPanelController ctrl = panel.AddComponent<SettingsPanelController>();
		SettingsPanelScript settings = panel.AddComponent<SettingsPanelScript>();
		Audio(panel);
		Anim(panel, "SettingsAnimation1", 0.3f);
		Anim(panel, "SettingsAnimation2", 0.3f);
		songs.settingsPanelCtrl = ctrl;
		songs.settingsPanel = settings;
		settings.gatePrefab = Gate;
		settings.parentInterface = songs;
		settings.control = ctrl;
		settings.noteSpeedLabel = Text("Note Speed Label", panel, -4f, 1.4f, 16);
		settings.gameModeLabel = Text("Game Mode Label", panel, -4f, 0.2f, 16);
		settings.tapSoundLabel = Text("Tap Sound Label", panel, -1f, -0.1f, 16);
		settings.brightnessLabel = Text("Brightness Label", panel, -0.5f, 0.9f, 16);
		settings.latencyLabel = Text("Latency Label", panel, -3.3f, 1.4f, 16);
		settings.latencyHint = Text("Latency Hint", panel, -3.3f, -0.4f, 14);
		settings.latency = Text("Latency", panel, -2.7f, 0.2f, 24);
		// Each slider is built by Slider under the panel at its origin.
		settings.sideSpeed = Slider(panel, "Side Speed");
		settings.centerSpeed = Slider(panel, "Center Speed");
		settings.tapSound = Slider(panel, "Tap Sound");
		BrightnessPreviewController brightness = Script<BrightnessPreviewController>("Brightness", panel);
		brightness.text = Text("Value", brightness.gameObject, 0, 0, 18);
		brightness.mask_black = Sprite("Black", brightness.gameObject);
		brightness.mask_white = Sprite("White", brightness.gameObject);
		settings.brightness = brightness;
		settings.gameModeCursor = Sprite("Game Mode Cursor", panel).gameObject;
		settings.latencyKnob = Sprite("Latency Knob", panel, -2.68f, 0.2f, "knob").gameObject;
		settings.btnHighlight = highlight;
		settings.upHighlight = Blank("up highlight");
		settings.downHighlight = Blank("down highlight");
		// The calibration clip is 13 s long, which is 573,300 samples at 44.1 kHz.
		settings.calibrationAudio = Audio(Obj("Calibration", panel), Clip("calibration", 13f));
		settings.buttonSfx = Clip("button", 0.2f);
		settings.backSfx = Clip("back", 0.2f);
		settings.slideSfx = Clip("slide", 0.1f);
		settings.btn2Sfx = Clip("button2", 0.2f);
	}

	/// <summary>
	/// The value text sits 1 to the right of the handle, and the handle starts at the bar's origin.
	/// </summary>
	static SlideBarController Slider(GameObject panel, string name)
	{
		SlideBarController bar = Script<SlideBarController>(name, panel);
		bar.text = Text("Value", bar.gameObject, 1f, 0, 18);
		bar.slider = Sprite("Handle", bar.gameObject).gameObject;
		return bar;
	}

	/// <summary>
	/// Clear filters at (2.08, 1.36 - 0.6 i), full-combo filters at (0.48, 1.36 - 0.6 i), sort at
	/// (0.8, -1.04), order at (2.4, -1.04); reset (2.3, -2.1), cancel (3, -2.1), confirm (3.8, -2.1).
	/// </summary>
	static void FilterSortPage(SongsMainScript main, FilterSortInterfaceScript filter, ButtonHighlightAnimation highlight)
	{
		// The page's own object is the Filter Sort script's object, so every label here is its
		// child.
		GameObject page = filter.gameObject;
		Audio(page);
		filter.gatePrefab = Gate;
		filter.parentScript = main;
		filter.filterSortLabel = Text("Label", page, -2.6f, 2.1f, 30);
		filter.switchLabel = Text("Songs Left", page, -2.6f, -1.5f, 20);
		// The filter labels step down by 0.6 (1.36, 0.76, 0.16, -0.44) on the same rows as the
		// button loop below. The sort row at -1.04 comes next.
		filter.calFilter = Text("CAL", page, -2f, 1.36f, 18);
		filter.elaFilter = Text("ELA", page, -2f, 0.76f, 18);
		filter.lunFilter = Text("LUN", page, -2f, 0.16f, 18);
		filter.ecsFilter = Text("ECS", page, -2f, -0.44f, 18);
		filter.sortBy = Text("Sort By", page, -2f, -1.04f, 18);
		filter.order = Text("Order", page, 1.9f, -1.04f, 18);
		filter.sortButton = Button(page, "Sort Button", 0.8f, -1.04f);
		filter.orderButton = Button(page, "Order Button", 2.4f, -1.04f);
		for (int i = 0; i < 4; i++)
		{
			// Button i shares its row with the i-th filter label: i = 3 gives y 1.36 - 1.8 =
			// -0.44, the ECS row. The filterButtonClear and filterButtonFC arrays must hold at
			// least four slots each.
			filter.filterButtonClear[i] = Button(page, "Clear Filter " + i, 2.08f, 1.36f - 0.6f * i);
			filter.filterButtonFC[i] = Button(page, "Combo Filter " + i, 0.48f, 1.36f - 0.6f * i);
		}
		filter.sort_0 = Blank("sort 0");
		filter.sort_1_on = Blank("sort on");
		filter.sort_1_off = Blank("sort off");
		filter.filter_on = Blank("filter on");
		filter.filter_off = Blank("filter off");
		filter.dialogPrefab = Dialog;
		filter.btnSfx = Clip("button", 0.2f);
		filter.switchSfx = Clip("switch", 0.2f);
		filter.backSfx = Clip("back", 0.2f);
		// The filter music loops but does not play on awake.
		filter.bgm = Audio(Obj("Filter BGM", page), Clip("filter bgm", 60f), false, true);
		filter.btnHighlight = highlight;
		filter.resetHighlight = Blank("reset highlight");
		filter.cancelHighlight = Blank("cancel highlight");
		filter.backHighlight = Blank("confirm highlight");
	}

	/// <summary>
	/// Builds a sprite with a Text child at its centre and returns the sprite's object, not the
	/// text.
	/// </summary>
	static GameObject Button(GameObject parent, string name, float x, float y)
	{
		GameObject button = Sprite(name, parent, x, y).gameObject;
		Text("Text", button, 0, 0, 16);
		return button;
	}

	/// <summary>The chart label at (2.4, 1.36) cycles the charts; back at (3.8, -2.1).</summary>
	static void StatisticsPage(SongsMainScript main, StatisticsInterfaceScript stats, ButtonHighlightAnimation highlight)
	{
		// Like the filter page, this page's labels are children of the statistics script's object.
		GameObject page = stats.gameObject;
		Audio(page);
		stats.gatePrefab = Gate;
		stats.parentScript = main;
		stats.statsLabel = Text("Label", page, -2.6f, 2.1f, 30);
		stats.chartLabel = Text("Chart", page, 2.4f, 1.36f, 20);
		stats.totalScoreLabel = Text("Total Score Label", page, -2.6f, 1.2f, 18);
		stats.aveAccurLabel = Text("Average Accuracy Label", page, -2.6f, 0.6f, 18);
		stats.licenceLabel = Text("Licence", page, -2.6f, -2f, 16);
		stats.totalScore = Text("Total Score", page, -1f, 1.2f, 30);
		stats.aveAccur = Text("Average Accuracy", page, -1f, 0.6f, 30);
		string[] names = { "S", "S+", "S++", "S+++", "Flawless", "Full Combo", "Hard Clear", "Clear" };
		Text[] counts = new Text[8];
		// The counts sit in a four-by-two grid: x = -2 + 1.2·(i%4) gives -2, -0.8, 0.4 and 1.6,
		// and y is -0.4 for the first row and -1.0 for the second. "Full Combo" (i = 5) lands at
		// (-0.8, -1.0).
		for (int i = 0; i < 8; i++) counts[i] = Text(names[i], page, -2f + 1.2f * (i % 4), -0.4f - 0.6f * (i / 4), 18);
		// The assignments follow the order of names, so changing that array means changing these
		// pairings too.
		stats.s = counts[0]; stats.sp = counts[1]; stats.s2p = counts[2]; stats.s3p = counts[3];
		stats.fla = counts[4]; stats.fc = counts[5]; stats.hc = counts[6]; stats.clear = counts[7];
		stats.switchSfx = Clip("switch", 0.2f);
		stats.backSfx = Clip("back", 0.2f);
		// The statistics music loops but does not play on awake.
		stats.bgm = Audio(Obj("Statistics BGM", page), Clip("statistics bgm", 60f), false, true);
		stats.btnHighlight = highlight;
		stats.backHighlight = Blank("back highlight");
	}
}
