/*
 * Shows the result screen's unlock entries one after another. Once the opening animation ends,
 * ShowAllUnlocks walks parentWindow.unlockData with state as the index, creating a card prefab for
 * each entry's tag and waiting for its animation to finish. A tap then destroys the card and the
 * loop moves on. After the last entry the closing clip plays, and AnimationEnd2 returns input to
 * parentWindow and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnlockPanelController : InteractableInterface {

	public ResultMainScript parentWindow;
	public Text titleText;

	public GameObject ecsUnlockPrefab;
	public GameObject songUnlockPrefab;
	public GameObject gaugeUnlockPrefab;
	public GameObject rouletteUnlockPrefab;
	private GameObject nowObject;

	public AudioClip sfx;

	/// <summary>
	/// -1 until the opening animation ends, then the index of the entry being shown.
	/// </summary>
	private int state;

	// Use this for initialization
	void Start () {
		titleText.text = DataManager.LocaleString ("unlock");
		interactable = false;
		state = -1;
	}
	
	/// <summary>
	/// Freezes the opening animation and starts the entry sequence at index 0.
	/// </summary>
	void AnimationEnd1 () {
		GetComponent<Animator> ().speed = 0.0f;
		state = 0;
		StartCoroutine (ShowAllUnlocks ());
	}

	void AnimationEnd2 () {
		parentWindow.interactable = true;
		Destroy (this.gameObject);
	}

	// Update is called once per frame
	void Update () {
		if (interactable) {
			// A tap dismisses the current card; clearing nowObject releases the wait in
			// ShowAllUnlocks.
			if (CrossPlatformInput.TouchDown (0)) {
				GetComponent<AudioSource> ().PlayOneShot (sfx);
				interactable = false;
				Destroy (nowObject);
				nowObject = null;
			}
		}
	}

	IEnumerator ShowAllUnlocks () {
		nowObject = null;
		yield return null;
		while (state < parentWindow.unlockData.Count) {
			// Each entry is a string array whose first element is its type tag; an unknown tag
			// creates nothing, and because nowObject is then null the loop moves straight on.
			if (parentWindow.unlockData [state] [0] == "ECS") {
				nowObject = Instantiate (ecsUnlockPrefab);
				WithoutJacketUnlockPrefabScript ctrl = nowObject.GetComponent<WithoutJacketUnlockPrefabScript> ();
				ctrl.SetText (DataManager.LocaleString ("ecsunlock"));
				while (!ctrl.finished) { yield return null; }
				// Input is enabled only after the card's animation has finished, so a tap cannot
				// cut it short.
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "SONG") {
				nowObject = Instantiate (songUnlockPrefab);
				WithJacketUnlockPrefabScript ctrl = nowObject.GetComponent<WithJacketUnlockPrefabScript> ();
				// SONG entries carry the resource folder name in [1] and the display name in [2];
				// the jacket is loaded from that folder under Song Data.
				ctrl.SetSongName (parentWindow.unlockData [state] [2], Resources.Load<Sprite> ("Song Data/" + parentWindow.unlockData [state] [1] + "/jacket_sq"), false);
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "GETPOINTS") {
				nowObject = Instantiate (ecsUnlockPrefab);
				WithoutJacketUnlockPrefabScript ctrl = nowObject.GetComponent<WithoutJacketUnlockPrefabScript> ();
				ctrl.SetText (DataManager.LocaleString ("getpoints").Replace("{pt}", parentWindow.unlockData[state][1]));
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "GETPOINTS2") {
				nowObject = Instantiate (ecsUnlockPrefab);
				WithoutJacketUnlockPrefabScript ctrl = nowObject.GetComponent<WithoutJacketUnlockPrefabScript> ();
				ctrl.SetText (DataManager.LocaleString ("getpoints2").Replace("{pt}", parentWindow.unlockData[state][1]));
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "GETKAKERA") {
				nowObject = Instantiate (ecsUnlockPrefab);
				WithoutJacketUnlockPrefabScript ctrl = nowObject.GetComponent<WithoutJacketUnlockPrefabScript> ();
				ctrl.SetText (DataManager.LocaleString ("getkakera").Replace("{type}", DataManager.LocaleString(parentWindow.unlockData[state][1])));
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "POINTS") {
				nowObject = Instantiate (gaugeUnlockPrefab);
				GaugeUnlockPrefabScript ctrl = nowObject.GetComponent<GaugeUnlockPrefabScript> ();
				// Both numeric fields must parse as integers, or int.Parse throws and the
				// coroutine stops.
				ctrl.SetValue (DataManager.LocaleString("handpoints"), int.Parse (parentWindow.unlockData [state] [1]), int.Parse (parentWindow.unlockData [state] [2]), 500);
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "KAKERA") {
				nowObject = Instantiate (gaugeUnlockPrefab);
				GaugeUnlockPrefabScript ctrl = nowObject.GetComponent<GaugeUnlockPrefabScript> ();
				// KAKERA entries hold a locale key for the type in [1] and two integers in [2] and
				// [3].
				ctrl.SetValue (DataManager.LocaleString("handkakera").Replace("{type}",DataManager.LocaleString(parentWindow.unlockData[state][1])), int.Parse (parentWindow.unlockData [state] [2]), int.Parse (parentWindow.unlockData [state] [3]), 3);
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "CHALLENGE") {
				nowObject = Instantiate (ecsUnlockPrefab);
				WithoutJacketUnlockPrefabScript ctrl = nowObject.GetComponent<WithoutJacketUnlockPrefabScript> ();
				ctrl.SetText (parentWindow.unlockData [state] [1]);
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			} else if (parentWindow.unlockData [state] [0] == "ROULETTE") {
				nowObject = Instantiate (rouletteUnlockPrefab);
				RouletteUnlockPrefabScript ctrl = nowObject.GetComponent<RouletteUnlockPrefabScript> ();
				// ROULETTE entries list name/count pairs after the tag and end with the target:
				// for ROULETTE, A, 3, B, 1, A the length is 6, items is 2, and the reel gets A, A,
				// A, B.
				int items = (parentWindow.unlockData[state].Length-2)/2;
				List<string> tempList = new List<string>();
				for (int i = 0; i < items; i++) {
					int count = int.Parse(parentWindow.unlockData[state][i*2+2]);
					for (int j = 0; j < count; j++) {
						tempList.Add (parentWindow.unlockData[state][i*2+1]);
					}
				}
				string[] rouletteList = tempList.ToArray ();
				string temp = string.Empty;
				// Three random swaps per entry mix the weighted list before it goes to the reel.
				for (int i = 0; i < rouletteList.Length*3; i++) {
					int a = Random.Range (0, rouletteList.Length);
					int b = Random.Range (0, rouletteList.Length);
					temp = rouletteList[a];
					rouletteList [a] = rouletteList [b];
					rouletteList [b] = temp;
				}
				// The last element is the entry the reel must stop on.
				ctrl.SetValue (rouletteList, parentWindow.unlockData [state] [parentWindow.unlockData [state].Length - 1]);
				while (!ctrl.finished) { yield return null; }
				interactable = true;
			}
			// Waits for the tap in Update to destroy the card before advancing.
			while (nowObject != null) { yield return null; }
			state++;
			yield return null;
		}
		// All entries have been shown, so the closing clip plays.
		GetComponent<Animator>().Play ("UnlockUIAnimation2", -1, 0.0f);
		GetComponent<Animator> ().speed = 1.0f;
	}
}
