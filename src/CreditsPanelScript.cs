using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets the player drag the credits text up and down, and closes the panel on Escape or on a tap
/// outside the text area. Closing plays the controller's exit clip and returns input to the parent
/// only after the controller reports run again.
/// </summary>
public class CreditsPanelScript : InteractableInterface {

	public ModeMainScript parentInterface;
	public CreditsPanelController control;
	public Text contents;
	/// <summary>
	/// cursor is the current scroll offset in text units. originalCursor is the offset when the
	/// current drag began.
	/// </summary>
	private float cursor, originalCursor;
	private Vector3 startPoint;
	private bool isScrollingCredits;
	public AudioClip sfx;

	// Use this for initialization
	void Start () {
		interactable = false;
		cursor = 0;
		originalCursor = cursor;
		contents.rectTransform.localPosition = Vector3.zero;
		isScrollingCredits = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (interactable) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				StartCoroutine(EndCredits());
			} else if (CrossPlatformInput.TouchDown(0)) {
				Vector3 tempVector = Camera.main.ScreenToWorldPoint (CrossPlatformInput.touches[0].position);
				// A touch inside this world-space box starts a drag, and a touch anywhere else
				// closes the credits.
				if (tempVector.x >= -4 && tempVector.x <= 1.78
				    && tempVector.y >= -2.4 && tempVector.y <= 1.2) {
					isScrollingCredits = true;
					startPoint = tempVector;
				} else {
					StartCoroutine(EndCredits());
				}
			}

			if (CrossPlatformInput.TouchHeld (0)) {
				Vector3 tempVector = Camera.main.ScreenToWorldPoint (CrossPlatformInput.touches [0].position);
				if (isScrollingCredits) {
					// One world unit of drag moves the text 100 units, so a 0.5 drag adds 50. With
					// a text height of 1000 the cursor is held between 0 and 660.
					cursor = originalCursor + (tempVector.y - startPoint.y) * 100;
					if (cursor < 0)
						cursor = 0;
					else if (cursor > contents.rectTransform.sizeDelta.y - 340)
						cursor = contents.rectTransform.sizeDelta.y - 340;
				}
			}

			// The drag offset is committed on release, so the next drag continues from where this
			// one stopped.
			if (CrossPlatformInput.TouchUp (0)) {
				if (isScrollingCredits) {
					originalCursor = cursor;
					isScrollingCredits = false;
				}
			}
		}

		// Runs even when not interactable, so the text stays placed during the clips. With cursor
		// 0 and height 1000 the text sits at y = 170 - 500 = -330.
		contents.rectTransform.localPosition = new Vector3 (0, cursor + 170 - contents.rectTransform.sizeDelta.y / 2);
	}

	/// <summary>
	/// interactable is cleared at once so input in the frames that follow can't start a second
	/// close. The coroutine then yields each frame until AnimationEnd sets run, and only then
	/// re-enables the parent.
	/// </summary>
	IEnumerator EndCredits() {
		GetComponent<AudioSource>().PlayOneShot(sfx);
		interactable = false;
		control.StartState (2);
		while (!control.run)
			yield return null;
		parentInterface.interactable = true;
	}
}
