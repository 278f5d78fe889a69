/*
 * Animates an unlock gauge and its counter from a start amount to an end amount. The animator
 * drives the public gaugeValue, Update maps it onto the start-to-end range and scales the bar
 * against the maximum, and AnimationEnd sets finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class GaugeUnlockPrefabScript : MonoBehaviour {

	public Text titleText, amountText, addValueText;
	public GameObject gauge;

	public float gaugeValue;
	public bool finished;

	private int startValue, stopValue, maxValue;
	private float originalGaugeValue;

	// Use this for initialization
	void Start () {
		finished = false;
		// -1 differs from any gaugeValue the clip sets, so the first Update always draws.
		originalGaugeValue = -1;
	}

	public void SetValue(string str, int start, int end, int max) {
		titleText.text = str;
		startValue = start;
		stopValue = end;
		maxValue = max;
		// The "+N" label shows the full gain at once, not the animated amount.
		addValueText.text = "+" + (end - start).ToString ();
	}

	void AnimationEnd() {
		finished = true;

		GetComponent<Animator> ().speed = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		// Redraws only when the animated value has changed since the last frame.
		if (gaugeValue != originalGaugeValue) {
			// Example: start 200, end 600, max 500 and gaugeValue 0.5 give 400 and a scale of 0.8.
			// At 1 the value is 600 and the scale is capped at 1.
			float tempValue = Mathf.Lerp(startValue, stopValue, gaugeValue);
			float tempScale = tempValue / maxValue;
			if (tempScale > 1)
				tempScale = 1;
			gauge.transform.localScale = (tempScale == 1) ? Vector3.one : new Vector3 (tempScale, 1f, 1f);
			originalGaugeValue = gaugeValue;
			amountText.text = "<color=#FF9900>" + Mathf.FloorToInt (tempValue).ToString () + "</color>/" + maxValue;
		}
	}
}
