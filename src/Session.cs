/*
 * Holds the game's shared state in static fields: menu cursors and settings loaded from
 * PlayerPrefs in Start, plus the score, combo and control gauge for one play. GameInit must run
 * before PushJudge and UpdateCtrlGauge. PushJudge updates the counts after each judged note and
 * recomputes the score.
 */
using UnityEngine;

public class Session : MonoBehaviour {

	public static string songIDCursor;
	public static int songsPageCursor;
	
	public static int chartCursor;
	
	public static int selected;
	
	public static int filter;
	public static int sort;
	public static bool reverseOrder;
	public static int sideSpeed;
	public static int centerSpeed;
	public static int brightness;
	public static int tapSound;
	
	public static int gameMode;
	public static int latency;
	public static int songPoints;
	public static int songKakera = 0;
	public static int songSPKakera = 0;
	public static int challengeTimes;

	/// <summary>
	/// Indexed by judge 0 to 6 and recreated by GameInit for each play.
	/// </summary>
	public static int[] judgeCount;
	public static int accurParts;
	public static int comboParts;
	public static int combo;
	public static int maxCombo;
	public static int totalNotes, totalAchts;
	public static int totalScore;
	public static int accuracy;

	public static int ctrlGauge;
	
	public static bool tutorialHinted;
	public static bool landscapeRight;

	// Use this for initialization
	void Start ()
	{
		songIDCursor = PlayerPrefs.GetString("songid", string.Empty);
		songsPageCursor = 0;
		chartCursor = PlayerPrefs.GetInt("chart", 0);
		selected = 0;
		filter = PlayerPrefs.GetInt("filter", 0);
		sort = PlayerPrefs.GetInt("sort", 0);
		reverseOrder = PlayerPrefs.GetInt("revorder", 0)==1;
		sideSpeed = PlayerPrefs.GetInt("sidespeed", 200);
		centerSpeed = PlayerPrefs.GetInt("centerspeed", 150);
		brightness = PlayerPrefs.GetInt("brightness", 50);
		tapSound = PlayerPrefs.GetInt("tapsound", 0);
		
		gameMode = PlayerPrefs.GetInt("gamemode", 0);
		latency = PlayerPrefs.GetInt("latency", 200);
		songPoints = PlayerPrefs.GetInt("points", 0);
		songKakera = PlayerPrefs.GetInt("kakera", 0);
		songSPKakera = PlayerPrefs.GetInt("spkakera", 0);
		
		landscapeRight = PlayerPrefs.GetInt("landscaperight", 0)==1;
		// Orientation is applied here at start and again by FlipScreen, which also saves the
		// choice.
		if(landscapeRight)
			Screen.orientation = ScreenOrientation.LandscapeRight;
		else
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		
		challengeTimes = 0;
		
		tutorialHinted = false;
	}
	
