/*
 * Fills a song unlock card with a localized message, the song name in orange, a banner and the
 * jacket sprite; AnimationEnd sets finished and freezes the Animator, and the unlock panel polls
 * that flag before allowing a tap.
 */
using UnityEngine;
using UnityEngine.UI;

public class WithJacketUnlockPrefabScript : MonoBehaviour {

	public Image jacket;
	public Text text;
	public Text topLeft;

	public bool finished;

	// Use this for initialization
	void Start () {
		finished = false;
	}

	public void SetSongName (string name, Sprite spr, bool challenge) {
		text.text = DataManager.LocaleString (challenge ? "challengeunlock" : "songunlock") + "\n<color=#ff9900>" + name + "</color>";
		topLeft.text = challenge ? "CHANCE!!" : "GET!!";
		jacket.sprite = spr;
	}
	
	void AnimationEnd () {
		finished = true;
		GetComponent<Animator> ().speed = 0.0f;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
