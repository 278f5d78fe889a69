using UnityEngine;

public class RatingIconController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Starts frozen until StartAnimation is called, so the icon doesn't play on load.
		GetComponent<Animator>().speed = 0.0f;
	}
	
	void AnimationEnd () {
		GetComponent<Animator>().speed = 0.0f;
	}

	// Update is called once per frame
	void Update () {
	
	}

	public void StartAnimation () {
		// Restarts from frame 0 on every call, even if already playing.
		GetComponent<Animator>().Play("RatingAnimation", -1, 0.0f);
		GetComponent<Animator>().speed = 1.0f;
	}
}
