/*
 * Animates a reel of strings that scrolls to a chosen entry. SetValue fixes how far to roll, and
 * each Update that sees rollLerp change maps it onto that distance and fills five text slots
 * around the current entry. AnimationEnd marks the reel finished and freezes the Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class RouletteUnlockPrefabScript : MonoBehaviour {

	public GameObject rollObject;
	public Text[] rollText = new Text[5];
	public string[] rollList;

	private int rollDest; // Number aligned from 0, e.g. rollList[rollDest%rollList.Length] is the "target"
	public float rollLerp;
	private float originalLerpValue;

	public bool finished;
	public AudioClip sfx;

	// Use this for initialization
	void Start () {
		finished = false;
		originalLerpValue = -1;
	}

	void StartRoulette () {
		GetComponent<AudioSource> ().PlayOneShot (sfx);
	}

	public void SetValue (string[] str, string target) {
		rollList = str;
		int minimumRolls = Random.Range (1, 4) * 100; // At least 100-300 rolls from 0 (not informing the average time to player)
		int targetIndex = 0;
		bool found = false;
		for (targetIndex = 0; targetIndex < rollList.Length && !found; targetIndex++) {
			if (rollList[targetIndex] == target) {
				found = true;
			}
		}
		// The loop increments once more after the match; if target is absent, this leaves the last
		// index.
		targetIndex--;
		// Rounds minimumRolls up to a multiple of the list length and adds the target index, so
		// rollDest % Length is the target: 7 entries, 100 rolls and index 3 give 105 + 3 = 108.
		rollDest = ((minimumRolls-1)/rollList.Length+1) * rollList.Length + targetIndex;
	}
	
	void AnimationEnd () {
		finished = true;
		GetComponent<Animator> ().speed = 0.0f;
	}

	// Update is called once per frame
	void Update () {
		if (rollLerp != originalLerpValue) {
			if (rollList != null) {
				float rollCount = Mathf.Lerp (0, rollDest, rollLerp);
				int rollInt = Mathf.RoundToInt (rollCount);
				float rollFraction = rollCount - rollInt;
				rollObject.transform.localPosition = new Vector3(0, rollFraction * 40);
				originalLerpValue = rollLerp;
				for (int i = -2; i <= 2; i++) {
					// Adding a multiple of the length larger than 2 keeps rollInt - 2
					// non-negative; the middle slot shows the entry at rollInt.
					rollText [2 + i].text = rollList [(rollInt + (4 / rollList.Length + 1) * rollList.Length + i) % rollList.Length];
				}
			}
		}
	}
}