	public static void FlipScreen()
	{
		landscapeRight = !landscapeRight;
		PlayerPrefs.SetInt("landscaperight", landscapeRight ? 1 : 0);
		PlayerPrefs.Save();
		if(landscapeRight)
			Screen.orientation = ScreenOrientation.LandscapeRight;
		else
			Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
	
	public static void GameInit(int notes, int achts)
	{
		judgeCount = new int[7];
		accurParts = 0;
		comboParts = 0;
		totalNotes = notes;
		totalAchts = achts;
		totalScore = 0;
		accuracy = 0;
		combo = 0;
		maxCombo = 0;
		ctrlGauge = 10000;
	}

	/// <summary>
	/// The accuracy part gives 2,000,000 when accurParts equals totalAchts. For example, 9,500 of
	/// 10,000 gives 1,900,000 and accuracy 9500, in units of 1/10000. The combo part peaks at
	/// 100,000 for a full combo: 4 notes give comboParts 0+1+2+3 = 6, and 200000 × 6 / 4 / 3 =
	/// 100,000. Fewer than two notes take a fixed value to avoid dividing by zero. The long
	/// literals keep the products from overflowing int.
	/// </summary>
	private static void CalculateTotalScore()
	{
		int accurScore = (int)(2000000L*accurParts/totalAchts);
		int comboScore = totalNotes < 2 ? (comboParts==0 ? 0 : 100000) :
		(int)(200000L*comboParts/totalNotes/(totalNotes-1));
		totalScore = accurScore + comboScore;
		accuracy = (int)((10000L * accurParts)/totalAchts);
	}
	
	/// <summary>
	/// Judges 2 to 6 add 50, 70, 100, 103 or 105 per multiplier and extend the combo, adding the
	/// combo length so far to comboParts. Judge 1 adds 20 but breaks the combo. Judge 0 breaks it
	/// and adds nothing. The judge must be 0 to 6 to index judgeCount.
	/// </summary>
	public static void PushJudge(int multiplier, int judge)
	{
		judgeCount[judge]++;
		
		switch(judge)
		{

		case 6:
			accurParts += 105 * multiplier;
			comboParts += combo;
			combo ++;
			break;
		case 5:
			accurParts += 103 * multiplier;
			comboParts += combo;
			combo ++;
			break;
		case 4:
			accurParts += 100 * multiplier;
			comboParts += combo;
			combo ++;
			break;
		case 3:
			accurParts += 70 * multiplier;
			comboParts += combo;
			combo ++;
			break;
		case 2:
			accurParts += 50 * multiplier;
			comboParts += combo;
			combo ++;
			break;
		case 1:
			accurParts += 20 * multiplier;
			combo = 0;
			break;
		default:
			combo = 0;
			break;
		}
		if(combo > maxCombo) maxCombo = combo;

		CalculateTotalScore();
	}

	/// <summary>
	/// Hold, type and graState factors each use 5 as neutral, so 5×5×5/125 = 1. Judges 2 and up
	/// raise the gauge in proportion to 1/totalNotes. For example, judge 4 with neutral factors and
	/// 500 notes adds 15000/500 = 30. Judges 0 and 1 subtract fixed amounts (500 and 200 when
	/// neutral). Every change is halved while the gauge is below 3000. Integer division truncates
	/// left to right, and the result is clamped to 0 through 10000.
	/// </summary>
	public static void UpdateCtrlGauge(int type, bool isHold, int graState, int judge)
	{
		if(judge >= 4)
		{
			ctrlGauge += 15000*(isHold? 6:5)*(type == 2? 3 : (type == 1? 6 : 5))*(graState == 2? 6 : 5)/125/(ctrlGauge < 3000 ? 2 : 1)/totalNotes;
		}
		else if(judge >= 3)
		{
			ctrlGauge += 10000*(isHold? 6:5)*(type == 2? 3 : (type == 1? 6 : 5))*(graState == 2? 6 : 5)/125/(ctrlGauge < 3000 ? 2 : 1)/totalNotes;
		}
		else if(judge >= 2)
		{
			ctrlGauge += 5000*(isHold? 6:5)*(type == 2? 3 : (type == 1? 6 : 5))*(graState == 2? 6 : 5)/125/(ctrlGauge < 3000 ? 2 : 1)/totalNotes;
		}
		else if(judge >= 1)
		{
			ctrlGauge -= 200*(isHold? 6:5)*(type == 2? 3 : (type == 1? 6 : 5))*(graState == 2? 6 : 5)/125/(ctrlGauge < 3000 ? 2 : 1);
		}
		else
		{
			ctrlGauge -= 500*(isHold? 6:5)*(type == 2? 3 : (type == 1? 6 : 5))*(graState == 2? 6 : 5)/125/(ctrlGauge < 3000 ? 2 : 1);
		}

		if(ctrlGauge < 0) ctrlGauge = 0;
		else if(ctrlGauge > 10000) ctrlGauge = 10000;
	}
	// Update is called once per frame
	void Update () {
	}
}
