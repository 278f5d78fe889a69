/*
 * Shows a brightness percentage by fading a black mask in below 100 and a white mask above it,
 * flipping the label color for contrast.
 */
using UnityEngine;
using UnityEngine.UI;

public class BrightnessPreviewController : MonoBehaviour {

	public Text text;
	public SpriteRenderer mask_black;
	public SpriteRenderer mask_white;

	// Use this for initialization
	void Start () {
	
	}

	public void UpdateValue(int value) {
		if (value <= 100) {
			// Alpha grows with the distance from 100: a value of 70 gives 0.3 and a value of 0
			// gives 1.
			mask_black.color = new Color (1.0f, 1.0f, 1.0f, (100 - value) / 100.0f);
			mask_white.color = Color.clear;
			text.color = Color.white;
		} else {
			mask_black.color = Color.clear;
			mask_white.color = new Color (1.0f, 1.0f, 1.0f, (value - 100) / 100.0f);
			text.color = Color.black;
		}
		text.text = value.ToString () + "%";
	}

	// Update is called once per frame
	void Update () {
	
	}
}
