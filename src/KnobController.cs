/*
 * Drives a knob: its combo and judge readout, its position and fade, and the rotation of its
 * shell. A rotation is either set at once or interpolated against GameMainScript.trackTime, which
 * Update checks each frame until the end time passes.
 */
using UnityEngine;

public class KnobController : MonoBehaviour {

	public ComboController comboCtrl;
	/// <summary>
	/// Indexed by judge value. Indices 4 to 6 all read EXACT, and a judge outside 0 to 6 throws on
	/// the array access.
	/// </summary>
	private string[] judgeName = {"MISS", "AWAY", "NEAR", "ALMOST", "EXACT", "EXACT", "EXACT"};
	private Color[] judgeColor = {new Color(0.6f, 0.6f, 0.6f), new Color(1f, 0.4f, 0.4f), new Color(0f, 0.6f, 0f),
		new Color(0f, 0.6f, 1f), new Color(1, 0.6f, 0f), new Color(1f, 0.8f, 0f), new Color(1f, 0.8f, 0f)};

	// Use this for initialization
	void Start () {
		// shellTransform must be found before HardRotate, which writes to it.
		comboCtrl.UpdateValue (0, string.Empty, Color.white);

		shellTransform = gameObject.transform.Find ("knob_shell");
		HardRotate (0f);
	}

	public void UpdateCombo(int combo, int judge) {
		comboCtrl.UpdateValue (combo, judgeName[judge], judgeColor[judge]);
	}

	public void MoveToAndChangeAlpha(Vector3 pos, CenterHintController ch, float alpha) {
		gameObject.transform.position = pos;
		Color col = new Color (1f, 1f, 1f, alpha);
		foreach (var spr in GetComponentsInChildren<SpriteRenderer>()) {
			// The "knobbase" sprite is not tinted here. Its opacity goes to the
			// CenterHintController instead.
			if (spr.name == "knobbase")
				ch.knobBaseOpacity = alpha;
			else
				spr.color = col;
		}
		GetComponentInChildren<CanvasGroup>().alpha = alpha;
	}

	bool smoothRotate = false;
	Transform shellTransform;
	float smoothStartAngle, smoothEndAngle;
	int smoothStartTime, smoothEndTime;

	// Knob Rotation Animation Control
	public void HardRotate(float angle) {
		smoothRotate = false;
		// Angles are clockwise, so they are negated into Unity's counter-clockwise z. This also
		// cancels any smooth rotation in progress.
		shellTransform.localEulerAngles = new Vector3 (0f, 0f, -angle);
	}

	public void StartSmoothRotate(float endAngle, int endTime) {
		// An end time that isn't in the future is ignored, and the knob keeps its current
		// rotation.
		if (endTime > GameMainScript.trackTime) {
			// Reads the shell's current angle back as a clockwise value in 0 to 360.
			smoothStartAngle = Mathf.Repeat (-shellTransform.localEulerAngles.z, 360);
			smoothEndAngle = endAngle;
			smoothStartTime = GameMainScript.trackTime;
			smoothEndTime = endTime;

			// Takes the short way round. From 350 to 10 the difference is -340, so the end becomes
			// 370 and the shell turns 20 degrees forward.
			if (smoothEndAngle - smoothStartAngle <= -180)
				smoothEndAngle += 360;
			else if (smoothEndAngle - smoothStartAngle >= 180)
				smoothEndAngle -= 360;
			
			smoothRotate = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (smoothRotate) {
			// Once the end time is reached, the shell snaps to the exact end angle and smooth
			// rotation is turned off.
			if (smoothEndTime <= GameMainScript.trackTime) {
				HardRotate (smoothEndAngle);
			} else {
				shellTransform.localEulerAngles = new Vector3 (0f, 0f, -Mathf.Lerp (smoothStartAngle, smoothEndAngle, (float)(GameMainScript.trackTime - smoothStartTime) / (float)(smoothEndTime - smoothStartTime)));
			}
		}
	}
}
