/*
 * Plays a short frame-by-frame judgement effect at a knob, showing the next sprite every 0.025
 * seconds and deactivating itself after the last one. Initialize must run first to set the knob,
 * the centre or side sprite set and the judge that Update animates.
 */
using UnityEngine;

public class JudgeEffectController : MonoBehaviour {

	int knobNo, judge;
	int frameNo;

	float time;

	bool center;

	public SpriteRenderer spr;

	bool play;

	// Use this for initialization
	void Start () {
	
	}

	public void Initialize(int knob, int angle, bool isCenter, int judgeSent)
	{
		knobNo = knob;
		center = isCenter;
		judge = judgeSent;
		// Judges 1 to 4 pick sprite rows 0 to 3, and any judge above 4 reuses row 3.
		spr.sprite = (center? GameMainScript.c_judgeSprite : GameMainScript.s_judgeSprite)[judge > 4? 3 : judge-1,0];
		frameNo = 0;
		play = true;
		time = 0.025f;

		gameObject.transform.localPosition = GameMainScript.knobPos[knobNo];
		gameObject.transform.localEulerAngles = center? Vector3.zero : new Vector3(0, 0, -angle);
		// Scale grows with the judge (capped at 4) plus a centre or side base. For example, judge
		// 3 on a side knob gives (3+4) × 0.055 = 0.385.
		spr.transform.localScale = new Vector3(((judge > 4? 4 : judge) + (center? 6 : 4)) * 0.055f, ((judge > 4? 4 : judge) + (center? 6 : 4)) * 0.055f, 1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(play)
		{
			time -= Time.deltaTime;
			if(time <= 0)
			{
				frameNo ++;
				time += 0.025f;
				// Centre effects run 7 frames and side effects 12. Adding the step instead of
				// resetting the timer keeps the pace even when a frame overruns.
				if(frameNo >= (center? 7 : 12))
				{
					frameNo = 0;
					play = false;
					gameObject.SetActive(false);
				}
				else
				{
					spr.sprite = (center? GameMainScript.c_judgeSprite : GameMainScript.s_judgeSprite)[judge > 4? 3 : judge-1, frameNo];
				}
			}
			// Re-read every frame so the effect follows the knob if its position changes.
			gameObject.transform.localPosition = GameMainScript.knobPos[knobNo];
		}
	}
}
