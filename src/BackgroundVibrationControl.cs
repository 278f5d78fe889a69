using UnityEngine;

/// <summary>
/// Animator is held frozen until Vibrate; the animation event AnimationEnd freezes it again.
/// </summary>
public class BackgroundVibrationControl : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Animator> ().speed = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Vibrate() {
		GetComponent<Animator> ().Play ("BackgroundAnimation", -1, 0f);
		GetComponent<Animator> ().speed = 1f;
	}

	void AnimationEnd() {
		GetComponent<Animator> ().speed = 0f;
	}
}
