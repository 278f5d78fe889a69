/*
 * Checks DataManager's filtering, sorting, loading, locale lookup and withdrawal of temporary
 * unlocks. FilterSortTests replaces the static song table with four hand-built songs in its
 * constructor, which xUnit runs again for each test. Each test then calls FilterAndSort with a
 * packed filter, a sort key, a reverse flag and an apply flag, and reads showSongList back as IDs.
 * DataLoadingTests starts a Play host on a fresh data folder and seeds PlayerPrefs through
 * Relaunch. It waits a tenth of a second for the data to load, then inspects the song table and
 * DataManager's static counters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FilterSortTests
{
	/// <summary>
	/// Builds an unlocked song whose artist equals its name. Only record slot 0 (the first chart)
	/// is filled, so a filter on any other chart sees the record's defaults.
	/// </summary>
	static DataManager.SongData Song(string id, string name, int calmClear, int calmFc, bool ecs, int calmScore)
	{
		DataManager.SongData s = new DataManager.SongData { songID = id, songName = name, artist = name, unlocked = true, ecsUnlocked = ecs };
		s.record[0].clear = calmClear;
		s.record[0].fullCombo = calmFc;
		s.record[0].score = calmScore;
		return s;
	}

	/// <summary>
	/// Maps showSongList indices back to song IDs, so assertions compare IDs in display order.
	/// </summary>
	static string[] Shown() { return DataManager.showSongList.Select(i => DataManager.songData[i].songID).ToArray(); }

	public FilterSortTests()
	{
		// The scores 300, 100, 200 and 400 are all different, so a sort by score has a single
		// right answer. Songs b and d are the ECS-unlocked ones.
		DataManager.songData = new[] {
			Song("a", "delta", 0, 0, false, 300), Song("b", "Alpha", 1, 1, true, 100),
			Song("c", "charlie", 2, 2, false, 200), Song("d", "bravo", 2, 0, true, 400) };
		// Locking d keeps it out of every result, so with no filter only a, b and c match and the
		// count is 3.
		DataManager.songData[3].unlocked = false;
	}

	[Fact]
	public void FilterBitsKeepOnlyMatchingUnlockedSongs()
	{
		// The return value is the number of matches; apply = true also rewrites showSongList.
		Assert.Equal(3, DataManager.FilterAndSort(0, 0, false, true));
		Assert.Equal(new[] { "a", "b", "c" }, Shown());
		// Bit 0x1 keeps ECS-unlocked songs: b is the only unlocked one, since d is locked.
		Assert.Equal(1, DataManager.FilterAndSort(0x1, 0, false, true));
		Assert.Equal(new[] { "b" }, Shown());
		// Bits 2–3 and 4–5 are two-bit fields read against the first chart's record. Over the
		// clear and full-combo values 0, 1, 2 of a, b, c, the field values 1, 2, 3 keep 1, 2 and 1
		// songs.
		Assert.Equal(1, DataManager.FilterAndSort(0x1 << 2, 0, false, false));
		Assert.Equal(2, DataManager.FilterAndSort(0x2 << 2, 0, false, false));
		Assert.Equal(1, DataManager.FilterAndSort(0x3 << 2, 0, false, false));
		Assert.Equal(1, DataManager.FilterAndSort(0x1 << 4, 0, false, false));
		Assert.Equal(2, DataManager.FilterAndSort(0x2 << 4, 0, false, false));
		Assert.Equal(1, DataManager.FilterAndSort(0x3 << 4, 0, false, false));
		// Without apply the shown list is left as it was.
		Assert.Equal(new[] { "b" }, Shown());
	}

	[Fact]
	public void SortsByNameIgnoringCaseAndByScoreAndReverses()
	{
		// Sort 1 orders by name: Alpha, charlie, delta gives b, c, a.
		DataManager.FilterAndSort(0, 1, false, true);
		Assert.Equal(new[] { "b", "c", "a" }, Shown());
		// Sort 9 orders by score ascending: b 100, c 200, a 300.
		DataManager.FilterAndSort(0, 9, false, true);
		Assert.Equal(new[] { "b", "c", "a" }, Shown());
		DataManager.FilterAndSort(0, 9, true, true);
		Assert.Equal(new[] { "a", "c", "b" }, Shown());
		// Sort 0 keeps table order a, b, c, so reversing it gives c, b, a.
		DataManager.FilterAndSort(0, 0, true, true);
		Assert.Equal(new[] { "c", "b", "a" }, Shown());
	}
}

public class DataLoadingTests
{
	[Fact]
	public void LoadsLevelsRecordsAndUnlockedCharts()
	{
		using (Play p = new Play())
		{
			// Keys take the form <id>_<chart>_<field> or <id>_<flag>. cond1_unlocked is saved as
			// 0, so cond1 stays locked.
			p.Relaunch(("s01_2_score", 1234), ("s01_ecsunlocked", 1), ("s01_dysunlocked", 1), ("s02_ecsunlocked", 1), ("s02_dysunlocked", 1), ("s03_ecsunlocked", 1), ("cond1_unlocked", 0));
			p.Run("wait 0.1");
			DataManager.SongData s01 = DataManager.songData[DataManager.FindSongFromID("s01")];
			// s01 has five levels, so both saved unlocks count: three base charts plus ECS and DYS
			// gives 5.
			Assert.Equal(new[] { 2, 5, 8, 11, 13 }, s01.level);
			Assert.Equal(1234, s01.record[2].score);
			Assert.Equal(5, s01.chartsUnlocked);
			// s02 has no fifth level, so its saved DYS unlock does not count.
			DataManager.SongData s02 = DataManager.songData[DataManager.FindSongFromID("s02")];
			Assert.False(s02.dysUnlocked);
			// With four levels only the ECS unlock applies, giving 3 + 1 charts.
			Assert.Equal(4, s02.chartsUnlocked);
			Assert.Equal(3, DataManager.songData[DataManager.FindSongFromID("s04")].chartsUnlocked);
			Assert.Equal(0, DataManager.songData[DataManager.FindSongFromID("cond1")].chartsUnlocked);
			// Seven of the loaded songs are available; the locked cond1 is not among them.
			Assert.Equal(7, DataManager.numAvailSongs);
		}
	}

	[Fact]
	public void LocaleStringFollowsTheSystemLanguage()
	{
		// The Japanese system language selects the "jp" locale.
		using (Play p = new Play(RuntimePlatform.LinuxPlayer, SystemLanguage.Japanese))
		{
			p.Run("wait 0.1");
			Assert.Equal("jp", DataManager.locale);
			Assert.Equal("TAP TO START", DataManager.LocaleString("clicktostart"));
			// An unknown key yields an empty string rather than an error.
			Assert.Equal(string.Empty, DataManager.LocaleString("no such key"));
			// In the loaded data these three locales map "modeselect" to the same English text.
			foreach (string code in new[] { "hk", "cn", "en" })
			{
				DataManager.locale = code;
				Assert.Equal("MODE SELECT", DataManager.LocaleString("modeselect"));
			}
			// An unknown locale yields an empty string for any key.
			DataManager.locale = "xx";
			Assert.Equal(string.Empty, DataManager.LocaleString("modeselect"));
		}
	}

	[Fact]
	public void ResetTempUnlocksWithdrawsUnsavedUnlocksWhenChallengesRunOut()
	{
		using (Play p = new Play())
		{
			// roul1 has a saved unlock, so resetting must not touch it.
			p.Relaunch(("roul1_unlocked", 1));
			p.Run("wait 0.1");
			DataManager.SongData cond = DataManager.songData[DataManager.FindSongFromID("cond1")];
			DataManager.SongData s01 = DataManager.songData[DataManager.FindSongFromID("s01")];
			// These unlocks exist only in memory; no pref backs them.
			cond.unlocked = true; cond.chartsUnlocked = 4; cond.ecsUnlocked = true;
			// Two challenge turns: the first reset uses one up and keeps the unlocks, the second
			// finds none left and withdraws them.
			Session.challengeTimes = 2;
			DataManager.ResetTempUnlocks();
			Assert.True(cond.unlocked);
			DataManager.ResetTempUnlocks();
			Assert.False(cond.unlocked);
			Assert.Equal(0, cond.chartsUnlocked);
			// Saved unlocks and the three base charts of s01 survive the withdrawal.
			Assert.True(DataManager.songData[DataManager.FindSongFromID("roul1")].unlocked);
			Assert.True(s01.unlocked);
			Assert.Equal(3, s01.chartsUnlocked);
		}
	}
}
