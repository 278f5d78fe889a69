using UnityEngine;
using UnityEngine.UI;

public class WithoutJacketUnlockPrefabScript : MonoBehaviour {

	public Text text;

	public bool finished;

	// Use this for initialization
	void Start () {
		finished = false;
	}

	public void SetText (string str) {
		text.text = str;
	}
	
	/// <summary>
	/// Animation event: it holds the final frame and lets the unlock panel accept a tap.
	/// </summary>
	void AnimationEnd () {
		finished = true;
		GetComponent<Animator> ().speed = 0.0f;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
