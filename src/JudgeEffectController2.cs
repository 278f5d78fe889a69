/*
 * Plays a short judgement flash at a knob. Initialize picks the sprite row from the judge value
 * and places, rotates and scales the object. Update then advances one sprite column every 0.025
 * seconds and deactivates the object after 7 frames for center notes or 12 for side notes.
 */
using UnityEngine;

public class JudgeEffectController2 : MonoBehaviour 
{

	private int knobNo; // 控制旋钮编号
	private int judge; // 判定值
	private int frameNo; // 帧数
	private float time; // 时间
	private bool center; // 是否为中心音符
	public SpriteRenderer spr; // 判定反馈渲染器
	private bool play; // 是否可用

	void Start() 
	{
		
	}
	
	// 初始化数据
	public void Initialize(int knob, int angle, bool isCenter, int judgeSent) 
	{
		knobNo = knob;
		center = isCenter;
		judge = judgeSent;
		// Judge values above 4 share row 3, other values use row judge minus 1, and column 0 is
		// the first frame.
		spr.sprite = (center ? TutorialMainScript.c_judgeSprite : TutorialMainScript.s_judgeSprite)[(judge > 4) ? 3 : (judge - 1), 0]; // 设置判定反馈图形
		frameNo = 0;
		play = true;
		time = 0.025f;
		gameObject.transform.localPosition = TutorialMainScript.knobPos[knobNo]; // 设置位置
		gameObject.transform.localEulerAngles = center ? Vector3.zero : new Vector3(0f, 0f, -angle); // 设置角度
		// Scale is (judge capped at 4, plus 6 for center or 4 for side) times 0.055; e.g. judge 3
		// on a center note gives 9 * 0.055 = 0.495.
		spr.transform.localScale = new Vector3(((judge > 4 ? 4 : judge) + (center ? 6 : 4)) * 0.055f, ((judge > 4 ? 4 : judge) + (center ? 6 : 4)) * 0.055f, 1f); // 设置缩放
	}
	
	/// <summary>
	/// 帧更新。
	/// </summary>
	void Update() 
	{
		if (play) // 播放
		{
			time -= Time.deltaTime;
			if (time <= 0) // 计时完成
			{
				frameNo ++; // 下一帧
				// Adding to the timer instead of resetting it keeps the leftover time, so frame
				// timing does not drift.
				time += 0.025f;
				if (frameNo >= (center ? 7 : 12)) // 帧数结束
				{
					frameNo = 0;
					play = false; // 设置为不可用
					this.gameObject.SetActive(false); // 隐藏
				}
				else
				{
					spr.sprite = (center ? TutorialMainScript.c_judgeSprite : TutorialMainScript.s_judgeSprite)[(judge > 4) ? 3 : (judge - 1), frameNo]; // 设置判定反馈图形
				}
			}
			gameObject.transform.localPosition = TutorialMainScript.knobPos[knobNo]; // 设置位置
		}
	}
}
