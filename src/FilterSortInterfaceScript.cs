/*
 * Drives the filter-and-sort screen. Taps cycle a clear filter and a full-combo filter for each
 * difficulty, plus a sort key and a sort direction. Each filter change re-encodes every filter
 * into one bitmask and recounts the matching songs. Start fills the localized labels and sort
 * names; Initialize then loads the Session state, decodes the mask into button states, and waits
 * for the gate object to vanish before accepting input. Confirm saves and applies the settings
 * unless no song matches, while cancel and Escape return without saving.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Security.Cryptography;
using System.Collections.Generic;

public class FilterSortInterfaceScript : InteractableInterface
{
	/// <summary>
	/// Index 1 is used only by the fourth difficulty, and its text is filled in Start; tapping any
	/// of the first three difficulties skips it.
	/// </summary>
	private string[] filterClear = new string[] {"OFF", "", "NOT CLEAR", "CLEAR", "H-CLEAR"};
	private string[] filterFC = new string[] {"OFF", "NOT FC", "F-COMBO", "FLAWLESS"};
	public Text filterSortLabel;
	public Text switchLabel;
	public Text calFilter;
	public Text elaFilter;
	public Text lunFilter;
	public Text ecsFilter;
	public Text sortBy;
	public Text order;
	
	private string[] optionSort;
	public GameObject sortButton;
	public GameObject orderButton;
	public GameObject[] filterButtonClear = new GameObject[4];
	public GameObject[] filterButtonFC = new GameObject[4];
	public Sprite sort_0;
	public Sprite sort_1_on;
	public Sprite sort_1_off;
	public Sprite filter_on;
	public Sprite filter_off;
	private int sortOption = 0;
	private bool orderOption = false;
	/// <summary>
	/// Per difficulty, 0 means off; clear values 0-4 index filterClear and FC values 0-3 index
	/// filterFC.
	/// </summary>
	private int[] filterOptionClear = new int[] {0, 0, 0, 0};
	private int[] filterOptionFC = new int[] {0, 0, 0, 0};
	private int filter = 0;
	private int numPossibleSongs;
	private Color orange;
	private Color gray;
	public GameObject dialogPrefab;
	public SongsMainScript parentScript;

	public AudioClip btnSfx;
	public AudioClip switchSfx;
	public AudioClip backSfx;
	public AudioSource bgm;
	
	public ButtonHighlightAnimation btnHighlight;
	public Sprite resetHighlight;
	public Sprite cancelHighlight;
	public Sprite backHighlight;

	/// <summary>
	/// Stores the option and restyles the button: value 0 gets filter_off with orange text, any
	/// other value gets filter_on with gray text. value must be a valid filterClear index.
	/// </summary>
	void SetFilterClear (int diff, int value)
	{
		if (value == 0) {
			filterButtonClear [diff].GetComponent<SpriteRenderer> ().sprite = filter_off;
			filterButtonClear [diff].GetComponentInChildren<Text> ().color = orange;
		} else {
			filterButtonClear [diff].GetComponent<SpriteRenderer> ().sprite = filter_on;
			filterButtonClear [diff].GetComponentInChildren<Text> ().color = gray;
		}
		filterButtonClear [diff].GetComponentInChildren<Text> ().text = filterClear [value];
		filterOptionClear [diff] = value;
	}

	void SetFilterFC (int diff, int value)
	{
		if (value == 0) {
			filterButtonFC [diff].GetComponent<SpriteRenderer> ().sprite = filter_off;
			filterButtonFC [diff].GetComponentInChildren<Text> ().color = orange;
		} else {
			filterButtonFC [diff].GetComponent<SpriteRenderer> ().sprite = filter_on;
			filterButtonFC [diff].GetComponentInChildren<Text> ().color = gray;
		}
		filterButtonFC [diff].GetComponentInChildren<Text> ().text = filterFC [value];
		filterOptionFC [diff] = value;
	}

	void SetSortOrder (bool value)
	{
		orderButton.GetComponent <SpriteRenderer> ().sprite = sort_0;
		orderButton.GetComponentInChildren <Text> ().color = gray;
		orderButton.GetComponentInChildren <Text> ().text = DataManager.LocaleString (value ? "desc" : "asc");

		orderOption = value;
	}

	/// <summary>
	/// value must be 0-16, matching the optionSort array built in Start.
	/// </summary>
	void SetSortBy (int value)
	{
		if (value == 0) {
			sortButton.GetComponent <SpriteRenderer> ().sprite = sort_1_off;
			sortButton.GetComponentInChildren <Text> ().color = orange;
		} else {
			sortButton.GetComponent <SpriteRenderer> ().sprite = sort_1_on;
			sortButton.GetComponentInChildren <Text> ().color = gray;
		}
		sortButton.GetComponentInChildren <Text> ().text = optionSort [value];

		sortOption = value;
	}
	
	int CalculateFilter ()
	{
		int filter = 0;
		if (filterOptionClear[3] == 1) filter++;
		for (int i = 0; i < 4; i++) {
			// Clear values 2-4 become 1-3 in a two-bit field at bit 4i+2. Value 1 has no field and
			// is carried by bit 0, for index 3 only. For example, CLEAR (3) on index 1 adds 2<<6 =
			// 128.
			if (filterOptionClear[i] > 1) filter += (filterOptionClear[i]-1) << (4*i+2);
			// FC values 0-3 fill bits 4i+4 and 4i+5, just above that difficulty's clear field, so
			// no two fields overlap. For example, F-COMBO (2) on index 2 adds 2<<12 = 8192.
			filter += filterOptionFC[i] << (4*i+4);
		}
		// Only counts matches here, using sort key 0 and passing false for the last two arguments;
		// the chosen sort is passed only on confirm.
		numPossibleSongs = DataManager.FilterAndSort (filter, 0, false, false);
		switchLabel.text = DataManager.LocaleString ("numsongs") + ": " + numPossibleSongs;
		return filter;
	}

	public void Initialize ()
	{
		// Relies on Start having already built optionSort and the colors.
		SetSortBy (Session.sort);
		SetSortOrder (Session.reverseOrder);
		filter = Session.filter;
		for (int i = 0; i < 4; i++) {
			// Reverses CalculateFilter: a clear field of 0 means off, and fields 1-3 map back to
			// options 2-4.
			if (((filter & (0x3 << (4*i+2))) >> (4*i+2)) == 0) SetFilterClear (i, 0);
			else SetFilterClear (i, ((filter & (0x3 << (4*i+2))) >> (4*i+2)) + 1);
			SetFilterFC (i, (filter & (0x3 << (4*i+4))) >> (4*i+4));
		}
		// Runs after the loop so that bit 0 overrides the zero field decoded for index 3.
		if ((filter & 0x1) == 1) SetFilterClear (3, 1);
		filter = CalculateFilter ();
		// Input stays disabled until WaitUntilGateDisappeared turns it back on.
		interactable = false;
		bgm.Play ();
		StartCoroutine (WaitUntilGateDisappeared ());
	}
	
	// Use this for initialization
	void Start ()
	{
		filterSortLabel.text = DataManager.LocaleString ("filtersort");
		calFilter.text = "CAL" + DataManager.LocaleString ("chartfilter");
		elaFilter.text = "ELA" + DataManager.LocaleString ("chartfilter");
		lunFilter.text = "LUN" + DataManager.LocaleString ("chartfilter");
		ecsFilter.text = "ECS" + DataManager.LocaleString ("chartfilter");

		sortBy.text = DataManager.LocaleString ("sortby");
		
		orange = new Color (1f, 0.6f, 0f, 1f);
		gray = new Color (0.188f, 0.212f, 0.227f, 1f);
		filterClear [1] = DataManager.LocaleString ("filterunlocked");
		// Holds 17 keys: default, name, artist, min BPM and max BPM, then level, score and
		// accuracy for each of the four difficulties starting at 5, 9 and 13. Each of those is
		// prefixed with the first three letters of the difficulty name.
		optionSort = new string[17];
		optionSort [0] = DataManager.LocaleString ("sortdefault");
		optionSort [1] = DataManager.LocaleString ("sortsongname");
		optionSort [2] = DataManager.LocaleString ("sortartist");
		optionSort [3] = DataManager.locale == "en" ? "MIN BPM" : "最低BPM";
		optionSort [4] = DataManager.locale == "en" ? "MAX BPM" : "最高BPM";
		for (int i = 0; i < 4; i++) {
			optionSort [5 + i] = DataManager.diffNames [i].Substring (0, 3) + DataManager.LocaleString ("sortlevel");
			optionSort [9 + i] = DataManager.diffNames [i].Substring (0, 3) + DataManager.LocaleString ("sortscore");
			optionSort [13 + i] = DataManager.diffNames [i].Substring (0, 3) + DataManager.LocaleString ("sortaccuracy");
		}

		bgm.Stop ();
		interactable = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (interactable) {
			// Escape leaves the same way cancel does, discarding any changes.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				btnHighlight.StartAnimation (backHighlight, 0.25f);
				StartCoroutine (TransitToSongs ());
				return;
			}

			if (CrossPlatformInput.TouchDown (0)) {
				Vector3 point = Camera.main.ScreenToWorldPoint (CrossPlatformInput.touches [0].position);
				for (int i = 0; i < 4; i++) {
					// Each row sits 0.6 units below the previous one; the right box is the clear
					// filter and the left box is the FC filter.
					if (CrossPlatformInput.Within2D (point.x, point.y, 1.36f, 1.16f - 0.6f * i, 2.8f, 1.56f - 0.6f * i)) {
						GetComponent <AudioSource> ().PlayOneShot (switchSfx);
						// Clear filters cycle 0,2,3,4,0 for the first three difficulties and
						// 0,1,2,3,4,0 for the fourth.
						SetFilterClear (i, (filterOptionClear [i] == 0 && i < 3) ? 2 : ((filterOptionClear [i] + 1) % 5));
						filter = CalculateFilter ();
					} else if (CrossPlatformInput.Within2D (point.x, point.y, -0.24f, 1.16f - 0.6f * i, 1.2f, 1.56f - 0.6f * i)) {
						GetComponent <AudioSource> ().PlayOneShot (switchSfx);
						SetFilterFC (i, (filterOptionFC [i] + 1) % 4);
						filter = CalculateFilter ();
					}
				}
				if (CrossPlatformInput.Within2D (point.x, point.y, -0.24f, -1.24f, 1.84f, -0.84f)) {
					GetComponent <AudioSource> ().PlayOneShot (switchSfx);
					// Wraps back to the default key after key 16.
					SetSortBy ((sortOption + 1) % 17);
				} else if (CrossPlatformInput.Within2D (point.x, point.y, 2.0f, -1.24f, 2.8f, -0.84f)) {
					GetComponent <AudioSource> ().PlayOneShot (switchSfx);
					SetSortOrder (!orderOption);
				} else if (point.y <= -1.76F && point.y >= -2.4F) {
					// Reset clears every filter, sets the default key in ascending order and
					// recounts; nothing is saved until confirm.
					if (CrossPlatformInput.CompareLine (point.x, point.y, 1.82f, -2.4f, 2.14f, -1.76f) <= 0 && CrossPlatformInput.CompareLine (point.x, point.y, 2.48f, -2.4f, 2.8f, -1.76f) >= 0) {
						btnHighlight.StartAnimation (resetHighlight, 0.25f);
						GetComponent <AudioSource> ().PlayOneShot (btnSfx);
						for (int i = 0; i < 4; i++) {
							SetFilterClear (i, 0);
							SetFilterFC (i, 0);
						}
						SetSortBy (0);
						SetSortOrder (false);
						filter = CalculateFilter ();
					} else if (CrossPlatformInput.CompareLine (point.x, point.y, 2.52f, -2.4f, 2.84f, -1.76f) <= 0 && CrossPlatformInput.CompareLine (point.x, point.y, 3.18f, -2.4f, 3.5f, -1.76f) >= 0) {
						btnHighlight.StartAnimation (cancelHighlight, 0.25f);
						StartCoroutine (TransitToSongs ());
					} else if (CrossPlatformInput.CompareLine (point.x, point.y, 3.22f, -2.4f, 3.54f, -1.76f) <= 0 && point.x <= 4.0f) {
						btnHighlight.StartAnimation (backHighlight, 0.25f);
						if (numPossibleSongs == 0) {
							GetComponent <AudioSource> ().PlayOneShot (btnSfx);
							GameObject dialogObj = Instantiate (dialogPrefab, Vector3.zero, Quaternion.identity) as GameObject;
							DialogController dialog = dialogObj.GetComponent <DialogController> ();
							dialog.Setup (DataManager.LocaleString ("filtersort2"), DataManager.LocaleString ("cannotzerosong"), 0, this);
						} else {
							// Session holds the live settings, while PlayerPrefs keeps them across
							// runs under the keys filter, sort and revorder.
							Session.filter = filter;
							Session.reverseOrder = orderOption;
							Session.sort = sortOption;
							PlayerPrefs.SetInt ("filter", filter);
							PlayerPrefs.SetInt ("sort", sortOption);
							PlayerPrefs.SetInt ("revorder", orderOption ? 1 : 0);
							PlayerPrefs.Save ();
							DataManager.FilterAndSort (filter, sortOption, orderOption, true);
							StartCoroutine (TransitToSongs ());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stops the music, starts the shared transition and polls each frame until transitState
	/// reaches 2; only then does it initialize the songs interface.
	/// </summary>
	IEnumerator TransitToSongs ()
	{
		bgm.Stop ();
		GetComponent <AudioSource> ().PlayOneShot (backSfx);
		StartCoroutine (TransitTo (parentScript.songsInterface, DataManager.LocaleString ("freemode")));

		while (transitState != 2) {
			yield return null;
		}
		
		parentScript.songsInterface.Initialize ();
	}

	/// <summary>
	/// Polls each frame for an object named Gate(Clone) and enables input once none exists.
	/// </summary>
	IEnumerator WaitUntilGateDisappeared ()
	{
		while (GameObject.Find ("Gate(Clone)") != null) {
			yield return null;
		}
		interactable = true;
	}
}
