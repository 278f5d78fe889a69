/*
 * Checks the play rules of GameMainScript and the scoring done by ResultMainScript. JudgeRuleTests
 * calls judgeable directly on a bare component, with knob 0 at the origin, to test hit geometry.
 * It then drives a running game frame by frame to test the timing windows, late misses and
 * note-pool size. ResultRuleTests fills Session with chosen figures through Result and then loads
 * the Result scene. That scene computes points, saves records and evaluates unlock conditions,
 * which the tests read back from Session and PlayerPrefs.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class JudgeRuleTests
{
	/// <summary>
	/// Asks a fresh component whether a touch at (x, y) can hit a note of this type, angle and
	/// hold, measured from knob 0 at the origin.
	/// </summary>
	static bool Judge(float x, float y, int type, int angle, int hold = 0)
	{
		GameMainScript.knobPos[0] = Vector3.zero;
		GameMainScript game = new GameObject("game").AddComponent<GameMainScript>();
		return game.judgeable(new Vector3(x, y), new GameMainScript.Note(0, 0, angle, type, hold));
	}

	/// <summary>
	/// Turns a clock-style angle (0 up, growing clockwise) into a point. Angle 0 gives (0, d) and
	/// 90 gives (d, 0), since rad = (90 - angle) degrees.
	/// </summary>
	static Vector3 At(float angle, float distance)
	{
		float rad = (90 - angle) * Mathf.PI / 180;
		return new Vector3(distance * Mathf.Cos(rad), distance * Mathf.Sin(rad));
	}

	[Fact]
	public void JudgeableByDistanceAndAngleForEachNoteType()
	{
		// (1.1, 0) lies 90° away from the note's angle 0 and still passes, so type 1 ignores
		// direction. It accepts 1.1 and rejects 1.2 in distance.
		Assert.True(Judge(1.1f, 0, 1, 0));
		Assert.False(Judge(1.2f, 0, 1, 0));
		// Type 0 at 20°: a touch at 350° is 30° away across the wrap at 0 and passes, 100° (80°
		// away) fails, and the right angle at distance 1.9 fails.
		Vector3 p = At(350, 1.2f);
		Assert.True(Judge(p.x, p.y, 0, 20));
		p = At(100, 1.2f);
		Assert.False(Judge(p.x, p.y, 0, 20));
		p = At(20, 1.9f);
		Assert.False(Judge(p.x, p.y, 0, 20));
		// Type 2 at 20°: 50° (30° off) passes, while 60° (40° off) fails unless the note has a
		// hold of 500.
		p = At(50, 1.2f);
		Assert.True(Judge(p.x, p.y, 2, 20));
		p = At(60, 1.2f);
		Assert.False(Judge(p.x, p.y, 2, 20));
		Assert.True(Judge(p.x, p.y, 2, 20, 500));
		// A note at 340° with a touch at 10° is 30° apart across the wrap and passes.
		p = At(10, 1.2f);
		Assert.True(Judge(p.x, p.y, 2, 340));
	}

	[Fact]
	public void TapGradesChangeAtEachTimingWindowEdge()
	{
		using (Play p = new Play())
		{
			// floatTime is private, so reflection reads it to predict the next frame's clock.
			FieldInfo clock = typeof(GameMainScript).GetField("floatTime", BindingFlags.Instance | BindingFlags.NonPublic);
			p.ToGame();
			GameMainScript game = p.Find<GameMainScript>();
			// Each edge is tried early and late, exactly on it and 1 ms beyond. On the edge the
			// grade index is 6 - e, one past it 6 - e - 1. For example, 34 ms off gives index 6
			// and 35 gives 5; 267 gives 2 and 268 gives 1.
			int[] edges = { 34, 50, 67, 134, 267 };
			int note = 0;
			for (int e = 0; e < 5; e++)
			{
				foreach (int sign in new[] { 1, -1 })
				{
					for (int outside = 0; outside < 2; outside++)
					{
						// Notes in this stretch start at 11000 ms and come every 150 ms; the 5 × 2
						// × 2 loops use 20 of them.
						int start = 11000 + 150 * note;
						int time = start + sign * (edges[e] + outside);
						while (GameMainScript.trackTime < time - 40) p.host.Frame();
						// The next frame's clock, so that the latency puts the tap exactly at time.
						Session.latency = Mathf.RoundToInt((float)clock.GetValue(game) + Time.deltaTime * 1000.0f) - time;
						int[] before = (int[])Session.judgeCount.Clone();
						// Even notes are tapped left of centre and odd notes right of it.
						p.Run(note % 2 == 0 ? "tap -0.5 -0.1" : "tap 0.5 0.1");
						// Confirms the latency trick landed the tap exactly on the target time
						// before the grade is checked.
						Assert.Equal(time, GameMainScript.trackTime);
						Assert.Equal(before[6 - e - outside] + 1, Session.judgeCount[6 - e - outside]);
						note++;
					}
				}
			}
		}
	}

	[Fact]
	public void AWaitingNoteIsMissedAfter400Ms()
	{
		using (Play p = new Play())
		{
			// After reaching 1880, frames advance only while one more 17 ms step would stay short
			// of 1900. The first check therefore sees the note still waiting just before the
			// limit.
			p.ToGame().Until(1880);
			while (GameMainScript.trackTime + 17 < 1900) p.host.Frame();
			Assert.Equal(0, Session.judgeCount[0]);
			p.Until(1900);
			Assert.Equal(1, Session.judgeCount[0]);
			Assert.Equal("MISS", p.Text("Knob 0/Canvas/Combo/Judge Text"));
		}
	}

	[Fact]
	public void PoolsHoldEveryNoteAliveAtOnce()
	{
		using (Play p = new Play())
		{
			// Game mode 2 is auto play, so every note is hit and the dense run is reached.
			p.Relaunch(("gamemode", 2));
			p.ToGame();
			// s_clickPool is private; its length is the number of pooled tap objects.
			GameObject[] pool = (GameObject[])typeof(GameMainScript).GetField("s_clickPool", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p.Find<GameMainScript>());
			// In the dense run, taps 150 ms apart are alive from 1.2 s before one spawns to 0.6 s after.
			Assert.Equal(13, pool.Length);
			p.UntilScene("Result");
			// The log records every host message, so a full pool would show up here.
			Assert.DoesNotContain("Fail - Object Pool is Full", p.log);
		}
	}
}

public class ResultRuleTests
{
	/// <summary>Opens the Result scene straight after a play with these figures.</summary>
	static ResultMainScript Result(Play p, int chart, int gameMode, int score, int accuracy, int maxCombo, int exact = 20, int gauge = 10000)
	{
		// Waits for data to load before picking the song.
		p.Run("wait 0.1");
		Session.selected = DataManager.FindAvailFromID("s01");
		Session.songIDCursor = "s01";
		Session.chartCursor = chart;
		Session.gameMode = gameMode;
		// 20 notes and 2000 accuracy parts; the exact count goes to index 6 and the rest to index
		// 3.
		Session.GameInit(20, 2000);
		Session.judgeCount[6] = exact;
		Session.judgeCount[3] = 20 - exact;
		Session.totalScore = score;
		Session.accuracy = accuracy;
		Session.maxCombo = maxCombo;
		Session.ctrlGauge = gauge;
		// A gate object kept across the load is in place when Result opens, as when a real play
		// ends.
		Object.DontDestroyOnLoad(Object.Instantiate(Scenes.Gate));
		Engine.LoadScene("Result");
		// One frame lets the scene start and score the play.
		p.host.Frame();
		return p.Find<ResultMainScript>();
	}

	[Fact]
	public void PointsScaleWithLevelAndRewardFirstPlayCombosAndPremiere()
	{
		using (Play p = new Play())
		{
			Result(p, 2, 0, 2150000, 10500, 20);
			// 30 at the top band, times (14 + level 8) / 4, plus 15 for the first play and 10 for a full combo.
			Assert.Equal(165 + 15 + 10, Session.songPoints);
			// songPoints accumulates across both plays: 190 from the first, then (88 + 5) * 6 / 5
			// = 111 in integer maths, 301 in all. No first-play bonus applies the second time.
			DataManager.isPremiere = true;
			Result(p, 2, 0, 1000000, 6000, 20, 19);
			// A max combo without a full combo adds 5; the premiere multiplies by 6/5.
			Assert.Equal(190 + (16 * 22 / 4 + 5) * 6 / 5, Session.songPoints);
			// The running total is saved under "points".
			Assert.Equal(Session.songPoints, PlayerPrefs.GetInt("points"));
		}
	}

	[Fact]
	public void RecordsAreNeverLowered()
	{
		using (Play p = new Play())
		{
			// Saved clear 2, full combo 2 and score 1500000 outrank this play. Accuracy had no
			// saved value, so 9000 is written.
			p.Relaunch(("s01_0_clear", 2), ("s01_0_fcombo", 2), ("s01_0_score", 1500000));
			Result(p, 0, 0, 1400000, 9000, 20, 19);
			Assert.Equal(2, PlayerPrefs.GetInt("s01_0_clear"));
			Assert.Equal(2, PlayerPrefs.GetInt("s01_0_fcombo"));
			Assert.Equal(1500000, PlayerPrefs.GetInt("s01_0_score"));
			Assert.Equal(9000, PlayerPrefs.GetInt("s01_0_accur"));
		}
	}

	[Fact]
	public void LunaticScoreOf1700000UnlocksEcstasy()
	{
		using (Play p = new Play())
		{
			// One point under the threshold leaves ECS locked.
			Result(p, 2, 0, 1699999, 8000, 5);
			Assert.Equal(0, PlayerPrefs.GetInt("s01_ecsunlocked"));
			// At 1700000 the unlock is listed first, saved, and added to the song's charts. The
			// chart cursor moves to chart 3.
			ResultMainScript result = Result(p, 2, 0, 1700000, 8000, 5);
			Assert.Equal("ECS", result.unlockData[0][0]);
			Assert.Equal(1, PlayerPrefs.GetInt("s01_ecsunlocked"));
			Assert.Equal(4, DataManager.songData[0].chartsUnlocked);
			Assert.Equal(3, Session.chartCursor);
		}
	}

	/// <summary>
	/// Columns: condition type, amount, saved play count, saved clear, game mode, the figure used
	/// as both score and accuracy, max combo, and the expected outcome. A saved play count of 1
	/// plus this play reaches 2; hazard clears need game mode 1 or a saved clear of 2.
	/// </summary>
	[Theory]
	[InlineData("playcount", 2, 1, 0, 0, 0, 0, true)]
	[InlineData("playcount", 2, 0, 0, 0, 0, 0, false)]
	[InlineData("hazardclearnow", 0, 0, 0, 1, 0, 0, true)]
	[InlineData("hazardclearnow", 0, 0, 0, 0, 0, 0, false)]
	[InlineData("hazardclear", 0, 0, 2, 0, 0, 0, true)]
	[InlineData("hazardclear", 0, 0, 1, 0, 0, 0, false)]
	[InlineData("clear", 0, 0, 0, 0, 1300000, 0, true)]
	[InlineData("clear", 0, 0, 0, 0, 1299999, 0, false)]
	[InlineData("fullcombonow", 0, 0, 0, 0, 0, 20, true)]
	[InlineData("fullcombonow", 0, 0, 0, 0, 0, 19, false)]
	[InlineData("fullcombo", 0, 0, 0, 0, 0, 20, true)]
	[InlineData("fullcombo", 0, 0, 0, 0, 0, 19, false)]
	[InlineData("score", 1000000, 0, 0, 0, 1000000, 0, true)]
	[InlineData("score", 1000000, 0, 0, 0, 999999, 0, false)]
	[InlineData("accuracy", 9000, 0, 0, 0, 9000, 0, true)]
	[InlineData("accuracy", 9000, 0, 0, 0, 8999, 0, false)]
	[InlineData("maxCombo", 10, 0, 0, 0, 0, 10, true)]
	[InlineData("maxCombo", 10, 0, 0, 0, 0, 9, false)]
	public void EachUnlockConditionHoldsOrFails(string type, int amount, int savedPlays, int savedClear, int gameMode, int figure, int maxCombo, bool unlocks)
	{
		using (Play p = new Play())
		{
			p.Relaunch(("s01_0_pcount", savedPlays), ("s01_0_clear", savedClear));
			p.Run("wait 0.1");
			// Drops the loaded unlock table so that only this one condition on s01 chart 0 can
			// unlock cond1.
			DataManager.unlockData.Clear();
			DataManager.unlockData.Add("cond1", new[] { new DataManager.UnlockData { songID = "s01", chart = 0, type = type, amount = amount } });
			// The play is a full combo only when maxCombo is 20; otherwise no note is exact.
			Result(p, 0, gameMode, figure, figure, maxCombo, maxCombo == 20 ? 20 : 0);
			Assert.Equal(unlocks ? 1 : 0, PlayerPrefs.GetInt("cond1_unlocked"));
		}
	}
}
