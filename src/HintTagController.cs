/*
 * Shows a hint's label: SetText writes the given string into the Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintTagController : MonoBehaviour {

	public Text text;

	public void SetText(string str) {
		text.text = str;
	}
}
