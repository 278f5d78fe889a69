/*
 * Drives the menus end to end: launch to title, title to mode select, orientation flip, quit
 * dialog and credits. Each test starts a fresh host on its own data folder. It taps at world
 * coordinates, waits in seconds and reads UI text by object path or the current scene name. One
 * test switches the culture to German to check that tempo parsing does not depend on it.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Start, title, mode select, flip screen, quit, credits.</summary>
public class MenuJobTests
{
	[Fact]
	public void StartLoadsDataAndOpensTheTitle()
	{
		using (Play p = new Play())
		{
			// The Logo scene opens first; after four seconds the Title scene is showing and its
			// gate is gone.
			Assert.Equal("Logo", p.Scene);
			p.Run("wait 4");
			Assert.Equal("Title", p.Scene);
			Assert.Equal(12, DataManager.numSongs);
			Assert.Equal("TAP TO START", p.Text("Title Animation/Title Canvas/Click To Start"));
			Assert.Null(GameObject.Find("TitleGate(Clone)"));
		}
	}

	[Fact]
	public void StartReadsFractionalTemposWhateverTheCulture()
	{
		// The culture is restored in finally so that later tests run under the original one.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE uses a comma as decimal separator, so culture-dependent parsing would not yield
		// 127.5.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			using (Play p = new Play())
			{
				p.Run("wait 0.1");
				DataManager.SongData s02 = DataManager.songData[DataManager.FindSongFromID("s02")];
				Assert.Equal(127.5f, s02.bpm[0]);
				Assert.Equal(127.5f, s02.vibrate[0].bpm);
			}
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void TitleTapOpensModeBehindTheNamedGate()
	{
		using (Play p = new Play())
		{
			// The tap first shows a gate named MODE SELECT; the Mode scene follows after three
			// seconds.
			p.Run("wait 4", "tap 0 0", "wait 0.1");
			Assert.Equal("MODE SELECT", p.Text("Gate(Clone)/Gate Name"));
			p.Run("wait 3");
			Assert.Equal("Mode", p.Scene);
		}
	}

	[Fact]
	public void ModeSelectShowsProgressAndOpensSongsOnTheSecondTap()
	{
		using (Play p = new Play())
		{
			p.Relaunch(("s01_0_clear", 1));
			p.ToMode();
			// One saved clear on s01 shows as 1 of 21.
			Assert.Equal("CLEARED\n<size=30>1/21</size>", p.Text("Free Mode/Info"));
			Assert.Equal("Tutorial", p.Text("Tutorial Hint Tag/Hint/Text"));
			// The first tap on the free-mode block only plays its animation; the second opens
			// Songs.
			p.Run("tap -2 0.3", "wait 0.5");
			Assert.Equal("ModeAnimation1", p.Find<ModeMainScript>().modes[0].GetComponent<Animator>().currentClip);
			p.Run("tap -2 0.3", "wait 0.1");
			Assert.Equal("FREE MODE", p.Text("Gate(Clone)/Gate Name"));
			p.Run("wait 1");
			Assert.Equal("Songs", p.Scene);
		}
	}

	[Fact]
	public void TutorialHintShowsOncePerRun()
	{
		using (Play p = new Play())
		{
			p.ToMode();
			// With the hint already shown this run, reloading Mode leaves the hint tag out.
			Session.tutorialHinted = true;
			Object.DontDestroyOnLoad(Object.Instantiate(Scenes.Gate));
			Engine.LoadScene("Mode");
			p.Run("wait 0.1");
			Assert.Null(GameObject.Find("Tutorial Hint Tag"));
		}
	}

	[Fact]
	public void FlipButtonTogglesOrientationAndSavesIt()
	{
		using (Play p = new Play())
		{
			// The flip button at (3.8, -2.1) toggles orientation. p.Start relaunches on the same
			// folder, and the saved value restores LandscapeRight.
			p.ToMode().Run("tap 3.8 -2.1", "wait 0.1");
			Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
			p.Start();
			p.Run("wait 0.1");
			Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
			p.ToMode().Run("tap 3.8 -2.1", "wait 0.1");
			Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
			// The default of 1 makes this check prove that 0 was actually written.
			Assert.Equal(0, PlayerPrefs.GetInt("landscaperight", 1));
		}
	}

	[Fact]
	public void QuitDialogNoReturnsAndYesQuits()
	{
		using (Play p = new Play())
		{
			// Escape opens the quit dialog; No at (1, -0.8) closes it and gives input back to the
			// menu.
			p.ToMode().Run("key escape", "wait 0.1");
			Assert.Equal("Quit the game?", p.Text("Dialog(Clone)/Message"));
			p.Run("tap 1 -0.8", "wait 0.1");
			Assert.Null(GameObject.Find("Dialog(Clone)"));
			Assert.True(p.Find<ModeMainScript>().interactable);
			// Yes at (-1, -0.8) shows the title gate first, and the quit is requested only after a
			// further second.
			p.Run("key escape", "wait 0.1", "tap -1 -0.8", "wait 0.2");
			Assert.NotNull(GameObject.Find("TitleGate(Clone)"));
			Assert.False(Engine.quitRequested);
			p.Run("wait 1");
			Assert.True(Engine.quitRequested);
		}
	}

	[Fact]
	public void CreditsOpenScrollWithinBoundsAndClose()
	{
		using (Play p = new Play())
		{
			// The credits button opens the panel. Its content height bounds the scroll range that
			// follows.
			p.ToMode().Run("tap -3 -2.1", "wait 0.6");
			CreditsPanelScript credits = p.Find<CreditsPanelScript>();
			Assert.True(credits.interactable);
			Assert.StartsWith("CREDITS", p.Text("Credits Panel/Viewport/Contents"));
			float height = credits.contents.rectTransform.sizeDelta.y;
			p.Run("press 0 0", "drag 0 -1", "release", "wait 0.1");
			// Contents sit between 170 - height / 2 and that plus height - 340. The first drag
			// stays at the lower bound, and the last overshoots to the upper one.
			Assert.Equal(170 - height / 2, credits.contents.rectTransform.localPosition.y, 2);
			p.Run("press 0 -2", "drag 0 -1", "release", "wait 0.1");
			Assert.Equal(100f + 170 - height / 2, credits.contents.rectTransform.localPosition.y, 2);
			p.Run("press 0 -2.3", "drag 0 1.2", "release", "wait 0.1");
			Assert.Equal(height - 340 + 170 - height / 2, credits.contents.rectTransform.localPosition.y, 2);
			// A tap outside the panel closes it; escape does the same in the last step.
			p.Run("tap 3 2", "wait 0.6");
			Assert.False(credits.interactable);
			Assert.True(p.Find<ModeMainScript>().interactable);
			p.Run("tap -3 -2.1", "wait 0.6", "key escape", "wait 0.6");
			Assert.True(p.Find<ModeMainScript>().interactable);
		}
	}
}
