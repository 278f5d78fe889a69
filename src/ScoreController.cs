/*
 * Shows score and accuracy, counting each up from the old value to the new one. UpdateValue stores
 * the start and target values and restarts a clip that animates the public lerp. Update writes the
 * interpolated values while that clip runs, and AnimationEnd writes the exact targets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreController : MonoBehaviour {

	private int oldValue_score, oldValue_accur;
	private int targetValue_score, targetValue_accur;
	private int lerpValue_score, lerpValue_accur;
	public float lerp;
	public Text scoreText, accurText;
	private bool needsUpdate;

	public void UpdateValue(int scoreValue, int accurValue) {
		// Starts from the value last shown, not the last target, so an update during a running
		// count carries on from what is on screen.
		oldValue_accur = lerpValue_accur;
		oldValue_score = lerpValue_score;
		targetValue_accur = accurValue;
		targetValue_score = scoreValue;

		GetComponent<Animator> ().Play ("ScoreAnimation", -1, 0f);
		GetComponent<Animator> ().speed = 1f;
		needsUpdate = true;
	}

	// Use this for initialization
	void Start () {
		oldValue_accur = 0;
		oldValue_score = 0;
		targetValue_accur = 0;
		targetValue_score = 0;
		// The opening text is written here directly because Update writes nothing until the first
		// UpdateValue.
		scoreText.text = "<size=50>0</size>";
		accurText.text = "0.<size=30>00</size>%";
		needsUpdate = false;
		GetComponent<Animator> ().speed = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		lerpValue_accur = targetValue_accur;
		lerpValue_score = targetValue_score;
		// A lerp of exactly 1 uses the targets as they are. From 1000 to 2000 at lerp 0.25 the
		// score shows 1250, floored to a whole number.
		if (lerp != 1f) {
			lerpValue_accur = Mathf.FloorToInt(Mathf.Lerp(oldValue_accur, targetValue_accur, lerp));
			lerpValue_score = Mathf.FloorToInt(Mathf.Lerp(oldValue_score, targetValue_score, lerp));
		}

		// Text is written only while the animation runs; AnimationEnd writes the targets and stops
		// further writes.
		if (needsUpdate) {
			DataManager.SetScoreText (scoreText, lerpValue_score);
			DataManager.SetAccuracyText (accurText, lerpValue_accur);
		}
	}

	/// <summary>
	/// Writes the exact targets in case the last animated frame stopped short of lerp 1.
	/// </summary>
	void AnimationEnd() {
		GetComponent<Animator> ().speed = 0f;
		needsUpdate = false;
		DataManager.SetScoreText (scoreText, targetValue_score);
		DataManager.SetAccuracyText (accurText, targetValue_accur);
	}
}
