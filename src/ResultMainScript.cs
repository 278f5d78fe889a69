/*
 * Runs the result screen shown after a play. Start works out the figures to display, the clear and
 * combo badges, and the new-record flags. Unless the game mode is 2, it also writes the chart's
 * records, unlocks, play count and earned points to DataManager and PlayerPrefs, queuing messages
 * in unlockData. The ShowResult coroutine waits for the entry gate to disappear, counts the
 * numbers up, shows the rating, opens the unlock panel, and may offer a 500-point draw before
 * setting interactable. Update only reacts to Escape and touches once interactable is true, and
 * then starts the quit, screenshot, share or retry coroutines.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// リザルト画面でのスクリプトを含んでいます。
/// </summary>
public class ResultMainScript : InteractableInterface {

	/// <summary>
	/// Five judge counters, filled in the same order as showMaxJudgeNum.
	/// </summary>
	public Text[] judgeNum = new Text[5];
	public Text comboNum;
	public Text plusJudgeNum;
	public Text scoreNum;
	public Text accuracyNum;
	public Text songName;
	public Text diffAndLevel;
	public Text resultText;
	public Text newRecord_score;
	public Text newRecord_accuracy;
	public Text newRecord_maxCombo;
	public SpriteRenderer gameMode;
	public SpriteRenderer fcStatus;
	public SpriteRenderer clearStatus;
	public SpriteRenderer rating;
	public RawImage btnBack;

	/// <summary>
	/// Final values the five judge counters animate toward, built once in Start.
	/// </summary>
	private int[] showMaxJudgeNum;
	/// <summary>
	/// Weighted extra count shown with a leading "+": judgeCount[5] counts once and judgeCount[6]
	/// counts twice.
	/// </summary>
	private int plusCount;
	/// <summary>
	/// Seconds elapsed in the current count-up phase of ShowResult, reset to 0 before each phase.
	/// </summary>
	private float time;
	/// <summary>
	/// The three new-record flags are decided in Start but only turned into "NEW" labels by
	/// ShowResult, after the matching counter finishes.
	/// </summary>
	private bool isNewRecord_score;
	private bool isNewRecord_accuracy;
	private bool isNewRecord_maxCombo;

	public GameObject songsGatePrefab, loadingLogo;
	private GateController songsGate;

	public GameObject gameGatePrefab;
	private GameGateController gameGate;

	/// <summary>
	/// Indexed by diffSelected, so it needs an entry for every chart index that can be selected.
	/// </summary>
	public Color[] diffColors = new Color[5];
	/// <summary>
	/// gameModeSprite is indexed by Session.gameMode, and ratingSprite by score band from 0 (below
	/// 600,000) to 9 (2,150,000 and above).
	/// </summary>
	public Sprite[] gameModeSprite = new Sprite[3], clearSprite = new Sprite[2], fcSprite = new Sprite[2], ratingSprite = new Sprite[10];
	public RatingIconController ratingCtrl;

	public GameObject dialogPrefab, unlockPanelPrefab;
	/// <summary>
	/// Live unlock panel instance; ShowResult and ShareToFB poll it every frame and continue only
	/// once it has become null.
	/// </summary>
	private GameObject unlockPanel;

	/// <summary>
	/// Chart index used for every record read and write here, clamped so it never exceeds the last
	/// unlocked chart.
	/// </summary>
	private int diffSelected;
	/// <summary>
	/// Queue of messages, each a string array whose first element is a tag such as "SONG", "ECS",
	/// "GETPOINTS", "POINTS", "ROULETTE" or "CHALLENGE"; the unlock panel is given this object as
	/// its parentWindow.
	/// </summary>
	public List<string[]> unlockData;
	/// <summary>
	/// Set in Start when the point total reaches 500, which is the cost of one draw in ShowResult.
	/// </summary>
	private bool askForDraw;

	public AudioClip numSfx, num2Sfx, startSfx, backSfx, btnSfx;
	public AudioSource bgm;
	/// <summary>
	/// Last counter value at which a tick sound played; set to -1 before each phase so the first
	/// frame (value 0) already ticks.
	/// </summary>
	private int oNum;
	/// <summary>
	/// Limits tick sounds to about one per 0.1 seconds while counters run.
	/// </summary>
	private float sfxCoolDown;

	public ButtonHighlightAnimation btnHighlight;
	public Sprite retryHighlight, fbHighlight, shotHighlight, quitHighlight;

	// Use this for initialization
	void Start () {
		// Input stays blocked until ShowResult has finished every step.
		interactable = false;

		resultText.text = DataManager.LocaleString("result2");

		// 表示する情報の準備
		songName.text = DataManager.ShowDataAt(Session.selected).songName;
		// Clamps the remembered chart to those unlocked, e.g. chartCursor 3 with chartsUnlocked 3
		// gives Min(3, 2) = 2.
		diffSelected = Mathf.Min(Session.chartCursor, DataManager.ShowDataAt(Session.selected).chartsUnlocked - 1);
		// Shows the first three characters of the difficulty name, then the level of that chart.
		diffAndLevel.text = DataManager.diffNames[diffSelected].Substring(0,3) + " "+DataManager.ShowDataAt(Session.selected).level[diffSelected].ToString();
		diffAndLevel.color = diffColors[diffSelected];
		btnBack.texture = Resources.Load<Sprite>("Song Data/" + Session.songIDCursor + "/blur").texture;
		rating.sprite = null;
		gameMode.sprite = gameModeSprite[Session.gameMode];
		sfxCoolDown = 0;

		// Index 0 gets every note not counted in judgeCount[1..6], and index 4 merges judges 4 to
		// 6. Example: totalNotes 500 and counts 10, 5, 3, 400, 50, 32 give {0, 10, 5, 3, 482}.
		showMaxJudgeNum = new int[] {Session.totalNotes - Session.judgeCount[1] - Session.judgeCount[2]
			- Session.judgeCount[3] - Session.judgeCount[4] - Session.judgeCount[5] - Session.judgeCount[6],
			Session.judgeCount[1], Session.judgeCount[2], Session.judgeCount[3],
			Session.judgeCount[4] + Session.judgeCount[5] + Session.judgeCount[6]};
		// With the same example, 50 + 32 * 2 = 114.
		plusCount = Session.judgeCount[5] + Session.judgeCount[6] * 2;

		// Counters start blank, so nothing shows until the gate has gone and the count-up begins.
		for (int i = 0; i < 5; i++) {
			judgeNum [i].text = string.Empty;
		}
		comboNum.text = string.Empty;
		plusJudgeNum.text = string.Empty;
		scoreNum.text = string.Empty;
		accuracyNum.text = string.Empty;
		newRecord_accuracy.text = string.Empty;
		newRecord_maxCombo.text = string.Empty;
		newRecord_score.text = string.Empty;
		isNewRecord_accuracy = false;
		isNewRecord_maxCombo = false;
		isNewRecord_score = false;

		clearStatus.sprite = null;
		// A non-HAZARD clear needs a score of at least 1,300,000, while mode 1 only needs
		// ctrlGauge above zero. The two tests exclude each other, so at most one sprite is set.
		if (Session.gameMode != 1 && Session.totalScore >= 1300000) { //クリア
			clearStatus.sprite = clearSprite [0];
		}
		if (Session.gameMode == 1 && Session.ctrlGauge > 0) { //HAZARDクリア(非FAILED)
			clearStatus.sprite = clearSprite [1];
		}

		fcStatus.sprite = null;
		// The second if has no else, so when every note falls in judges 4 to 6 it replaces the
		// max-combo sprite with fcSprite[1].
		if (Session.maxCombo == Session.totalNotes) { //MAX COMBO
			fcStatus.sprite = fcSprite [0];
		} if (Session.judgeCount [4] + Session.judgeCount [5] + Session.judgeCount [6] == Session.totalNotes) { //FULL COMBO
			fcStatus.sprite = fcSprite [1];
		}

		// データ更新
		unlockData = new List<string[]>();
		// Only set below, in the record-keeping branch, so modes skipped by that branch never
		// offer the draw.
		askForDraw = false;
		// Game mode 2 (labelled "(AUTOPLAY)" in the share message) skips records, unlocks and
		// points entirely.
		if (Session.gameMode != 2) {
			// Each record is only raised on a strictly better value, and the in-memory record and
			// its PlayerPrefs key change together.
			if (Session.accuracy > DataManager.ShowDataAt (Session.selected).record [diffSelected].accuracy) {
				isNewRecord_accuracy = true;
				DataManager.ShowDataAt (Session.selected).record [diffSelected].accuracy = Session.accuracy;
				PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_accur", Session.accuracy);
			}
			if (Session.totalScore > DataManager.ShowDataAt (Session.selected).record [diffSelected].score) {
				isNewRecord_score = true;
				DataManager.ShowDataAt (Session.selected).record [diffSelected].score = Session.totalScore;
				PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_score", Session.totalScore);
			}
			if (Session.maxCombo > DataManager.ShowDataAt (Session.selected).record [diffSelected].maxCombo) {
				isNewRecord_maxCombo = true;
				DataManager.ShowDataAt (Session.selected).record [diffSelected].maxCombo = Session.maxCombo;
				PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_mcombo", Session.maxCombo);
			}
			// Clear level 1 is only written over 0, but a HAZARD clear writes 2 whatever the
			// current value is; fullCombo below follows the same pattern.
			if (Session.gameMode != 1 && Session.totalScore >= 1300000 && DataManager.ShowDataAt (Session.selected).record [diffSelected].clear < 1) {
				DataManager.ShowDataAt (Session.selected).record [diffSelected].clear = 1;
				PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_clear", 1);
			}
			if (Session.gameMode == 1 && Session.ctrlGauge > 0) {
				DataManager.ShowDataAt (Session.selected).record [diffSelected].clear = 2;
				PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_clear", 2);
			}
			if (Session.maxCombo == Session.totalNotes && DataManager.ShowDataAt (Session.selected).record [diffSelected].fullCombo < 1) {
				DataManager.ShowDataAt (Session.selected).record [diffSelected].fullCombo = 1;
				PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_fcombo", 1);
			}
			if (Session.judgeCount [4] + Session.judgeCount [5] + Session.judgeCount [6] == Session.totalNotes) {
				DataManager.ShowDataAt (Session.selected).record [diffSelected].fullCombo = 2;
				PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_fcombo", 2);
			}
			// Incremented before the unlock checks and the point bonus, so a first play reads as
			// playCount 1 further down.
			DataManager.ShowDataAt (Session.selected).record [diffSelected].playCount++;
			PlayerPrefs.SetInt (Session.songIDCursor + "_" + diffSelected.ToString() + "_pcount", DataManager.ShowDataAt (Session.selected).record [diffSelected].playCount);

			// 条件解除
			if(diffSelected == 2 && Session.totalScore >= 1700000 && PlayerPrefs.GetInt(DataManager.ShowDataAt(Session.selected).songID + "_ecsunlocked", 0) == 0){
				unlockData.Add(new string[2] {"ECS", DataManager.ShowDataAt(Session.selected).songName});
				DataManager.ShowDataAt(Session.selected).ecsUnlocked = true;
				DataManager.ShowDataAt(Session.selected).chartsUnlocked = 4;
				Session.chartCursor = 3;
				PlayerPrefs.SetInt(Session.songIDCursor + "_ecsunlocked", 1);
				PlayerPrefs.SetInt("chart", Session.chartCursor);
			}
			// Each key is a song id mapped to conditions that must all hold; the loop stops at the
			// first failing one. Conditions whose type ends in "now" test this play, while the
			// rest read stored records, which already include this play's updates.
			foreach(string songid in DataManager.unlockData.Keys){
				DataManager.UnlockData[] details;
				if(DataManager.unlockData.TryGetValue(songid, out details)){
					bool conditionsMet = true;
					int unlockSongIndex;
					for(int i = 0; i<details.Length && conditionsMet; i++){
						// Looked up for every condition, including "now" types that only compare
						// against the session.
						unlockSongIndex = DataManager.FindSongFromID(details[i].songID);
						if(
							(details[i].type == "playcount" && DataManager.songData[unlockSongIndex].record[details[i].chart].playCount < details[i].amount)
							||
							(details[i].type == "hazardclearnow" && (Session.songIDCursor != details[i].songID || diffSelected != details[i].chart || Session.gameMode != 1 || Session.ctrlGauge <= 0))
							||
							(details[i].type == "hazardclear" && DataManager.songData[unlockSongIndex].record[details[i].chart].clear < 2)
							||
							(details[i].type == "clear" && DataManager.songData[unlockSongIndex].record[details[i].chart].clear < 1)
							||
							(details[i].type == "fullcombonow" && (Session.songIDCursor != details[i].songID || diffSelected != details[i].chart || Session.maxCombo < Session.totalNotes))
							||
							(details[i].type == "fullcombo" && DataManager.songData[unlockSongIndex].record[details[i].chart].fullCombo < 1)
							||
							(details[i].type == "score" && DataManager.songData[unlockSongIndex].record[details[i].chart].score < details[i].amount)
							||
							(details[i].type == "accuracy" && DataManager.songData[unlockSongIndex].record[details[i].chart].accuracy < details[i].amount)
							||
							(details[i].type == "maxCombo" && DataManager.songData[unlockSongIndex].record[details[i].chart].maxCombo < details[i].amount)
						) {
							conditionsMet = false;
						}
					}
					// Songs already flagged _unlocked are skipped, so an unlock message appears
					// only once per song.
					if(conditionsMet && PlayerPrefs.GetInt(songid + "_unlocked", 0) == 0){
						unlockSongIndex = DataManager.FindSongFromID(songid);
						DataManager.songData[unlockSongIndex].unlocked = true;
						DataManager.songData[unlockSongIndex].chartsUnlocked = 3;
						unlockData.Add(new string[3] {"SONG", songid, DataManager.songData[unlockSongIndex].songName});
						PlayerPrefs.SetInt(songid+"_unlocked", 1);
					}
				}
			}

			// ポイント
			int numGetPoints;
			// Base points by score band, using the same thresholds as the rating sprite and the
			// share message.
			if (Session.totalScore >= 2150000) {
				numGetPoints = 30;
			} else if (Session.totalScore >= 2100000) {
				numGetPoints = 29;
			} else if (Session.totalScore >= 2000000) {
				numGetPoints = 28;
			} else if (Session.totalScore >= 1900000) {
				numGetPoints = 26;
			} else if (Session.totalScore >= 1700000) {
				numGetPoints = 24;
			} else if (Session.totalScore >= 1500000) {
				numGetPoints = 22;
			} else if (Session.totalScore >= 1300000) {
				numGetPoints = 20;
			} else if (Session.totalScore >= 1000000) {
				numGetPoints = 16;
			} else if (Session.totalScore >= 600000) {
				numGetPoints = 12;
			} else {
				numGetPoints = 4;
			}
			// Multiplies before the integer division to keep precision. Example: base 26 at level
			// 10 gives 26 * 24 / 4 = 156; a first play adds 15 (171), a full combo adds 10 (181),
			// and premiere then gives 181 * 6 / 5 = 217.
			numGetPoints = numGetPoints * (14 + DataManager.ShowDataAt(Session.selected).level[diffSelected]) / 4;
			if (DataManager.ShowDataAt(Session.selected).record[diffSelected].playCount == 1) {
				numGetPoints += 15;
			}
			// The else-if gives 10 for all notes in judges 4 to 6 or 5 for max combo, never both.
			if (Session.judgeCount [4] + Session.judgeCount [5] + Session.judgeCount [6] == Session.totalNotes) {
				numGetPoints += 10;
			} else if (Session.maxCombo == Session.totalNotes) {
				numGetPoints += 5;
			}
			if(DataManager.isPremiere){
				numGetPoints = (numGetPoints * 6 / 5);
			}
			// The panel is told the amount earned and then the old and new totals.
			unlockData.Add(new string[2] {"GETPOINTS", numGetPoints.ToString()});
			unlockData.Add(new string[3] {"POINTS", Session.songPoints.ToString(), (Session.songPoints + numGetPoints).ToString()});
			Session.songPoints+= numGetPoints;
			// Tested after adding this play's points, so the draw is offered as soon as the total
			// reaches 500.
			askForDraw = Session.songPoints >= 500;
			PlayerPrefs.SetInt ("points", Session.songPoints);

			// Writes every PlayerPrefs change from this branch to storage at once.
			PlayerPrefs.Save();
		}
		// && binds tighter than ||, so this holds either for a locked song outside the "default"
		// pack or for chart 3 while its chart-3 unlock flag is unset. Retry in Update applies the
		// same test.
		if (PlayerPrefs.GetInt(Session.songIDCursor + "_unlocked", 0) == 0
			&& DataManager.ShowDataAt(Session.selected).pack != "default"
			|| (diffSelected == 3
			&& PlayerPrefs.GetInt(Session.songIDCursor + "_ecsunlocked", 0) == 0)) {
			DataManager.ResetTempUnlocks();
		}

		// Tells the existing gate to move to state 2; ShowResult waits until no object named
		// "Gate(Clone)" remains.
		GameObject.Find ("Gate(Clone)").GetComponent<GateController> ().StartState (2);

		StartCoroutine (ShowResult ());
	}

	// Update is called once per frame
	void Update () {
		if (interactable) {
			// 振り返る
			if (Input.GetKeyDown (KeyCode.Escape)) {
				interactable = false;
				btnHighlight.StartAnimation(quitHighlight, 0.25f);
				StartCoroutine (LoadSongsScene());
				// Returns so the touch tests below cannot start a second action in the same frame.
				return;
			}

			// Converts the first touch to world space, so the button areas passed to Within2D and
			// CompareLine are in world units.
			if (CrossPlatformInput.TouchDown(0)) {
				//タッチしたならば
				Vector3 touchPos = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);
				if (CrossPlatformInput.Within2D(touchPos.x, touchPos.y, -4.0f, -2.4f, -2.6f,-1.6f)) {
					// 終了
					interactable = false;
					btnHighlight.StartAnimation(quitHighlight, 0.25f);
					StartCoroutine (LoadSongsScene());
				} else if (CrossPlatformInput.Within2D(touchPos.x, touchPos.y, -4.0f, -0.84f, -2.6f,-1.6f)) {
					//スクリーンショット
					interactable = false;
					GetComponent<AudioSource> ().PlayOneShot (btnSfx);
					btnHighlight.StartAnimation(shotHighlight, 0.25f);
					StartCoroutine (CaptureScreenshot());
				} else if (CrossPlatformInput.Within2D(touchPos.x, touchPos.y, -4.0f, -0.08f, -2.6f,-0.84f)) {
					//Facebookにシェア
					GetComponent<AudioSource> ().PlayOneShot (btnSfx);
					btnHighlight.StartAnimation(fbHighlight, 0.25f);
					if (FBUnityAdapter.FBReady && Session.gameMode != 2) {
						interactable = false;

						// Fills the locale template's placeholders; mode 0 adds no mode tag.
						string msg = DataManager.LocaleString("sharemsg").Replace("{sn}", DataManager.ShowDataAt(Session.selected).songName).Replace("{diff}", DataManager.diffNames[diffSelected])
							.Replace("{lv}", DataManager.ShowDataAt(Session.selected).level[diffSelected].ToString()).Replace("{score}", Session.totalScore.ToString("#,##0"))
							.Replace ("{mode}", Session.gameMode == 0 ? string.Empty : Session.gameMode == 1 ? "(HAZARD)" : "(AUTOPLAY)");

						// Replaces {rating} with a letter for the score band, matching the ten
						// bands used for ratingSprite.
						if (Session.totalScore >= 2150000) {
							msg = msg.Replace("{rating}", "S3+");
						} else if (Session.totalScore >= 2100000) {
							msg = msg.Replace("{rating}", "S2+");
						} else if (Session.totalScore >= 2000000) {
							msg = msg.Replace("{rating}", "S+");
						} else if (Session.totalScore >= 1900000) {
							msg = msg.Replace("{rating}", "S");
						} else if (Session.totalScore >= 1700000) {
							msg = msg.Replace("{rating}", "A");
						} else if (Session.totalScore >= 1500000) {
							msg = msg.Replace("{rating}", "B");
						} else if (Session.totalScore >= 1300000) {
							msg = msg.Replace("{rating}", "C");
						} else if (Session.totalScore >= 1000000) {
							msg = msg.Replace("{rating}", "D");
						} else if (Session.totalScore >= 600000) {
							msg = msg.Replace("{rating}", "E");
						} else {
							msg = msg.Replace("{rating}", "F");
						}

						StartCoroutine(ShareToFB(msg));
					}
					// Returns whether or not sharing started, so no further touch test runs this
					// frame.
					return;
				} else if (touchPos.x >= -4.0f && touchPos.x <= -2.6f && touchPos.y >= -0.08f && CrossPlatformInput.CompareLine(touchPos.x, touchPos.y, -4.0f, 0.57f, -2.6f, 0.97f) <= 0) {
					//リトライ
					btnHighlight.StartAnimation(retryHighlight, 0.25f);
					// A song or chart still under a challenge unlock cannot be retried; only a
					// dialog opens, and interactable stays true.
					if (PlayerPrefs.GetInt(Session.songIDCursor + "_unlocked", 0) == 0
						&& DataManager.ShowDataAt(Session.selected).pack != "default"
						|| (diffSelected == 3
						&& PlayerPrefs.GetInt(Session.songIDCursor + "_ecsunlocked", 0) == 0)) {
						GetComponent<AudioSource>().PlayOneShot(btnSfx);
						GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
						DialogController dialog = dialogObj.GetComponent<DialogController> ();
						dialog.Setup(DataManager.LocaleString("result"), DataManager.LocaleString("noretryforchallenge"), 0, this);
				    } else {
						interactable = false;
						StartCoroutine(LoadGameScene());
					}
				}
			}
		}
	}

	/// <summary>
	/// Steps run in a fixed order, and each later step waits for the earlier one to close. The
	/// steps are: gate gone, judge counters, score and accuracy, rating, unlock panel, optional
	/// draw, and finally interactable.
	/// </summary>
	private IEnumerator ShowResult(){
		while (GameObject.Find ("Gate(Clone)") != null) {
			yield return null;
		}

		// Adds a fixed 30-frame pause, so the delay depends on frame rate.
		for (int i = 0; i < 30; i++) {
			yield return null;
		}

		time = 0;
		sfxCoolDown = 0;
		oNum = -1;
		while (time <= 2.0f) {
			// Eases out: at time 1 the ratio is 0.5^0.4 ≈ 0.758, so counters show about 76% of
			// their target halfway through the two seconds.
			float ratio = Mathf.Pow (time / 2, 0.4f);
			for(int i = 0; i < 5; i ++){
				judgeNum [i].text = Mathf.FloorToInt(showMaxJudgeNum[i] * ratio).ToString();
			}
			comboNum.text = Mathf.FloorToInt(Session.maxCombo * ratio).ToString();
			plusJudgeNum.text = "+" + Mathf.FloorToInt (plusCount * ratio).ToString ();
			sfxCoolDown -= Time.deltaTime;
			// Uses the largest target so the tick rate follows the fastest-changing counter.
			int max = Mathf.Max(Mathf.Max(showMaxJudgeNum), Session.maxCombo);
			if (sfxCoolDown <= 0 && Mathf.FloorToInt (max * ratio) > oNum) {
				oNum = Mathf.FloorToInt (max * ratio);
				// Adding 0.1 instead of setting it keeps the tick cadence steady when a frame
				// overshoots the cooldown.
				sfxCoolDown += 0.1f;
				GetComponent<AudioSource> ().PlayOneShot (numSfx);
			}
			
			time += Time.deltaTime;
			yield return null;
		}

		// The loop stops once time passes 2.0 and may last draw with a ratio below 1, so the exact
		// values are written here.
		for(int i = 0; i < 5; i ++){
			judgeNum [i].text = showMaxJudgeNum[i].ToString();
		}
		comboNum.text = Session.maxCombo.ToString();
		plusJudgeNum.text = "+" + plusCount.ToString ();
		if (isNewRecord_maxCombo) {
			newRecord_maxCombo.text = "NEW";
		}
		GetComponent<AudioSource> ().PlayOneShot (num2Sfx);
		
		for (int i = 0; i < 30; i++) {
			yield return null;
		}
		
		time = 0;
		sfxCoolDown = 0;
		oNum = -1;
		while (time <= 2.0f) {
			float ratio = Mathf.Pow(time / 2, 0.4f);
			int displayScore = Mathf.FloorToInt(Session.totalScore*ratio);
			DataManager.SetScoreText (scoreNum, displayScore);
			DataManager.SetAccuracyText (accuracyNum, Mathf.FloorToInt(Session.accuracy*ratio));
			sfxCoolDown -= Time.deltaTime;
			// Ticks each time the accuracy shown, divided by 100 in integer arithmetic, rises to a
			// new value.
			if (sfxCoolDown <= 0 && Mathf.FloorToInt (Session.accuracy * ratio) / 100 > oNum) {
				oNum = Mathf.FloorToInt (Session.accuracy * ratio) / 100;
				sfxCoolDown += 0.1f;
				GetComponent<AudioSource> ().PlayOneShot (numSfx);
			}
			
			time += Time.deltaTime;
			yield return null;
		}
		DataManager.SetScoreText (scoreNum, Session.totalScore);
		DataManager.SetAccuracyText (accuracyNum, Session.accuracy);
		// Ten bands from 600,000 up to 2,150,000 pick ratingSprite[0] to ratingSprite[9].
		if (Session.totalScore >= 2150000) {
			rating.sprite = ratingSprite[9];
		} else if (Session.totalScore >= 2100000) {
			rating.sprite = ratingSprite[8];
		} else if (Session.totalScore >= 2000000) {
			rating.sprite = ratingSprite[7];
		} else if (Session.totalScore >= 1900000) {
			rating.sprite = ratingSprite[6];
		} else if (Session.totalScore >= 1700000) {
			rating.sprite = ratingSprite[5];
		} else if (Session.totalScore >= 1500000) {
			rating.sprite = ratingSprite[4];
		} else if (Session.totalScore >= 1300000) {
			rating.sprite = ratingSprite[3];
		} else if (Session.totalScore >= 1000000) {
			rating.sprite = ratingSprite[2];
		} else if (Session.totalScore >= 600000) {
			rating.sprite = ratingSprite[1];
		} else {
			rating.sprite = ratingSprite[0];
		}
		if (isNewRecord_accuracy) {
			newRecord_accuracy.text = "NEW";
		}
		if (isNewRecord_score) {
			newRecord_score.text = "NEW";
		}
		GetComponent<AudioSource>().PlayOneShot(num2Sfx);

		ratingCtrl.StartAnimation ();

		for (int i = 0; i < 50; i++) {
			yield return null;
		}

		// 解除情報を出力
		if(unlockData.Count > 0){
			unlockPanel = Instantiate (unlockPanelPrefab);
			unlockPanel.GetComponent<UnlockPanelController>().parentWindow = gameObject.GetComponent<ResultMainScript>();
			while (unlockPanel != null) {
				yield return null;
			}
		}

		// 抽選
		if (askForDraw) {
			// Dialog type 1 is set up with this object; the loop below ends only once interactable
			// becomes true, which this method does not do itself.
			GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			DialogController dialog = dialogObj.GetComponent<DialogController> ();
			dialog.Setup (DataManager.LocaleString("result"),DataManager.LocaleString("luckydrawornot"), 1, this);
			bool willDraw = false;
			while (!interactable) {
				yield return null;
				if (dialog != null) {
					// Read every frame while the dialog still exists, so the last answer before it
					// is destroyed is the one kept.
					willDraw = dialog.getReturnValue ();
				}
			}
			if (willDraw) {
				interactable = false;
				// Pays the draw cost; the saved total is only written at the PlayerPrefs call
				// after the outcome is applied.
				Session.songPoints -= 500;
				// Cleared so the second panel shows only the draw and its result.
				unlockData = new List<string[]>();
				List<string> challengeResultList = new List<string> ();
				List<int> probabilityList = new List<int> ();
				List<string> rouletteList = new List<string>();
				List<string> spRouletteList = new List<string>();
				// Collects still-locked songs from the "roulette" and "specialroulette" packs;
				// these lists decide which outcomes the draw can include.
				for (int i = 0; i < DataManager.numSongs; i++) {
					if(DataManager.songData[i].pack == "roulette" && PlayerPrefs.GetInt(DataManager.songData[i].songID + "_unlocked", 0) == 0){
						rouletteList.Add(DataManager.songData[i].songID);
					}else if(DataManager.songData[i].pack == "specialroulette" && PlayerPrefs.GetInt(DataManager.songData[i].songID + "_unlocked", 0) == 0){
						spRouletteList.Add(DataManager.songData[i].songID);
					}
				}
				// Both pairs of branches add up to the same totals. The first group is 60 + (3 + 1
				// or 4) = 64, and the second is 15 + (12 + 6 + 3 or 20 + 1) = 36, so the weights
				// always sum to totalProbability = 100. When both lists are empty, "100P" and
				// "200P" appear twice as separate entries.
				int totalProbability = 100;
				challengeResultList.Add("REKAKERA");
				probabilityList.Add(60);
				if (rouletteList.Count == 0) {
					challengeResultList.Add("100P");
					probabilityList.Add(3);
					challengeResultList.Add("200P");
					probabilityList.Add(1);
				} else {
					challengeResultList.Add("REUNLOCK");
					probabilityList.Add(4);
				}
				challengeResultList.Add("SPKAKERA");
				probabilityList.Add(15);
				if (spRouletteList.Count == 0) {
					challengeResultList.Add("100P");
					probabilityList.Add(12);
					challengeResultList.Add("200P");
					probabilityList.Add(6);
					challengeResultList.Add("300P");
					probabilityList.Add(3);
				} else {
					challengeResultList.Add ("CHALLENGE");
					probabilityList.Add (20);
					challengeResultList.Add("SPUNLOCK");
					probabilityList.Add(1);
				}
				// 確率のシャッフル
				for (int i = 0; i < 50; i++) {
					int a = UnityEngine.Random.Range (0, challengeResultList.Count);
					int b = UnityEngine.Random.Range (0, challengeResultList.Count);
					string temp1 = challengeResultList [a];
					int temp2 = probabilityList [a];
					challengeResultList.RemoveAt (a);
					challengeResultList.Insert (b, temp1);
					probabilityList.RemoveAt (a);
					probabilityList.Insert (b, temp2);
				}
				
				// ガチャ
				int rnd = UnityEngine.Random.Range (0, totalProbability);
				int index = 0;
				while (rnd >= 0) {
					rnd -= probabilityList [index];
					index++;
				}
				index--;

				// Layout is "ROULETTE", then label at 2i+1 and weight at 2i+2 for each entry, with
				// the winning label in the final slot. Four entries give length 10 and the winner
				// at index 9.
				string[] challengeRoulette = new string[probabilityList.Count * 2 + 2];
				challengeRoulette [0] = "ROULETTE";
				for(int i = 0; i < probabilityList.Count; i++){
					if(challengeResultList [i] == "REKAKERA"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("regular") + DataManager.LocaleString("kakera");
					}else if(challengeResultList [i] == "SPKAKERA"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("special") + DataManager.LocaleString("kakera");
					}else if(challengeResultList [i] == "REUNLOCK"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("regular") + DataManager.LocaleString("songunlock2");
					}else if(challengeResultList [i] == "SPUNLOCK"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("special") + DataManager.LocaleString("songunlock2");
					}else if(challengeResultList [i] == "CHALLENGE"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("spchallenge");
					}else if(challengeResultList[i] == "100P"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("songpoints") + " " + (DataManager.isPremiere ? "120p" : "100p");
					}else if(challengeResultList[i] == "200P"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("songpoints") + " " + (DataManager.isPremiere ? "240p" : "200p");
					}else if(challengeResultList[i] == "300P"){
						challengeRoulette [i * 2 + 1] = DataManager.LocaleString("songpoints") + " " + (DataManager.isPremiere ? "360p" : "300p");
					}
					if(i == index){
						challengeRoulette [probabilityList.Count * 2 + 1] = challengeRoulette [i * 2 + 1];
					}
					challengeRoulette [i * 2 + 2] = probabilityList [i].ToString();
				}
				unlockData.Add(challengeRoulette);

				// ガチャ結果
				if(challengeResultList [index] == "100P"){
					// Premiere doubles nothing here; it pays 1.2 times the base amount, so 100
					// becomes 120.
					unlockData.Add(new string[2] {"GETPOINTS2", (DataManager.isPremiere ? "120" : "100")});
					unlockData.Add(new string[3] {"POINTS", Session.songPoints.ToString(), (Session.songPoints + (DataManager.isPremiere ? 120 : 100)).ToString()});
					Session.songPoints+= (DataManager.isPremiere ? 120 : 100);
				}else if(challengeResultList [index] == "200P"){
					unlockData.Add(new string[2] {"GETPOINTS2", (DataManager.isPremiere ? "240" : "200")});
					unlockData.Add(new string[3] {"POINTS", Session.songPoints.ToString(), (Session.songPoints + (DataManager.isPremiere ? 240 : 200)).ToString()});
					Session.songPoints+= (DataManager.isPremiere ? 240 : 200);
				}else if(challengeResultList [index] == "300P"){
					unlockData.Add(new string[2] {"GETPOINTS2", (DataManager.isPremiere ? "360" : "300")});
					unlockData.Add(new string[3] {"POINTS", Session.songPoints.ToString(), (Session.songPoints + (DataManager.isPremiere ? 360 : 300)).ToString()});
					Session.songPoints+= (DataManager.isPremiere ? 360 : 300);
				}else if(challengeResultList [index] == "REKAKERA"){
					unlockData.Add (new string[3] {"GETKAKERA","regular","1"});
					unlockData.Add (new string[4] {"KAKERA","regular", Session.songKakera.ToString(), (Session.songKakera + 1).ToString()});
					Session.songKakera++;
					// Three regular pieces convert into one song unlock, and only while locked
					// roulette songs remain; otherwise pieces keep adding up.
					if(Session.songKakera >= 3 && rouletteList.Count > 0){
						Session.songKakera -= 3;
						// 楽曲をランダムに並び替えてから1つ選ぶ
						for (int i = 0; i < 50; i++) {
							int a = UnityEngine.Random.Range (0, rouletteList.Count);
							int b = UnityEngine.Random.Range (0, rouletteList.Count);
							string temp1 = rouletteList [a];
							rouletteList.RemoveAt (a);
							rouletteList.Insert (b, temp1);
						}
						
						// ガチャ
						int songRnd = UnityEngine.Random.Range (0, rouletteList.Count);
						int songIndex = 0;
						// Ends with songIndex equal to songRnd, giving every listed song the same
						// chance.
						while (songRnd >= 0) {
							songRnd --;
							songIndex++;
						}
						songIndex --;
						// Same layout as the outcome roulette, but every song has weight "1".
						string[] resultList = new string[rouletteList.Count * 2 + 2];
						resultList [0] = "ROULETTE";
						for(int i = 0; i < rouletteList.Count; i++){
							resultList [i * 2 + 1] = DataManager.songData[DataManager.FindSongFromID(rouletteList[i])].songName;
							if(i == songIndex){
								resultList [rouletteList.Count * 2 + 1] = resultList [i * 2 + 1];
							}
							resultList [i * 2 + 2] = "1";
						}
						unlockData.Add(resultList);
						int unlockSongIndex = DataManager.FindSongFromID(rouletteList[songIndex]);
						DataManager.songData[unlockSongIndex].unlocked = true;
						// Regular roulette unlocks give three charts, while the special branches
						// below also give the fourth when ecsUnlocked is set.
						DataManager.songData[unlockSongIndex].chartsUnlocked = 3;
						unlockData.Add(new string[3] {"SONG", rouletteList[songIndex], DataManager.songData[unlockSongIndex].songName});
						PlayerPrefs.SetInt(rouletteList[songIndex]+"_unlocked", 1);
					}
					PlayerPrefs.SetInt ("kakera", Session.songKakera);
				}else if(challengeResultList [index] == "REUNLOCK"){
					for (int i = 0; i < 50; i++) {
						int a = UnityEngine.Random.Range (0, rouletteList.Count);
						int b = UnityEngine.Random.Range (0, rouletteList.Count);
						string temp1 = rouletteList [a];
						rouletteList.RemoveAt (a);
						rouletteList.Insert (b, temp1);
					}
					
					// ガチャ
					int songRnd = UnityEngine.Random.Range (0, rouletteList.Count);
					int songIndex = 0;
					while (songRnd >= 0) {
						songRnd --;
						songIndex++;
					}
					songIndex --;
					string[] resultList = new string[rouletteList.Count * 2 + 2];
					resultList [0] = "ROULETTE";
					for(int i = 0; i < rouletteList.Count; i++){
						resultList [i * 2 + 1] = DataManager.songData[DataManager.FindSongFromID(rouletteList[i])].songName;
						if(i == songIndex){
							resultList [rouletteList.Count * 2 + 1] = resultList [i * 2 + 1];
						}
						resultList [i * 2 + 2] = "1";
					}
					unlockData.Add(resultList);
					int unlockSongIndex = DataManager.FindSongFromID(rouletteList[songIndex]);
					DataManager.songData[unlockSongIndex].unlocked = true;
					DataManager.songData[unlockSongIndex].chartsUnlocked = 3;
					unlockData.Add(new string[3] {"SONG", rouletteList[songIndex], DataManager.songData[unlockSongIndex].songName});
					PlayerPrefs.SetInt(rouletteList[songIndex]+"_unlocked", 1);
				}else if(challengeResultList [index] == "SPKAKERA"){
					// Works like regular pieces but uses the special counter, the "spkakera" key
					// and spRouletteList.
					unlockData.Add (new string[3] {"GETKAKERA","special","1"});
					unlockData.Add (new string[4] {"KAKERA","special", Session.songSPKakera.ToString(), (Session.songSPKakera + 1).ToString()});
					Session.songSPKakera++;
					if(Session.songSPKakera >= 3 && spRouletteList.Count > 0){
						Session.songSPKakera -= 3;
						// 楽曲をランダムに並び替えてから1つ選ぶ
						for (int i = 0; i < 50; i++) {
							int a = UnityEngine.Random.Range (0, spRouletteList.Count);
							int b = UnityEngine.Random.Range (0, spRouletteList.Count);
							string temp1 = spRouletteList [a];
							spRouletteList.RemoveAt (a);
							spRouletteList.Insert (b, temp1);
						}
						
						// ガチャ
						int songRnd = UnityEngine.Random.Range (0, spRouletteList.Count);
						int songIndex = 0;
						while (songRnd >= 0) {
							songRnd --;
							songIndex++;
						}
						songIndex --;
						string[] resultList = new string[spRouletteList.Count * 2 + 2];
						resultList [0] = "ROULETTE";
						for(int i = 0; i < spRouletteList.Count; i++){
							resultList [i * 2 + 1] = DataManager.songData[DataManager.FindSongFromID(spRouletteList[i])].songName;
							if(i == songIndex){
								resultList [spRouletteList.Count * 2 + 1] = resultList [i * 2 + 1];
							}
							resultList [i * 2 + 2] = "1";
						}
						unlockData.Add(resultList);
						int unlockSongIndex = DataManager.FindSongFromID(spRouletteList[songIndex]);
						DataManager.songData[unlockSongIndex].unlocked = true;
						DataManager.songData[unlockSongIndex].chartsUnlocked = DataManager.songData[unlockSongIndex].ecsUnlocked ? 4 : 3;
						unlockData.Add(new string[3] {"SONG", spRouletteList[songIndex], DataManager.songData[unlockSongIndex].songName});
						PlayerPrefs.SetInt(spRouletteList[songIndex]+"_unlocked", 1);
					}
					PlayerPrefs.SetInt ("spkakera", Session.songSPKakera);
				}else if(challengeResultList [index] == "SPUNLOCK"){
					for (int i = 0; i < 50; i++) {
						int a = UnityEngine.Random.Range (0, spRouletteList.Count);
						int b = UnityEngine.Random.Range (0, spRouletteList.Count);
						string temp1 = spRouletteList [a];
						spRouletteList.RemoveAt (a);
						spRouletteList.Insert (b, temp1);
					}
					
					// ガチャ
					int songRnd = UnityEngine.Random.Range (0, spRouletteList.Count);
					int songIndex = 0;
					while (songRnd >= 0) {
						songRnd --;
						songIndex++;
					}
					songIndex --;
					string[] resultList = new string[spRouletteList.Count * 2 + 2];
					resultList [0] = "ROULETTE";
					for(int i = 0; i < spRouletteList.Count; i++){
						resultList [i * 2 + 1] = DataManager.songData[DataManager.FindSongFromID(spRouletteList[i])].songName;
						if(i == songIndex){
							resultList [spRouletteList.Count * 2 + 1] = resultList [i * 2 + 1];
						}
						resultList [i * 2 + 2] = "1";
					}
					unlockData.Add(resultList);
					int unlockSongIndex = DataManager.FindSongFromID(spRouletteList[songIndex]);
					DataManager.songData[unlockSongIndex].unlocked = true;
					DataManager.songData[unlockSongIndex].chartsUnlocked = DataManager.songData[unlockSongIndex].ecsUnlocked ? 4 : 3;
					unlockData.Add(new string[3] {"SONG", spRouletteList[songIndex], DataManager.songData[unlockSongIndex].songName});
					PlayerPrefs.SetInt(spRouletteList[songIndex]+"_unlocked", 1);
				}else if(challengeResultList [index] == "CHALLENGE"){
					// Unlocks every remaining special-roulette song in memory only, with no
					// _unlocked key written, and grants challengeTimes of 4 with premiere or 1
					// without.
					foreach(string songid in spRouletteList){
						int unlockSongIndex = DataManager.FindSongFromID(songid);
						DataManager.songData[unlockSongIndex].unlocked = true;
						DataManager.songData[unlockSongIndex].chartsUnlocked = DataManager.songData[unlockSongIndex].ecsUnlocked ? 4 : 3;
					}
					Session.challengeTimes = (DataManager.isPremiere ? 4 : 1);
					unlockData.Add(new string[2] {"CHALLENGE", DataManager.LocaleString("challengeunlock1").Replace("{times}", DataManager.LocaleString(DataManager.isPremiere ? "fourtime" : "onetime"))});
					unlockData.Add(new string[2] {"CHALLENGE", DataManager.LocaleString("challengeunlock2")});
					if(!DataManager.isPremiere){
						unlockData.Add(new string[2] {"CHALLENGE", DataManager.LocaleString("challengeunlock3").Replace("{premiere}", DataManager.LocaleString("premierelicence"))});
					}
				}
				// Saves the total after both the 500 deduction and any points won.
				PlayerPrefs.SetInt ("points", Session.songPoints);
				PlayerPrefs.Save();
				
				string result = string.Empty;
				for(int i = 0; i < unlockData.Count; i++){
					for(int j = 0; j<unlockData[i].Length; j++){
						result += unlockData[i][j] + ", ";
					}
					result += "\n";
				}

				if(unlockData.Count > 0){
					unlockPanel = Instantiate (unlockPanelPrefab);
					unlockPanel.GetComponent<UnlockPanelController>().parentWindow = gameObject.GetComponent<ResultMainScript>();
					while (unlockPanel != null) {
						yield return null;
					}
				}
			}
		}

		// Only here does the screen accept input, after the draw (if any) has been handled.
		interactable = true;
	}

	//曲選択画面へ・終了
	IEnumerator LoadSongsScene(){
		// The back sound plays and the music stops before the gate closes over the screen.
		GetComponent<AudioSource>().PlayOneShot (backSfx);
		bgm.Stop ();
		GameObject tempObj = Instantiate (songsGatePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		songsGate = tempObj.GetComponent<GateController> ();
		songsGate.SetName (DataManager.LocaleString("freemode"));
		songsGate.StartState (1);
		// The scene load starts only once the gate reports shut.
		while (!songsGate.shut) {
			yield return null;
		}
		Instantiate (loadingLogo, new Vector3 (3.6f, -2.0f), Quaternion.identity);
		SceneManager.LoadSceneAsync ("Songs");
	}

	//ゲームシーンへ・リトライ
	IEnumerator LoadGameScene(){
		// Mirrors LoadSongsScene but uses the game gate, which shows the song name and artist.
		AudioSource audData = GetComponent<AudioSource>();
		audData.PlayOneShot (startSfx);
		bgm.Stop ();
		GameObject tempObj = Instantiate (gameGatePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		gameGate = tempObj.GetComponent<GameGateController> ();
		gameGate.SetSongName (DataManager.ShowDataAt(Session.selected).songName, DataManager.ShowDataAt(Session.selected).artist);
		gameGate.StartState (1);
		while (!gameGate.shut) {
			yield return null;
		}
		Instantiate (loadingLogo, new Vector3 (3.6f, -2.0f), Quaternion.identity);
		//音データとか読み込みたいから待ってみる
		float counter = 2.0f;
		// Adds a two-second wait after the loading logo appears, before the scene load starts.
		while (counter >= 0.0f) {
			counter -= Time.deltaTime;
			yield return null;
		}
		
		//ゲームに渡す値をセットしてゲームを読み込む
		Session.chartCursor = diffSelected;
		// Saves diffSelected as the chart, so the retry plays the same chart shown on this screen.
		PlayerPrefs.SetInt ("chart", Session.chartCursor);
		PlayerPrefs.Save ();
		
		SceneManager.LoadSceneAsync ("Game");
	}

	//スクリーンショットをとる
	private IEnumerator CaptureScreenshot(){
		yield return null;
		DateTime time = DateTime.Now;
		// Six fractional-second digits make each capture's file name distinct.
		string timestamp = time.ToString ("yyyyMMddHHmmssffffff");
		Application.CaptureScreenshot (timestamp + ".png");
		DialogController dialog;
		if (Application.platform == RuntimePlatform.Android) {
			// On Android, polls up to 10 seconds for the file to appear under persistentDataPath.
			float timer = 10.0f;
			while (!File.Exists (Application.persistentDataPath + "/" + timestamp + ".png") && timer > 0) {
				timer -= Time.deltaTime;
				yield return null;
			}
			// Reports failure if the file never appeared or the wait ran out.
			if (!File.Exists (Application.persistentDataPath + "/" + timestamp + ".png") || timer < 0) {
				GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				dialog = dialogObj.GetComponent<DialogController> ();
				dialog.Setup (DataManager.LocaleString("result"),DataManager.LocaleString("screenshotnotcaptured").Replace("{filename}", timestamp), 0, this);
			} else {
				try {
					//ディレクトリ名を決める
					string targetDir = string.Empty;
					// Asks Android for the external storage root when it is mounted; otherwise
					// targetDir stays empty and becomes "/Screenshots/".
					AndroidJavaClass Environment = new AndroidJavaClass("android.os.Environment");
					if (Environment.CallStatic<string>("getExternalStorageState") == Environment.GetStatic<string>("MEDIA_MOUNTED")) {
						AndroidJavaObject file = Environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
						targetDir = file.Call<string>("getAbsolutePath");
					}
					targetDir += "/Screenshots/";
					//ディレクトリを作る
					if(!Directory.Exists(targetDir)){
						Directory.CreateDirectory(targetDir);
					}
					//ファイルを移す
					File.Move (Application.persistentDataPath + "/" + timestamp + ".png", targetDir + timestamp + ".png");
					GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					dialog = dialogObj.GetComponent<DialogController> ();
					dialog.Setup (DataManager.LocaleString("result"),DataManager.LocaleString("screenshotcaptured").Replace("{filename}", timestamp), 0, this);
				} catch (Exception e) {
					Debug.LogWarning(e.StackTrace);
					GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					dialog = dialogObj.GetComponent<DialogController> ();
					dialog.Setup (DataManager.LocaleString("result"),DataManager.LocaleString("screenshotnotcaptured").Replace("{filename}", timestamp), 0, this);
				}
			}
		} else {
			// Other platforms report success straight away, without checking for the file.
			GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			dialog = dialogObj.GetComponent<DialogController> ();
			dialog.Setup (DataManager.LocaleString("result"),DataManager.LocaleString("screenshotcaptured").Replace("{filename}", timestamp), 0, this);
		}
	}

	//Facebookにシェアする
	private IEnumerator ShareToFB(string msg){
		yield return null;
		FBUnityAdapter.FBPost (msg);
		// shareStatus 0 means still waiting; 1 leads to the error dialog, and any other value is
		// treated as success.
		while (FBUnityAdapter.shareStatus == 0) {
			yield return null;
		}
		if (FBUnityAdapter.shareStatus == 1) {
			GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			DialogController dialog = dialogObj.GetComponent<DialogController> ();
			dialog.Setup (DataManager.LocaleString("sharetofb"),DataManager.LocaleString("shareerror"), 0, this);
		} else {
			// A successful share unlocks every still-locked song in the "sharetofb" pack and saves
			// its _unlocked key.
			unlockData = new List<string[]>();
			for(int i = 0; i < DataManager.numSongs; i ++){
				if(DataManager.songData[i].pack == "sharetofb" && PlayerPrefs.GetInt(DataManager.songData[i].songID + "_unlocked", 0) == 0){
					DataManager.songData[i].unlocked = true;
					DataManager.songData[i].chartsUnlocked = 3;
					unlockData.Add(new string[3] {"SONG", DataManager.songData[i].songID, DataManager.songData[i].songName});
					PlayerPrefs.SetInt(DataManager.songData[i].songID + "_unlocked", 1);
				}
			}
			if(unlockData.Count > 0){
				unlockPanel = Instantiate (unlockPanelPrefab);
				unlockPanel.GetComponent<UnlockPanelController>().parentWindow = gameObject.GetComponent<ResultMainScript>();
				while (unlockPanel != null) {
					yield return null;
				}
			}
			// The success dialog appears after the unlock panel, if one was shown, has closed.
			GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			DialogController dialog = dialogObj.GetComponent<DialogController> ();
			dialog.Setup (DataManager.LocaleString("sharetofb"),DataManager.LocaleString("sharesuccess"), 0, this);
		}
	}
}
