using UnityEngine;

/// <summary>
/// Animator stays frozen until StartAnimation; AnimationEnd freezes it again.
/// </summary>
public class GraHintController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Animator> ().speed = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void AnimationEnd() {
		GetComponent<Animator> ().speed = 0f;
	}

	public void StartAnimation() {
		GetComponent<Animator> ().Play ("GraHintAnimation", -1, 0f);
		GetComponent<Animator> ().speed = 1f;
	}
}
