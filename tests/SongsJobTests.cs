/*
 * Drives song select, the settings panel, filter and sort, and statistics through taps and drags.
 * The results are read from Session cursors, PlayerPrefs keys and panel text. SongsRuleTests then
 * checks the packing of the saved filter, the fallback when a saved filter matches nothing, the
 * bound on the page cursor and the rating plates chosen from score bands. Every test launches a
 * fresh host, so its prefs come only from Relaunch or direct sets.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Song select, settings, filter and sort, statistics.</summary>
public class SongsJobTests
{
	static string[] ShownIds() { return DataManager.showSongList.Select(i => DataManager.songData[i].songID).ToArray(); }

	[Fact]
	public void SongSelectPagesSelectsCyclesChartsAndGoesBack()
	{
		using (Play p = new Play())
		{
			// Opening Songs selects the first song and starts its preview.
			p.ToSongs();
			Assert.Equal("Morning Dial", p.Text("Song List/Selected/Name Box/Song Name"));
			Assert.True(p.Find<SongsInterfaceScript>().preview.isPlaying);
			// A tap on an unselected slot highlights only Slot 5 with plate kind 2 or 3.
			p.Run("tap 2.4 0.98", "wait 0.2");
			Assert.Equal(new[] { "Slot 5" }, Engine.Active<UnselectedSongDisplay>()
				.Where(d => d.plate.sprite == d.plateKind[2] || d.plate.sprite == d.plateKind[3]).Select(d => d.name));
			// An upward drag pages forward to cursor 3, and the reverse drag returns to 0.
			p.Run("press 0.8 -1", "drag 0.8 0.3", "release", "wait 0.5");
			Assert.Equal(3, Session.songsPageCursor);
			Assert.Equal("Velvet Signal", p.Text("Song List/Unselected/Slot 6/Name"));
			p.Run("press 0.8 0.3", "drag 0.8 -1", "release", "wait 0.5");
			Assert.Equal(0, Session.songsPageCursor);
			// Tapping a slot selects that song and saves its ID; tapping it again cycles the chart
			// and saves it.
			p.Run("tap 0.8 0.98", "wait 0.2");
			Assert.Equal("Copper Rain", p.Text("Song List/Selected/Name Box/Song Name"));
			Assert.Equal("s02", PlayerPrefs.GetString("songid"));
			p.Run("tap 0.8 0.98", "wait 0.2");
			Assert.Equal("ELA", p.Text("Song List/Selected/Difficulty"));
			Assert.Equal(1, PlayerPrefs.GetInt("chart"));
			// Without ECS there are three charts, so two more taps wrap to 0.
			p.Run("tap 0.8 0.98", "tap 0.8 0.98", "wait 0.2");
			Assert.Equal(0, Session.chartCursor);
			// The back button at (3.7, -2.2) returns to Mode.
			p.Run("tap 3.7 -2.2", "wait 2");
			Assert.Equal("Mode", p.Scene);
		}
	}

	[Fact]
	public void HeldDragPagesOneRowPerMove()
	{
		using (Play p = new Play())
		{
			// Three more unlocked songs give enough rows to page twice.
			p.Relaunch(("cond1_unlocked", 1), ("roul1_unlocked", 1), ("share1_unlocked", 1));
			p.ToSongs().Run("press 0.8 -1", "drag 0.8 0.3", "wait 1");
			Assert.Equal(3, Session.songsPageCursor);
			// Holding the drag moves songsPageCursor by 3 per step, from 3 to 6.
			p.Run("drag 0.8 1.6", "wait 1", "release");
			Assert.Equal(6, Session.songsPageCursor);
		}
	}

	[Fact]
	public void SongWithEcsUnlockedOffersFourCharts()
	{
		using (Play p = new Play())
		{
			// With ECS unlocked and chart 2 saved, one tap reaches ECS and the next wraps to 0.
			p.Relaunch(("s01_ecsunlocked", 1), ("chart", 2));
			p.ToSongs().Run("tap -0.8 0.98", "wait 0.2");
			Assert.Equal("ECS", p.Text("Song List/Selected/Difficulty"));
			p.Run("tap -0.8 0.98", "wait 0.2");
			Assert.Equal(0, Session.chartCursor);
		}
	}

	[Fact]
	public void SettingsSlidersBrightnessModeLatencyAndCalibration()
	{
		using (Play p = new Play())
		{
			p.ToSongs().Run("tap 3.7 0.5", "wait 0.5");
			SettingsPanelScript settings = p.Find<SettingsPanelScript>();
			Assert.True(settings.interactable);
			// Each slider drag sets one value: side speed, centre speed, tap sound and latency.
			p.Run("press -1.45 1.65", "drag -0.7 1.65", "release");
			Assert.Equal(450, Session.sideSpeed);
			p.Run("press -1.375 1.15", "drag 3 1.15", "release");
			Assert.Equal(300, PlayerPrefs.GetInt("centerspeed"));
			p.Run("press 2.25 0", "drag 2.55 0", "release");
			Assert.Equal(20, Session.tapSound);
			p.Run("tap 3.7 1.69");
			Assert.Equal(60, PlayerPrefs.GetInt("brightness"));
			// Brightness goes up to 60 from one tap, and eight taps down reach the floor of 0.
			for (int i = 0; i < 8; i++) p.Run("tap 3.7 1.01");
			Assert.Equal(0, Session.brightness);
			p.Run("tap -1 0");
			Assert.Equal(1, PlayerPrefs.GetInt("gamemode"));
			p.Run("tap -1 -0.2");
			Assert.Equal(2, Session.gameMode);
			p.Run("press 1 1.6", "drag 1.35 1.45", "release");
			Assert.Equal(365, PlayerPrefs.GetInt("latency"));
			// Two taps start calibration, five taps about 983 ms apart are measured, and the
			// result lands within 20 ms of zero.
			p.Run("wait 0.5", "tap 1 1.1", "tap 1 1.1", "wait 5.05");
			Assert.Equal("TAP", settings.latency.text);
			for (int i = 0; i < 5; i++) p.Run("tap 1 1.1", "wait 0.9833");
			p.Run("wait 4");
			Assert.InRange(Session.latency, -20, 20);
			p.Run("tap -3 -2", "wait 0.5");
			Assert.True(p.Find<SongsInterfaceScript>().interactable);
			int calibrated = Session.latency;
			// Launched again with no quit and no later save, as after a crash.
			p.Start();
			Assert.Equal(calibrated, PlayerPrefs.GetInt("latency"));
		}
	}

	[Fact]
	public void CalibrationWithFewTapsKeepsTheLatency()
	{
		using (Play p = new Play())
		{
			// Only four measured taps are too few, so latency stays 200.
			p.ToSongs().Run("tap 3.7 0.5", "wait 0.5", "tap 1 1.1", "tap 1 1.1", "wait 5");
			for (int i = 0; i < 4; i++) p.Run("tap 1 1.1", "wait 0.9833");
			p.Run("wait 5");
			Assert.Equal(200, Session.latency);
			Assert.Equal("+200ms", p.Text("Settings Panel/Latency"));
		}
	}

	[Fact]
	public void FilterAndSortConfirmsRefusesEmptyAndCancels()
	{
		using (Play p = new Play())
		{
			p.ToSongs().Run("tap 3.7 -1.4", "wait 1.5");
			FilterSortInterfaceScript filter = p.Find<FilterSortInterfaceScript>();
			Assert.True(filter.interactable);
			// One tap on the first clear filter shows NOT CLEAR; a second leaves no songs.
			p.Run("tap 2.08 1.36");
			Assert.Equal("NOT CLEAR", p.Text("Filter Sort/Clear Filter 0/Text"));
			p.Run("tap 2.08 1.36");
			Assert.Equal("SONGS: 0", p.Text("Filter Sort/Songs Left"));
			// Confirm is refused with a dialog and the saved filter stays 0.
			p.Run("tap 3.8 -2.1", "wait 0.1");
			Assert.Equal("No songs match this filter.", p.Text("Dialog(Clone)/Message"));
			p.Run("tap 0 -0.8", "wait 0.1");
			Assert.Equal(0, PlayerPrefs.GetInt("filter"));
			// The reset button clears the filters, and four taps cycle the combo filter back to
			// OFF.
			p.Run("tap 2.3 -2.1");
			Assert.Equal("OFF", p.Text("Filter Sort/Clear Filter 0/Text"));
			p.Run("tap 0.48 1.36", "tap 0.48 1.36", "tap 0.48 1.36", "tap 0.48 1.36");
			Assert.Equal("OFF", p.Text("Filter Sort/Combo Filter 0/Text"));
			// Sort 1 with reverse order gives the name order backwards.
			p.Run("tap 0.8 -1.04", "tap 2.4 -1.04", "tap 3.8 -2.1", "wait 1.5");
			Assert.Equal(1, PlayerPrefs.GetInt("sort"));
			Assert.Equal(1, PlayerPrefs.GetInt("revorder"));
			Assert.Equal(new[] { "s07", "s06", "s03", "s01", "s05", "s02", "s04" }, ShownIds());
			Assert.True(p.Find<SongsInterfaceScript>().interactable);
			// Cancel at (3, -2.1) discards the change, so the sort stays 1.
			p.Run("tap 3.7 -1.4", "wait 1.5", "tap 0.8 -1.04", "tap 3 -2.1", "wait 1.5");
			Assert.Equal(1, Session.sort);
		}
	}

	[Fact]
	public void StatisticsSumRecordsAndCycleCharts()
	{
		using (Play p = new Play())
		{
			// Only s01 chart 0 and s02 chart 1 have records. The totals are 3000000 and (9500 +
			// 8500) / 2 = 90.00%.
			p.Relaunch(("s01_0_score", 2000000), ("s01_0_accur", 9500), ("s01_0_pcount", 1), ("s01_0_clear", 2), ("s01_0_fcombo", 2), ("s02_1_score", 1000000), ("s02_1_accur", 8500), ("s02_1_pcount", 1));
			p.ToSongs().Run("tap 3.7 -0.7", "wait 1.5");
			Assert.Equal("300<size=25>0000</size>", p.Text("Statistics/Total Score"));
			Assert.Equal("90.<size=25>00</size>%", p.Text("Statistics/Average Accuracy"));
			// 48 is 12 songs times 4 charts; a single chart counts out of 12.
			Assert.Equal("1/48", p.Text("Statistics/S+"));
			Assert.Equal("1/48", p.Text("Statistics/Hard Clear"));
			Assert.Equal("1/48", p.Text("Statistics/Flawless"));
			// Taps cycle through five views: CAL, three more charts, then back to ALL.
			p.Run("tap 2.4 1.36");
			Assert.Equal("CAL", p.Text("Statistics/Chart"));
			Assert.Equal("200<size=25>0000</size>", p.Text("Statistics/Total Score"));
			Assert.Equal("1/12", p.Text("Statistics/Full Combo"));
			p.Run("tap 2.4 1.36", "tap 2.4 1.36", "tap 2.4 1.36", "tap 2.4 1.36");
			Assert.Equal("ALL", p.Text("Statistics/Chart"));
			p.Run("tap 3.8 -2.1", "wait 1.5");
			Assert.True(p.Find<SongsInterfaceScript>().interactable);
		}
	}
}

public class SongsRuleTests
{
	[Fact]
	public void FilterPackingRoundTripsThroughInitialize()
	{
		using (Play p = new Play())
		{
			// ECS value 1 (bit 0), LUN clear CLEAR (3 -> 2 << 10), ELA full combo FLAWLESS (3 << 8).
			int packed = 0x1 | (2 << 10) | (3 << 8);
			// These records let s01 meet every packed condition.
			p.Relaunch(("filter", packed), ("s01_ecsunlocked", 1), ("s01_2_clear", 1), ("s01_1_fcombo", 2));
			p.ToSongs().Run("tap 3.7 -1.4", "wait 1.5");
			Assert.Equal("UNLOCKED", p.Text("Filter Sort/Clear Filter 3/Text"));
			Assert.Equal("CLEAR", p.Text("Filter Sort/Clear Filter 2/Text"));
			Assert.Equal("FLAWLESS", p.Text("Filter Sort/Combo Filter 1/Text"));
			p.Run("tap 3.8 -2.1", "wait 1.5");
			// Confirming writes the same packed value, and only s01 is shown.
			Assert.Equal(packed, PlayerPrefs.GetInt("filter"));
			Assert.Equal(new[] { "s01" }, DataManager.showSongList.Select(i => DataManager.songData[i].songID).ToArray());
		}
	}

	[Fact]
	public void SavedFilterLeavingNoSongsFallsBackToNone()
	{
		using (Play p = new Play())
		{
			// No song has ECS unlocked, so the saved 0x1 filter matches nothing.
			p.Relaunch(("filter", 0x1));
			p.ToSongs();
			Assert.Equal(0, Session.filter);
			// The default of -1 proves that 0 was written back.
			Assert.Equal(0, PlayerPrefs.GetInt("filter", -1));
			Assert.Equal(7, DataManager.numAvailSongs);
		}
	}

	[Fact]
	public void PageCursorKeepsTheLastPageFull()
	{
		using (Play p = new Play())
		{
			// The seventh song is selected, but the cursor stops at 3 so the last page stays full.
			// A further drag leaves it there.
			PlayerPrefs.SetString("songid", "s07");
			p.Relaunch();
			p.ToSongs();
			Assert.Equal(6, Session.selected);
			Assert.Equal(3, Session.songsPageCursor);
			p.Run("press 0.8 -1", "drag 0.8 0.3", "release", "wait 0.5");
			Assert.Equal(3, Session.songsPageCursor);
		}
	}

	[Fact]
	public void SongPlatesFollowTheScoreBands()
	{
		using (Play p = new Play())
		{
			// The first four songs sit in slots 3 to 6 here. 2150000 maps to rating 9 and plate 3,
			// 1900000 to rating 6, 599999 to rating 0, and the unplayed s04 gets no rating and
			// plate 0.
			p.Relaunch(("s01_0_score", 2150000), ("s02_0_score", 1900000), ("s03_0_score", 599999),
				("s01_0_pcount", 1), ("s02_0_pcount", 1), ("s03_0_pcount", 1));
			p.ToSongs();
			UnselectedSongDisplay[] slots = p.Find<SongsInterfaceScript>().songDisplay;
			Assert.Same(slots[3].ratingKind[9], slots[3].ratingPic.sprite);
			Assert.Same(slots[4].ratingKind[6], slots[4].ratingPic.sprite);
			Assert.Same(slots[5].ratingKind[0], slots[5].ratingPic.sprite);
			Assert.Null(slots[6].ratingPic.sprite);
			Assert.Same(slots[3].plateKind[3], slots[3].plate.sprite);
			Assert.Same(slots[6].plateKind[0], slots[6].plate.sprite);
		}
	}
}
