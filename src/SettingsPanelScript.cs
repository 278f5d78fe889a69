/*
 * Handles touch input for the settings panel. It hit-tests taps against the note-speed and
 * tap-sound sliders, the brightness buttons, three game-mode rows and a latency dial, and writes
 * each change to Session and PlayerPrefs. settingStatus is the state machine: a touch down in
 * state 0 picks a control, TouchHeld drags it, and TouchUp commits it. Latency state stays active
 * after release, so a second tap on the dial within 0.2 s starts StartCalibration. EndSettings
 * plays the closing animation and returns input to parentInterface once control.run is set again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SettingsPanelScript : InteractableInterface {

	public SongsInterfaceScript parentInterface;
	public SettingsPanelController control;

	public Text noteSpeedLabel;
	public Text gameModeLabel;
	public Text tapSoundLabel;
	public Text brightnessLabel;
	public Text latencyLabel;
	public Text latencyHint;

	public Text latency;
	public SlideBarController sideSpeed;
	public SlideBarController centerSpeed;
	public SlideBarController tapSound;
	public BrightnessPreviewController brightness;
	public GameObject gameModeCursor;
	public GameObject latencyKnob;

	public ButtonHighlightAnimation btnHighlight;
	public Sprite upHighlight;
	public Sprite downHighlight;

	/* 0 - Normal, 1 - Side Speed Dragging, 2 - Center Speed Dragging, 3 - Tap Sound Dragging, 4 - Latency Dragging, 5 - Calibration */
	private int settingStatus;
	/// <summary>
	/// Touch position and slider value captured when a drag starts; drags are applied relative to
	/// them.
	/// </summary>
	private Vector3 startPos;
	private float startValue;
	/// <summary>
	/// Dial angle of the previous frame, in degrees clockwise from straight up; totalAngle sums the
	/// rotation since the dial was grabbed.
	/// </summary>
	private float startAngle;
	/// <summary>
	/// Time the latency dial was grabbed; a second tap must follow within 0.2 s to start
	/// calibration.
	/// </summary>
	private float startTime;
	private float totalAngle;
	/// <summary>
	/// Latency when the dial was grabbed; the dial value is recomputed from it and totalAngle each
	/// frame.
	/// </summary>
	private int originalLatency;
	private int oldCValue, oldSValue, oldTValue, oldLValue; // Used for slider SFX

	public AudioSource calibrationAudio;
	/// <summary>
	/// Seconds into the calibration track; calibrationPhase is the beat window the timer falls in,
	/// and taps are recorded only when it is 0 to 7.
	/// </summary>
	private float calibrationTimer;
	private int oldCalibrationTimer;
	private int calibrationPhase;
	/// <summary>
	/// Tap time in seconds for each of the eight beat windows; zero marks a window with no tap.
	/// </summary>
	private float[] calibrationTime = new float[8];

	public AudioClip buttonSfx;
	public AudioClip backSfx;
	public AudioClip slideSfx;
	public AudioClip btn2Sfx;

	private Vector3[] gameModeCursorPos = new Vector3[3];

	// Use this for initialization
	void Start () {
		interactable = false;
		noteSpeedLabel.text = DataManager.LocaleString ("setnotespeed");
		gameModeLabel.text = DataManager.LocaleString ("setgamemode");
		tapSoundLabel.text = DataManager.LocaleString ("settapsound");
		brightnessLabel.text = DataManager.LocaleString ("setbrightness");
		latencyLabel.text = DataManager.LocaleString ("setlatency");
		latencyHint.text = DataManager.LocaleString ("setlatencyhint");

		// Speeds are stored as hundredths: 350 formats as a 3 followed by a smaller 50, and maps
		// to the slider position (350 - 100) / 500 = 0.5.
		string sideNote = Session.sideSpeed.ToString ("000");
		sideSpeed.UpdateValue((Session.sideSpeed-100)/500.0f, sideNote.Substring (0, sideNote.Length - 2) + ".<size=20>" + sideNote.Substring (sideNote.Length - 2) + "</size>");
		string centerNote = Session.centerSpeed.ToString ("000");
		// Center speed spans 100 to 300, so it is divided by 200 instead of 500.
		centerSpeed.UpdateValue((Session.centerSpeed-100)/200.0f, centerNote.Substring (0, centerNote.Length - 2) + ".<size=20>" + centerNote.Substring (centerNote.Length - 2) + "</size>");
		tapSound.UpdateValue(Session.tapSound/100.0f, Session.tapSound.ToString () + "%");
		brightness.UpdateValue (Session.brightness);
		// Cursor rows for game modes 0, 1 and 2 sit 20 units apart; Session.gameMode must be 0 to
		// 2 to index them.
		for (int i = 0; i < 3; i++) {
			gameModeCursorPos [i] = new Vector3 (-140, -75 - 20 * i);
		}
		gameModeCursor.transform.localPosition = gameModeCursorPos [Session.gameMode];
		latency.text = (Session.latency > 0 ? "+" : string.Empty) + Session.latency.ToString () + "ms";
		// The knob turns 0.27 degrees per millisecond, so the ±500 ms limit is ±135 degrees; the
		// dial drag uses the same ratio.
		latencyKnob.transform.localEulerAngles = new Vector3 (0, 0, Session.latency * -0.27f);
		settingStatus = 0;
		startTime = Time.time;

		// A negative phase keeps taps from being recorded until calibration reaches its first beat
		// window.
		calibrationPhase = -9999;
		calibrationAudio.Stop ();
	}
	
	// Update is called once per frame
	void Update () {
		if (interactable) {
			// Back only closes the panel when no drag or calibration is in progress.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				if (settingStatus == 0) {
					StartCoroutine (EndSettings ());
				}
			} else if (CrossPlatformInput.TouchDown (0)) {
				Vector3 touchPos = Camera.main.ScreenToWorldPoint (CrossPlatformInput.touches[0].position);
				// A new touch keeps latency state only if it comes within 0.2 s of grabbing the
				// dial and lands on the dial; otherwise the state resets to 0 and the touch is
				// handled as a fresh one below.
				if (settingStatus == 4) {
					if (Time.time - startTime >= 0.2f) {
						settingStatus = 0;
					} else {
						// The dial is a circle of radius 0.68 centered at (1.0, 1.1) in world
						// space.
						Vector2 vec = new Vector2 (touchPos.x - 1.0f, touchPos.y - 1.1f);
						if (vec.magnitude > 0.68f) {
							settingStatus = 0;
						}
					}
				}
				// In state 0, a touch outside this panel rectangle closes the settings.
				if (touchPos.x >= -2.0f && touchPos.x <= 4.0f && touchPos.y >= -0.5f && touchPos.y <= 2.4f) {
					if (settingStatus == 0) {
						/* Check which part the player is touching */
						if (touchPos.y >= 1.53f && touchPos.y <= 1.77f &&
							CrossPlatformInput.CompareLine (touchPos.x, touchPos.y, -1.24f + (sideSpeed.saveValue - 0.5f) * 1.5f, 1.53f, -1.12f + (sideSpeed.saveValue - 0.5f) * 1.5f, 1.77f) <= 0 &&
							CrossPlatformInput.CompareLine (touchPos.x, touchPos.y, -0.88f + (sideSpeed.saveValue - 0.5f) * 1.5f, 1.53f, -0.76f + (sideSpeed.saveValue - 0.5f) * 1.5f, 1.77f) >= 0) {
							// The touch fell on the side-speed handle, a slanted strip whose edges
							// shift 1.5 units across the slider's range; later drags are measured
							// from this start.
							settingStatus = 1;
							startValue = sideSpeed.saveValue;
							oldSValue = Session.sideSpeed;
							startPos = touchPos;
						} else if (touchPos.y >= 1.03f && touchPos.y <= 1.27f &&
						         CrossPlatformInput.CompareLine (touchPos.x, touchPos.y, -1.24f + (centerSpeed.saveValue - 0.5f) * 1.5f, 1.03f, -1.12f + (centerSpeed.saveValue - 0.5f) * 1.5f, 1.27f) <= 0 &&
						         CrossPlatformInput.CompareLine (touchPos.x, touchPos.y, -0.88f + (centerSpeed.saveValue - 0.5f) * 1.5f, 1.03f, -0.76f + (centerSpeed.saveValue - 0.5f) * 1.5f, 1.27f) >= 0) {
							// Same handle test on the center-speed slider, which sits 0.5 units
							// lower.
							settingStatus = 2;
							startValue = centerSpeed.saveValue;
							oldCValue = Session.centerSpeed;
							startPos = touchPos;
						} else if (touchPos.y >= -0.12f && touchPos.y <= 0.12f &&
						         CrossPlatformInput.CompareLine (touchPos.x, touchPos.y, 2.76f + (tapSound.saveValue - 0.5f) * 1.5f, -0.12f, 2.88f + (tapSound.saveValue - 0.5f) * 1.5f, 0.12f) <= 0 &&
						         CrossPlatformInput.CompareLine (touchPos.x, touchPos.y, 3.12f + (tapSound.saveValue - 0.5f) * 1.5f, -0.12f, 3.24f + (tapSound.saveValue - 0.5f) * 1.5f, 0.12f) >= 0) {
							// Tap-sound handle, at the panel's right side, with the same 1.5-unit
							// travel.
							settingStatus = 3;
							startValue = tapSound.saveValue;
							oldTValue = Session.tapSound;
							startPos = touchPos;
						} else if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, 3.6f, 1.55f,3.8f,1.83f)) {
							// Brightness moves in steps of 10 within 0 to 200 and is saved at
							// once.
							btnHighlight.StartAnimation (upHighlight, 0.25f);
							GetComponent<AudioSource> ().PlayOneShot (buttonSfx);
							Session.brightness += 10;
							if (Session.brightness > 200) {
								Session.brightness = 200;
							}
							brightness.UpdateValue (Session.brightness);
							PlayerPrefs.SetInt ("brightness", Session.brightness);
							PlayerPrefs.Save ();
						} else if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, 3.6f, 0.87f,3.8f,1.15f)) {
							btnHighlight.StartAnimation (downHighlight, 0.25f);
							GetComponent<AudioSource> ().PlayOneShot (buttonSfx);
							Session.brightness -= 10;
							if (Session.brightness < 0) {
								Session.brightness = 0;
							}
							brightness.UpdateValue (Session.brightness);
							PlayerPrefs.SetInt ("brightness", Session.brightness);
							PlayerPrefs.Save ();
						} else if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, -1.8f, 0.28f, -0.2f, 0.12f)) {
							// Each game-mode row saves its index immediately and moves the cursor
							// to it.
							GetComponent<AudioSource> ().PlayOneShot (buttonSfx);
							Session.gameMode = 0;
							gameModeCursor.transform.localPosition = gameModeCursorPos [0];
							PlayerPrefs.SetInt ("gamemode", 0);
							PlayerPrefs.Save ();
						} else if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, -1.8f, 0.08f, -0.2f, -0.08f)) {
							GetComponent<AudioSource> ().PlayOneShot (buttonSfx);
							Session.gameMode = 1;
							gameModeCursor.transform.localPosition = gameModeCursorPos [1];
							PlayerPrefs.SetInt ("gamemode", 1);
							PlayerPrefs.Save ();
						} else if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, -1.8f, -0.12f, -0.2f, -0.28f)) {
							GetComponent<AudioSource> ().PlayOneShot (buttonSfx);
							Session.gameMode = 2;
							gameModeCursor.transform.localPosition = gameModeCursorPos [2];
							PlayerPrefs.SetInt ("gamemode", 2);
							PlayerPrefs.Save ();
						} else if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, 0.32f, 0.42f, 1.68f, 1.78f)) {
							// The dial's bounding box matched; the radius check decides whether
							// the dial itself was grabbed.
							Vector2 vec = new Vector2 (touchPos.x - 1.0f, touchPos.y - 1.1f);
							if (vec.magnitude <= 0.68f) {
								startTime = Time.time;
								// Turns atan2's counterclockwise-from-right angle into degrees
								// clockwise from up, within 0 to 360: a touch right of center
								// gives 90 and a touch above it gives 0.
								startAngle = -(Mathf.Atan2 (vec.y, vec.x) * (180.0f / Mathf.PI) - 90.0f);
								if (startAngle < 0) {
									startAngle += 360;
								}
								totalAngle = 0;
								originalLatency = Session.latency;
								oldLValue = Session.latency;
								// Latency state outlives the touch, which makes the quick second
								// tap that starts calibration possible.
								settingStatus = 4;
							}
						}
					} else if(settingStatus == 4) {
						if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, 0.32f, 0.42f, 1.68f, 1.78f)) {
							Vector2 vec = new Vector2 (touchPos.x - 1.0f, touchPos.y - 1.1f);
							if (vec.magnitude <= 0.68f) {
								// A second tap inside the dial within 0.2 s runs calibration.
								StartCoroutine (StartCalibration ());
							} else {
								settingStatus = 0;
							}
						} else {
							settingStatus = 0;
						}
					} else if (settingStatus == 5) {
						if (CrossPlatformInput.Within2D (touchPos.x, touchPos.y, 0.32f, 0.42f, 1.68f, 1.78f)) {
							Vector2 vec = new Vector2 (touchPos.x - 1.0f, touchPos.y - 1.1f);
							if (vec.magnitude <= 0.68f) {
								/* Touch on circle */
								if (calibrationPhase >= 0 && calibrationPhase < 8) {
									// Stores the current track time in the active beat window; a
									// later tap in the same window replaces it.
									calibrationTime [calibrationPhase] = calibrationTimer;
								}
							}
						}
					}
				} else {
					if (settingStatus == 0) {
						StartCoroutine (EndSettings ());
					}
				}
			} 
			if (CrossPlatformInput.TouchHeld (0)) {
				Vector3 touchPos = Camera.main.ScreenToWorldPoint (CrossPlatformInput.touches[0].position);
				if (settingStatus == 1) {
					// Dividing by 1.5, the handle's travel, keeps the handle under the finger; the
					// value is then clamped to 0..1.
					float value = startValue + (touchPos.x - startPos.x) / 1.5f;
					if (value < 0.0f) {
						value = 0.0f;
					} else if (value > 1.0f) {
						value = 1.0f;
					}
					// Quantizes to steps of 5 between 100 and 600: a value of 0.5 gives 100 + 50 *
					// 5 = 350.
					int NoteValue = 100 + Mathf.RoundToInt (value * 100) * 5;
					// The slide sound plays only when the quantized value changes, not on every
					// frame of motion.
					if (oldSValue != NoteValue) {
						oldSValue = NoteValue;
						GetComponent<AudioSource> ().PlayOneShot (slideSfx);
					}
					string NoteString = NoteValue.ToString ("000");
					// While held, only the slider shows the new speed; Session is written on
					// release.
					sideSpeed.UpdateValue (value, NoteString.Substring (0, NoteString.Length - 2) + ".<size=20>" + NoteString.Substring (NoteString.Length - 2) + "</size>");
				} else if (settingStatus == 2) {
					float value = startValue + (touchPos.x - startPos.x) / 1.5f;
					if (value < 0.0f) {
						value = 0.0f;
					} else if (value > 1.0f) {
						value = 1.0f;
					}
					// Center speed uses 40 steps of 5, covering 100 to 300.
					int NoteValue = 100 + Mathf.RoundToInt (value * 40) * 5;
					if (oldCValue != NoteValue) {
						oldCValue = NoteValue;
						GetComponent<AudioSource> ().PlayOneShot (slideSfx);
					}
					string NoteString = NoteValue.ToString ("000");
					centerSpeed.UpdateValue (value, NoteString.Substring (0, NoteString.Length - 2) + ".<size=20>" + NoteString.Substring (NoteString.Length - 2) + "</size>");
				} else if (settingStatus == 3) {
					float value = startValue + (touchPos.x - startPos.x) / 1.5f;
					if (value < 0.0f) {
						value = 0.0f;
					} else if (value > 1.0f) {
						value = 1.0f;
					}
					// Tap sound snaps to 0..100 in steps of 5.
					int TapValue = Mathf.RoundToInt (value * 20) * 5;
					if (oldTValue != TapValue) {
						oldTValue = TapValue;
						GetComponent<AudioSource> ().PlayOneShot (slideSfx);
					}
					tapSound.UpdateValue (value, TapValue.ToString () + "%");
				} else if (settingStatus == 4) {
					Vector2 vec = new Vector2 (touchPos.x - 1.0f, touchPos.y - 1.1f);
					float currentAngle = -(Mathf.Atan2 (vec.y, vec.x) * (180.0f / Mathf.PI) - 90.0f);
					if (currentAngle < 0) {
						currentAngle += 360;
					}
					// Unwraps the step across the 0/360 seam: going from 350 to 10 gives a beta of
					// -340, which becomes +20.
					float beta = currentAngle - startAngle;
					if (beta >= -180 && beta < 180) {
						totalAngle += beta;
					} else if (beta < -180) {
						totalAngle += 360 + beta;
					} else if (beta > 180) {
						totalAngle += beta - 360;
					}
					// Every 1.35 degrees of turn is 5 ms, matching the knob's 0.27 degrees per ms;
					// the result is clamped to ±500.
					int lat = originalLatency + Mathf.RoundToInt(totalAngle / 1.35f) * 5;
					if (lat < -500) {
						lat = -500;
					} else if (lat > 500) {
						lat = 500;
					}
					if (oldLValue != lat) {
						oldLValue = lat;
						GetComponent<AudioSource> ().PlayOneShot (slideSfx);
					}
					Session.latency = lat;
					// Measuring from last frame's angle keeps beta a small per-frame step, so
					// unwrapping stays correct over several turns.
					startAngle = currentAngle;
					latency.text = (Session.latency > 0 ? "+" : string.Empty) + Session.latency.ToString () + "ms";
					latencyKnob.transform.localEulerAngles = new Vector3 (0, 0, Session.latency * -0.27f);
				}
			}
			if (CrossPlatformInput.TouchUp (0)) {
				if (settingStatus == 1) {
					// Release commits the quantized value from the slider's saveValue and returns
					// to state 0.
					int NoteValue = 100 + Mathf.RoundToInt (sideSpeed.saveValue * 100) * 5;
					Session.sideSpeed = NoteValue;
					PlayerPrefs.SetInt ("sidespeed", NoteValue);
					PlayerPrefs.Save ();
					settingStatus = 0;
				} else if (settingStatus == 2) {
					int NoteValue = 100 + Mathf.RoundToInt (centerSpeed.saveValue * 40) * 5;
					Session.centerSpeed = NoteValue;
					PlayerPrefs.SetInt ("centerspeed", NoteValue);
					PlayerPrefs.Save ();
					settingStatus = 0;
				} else if (settingStatus == 3) {
					int TapValue = Mathf.RoundToInt (tapSound.saveValue * 20) * 5;
					Session.tapSound = TapValue;
					PlayerPrefs.SetInt ("tapsound", TapValue);
					PlayerPrefs.Save ();
					settingStatus = 0;
				} else if (settingStatus == 4) {
					// Latency is saved on release, but the state stays 4 so a second tap can still
					// start calibration.
					PlayerPrefs.SetInt ("latency", Session.latency);
					PlayerPrefs.Save ();
				}
			}
		}
	}

	/// <summary>
	/// Plays the closing clip, blocks this panel's input, and waits until control.run goes true
	/// before enabling the parent interface.
	/// </summary>
	IEnumerator EndSettings () {
		GetComponent<AudioSource> ().PlayOneShot (backSfx);
		interactable = false;
		control.StartState (2);
		while (!control.run) { yield return null; }
		parentInterface.interactable = true;
	}

	/// <summary>
	/// Pauses the song preview, plays calibrationAudio and records one tap per beat window, then
	/// sets latency from the mean offset if enough windows were tapped.
	/// </summary>
	IEnumerator StartCalibration () {
		GetComponent<AudioSource> ().PlayOneShot (btn2Sfx);
		settingStatus = 5;
		parentInterface.preview.Pause ();
		latencyHint.text = DataManager.LocaleString ("calibrate");
		latency.text = DataManager.LocaleString ("calibratetap");
		for (int i = 0; i < 8; i++) {
			calibrationTime [i] = 0;
		}
		calibrationPhase = -9999;
		calibrationTimer = -1;
		oldCalibrationTimer = -1;
		yield return null;
		calibrationAudio.Play();
		while (calibrationAudio.isPlaying) {
			calibrationTimer += Time.deltaTime;
			// timeSamples * 10 / 441 is the playback position in milliseconds for a 44.1 kHz clip;
			// the timer snaps to it when the sample position advances and runs on deltaTime in
			// between.
			if (oldCalibrationTimer != calibrationAudio.timeSamples*10/441) {
				oldCalibrationTimer = calibrationAudio.timeSamples*10/441;
				calibrationTimer = oldCalibrationTimer / 1000.0f;
				// Window i spans 4.53 + i to 5.53 + i seconds, centered on the expected beat at
				// 5.03 + i; before 4.53 the phase is negative.
				calibrationPhase = Mathf.FloorToInt (calibrationTimer - 4.53f);
			}
			yield return null;
		}
		float total = 0;
		float validPoints = 0;
		for (int i = 0; i < 8; i++) {
			if (calibrationTime [i] != 0) {
				validPoints++;
				// Each tapped window adds its offset from the beat, which is positive when the tap
				// came late.
				total += calibrationTime [i] - (5.03f + i);
			}
		}
		// At least five of the eight windows need taps; otherwise latency is left unchanged.
		if (validPoints >= 5) {
			// Mean offset in seconds times 200, rounded, then times 5 gives milliseconds in steps
			// of 5: 0.062 s gives 12 * 5 = 60 ms.
			Session.latency = Mathf.RoundToInt(total/validPoints * 200) * 5;
			if (Session.latency < -500) {
				Session.latency = -500;
			} else if (Session.latency > 500) {
				Session.latency = 500;
			}
			PlayerPrefs.SetInt ("latency", Session.latency);
			PlayerPrefs.Save ();
		}
		// Restores the normal hint, display and knob, resumes the preview and returns to state 0.
		latencyHint.text = DataManager.LocaleString ("setlatencyhint");
		latency.text = (Session.latency > 0 ? "+" : string.Empty) + Session.latency.ToString () + "ms";
		latencyKnob.transform.localEulerAngles = new Vector3 (0, 0, Session.latency * -0.27f);
		parentInterface.preview.UnPause ();
		settingStatus = 0;
	}
}
