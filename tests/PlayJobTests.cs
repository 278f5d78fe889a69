/*
 * Plays charts end to end: touch play on Android, hazard failure, auto play, the pause menu,
 * result saving, the lucky draw, screenshots and sharing. Each test reaches play through
 * Play.ToGame, advances judged track time with Until and issues taps, presses, drags and releases
 * at world positions. Result-screen tests wait out its animations, then use ThroughPanel to step
 * through the unlock panel before tapping buttons. Outcomes come from Session, PlayerPrefs, UI
 * text and files in the test's data folder.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Play, hazard, auto, pause, result, lucky draw, screenshot, share.</summary>
public class PlayJobTests
{
	static DataManager.SongData Song(string id) { return DataManager.songData[DataManager.FindSongFromID(id)]; }

	[Fact]
	public void PlayByTouchJudgesEveryNoteKindAndOpensResult()
	{
		// The Android platform makes the host deliver input as touches.
		using (Play p = new Play(RuntimePlatform.Android))
		{
			p.ToGame();
			p.Until(1492).Run("tap -2.9 -0.1");
			Assert.Equal(1, Session.combo);
			p.Until(1992).Run("tap 2.9 0.1");
			// Presses and releases bracket holds, and press, drag and release form slides.
			p.Until(2492).Run("press -1.7 1.1").Until(3010).Run("release");
			p.Until(3292).Run("press 1.7 1.3").Until(3500).Run("release");
			// This hold is let go early, and its grade goes to index 2.
			Assert.Equal(1, Session.judgeCount[2]);
			p.Until(4192).Run("tap 1.7 0.1");
			p.Until(4692).Run("press -1.7 -0.1").Until(5210).Run("release");
			p.Until(5500).Run("press 3.5 -2").Until(5590).Run("drag 1.7 -1.1").Until(5620).Run("release");
			p.Until(5900).Run("press -3.5 -2").Until(5990).Run("drag -0.5 -0.1").Until(6510).Run("release");
			// The second press uses touch id 1, so two touches are down at once.
			p.Until(6892).Run("press -0.5 -0.1", "press 0.5 0.1 1");
			Assert.True(CrossPlatformInput.TouchHeld(0) && CrossPlatformInput.TouchDown(1));
			p.Run("release", "release 1");
			p.Until(8292);
			// After these notes knob 1 is back at the origin and knob 0 at (-3, -1.4).
			Assert.Equal(new Vector3(0, 0), GameMainScript.knobPos[1]);
			Assert.Equal(new Vector3(-3f, -1.4f), p.Find<GameMainScript>().knob[0].transform.position);
			p.Run("tap 0 1.2");
			// 10 exact plus the one index-2 hold make the 11 in max combo.
			Assert.Equal(10, Session.judgeCount[6]);
			Assert.Equal(11, Session.maxCombo);
			p.Until(15000);
			// The score board is read before the scene changes. Its size tags are stripped to
			// compare the digits with totalScore.
			string board = p.Text("Score/Score Text");
			p.UntilScene("Result");
			// With 11 of 34 notes hit, the other 23 are misses.
			Assert.Equal(23, Session.judgeCount[0]);
			Assert.Equal(Session.totalScore.ToString(), Regex.Replace(board, "<[^>]*>", ""));
			Assert.Equal(new Vector3(-1.7f, -0.1f), GameMainScript.knobPos[0]);
		}
	}

	[Fact]
	public void HazardModeRunsOutOfControlWhenEveryNoteIsMissed()
	{
		using (Play p = new Play())
		{
			// Game mode 1 is hazard. Missing every note empties the gauge and sets status 7.
			p.Relaunch(("gamemode", 1));
			p.ToGame();
			for (int i = 0; i < 1200 && GameMainScript.gameStatus != 7; i++) p.host.Frame();
			Assert.Equal(0, Session.ctrlGauge);
			p.Run("wait 0.1");
			Assert.Equal("Out of Control", p.Text("Gate(Clone)/Gate Name"));
			p.UntilScene("Result");
			// Failing leaves the result with no clear badge.
			Assert.Null(p.Find<ResultMainScript>().clearStatus.sprite);
		}
	}

	[Fact]
	public void AutoPlayHitsEveryNote()
	{
		using (Play p = new Play())
		{
			// Auto play hits all 34 notes exact for the full 2200000 and records no play count.
			p.Relaunch(("gamemode", 2));
			p.ToGame().UntilScene("Result");
			Assert.Equal(34, Session.judgeCount[6]);
			Assert.Equal(2200000, Session.totalScore);
			Assert.Equal(0, Song("s01").record[0].playCount);
		}
	}

	[Fact]
	public void PauseResumesRestartsAndQuits()
	{
		using (Play p = new Play())
		{
			// The button at (-3.7, 2.1) pauses (status 3). Track time stays frozen for the second
			// that follows.
			p.ToGame().Until(1000).Run("tap -3.7 2.1", "wait 0.5");
			Assert.Equal(3, GameMainScript.gameStatus);
			Assert.Equal("PAUSE", p.Text("Pause Popup(Clone)/Title"));
			int paused = GameMainScript.trackTime;
			p.Run("wait 1");
			Assert.Equal(paused, GameMainScript.trackTime);
			// Resume is at (-1.6, 0), restart at (0, 0) and quit at (1.6, 0).
			p.Run("tap -1.6 0", "wait 1");
			Assert.Equal(1, GameMainScript.gameStatus);
			p.Run("key escape", "wait 0.5", "tap 0 0", "wait 0.1");
			Assert.Equal("Morning Dial", p.Text("Game Gate(Clone)/Song Name"));
			p.Run("wait 3");
			// The log holds one "scene Game" entry per load, so two entries mean the restart
			// reloaded play.
			Assert.Equal(2, p.log.Count(l => l == "scene Game"));
			for (int i = 0; i < 600 && GameMainScript.gameStatus != 1; i++) p.host.Frame();
			p.Run("key escape", "wait 0.5", "tap 1.6 0").UntilScene("Songs");
		}
	}

	[Fact]
	public void HoldReleasedDuringPauseIsStillJudged()
	{
		using (Play p = new Play())
		{
			// The hold is pressed, then the game is paused, released and resumed; by 3100 the hold
			// is still judged exact.
			p.ToGame().Until(2492).Run("press -1.7 1.1", "wait 0.1", "key escape", "wait 0.5", "release", "tap -1.6 0");
			p.Until(3100);
			Assert.Equal(1, Session.judgeCount[6]);
		}
	}

	[Fact]
	public void RestartIsRefusedForAChartNotYetOwned()
	{
		using (Play p = new Play())
		{
			p.ToSongs();
			// ECS is unlocked only in memory and chart 3 chosen, so restart is refused with a
			// dialog. OK at (0, -0.8) returns input to the pause panel.
			Song("s01").ecsUnlocked = true;
			Song("s01").chartsUnlocked = 4;
			Session.chartCursor = 3;
			p.Run("tap -3 0");
			for (int i = 0; i < 1200 && GameMainScript.gameStatus != 1; i++) p.host.Frame();
			p.Run("tap -3.7 2.1", "wait 0.5", "tap 0 0", "wait 0.1");
			Assert.Equal("A challenge song cannot be retried.", p.Text("Dialog(Clone)/Message"));
			p.Run("tap 0 -0.8", "wait 0.1");
			Assert.True(p.Find<PausePanelController>().interactable);
		}
	}

	[Fact]
	public void ResultSavesRecordsUnlocksAndPointsThenRetriesAndGoesBack()
	{
		using (Play p = new Play())
		{
			// A one-tap play scores below the saved 600000, so the saved score stays. Play count,
			// max combo, the cond1 unlock and points are still written.
			p.Relaunch(("s01_0_score", 600000), ("s01_0_accur", 6000));
			p.ToGame().Until(1492).Run("tap -2.9 -0.1").UntilScene("Result");
			Assert.Equal(1, PlayerPrefs.GetInt("s01_0_pcount"));
			Assert.Equal(1, PlayerPrefs.GetInt("s01_0_mcombo"));
			Assert.Equal(600000, PlayerPrefs.GetInt("s01_0_score"));
			Assert.Equal(1, PlayerPrefs.GetInt("cond1_unlocked"));
			// 4 points scaled by level 2, and 15 for the first play.
			Assert.Equal(4 * 16 / 4 + 15, PlayerPrefs.GetInt("points"));
			p.Run("wait 7");
			Assert.Equal("1", p.Text("Result/Exact"));
			Assert.NotNull(p.Find<UnlockPanelController>());
			p.Run("wait 1");
			Assert.Equal("Song unlocked\n<color=#ff9900>Hidden Lantern</color>", p.Text("Song Unlock(Clone)/Text"));
			// 31 = 4 * 16 / 4 + 15, the same total as the saved points.
			p.Run("tap 0 2", "wait 1");
			Assert.Equal("31 points earned", p.Text("Unlock Message(Clone)/Text"));
			p.ThroughPanel();
			Assert.True(p.Find<ResultMainScript>().interactable);
			// Retry is at (-3.3, 0.3) and back to Songs at (-3.3, -2).
			p.Run("tap -3.3 0.3").UntilScene("Game");
			for (int i = 0; i < 600 && GameMainScript.gameStatus != 1; i++) p.host.Frame();
			p.UntilScene("Result").Run("wait 7").ThroughPanel();
			p.Run("tap -3.3 -2").UntilScene("Songs");
		}
	}

	[Fact]
	public void LuckyDrawSpendsPointsAndAppliesItsPrize()
	{
		using (Play p = new Play())
		{
			// 600 saved points cover the 500-point draw, so the draw is offered after the panel.
			p.Relaunch(("points", 600));
			p.ToGame().UntilScene("Result").Run("wait 7").ThroughPanel();
			Assert.Equal("Spend 500 points on a lucky draw?", p.Text("Dialog(Clone)/Message"));
			int before = Session.songPoints;
			p.Run("tap -1 -0.8", "wait 0.1");
			ResultMainScript result = p.Find<ResultMainScript>();
			Assert.Equal("ROULETTE", result.unlockData[0][0]);
			// The last entry of the first unlock row names the prize. A points prize makes the
			// balance exceed before - 500.
			string prize = result.unlockData[0][result.unlockData[0].Length - 1];
			Assert.Equal(PlayerPrefs.GetInt("points"), Session.songPoints);
			if (prize.StartsWith("Points")) Assert.True(Session.songPoints > before - 500);
			else Assert.Equal(before - 500, Session.songPoints);
			p.ThroughPanel();
			Assert.True(result.interactable);
		}
	}

	[Fact]
	public void DrawDeclinedKeepsThePoints()
	{
		using (Play p = new Play())
		{
			p.Relaunch(("points", 600));
			p.ToGame().UntilScene("Result").Run("wait 7").ThroughPanel();
			int before = Session.songPoints;
			// No at (1, -0.8) spends nothing and gives input back.
			p.Run("tap 1 -0.8", "wait 0.1");
			Assert.Equal(before, Session.songPoints);
			Assert.True(p.Find<ResultMainScript>().interactable);
		}
	}

	[Fact]
	public void ScreenshotIsWrittenAndNamed()
	{
		using (Play p = new Play())
		{
			p.ToGame().UntilScene("Result").Run("wait 7").ThroughPanel().Run("tap -3.3 -1.2", "wait 0.1");
			string message = p.Text("Dialog(Clone)/Message");
			Assert.StartsWith("Screenshot saved as ", message);
			// "Screenshot saved as " is 20 characters, so the rest of the message is the file name
			// in the data folder.
			Assert.True(File.Exists(Path.Combine(p.data, message.Substring(20))));
		}
	}

	[Fact]
	public void ScreenshotOnAndroidMovesToTheStorageFolder()
	{
		using (Play p = new Play(RuntimePlatform.Android))
		{
			p.ToGame().UntilScene("Result").Run("wait 7").ThroughPanel().Run("tap -3.3 -1.2", "wait 0.2");
			string message = p.Text("Dialog(Clone)/Message");
			string file = message.Substring(20);
			// On Android the file ends up under storage/Screenshots and no copy is left in the
			// data folder.
			Assert.True(File.Exists(Path.Combine(p.data, "storage", "Screenshots", file)));
			Assert.False(File.Exists(Path.Combine(p.data, file)));
		}
	}

	[Fact]
	public void ShareUnlocksTheShareSongs()
	{
		using (Play p = new Play())
		{
			// The share button at (-3.3, -0.5) unlocks share1 and then shows a thank-you dialog.
			p.ToGame().UntilScene("Result").Run("wait 7").ThroughPanel().Run("tap -3.3 -0.5", "wait 1");
			Assert.Equal(1, PlayerPrefs.GetInt("share1_unlocked"));
			Assert.True(Song("share1").unlocked);
			p.ThroughPanel();
			Assert.Equal("Shared. Thank you!", p.Text("Dialog(Clone)/Message"));
		}
	}
}
