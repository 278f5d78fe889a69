using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with one OK button (type 0) or yes and no buttons (type 1). While it is open the
/// parent interface takes no input; a tap on a button, or Escape as no, records the answer, hands
/// input back and removes the dialog.
/// </summary>
public class DialogController : MonoBehaviour {

	public Text title;
	public Text message;
	public GameObject okButton;
	public GameObject yesButton;
	public GameObject noButton;
	/// <summary>Half the width and half the height of each button, in world units.</summary>
	public Vector2 buttonExtent = new Vector2(0.6f, 0.2f);

	private InteractableInterface parent;
	private bool returnValue;
	private bool closed;

	public void Setup(string title, string message, int type, InteractableInterface parent) {
		this.title.text = title;
		this.message.text = message;
		this.parent = parent;
		parent.interactable = false;
		okButton.SetActive(type == 0);
		yesButton.SetActive(type == 1);
		noButton.SetActive(type == 1);
	}

	public bool getReturnValue() {
		return returnValue;
	}

	void Update () {
		if (closed) {
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Close(false);
		} else if (CrossPlatformInput.TouchDown(0)) {
			Vector3 point = Camera.main.ScreenToWorldPoint(CrossPlatformInput.touches[0].position);
			if (Hit(okButton, point)) {
				Close(true);
			} else if (Hit(yesButton, point)) {
				Close(true);
			} else if (Hit(noButton, point)) {
				Close(false);
			}
		}
	}

	bool Hit(GameObject button, Vector3 point) {
		Vector3 centre = button.transform.position;
		return button.activeSelf && CrossPlatformInput.Within2D(point.x, point.y,
			centre.x - buttonExtent.x, centre.y - buttonExtent.y, centre.x + buttonExtent.x, centre.y + buttonExtent.y);
	}

	void Close(bool value) {
		closed = true;
		returnValue = value;
		parent.interactable = true;
		Destroy(gameObject);
	}
}
