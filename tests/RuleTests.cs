/*
 * Exercises static helpers without starting a host: Session scoring and the control gauge,
 * DataManager's number formatting, and CrossPlatformInput geometry. Each Session test calls
 * GameInit first, so state left by other tests does not count.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SessionRuleTests
{
	[Fact]
	public void PushJudgeScoresAccuracyAndCombo()
	{
		// GameInit(3, 300) sets up 3 notes and 300 accuracy parts; judgeCount is indexed by grade.
		Session.GameInit(3, 300);
		Session.PushJudge(1, 6);
		Session.PushJudge(1, 4);
		// Grades 6 and 4 both extend the combo; grade 0 resets it while maxCombo keeps 2.
		Assert.Equal(2, Session.combo);
		Session.PushJudge(1, 0);
		Assert.Equal(0, Session.combo);
		Assert.Equal(2, Session.maxCombo);
		// 205 of 300 accuracy parts; combo parts 0 + 1 over 3 * 2.
		Assert.Equal(2000000 * 205 / 300 + 200000 * 1 / 3 / 2, Session.totalScore);
		Assert.Equal(10000 * 205 / 300, Session.accuracy);
		Assert.Equal(new[] { 1, 0, 0, 0, 1, 0, 1 }, Session.judgeCount);
	}

	[Fact]
	public void OneNoteChartGetsTheWholeComboScoreOnlyWhenHit()
	{
		// A missed lone note scores nothing at all.
		Session.GameInit(1, 100);
		Session.PushJudge(1, 0);
		Assert.Equal(0, Session.totalScore);
		Session.GameInit(1, 100);
		Session.PushJudge(1, 6);
		// comboParts stays 0 for the first note, so a lone note earns no combo score.
		Assert.Equal(2100000, Session.totalScore);
	}

	[Fact]
	public void ControlGaugeStaysWithinItsBounds()
	{
		// Grade 6 sets the gauge to its 10000 cap, and forty misses drain it to its floor of 0.
		Session.GameInit(10, 1000);
		Session.UpdateCtrlGauge(0, false, 0, 6);
		Assert.Equal(10000, Session.ctrlGauge);
		for (int i = 0; i < 40; i++) Session.UpdateCtrlGauge(1, true, 2, 0);
		Assert.Equal(0, Session.ctrlGauge);
		Session.UpdateCtrlGauge(0, false, 0, 4);
		// Below 3000 a gain is halved: 15000 * 5 * 5 * 5 / 125 / 2 / 10.
		Assert.Equal(750, Session.ctrlGauge);
	}
}

public class TextRuleTests
{
	static Text NewText() { return new GameObject("t").AddComponent<Text>(); }

	[Fact]
	public void ScoreAccuracyAndPriceTextsDrawTheirTailsSmaller()
	{
		// At font size 60 the tail is drawn at size 50. Scores shrink their last four digits or
		// the whole number when it is shorter, accuracy shrinks its two decimals, and prices
		// shrink their cents.
		Text t = NewText();
		t.fontSize = 60;
		DataManager.SetScoreText(t, 1234567);
		Assert.Equal("123<size=50>4567</size>", t.text);
		DataManager.SetScoreText(t, 42);
		Assert.Equal("<size=50>42</size>", t.text);
		DataManager.SetAccuracyText(t, 5);
		// 5 hundredths of a percent is padded to "0.05".
		Assert.Equal("0.<size=50>05</size>%", t.text);
		DataManager.SetAccuracyText(t, 9876);
		Assert.Equal("98.<size=50>76</size>%", t.text);
		DataManager.SetPriceText(t, 1500);
		Assert.Equal("HK$15.<size=50>00</size>", t.text);
	}
}

public class InputRuleTests
{
	[Fact]
	public void WithinTakesBoundsInEitherOrder()
	{
		// Bounds may come in either order and the edge counts as inside. The 2-D check applies the
		// same rule on each axis.
		Assert.True(CrossPlatformInput.Within1D(2f, 1f, 3f));
		Assert.True(CrossPlatformInput.Within1D(2f, 3f, 1f));
		Assert.True(CrossPlatformInput.Within1D(3f, 3f, 1f));
		Assert.False(CrossPlatformInput.Within1D(0.5f, 3f, 1f));
		Assert.True(CrossPlatformInput.Within2D(1f, 1f, 0f, 2f, 2f, 0f));
		Assert.False(CrossPlatformInput.Within2D(1f, 3f, 0f, 2f, 2f, 0f));
	}

	[Fact]
	public void CompareLineForVerticalHorizontalAndSlopedLines()
	{
		// The point comes first, then two points of the line. A vertical line returns 1 to its
		// right, a horizontal one 1 above it, and the sloped line y = 2x gives 1 above and -1
		// below.
		Assert.Equal(1, CrossPlatformInput.CompareLine(2f, 0f, 1f, 0f, 1f, 5f));
		Assert.Equal(-1, CrossPlatformInput.CompareLine(0f, 0f, 1f, 0f, 1f, 5f));
		Assert.Equal(1, CrossPlatformInput.CompareLine(0f, 2f, 0f, 1f, 5f, 1f));
		Assert.Equal(-1, CrossPlatformInput.CompareLine(0f, 0f, 0f, 1f, 5f, 1f));
		Assert.Equal(1, CrossPlatformInput.CompareLine(1f, 3f, 0f, 0f, 2f, 4f));
		Assert.Equal(-1, CrossPlatformInput.CompareLine(1f, 1f, 0f, 0f, 2f, 4f));
	}
}
