/*
 * Drives the settings panel's open and close animations: StartState plays the chosen clip and
 * clears run, and AnimationEnd freezes the Animator and sets run again, which callers poll to wait
 * for completion.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanelController : MonoBehaviour {

	public bool run;

	// Use this for initialization
	void Start () {
		run = true;
		gameObject.transform.position = new Vector3 (3.68f, 0.9f, 0);
		GetComponent<Animator> ().speed = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void AnimationEnd() {
		GetComponent<Animator> ().speed = 0.0f;
		run = true;
	}

	public void StartState(int state) {
		if (state == 1) {
			GetComponent<Animator> ().Play ("SettingsAnimation1", -1, 0.0f);
		} else if (state == 2) {
			GetComponent<Animator> ().Play ("SettingsAnimation2", -1, 0.0f);
		}
		GetComponent<Animator> ().speed = 1.0f;
		run = false;
	}
}
