/*
 * Plays one of two mode clips and reports through animationEnded whether a clip is still running.
 * AnimationEnd sets it when a clip finishes.
 */
using UnityEngine;

public class ModeBlockController : MonoBehaviour {

	public bool animationEnded;
	// Use this for initialization
	void Start () {
		animationEnded = true;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void AnimationEnd() {
		animationEnded = true;
		GetComponent<Animator> ().speed = 0f;
	}

	public void StartState(int state) {
		animationEnded = false;
		if (state == 1) {
			GetComponent<Animator> ().Play ("ModeAnimation1", -1, 0f);
		} else if (state == 2) {
			GetComponent<Animator> ().Play ("ModeAnimation2", -1, 0f);
		}
		GetComponent<Animator> ().speed = 1f;
	}

	/// <summary>
	/// Rewinds the chosen clip to its first frame and freezes it there, marking it ended without
	/// playing it. As in StartState, states other than 1 and 2 keep the current clip.
	/// </summary>
	public void StopState(int state) {
		animationEnded = true;
		if (state == 1) {
			GetComponent<Animator> ().Play ("ModeAnimation1", -1, 0f);
		} else if (state == 2) {
			GetComponent<Animator> ().Play ("ModeAnimation2", -1, 0f);
		}
		GetComponent<Animator> ().speed = 0f;
	}
}
