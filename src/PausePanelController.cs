/*
 * Runs the pause menu and reports the player's choice by writing GameMainScript.gameStatus. The
 * opening clip's AnimationEnd1 turns input on and sets 3. Resume sets 4 and plays the closing
 * clip, whose AnimationEnd2 sets 5 and destroys the panel. Restart sets 8 and quit sets 9. Restart
 * is refused with a dialog when the song or chart still has a lock in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PausePanelController : InteractableInterface {

	public Text titleText;
	public GameObject dialogPrefab;
	public AudioClip resumeSfx, restartSfx, quitSfx;
	public SpriteRenderer resume, restart, quit;
	public Sprite resumeSpr, restartSpr, quitSpr;

	// Use this for initialization
	void Start () {
		titleText.text = DataManager.LocaleString ("pause");
		interactable = false;
	}

	/// <summary>
	/// Animation event at the end of the opening clip. AnimationEnd2 is the closing clip's event.
	/// </summary>
	void AnimationEnd1() {
		interactable = true;
		GameMainScript.gameStatus = 3;
		GetComponent<Animator> ().speed = 0f;
	}

	void AnimationEnd2() {
		GameMainScript.gameStatus = 5;
		Destroy (gameObject);
	}

	// Update is called once per frame
	void Update () {
		if (interactable) {
			// Escape does the same as tapping resume.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				GetComponent<AudioSource> ().PlayOneShot (resumeSfx);
				interactable = false;
				StartCoroutine (ChangeHighlight (resume, resumeSpr, 0.25f));
				GameMainScript.gameStatus = 4;
				GetComponent<Animator> ().Play ("PauseUIAnimation2", -1, 0f);
				GetComponent<Animator> ().speed = 1f;
			} else if (CrossPlatformInput.TouchDown (0)) {
				Vector3 c = Camera.main.ScreenToWorldPoint (CrossPlatformInput.touches [0].position);

				// Each of the three buttons is hit-tested against its own world-space box through
				// CrossPlatformInput.Within2D.
				if (CrossPlatformInput.Within2D (c.x, c.y, -2.1f, -0.5f, -1.1f, 0.5f)) {
					GetComponent<AudioSource> ().PlayOneShot (resumeSfx);
					interactable = false;
					StartCoroutine (ChangeHighlight (resume, resumeSpr, 0.25f));
					GameMainScript.gameStatus = 4;
					GetComponent<Animator> ().Play ("PauseUIAnimation2", -1, 0f);
					GetComponent<Animator> ().speed = 1f;
				} else if (CrossPlatformInput.Within2D (c.x, c.y, -0.5f, -0.5f, 0.5f, 0.5f)) {
					StartCoroutine (ChangeHighlight (restart, restartSpr, 0.25f));
					// Limits the chart cursor to the highest unlocked chart. A cursor of 3 with 2
					// charts unlocked gives 1.
					int tempC = Mathf.Min (Session.chartCursor, DataManager.ShowDataAt (Session.selected).chartsUnlocked - 1);
					// Refused when the song's "_unlocked" pref is 0 outside the default pack, or
					// the chart is 3 and "_ecsunlocked" is 0. interactable stays true and the
					// dialog gets this panel.
					if ((PlayerPrefs.GetInt (Session.songIDCursor + "_unlocked", 0) == 0
					     && DataManager.ShowDataAt (Session.selected).pack != "default")
					    || (tempC == 3 && PlayerPrefs.GetInt (Session.songIDCursor + "_ecsunlocked", 0) == 0)) {
						GetComponent<AudioSource> ().PlayOneShot (resumeSfx);
						GameObject dialogObj = (GameObject)Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity);
						DialogController dialog = dialogObj.GetComponent<DialogController> ();
						dialog.Setup (DataManager.LocaleString ("pause"), DataManager.LocaleString ("noretryforchallenge"), 0, this);
					} else {
						GetComponent<AudioSource> ().PlayOneShot (restartSfx);
						interactable = false;
						// The panel is not destroyed here. Acting on status 8 is left to the code
						// that reads gameStatus.
						GameMainScript.gameStatus = 8;
					}
				} else if (CrossPlatformInput.Within2D (c.x, c.y, 1.1f, -0.5f, 2.1f, 0.5f)) {
					// Input is turned off first so later taps are ignored while quitting.
					interactable = false;
					StartCoroutine (ChangeHighlight (quit, quitSpr, 0.25f));
					GetComponent<AudioSource> ().PlayOneShot (quitSfx);
					int tempC = Mathf.Min (Session.chartCursor, DataManager.ShowDataAt (Session.selected).chartsUnlocked - 1);
					// Same lock test as restart, but here it only clears the temporary unlocks
					// before quitting.
					if ((PlayerPrefs.GetInt (Session.songIDCursor + "_unlocked", 0) == 0
					     && DataManager.ShowDataAt (Session.selected).pack != "default")
					    || (tempC == 3 && PlayerPrefs.GetInt (Session.songIDCursor + "_ecsunlocked", 0) == 0)) {
						DataManager.ResetTempUnlocks ();
					}

					GameMainScript.gameStatus = 9;
				}
			}
		}
	}

	/// <summary>
	/// Swaps in the highlight sprite for time seconds, counted with Time.deltaTime, then puts back
	/// the sprite that was there before.
	/// </summary>
	IEnumerator ChangeHighlight(SpriteRenderer btn, Sprite spr, float time = 0.25f) {
		Sprite oSpr = btn.sprite;
		btn.sprite = spr;
		float counter = time;
		while (counter > 0) {
			counter -= Time.deltaTime;
			yield return null;
		}
		btn.sprite = oSpr;
	}
}
