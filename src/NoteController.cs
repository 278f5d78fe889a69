/*
 * Places and fades one note on every frame relative to its knob, using GameMainScript.trackTime.
 * Type 1 notes sit on the knob centre and grow in scale as their time nears. Other types slide
 * along their angle toward a distance of 0.912 from the knob. UpdateNote assigns a note and resets
 * its sprites. Update animates only while shouldRender is set, gameStatus is 1 and a note exists,
 * with status 0 for an approaching note and status 1 for a note being held. ForceUpdatePosition
 * sets the same position without touching colours.
 */
using UnityEngine;

public class NoteController : MonoBehaviour {

	public GameMainScript.Note note;
	public bool shouldRender = false;
	public int noteNumber = -1;

	/// <summary>
	/// Direction of travel cached by UpdateNote. It is set only for notes whose type is not 1.
	/// </summary>
	float sinAngle, cosAngle;

	bool hintSectorSet = false;
	SpriteRenderer hintSector;

	Vector3 knobPos;

	public Color presetColor;

	public void ForceUpdatePosition() {
		knobPos = GameMainScript.knobPos[note.knob];
		if (note.type == 1) {
			float scale = 0f;
			if (GameMainScript.trackTime >= note.startTime) {
				// With a centerSpeed of 200 the note appears 500 ms early at scale 0.5. At 250 ms
				// before it is 1 - 0.5*250*200/100000 = 0.75, it reaches 1 at startTime, and then
				// it grows by 1/800 per ms.
				scale = 1f + (GameMainScript.trackTime - note.startTime) / 800f;
			} else if (GameMainScript.trackTime >= note.startTime - 100000 / Session.centerSpeed) {
				scale = 1f - 0.5f * (note.startTime - GameMainScript.trackTime) * Session.centerSpeed / 100000f;
			}
			gameObject.transform.localScale = new Vector3(scale, scale, 1f);
			gameObject.transform.localPosition = knobPos;
		} else {
			float distance = 0f;
			if (GameMainScript.trackTime >= note.startTime) {
				// The note is 0.912 out at startTime and farther out beforehand by
				// sideSpeed/100000 per ms. Afterwards it moves inward 0.001 per ms. Outside the
				// 1000 ms window the distance stays 0.
				distance = 0.912f - (GameMainScript.trackTime - note.startTime) * 0.001f;
			} else if (GameMainScript.trackTime >= note.startTime - 1000) {
				distance = 0.912f + (note.startTime - GameMainScript.trackTime) * Session.sideSpeed / 100000f;
			}
			gameObject.transform.localPosition = new Vector3(distance * cosAngle, distance * sinAngle) + knobPos;
		}
	}

	public void UpdateNote (int sentNumber, GameMainScript.Note sentNote) {
		noteNumber = sentNumber;
		note = sentNote;

		SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();

		foreach (var spr in list) {
			// The low two bits keep each sprite's layer order inside the prefab, and the note
			// number fills the bits above. Order 2 on note 5 becomes 22, so higher-numbered notes
			// draw above lower ones.
			spr.sortingOrder = (spr.sortingOrder & 3) + (sentNumber << 2);
			// Every sprite starts fully transparent, and Update fades them in.
			spr.color = new Color (1f, 1f, 1f, 0f);
		}

		presetColor = Color.white;

		if (note.holdLength > 0) {
			if (note.type == 1) {
				gameObject.transform.Find("choldbase").localScale = Vector3.one;
			} else {
				// Uses the same units per ms as the approach distance, so the hold end lies where
				// the note's end time would be on the track.
				gameObject.transform.Find("holdbridge").localScale = new Vector3 (1f, note.holdLength * Session.sideSpeed / 100000f, 1f);
				gameObject.transform.Find("sholdend").localPosition = new Vector3 (0f, note.holdLength * Session.sideSpeed / 100000f);
			}
		}

		if (note.type != 1) {
			gameObject.transform.localEulerAngles = new Vector3 (0f, 0f, -note.angle);

			// Angles are clockwise from straight up, so 90 - angle gives the maths angle. Angle 0
			// points along (0,1) and angle 90 along (1,0).
			cosAngle = Mathf.Cos((90 - note.angle) * Mathf.PI / 180);
			sinAngle = Mathf.Sin((90 - note.angle) * Mathf.PI / 180);
		}

		// Makes the next Update fetch the hint sector sprite for the new note.
		hintSectorSet = false;
	}

