/*
 * Shows the combo count and a judge label, then restarts a one-shot clip on the animator each time
 * a value arrives. UpdateValue starts the clip, and the clip's AnimationEnd event freezes it.
 * Update reads one-frame flags so that a play request made in the same frame as an AnimationEnd
 * still leaves the animator running.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboController : MonoBehaviour {

	public Text comboText, judgeText;
	private bool needStop, needPlay;

	private Vector3 noComboJudgePos = new Vector3(0f, -1f);
	private Vector3 comboJudgePos = new Vector3(0f, -18f);

	// Use this for initialization
	void Start () {
		GetComponent<Animator> ().speed = 0f;
		needStop = false;
		needPlay = false;
	}

	public void UpdateValue(int value, string judge, Color color) {
		// A positive combo shows the number and moves the judge label to the lower position. Zero
		// or a negative value blanks the number and moves the label back up.
		if (value > 0) {
			comboText.text = value.ToString();
			judgeText.rectTransform.localPosition = comboJudgePos;
		} else {
			comboText.text = string.Empty;
			judgeText.rectTransform.localPosition = noComboJudgePos;
		}
		judgeText.color = color;
		judgeText.text = judge;


		GetComponent<Animator> ().Play ("ComboAnimation", -1, 0f);
		needPlay = true;
		GetComponent<Animator> ().speed = 1f;
	}
	
	// Update is called once per frame
	void Update () {
		// If the previous clip ended after UpdateValue in the same frame, speed is back to 0 here
		// and needPlay restarts it. Both flags last one frame only.
		if (needPlay && GetComponent<Animator>().speed == 0f) {
			GetComponent<Animator> ().speed = 1f;
		} else if (needStop && GetComponent<Animator>().speed == 1f) {
			GetComponent<Animator> ().speed = 0f;
		}

		needPlay = false;
		needStop = false;
	}

	void AnimationEnd() {
		needStop = true;
		GetComponent<Animator>().speed = 0f;
	}
}
