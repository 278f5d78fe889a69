/*
 * Shows frames per second averaged over the last frame samples, which are kept in a ring buffer
 * with a running sum; the object is kept across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour {

	public int frame;
	private float[] deltaTime;
	private int tick;
	private float fps;
	private float sumDeltaTime;

	private Text text;

	// Use this for initialization
	void Start () {
		deltaTime = new float[frame];
		tick = 0;
		fps = 0;
		sumDeltaTime = 0;
		text = GetComponentInChildren<Text>();
		DontDestroyOnLoad (this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
		deltaTime [tick % frame] = Time.deltaTime;
		sumDeltaTime += Time.deltaTime;
		tick++;
		if (tick >= frame) {
			fps = frame / sumDeltaTime;
			// tick % frame now points at the oldest sample, which the next Update overwrites, so
			// after the next add the sum again covers exactly frame samples.
			sumDeltaTime -= deltaTime [tick % frame];
			text.text = "FPS: " + fps.ToString("0.00");
		} else {
			text.text = "FPS Init";
		}
	}
}
