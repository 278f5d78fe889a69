/*
 * Loads credits text for the current locale from Resources and grows the text box to fit it. It
 * plays an enter or exit clip on request. run is false while a clip plays and true after its
 * AnimationEnd event, and CreditsPanelScript waits on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanelController : MonoBehaviour {

	public bool run;
	public Text contents;

	// Use this for initialization
	void Start () {
		run = true;
		gameObject.transform.position = new Vector3 (-0.8f, -2.08f, 0f);
		TextAsset text;
		// Any locale other than "hk", "cn" or "jp" falls back to the English text.
		if (DataManager.locale == "hk") {
			text = Resources.Load ("Credits/zh-hant") as TextAsset;
		} else if (DataManager.locale == "cn") {
			text = Resources.Load ("Credits/zh-hans") as TextAsset;
		} else if (DataManager.locale == "jp") {
			text = Resources.Load ("Credits/jp") as TextAsset;
		} else{
			text = Resources.Load ("Credits/en") as TextAsset;
		}

		contents.text = text.text;
		GetComponent<Animator> ().speed = 0f;
	}
	
	// Update is called once per frame
	void Update () {
		// preferredHeight is only right after layout, so the height is synced every frame with the
		// width fixed at 548. CreditsPanelScript's scroll limit reads this height.
		if (contents.rectTransform.sizeDelta.y != contents.preferredHeight)
			contents.rectTransform.sizeDelta = new Vector3 (548, contents.preferredHeight);
	}

	void AnimationEnd()
	{
		GetComponent<Animator>().speed = 0f;
		run = true;
	}

	/// <summary>
	/// Only states 1 and 2 choose a clip. Any other value just resumes the current clip at speed 1,
	/// and run is still cleared.
	/// </summary>
	public void StartState(int state) {
		if (state == 1) {
			GetComponent<Animator>().Play("CreditsAnimation1", -1, 0f);
		} else if (state == 2) {
			GetComponent<Animator>().Play("CreditsAnimation2", -1, 0f);
		}

		GetComponent<Animator>().speed = 1f;
		run = false;
	}
}
