using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gate that covers a scene change. State 1 plays the closing animation and sets shut once it
/// has closed; state 2 plays the opening animation and removes the gate once it is open. The gate
/// lives across the scene load in between, so the next scene can find its clone and open it.
/// </summary>
public class GateController : MonoBehaviour {

	public bool shut;
	public Text gateName;
	private int state;

	void Start () {
		DontDestroyOnLoad(gameObject);
	}

	public void SetName(string name) {
		gateName.text = name;
	}

	void AnimationEnd() {
		GetComponent<Animator>().speed = 0f;
		if (state == 1) {
			shut = true;
		} else if (state == 2) {
			Destroy(gameObject);
		}
	}

	public void StartState(int state) {
		this.state = state;
		shut = false;
		if (state == 1) {
			GetComponent<Animator>().Play("GateClose", -1, 0f);
		} else if (state == 2) {
			GetComponent<Animator>().Play("GateOpen", -1, 0f);
		}
		GetComponent<Animator>().speed = 1f;
	}
}