	// Use this for initialization
	void Start () {
		presetColor = Color.white;
	}

	// Update is called once per frame
	void Update () {
		// knobPos is refreshed here each frame, and in ForceUpdatePosition.
		if (shouldRender && GameMainScript.gameStatus == 1 && note != null) {
			knobPos = GameMainScript.knobPos[note.knob];
			if (note.hintSector != null) {
				if (!hintSectorSet) {
					note.hintSector.transform.localEulerAngles = new Vector3 (0f, 0f, -note.angle);
					hintSector = note.hintSector.GetComponentInChildren<SpriteRenderer> ();
					hintSectorSet = true;
				}
				note.hintSector.transform.localPosition = knobPos;

				// From 500 to 200 ms before, the scale grows from 0.8 to 1 and blue drops from 1
				// to 0. At -350 that gives 0.9 and 0.5. The sector stays yellow until startTime,
				// then its alpha falls 0.75/400 per ms to 0 at 400 ms.
				int deltaT = GameMainScript.trackTime - note.startTime;

				if (deltaT >= -500 && deltaT < -200) {
					note.hintSector.transform.localScale = new Vector3 (0.8f + (500 + deltaT) * 0.2f / 300f, 0.8f + (500 + deltaT) * 0.2f / 300f, 1f);
					if (hintSectorSet)
						hintSector.color = new Color (1f, 1f, -(deltaT + 200) / 300f, 0.75f);
				} else if (deltaT >= -200 && deltaT < 0) {
					note.hintSector.transform.localScale = Vector3.one;
					if (hintSectorSet)
						hintSector.color = new Color (1f, 1f, 0f, 0.75f);
				} else if (deltaT >= 0 && deltaT < 400) {
					note.hintSector.transform.localScale = Vector3.one;
					if (hintSectorSet)
						hintSector.color = new Color (1f, 1f, 0f, 0.75f - deltaT * 0.001875f);
				} else {
					if (hintSectorSet)
						hintSector.color = Color.clear;
				}
			} else {
				hintSectorSet = false;
			}

			if (note.status == 1) {
				// White means no tint has been chosen yet. The tint is fixed from the head judge
				// on the first held frame, while judges below 2 leave it white and are checked
				// again next frame.
				if (presetColor == Color.white) {
					if (note.headJudge >= 4)
						presetColor = new Color(1f, 1f, 0.5f);
					else if (note.headJudge == 3)
						presetColor = new Color(0.5f, 1f, 1f);
					else if (note.headJudge == 2)
						presetColor = new Color(0.5f, 1f, 0.5f);
				}

				SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer> ();
				foreach (var spr in list) {
					// Only the bridge base takes the judge tint. Every other sprite is fully
					// opaque white.
					if (spr.name == "holdbridgebase")
						spr.color = presetColor;
					else
						spr.color = Color.white;
				}
				if (note.type == 1) {
					// Shrinks from 1 to 0 as the hold runs out. With holdLength 1000 and 250 ms
					// left the scale is 0.25.
					float scale = (float)(note.startTime + note.holdLength - GameMainScript.trackTime) / (float)note.holdLength;
					gameObject.transform.Find ("choldbase").localScale = new Vector3 (scale, scale, 1f);

					// The head uses note.holdTime instead of the current time, so it keeps the
					// scale it had at that time.
					if (note.holdTime >= note.startTime) {
						scale = 1f + (note.holdTime - note.startTime) / 800f;
					} else if (note.holdTime >= note.startTime - 100000 / Session.centerSpeed) {
						scale = 1f - 0.5f * (note.startTime - note.holdTime) * Session.centerSpeed / 100000f;
					} else {
						scale = 0f;
					}
					gameObject.transform.localScale = new Vector3(scale, scale, 1f);
					gameObject.transform.localPosition = knobPos;
				} else {
					float distance = 0f;
					// As above, the head's distance is frozen at note.holdTime.
					if (note.holdTime >= note.startTime) {
						distance = 0.912f - (note.holdTime - note.startTime) * 0.001f;
					} else {
						distance = 0.912f + (note.startTime - note.holdTime) * Session.sideSpeed / 100000f;
					}
					// The remaining hold time is converted to length, less how far the head sits
					// outside 0.912. With sideSpeed 100, the head at 0.912 and 500 ms left, the
					// length is 0.5.
					float length = (note.startTime + note.holdLength - GameMainScript.trackTime) * Session.sideSpeed / 100000f
						- (distance - 0.912f);
					gameObject.transform.Find ("holdbridge").localScale = new Vector3 (1f, length, 1f);
					gameObject.transform.Find ("sholdend").localPosition = new Vector3 (0f, length);
					gameObject.transform.localPosition = new Vector3(distance * cosAngle, distance * sinAngle) + knobPos;
				}
			} else if (note.status == 0) {
				if (note.type == 1) {
					float scale = 0f;
					if (GameMainScript.trackTime >= note.startTime) {
						// After startTime the note fades out over 400 ms, with alpha 0.5 at 200
						// ms.
						scale = 1f + (GameMainScript.trackTime - note.startTime) / 800f;

						SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();
						foreach (var spr in list) {
							spr.color = new Color (1f, 1f, 1f, 1f - (GameMainScript.trackTime - note.startTime) / 400f);
						}

					} else if (GameMainScript.trackTime >= note.startTime - 100000 / Session.centerSpeed) {
						scale = 1f - 0.5f * (note.startTime - GameMainScript.trackTime) * Session.centerSpeed / 100000f;

						SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();
						// The note is opaque for the last half of the approach window and fades in
						// over the first half. With centerSpeed 200 the alpha is 2 -
						// 2*400*200/100000 = 0.4 at 400 ms before, and 1 from 250 ms on.
						if (note.startTime - GameMainScript.trackTime < 50000 / Session.centerSpeed) {
							foreach (var spr in list) {
								spr.color = Color.white;
							}
						} else {
							foreach (var spr in list) {
								spr.color = new Color (1f, 1f, 1f, 2f - 2 * (note.startTime - GameMainScript.trackTime) * Session.centerSpeed / 100000f);
							}
						}
					} else {
						SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();
						foreach (var spr in list) {
							spr.color = new Color (1f, 1f, 1f, 0f);
						}
					}
					gameObject.transform.localScale = new Vector3(scale, scale, 1f);
					gameObject.transform.localPosition = knobPos;
				} else {
					float distance = 0f;
					if (GameMainScript.trackTime >= note.startTime) {
						distance = 0.912f - (GameMainScript.trackTime - note.startTime) * 0.001f;

						SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();
						foreach (var spr in list) {
							spr.color = new Color (1f, 1f, 1f, 1f - (GameMainScript.trackTime - note.startTime) / 400f);
						}
					} else if (GameMainScript.trackTime >= note.startTime - 500) {
						distance = 0.912f + (note.startTime - GameMainScript.trackTime) * Session.sideSpeed / 100000f;

						SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();
						foreach (var spr in list) {
							spr.color = Color.white;
						}
					} else if (GameMainScript.trackTime >= note.startTime - 1000) {
						distance = 0.912f + (note.startTime - GameMainScript.trackTime) * Session.sideSpeed / 100000f;

						SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();
						foreach (var spr in list) {
							spr.color = new Color (1f, 1f, 1f, 1f - (note.startTime - GameMainScript.trackTime - 500) / 500f);
						}
					} else {
						SpriteRenderer[] list = GetComponentsInChildren<SpriteRenderer>();
						foreach (var spr in list) {
							spr.color = new Color (1f, 1f, 1f, 0f);
						}
					}

					gameObject.transform.localPosition = new Vector3(distance * cosAngle, distance * sinAngle) + knobPos;
				}
			}
		}
	}
}
