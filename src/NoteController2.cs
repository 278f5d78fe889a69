/*
 * Positions, scales and colours one note object each frame from the shared track time in
 * TutorialMainScript. UpdateNote binds a note and its slot number, makes all children transparent,
 * sizes the hold parts and caches the direction of side notes. ForceUpdatePosition places the note
 * without touching colours. Update runs only while shouldRender is set and gameStatus is 1: it
 * drives the hint sector, then takes either the judged path (status 1, hold in progress) or the
 * unjudged path (status 0, approach and fade). Center notes (type 1) grow at the knob, and side
 * notes travel along their angle toward a radius of 0.912.
 */
using UnityEngine;

/// <summary>
/// 音符控制器。
/// </summary>
public class NoteController2 : MonoBehaviour 
{

    /// <summary>
    /// Bound by UpdateNote; Update does nothing while this is null.
    /// </summary>
    public TutorialMainScript.Note note = null; // 音符
    /// <summary>
    /// Update does no work while this is false.
    /// </summary>
    public bool shouldRender; // 是否渲染
    /// <summary>
    /// Slot number set by UpdateNote, which also uses it to choose the sorting layer band.
    /// </summary>
    public int noteNumber = -1; // 音符编号
    /// <summary>
    /// Unit direction of a side note, cached in UpdateNote from the note angle; center notes do not
    /// use it.
    /// </summary>
    private float sinAngle; // 正弦角度
    private float cosAngle; // 余弦角度
    /// <summary>
    /// Whether hintSector has been fetched for the current hint object; UpdateNote clears it, and
    /// Update clears it when the note has no hint object.
    /// </summary>
    private bool hintSectorSet; // 提示扇环是否被设置
    private SpriteRenderer hintSector; // 提示扇环渲染器
    private Vector3 knobPos; // 旋钮位置
    /// <summary>
    /// Tint for the hold bridge base after judgement; white means no judgement colour has been
    /// picked yet.
    /// </summary>
    public Color presetColor; // 预设颜色
    
    /// <summary>
    /// 强制更新位置。
    /// </summary>
    public void ForceUpdatePosition()
    {
        this.knobPos = TutorialMainScript.knobPos[note.knob]; // 获取旋钮位置
        // Type 1 is a center note, and every other type takes the side path.
        if (note.type == 1) // 中心属性音符
        {
            // Center scale is 0.5 at 100000/centerSpeed ms before startTime, reaches 1 at
            // startTime, then grows by elapsed/800; earlier than that window it stays 0. E.g.
            // centerSpeed 200 gives a 500 ms window, and 250 ms early gives 1 - 0.5*250*200/100000
            // = 0.75.
            float size = 0f; // 计算缩放大小
            if (TutorialMainScript.trackTime >= note.startTime)
            {
                size = 1f + (TutorialMainScript.trackTime - note.startTime) / 800f;
            }
            else if (TutorialMainScript.trackTime >= note.startTime - 100000 / Session.centerSpeed)
            {
                size = 1f - 0.5f * (note.startTime - TutorialMainScript.trackTime) * Session.centerSpeed / 100000f;
            }
            gameObject.transform.localScale = new Vector3(size, size, 1f); // 设置缩放
            gameObject.transform.localPosition = knobPos; // 设置位置为旋钮上对位置
        }
        else // 侧面属性音符
        {
            // Side distance from the knob is 0.912 at startTime, larger before it by
            // sideSpeed/100000 per ms, and shrinking by 0.001 per ms after it; more than 1000 ms
            // early it is 0, on the knob. E.g. sideSpeed 100 and 300 ms early gives 0.912 + 0.3 =
            // 1.212.
            float dt = 0f; // 计算位移
            if (TutorialMainScript.trackTime >= note.startTime)
            {
                dt = 0.912f - (TutorialMainScript.trackTime - note.startTime) * 0.001f;
            }
            else if (TutorialMainScript.trackTime >= note.startTime - 1000)
            {
                dt = 0.912f + (note.startTime - TutorialMainScript.trackTime) * Session.sideSpeed / 100000f;
            }
            // Polar offset along the cached direction, added to the knob position.
            gameObject.transform.localPosition = new Vector3(dt * cosAngle, dt * sinAngle) + knobPos; // 设置位置
        }
    }

	// 更新音符
	public void UpdateNote(int sentNumber, TutorialMainScript.Note sentNote)
	{
		this.noteNumber = sentNumber; // 设置编号
		this.note = sentNote; // 设置音符
        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
		foreach (SpriteRenderer spr in renderers)
		{
			// Keeps each renderer's low two sorting bits and puts the slot number above them, so
			// each note gets its own band of four layers and higher slots draw on top; e.g. slot 3
			// with order 1 gives 13.
			spr.sortingOrder = (spr.sortingOrder & 3) + (sentNumber << 2); // 设置渲染层顺序
			// Children start fully transparent, and Update sets the alpha later.
			spr.color = new Color(1f, 1f, 1f, 0f); // 设置颜色
        }
        this.presetColor = Color.white; // 设置为白色
		if (note.holdLength > 0) // 有Hold长度
		{
			if (note.type == 1) // 中心属性音符
			{
				// The center hold base starts at full size, and the judged path in Update shrinks
				// it.
				gameObject.transform.Find("choldbase").localScale = Vector3.one;
			}
			else // 侧面属性音符
			{
				// Bridge length uses the same rate as side travel, holdLength times
				// sideSpeed/100000; e.g. 500 ms at sideSpeed 100 gives 0.5, and the end cap is
				// placed at that distance.
				gameObject.transform.Find("holdbridge").localScale = new Vector3(1f, note.holdLength * Session.sideSpeed / 100000f, 1f);
				gameObject.transform.Find("sholdend").localPosition = new Vector3(0f, note.holdLength * Session.sideSpeed / 100000f);
			}
		}
		if (note.type != 1) // 侧面属性音符
		{
			gameObject.transform.localEulerAngles = new Vector3(0f, 0f, -note.angle); // 设置角度
			// The rotation is -angle about z, so the screen direction is 90 - angle degrees from
			// the x axis: angle 0 points up (cos 0, sin 1) and angle 90 points right.
			this.cosAngle = Mathf.Cos((90 - note.angle) * Mathf.PI / 180); // 计算余弦角度
			this.sinAngle = Mathf.Sin((90 - note.angle) * Mathf.PI / 180); // 计算正弦角度
		}
		// Makes Update rotate the hint sector and fetch its renderer again for the new note.
		this.hintSectorSet = false; // 设置为未设置
	}

    // 初始化
    void Start()
    {
        this.presetColor = Color.white;
    }

    // 帧更新
    void Update()
    {
        if (this.shouldRender && TutorialMainScript.gameStatus == 1 && this.note != null) // 渲染状态
        {
            // The knob position is read again each frame, so the note follows a moving knob.
            this.knobPos = TutorialMainScript.knobPos[note.knob]; // 获取旋钮位置
            if (this.note.hintSector != null) // 提示扇环不为空渲染
            {
                // The hint sector is rotated and its renderer fetched once per bound note.
                if (this.hintSectorSet == false)
                {
                    this.note.hintSector.transform.localEulerAngles = new Vector3(0f, 0f, -note.angle);
                    this.hintSector = note.hintSector.GetComponentInChildren<SpriteRenderer>();
                    this.hintSectorSet = true;
                }
                this.note.hintSector.transform.localPosition = this.knobPos; // 设置位置
                // d is in ms relative to startTime: negative before it, positive after it.
                int d = TutorialMainScript.trackTime - note.startTime;
                if (d >= -500 && d < -200) // 提示音符前0.5秒 到 提示音符前0.2秒
                {
                    // Over 300 ms the scale goes from 0.8 to 1.0 and the blue channel from 1 to 0,
                    // shifting white toward yellow; e.g. d = -350 gives scale 0.9 and blue 0.5.
                    this.note.hintSector.transform.localScale = new Vector3(0.8f + (500 + d) * 0.2f / 300f, 0.8f + (500 + d) * 0.2f / 300f, 1f); // 逐渐缩小到正常大小
                    if (this.hintSectorSet)
                    { this.hintSector.color = new Color(1f, 1f, -(d + 200) / 300f, 0.75f); } // 设置颜色
                }
                else if (d >= -200 && d < 0) // 提示音符前0.2秒 到 提示音符
                {
                    this.note.hintSector.transform.localScale = Vector3.one; // 设置为正常大小
                    if (this.hintSectorSet)
                    { this.hintSector.color = new Color(1f, 1f, 0f, 0.75f); } // 设置颜色
                }
                else if (d >= 0 && d < 400) // 提示音符 到 音符后0.4秒
                {
                    this.note.hintSector.transform.localScale = Vector3.one; // 设置为正常大小
                    // Alpha falls from 0.75 to 0 over the 400 ms after startTime, since 0.75 / 400
                    // = 0.001875; e.g. d = 200 gives 0.375.
                    if (this.hintSectorSet)
                    { this.hintSector.color = new Color(1f, 1f, 0f, 0.75f - d * 0.001875f); } // 设置颜色
                }
                else // 不显示
                {
                    // Outside -500 to 400 ms the sector is transparent.
                    if (this.hintSectorSet)
                    { this.hintSector.color = Color.clear; } // 设置颜色为透明
                }
            }
            else
            {
                // Cleared so that a later hint object is rotated and fetched again.
                this.hintSectorSet = false; // 设置为未取得
            }
            // Status 1 means judged with the hold running; the head colour is picked only while
            // presetColor is still white.
            if (note.status == 1) // 判定完成
            {
                if (this.presetColor == Color.white) // 颜色尚未更改
                {
                    // headJudge 4 or more gives yellow, 3 gives cyan and 2 gives green; any other
                    // value leaves white, so the check runs again next frame.
                    if (note.headJudge >= 4) // 非常好
                    {
                        this.presetColor = new Color(1f, 1f, 0.5f, 1f); // 设置颜色
                    }
                    else if (note.headJudge == 3) // 好
                    {
                        this.presetColor = new Color(0.5f, 1f, 1f, 1f); // 设置颜色
                    }
                    else if (note.headJudge == 2) // 保持
                    {
                        this.presetColor = new Color(0.5f, 1f, 0.5f, 1f); // 设置颜色
                    }
                }
                SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                foreach (SpriteRenderer spr in renderers)
                {
                    // Only the child named holdbridgebase keeps the judgement tint; every other
                    // renderer is reset to opaque white.
                    if (spr.name == "holdbridgebase") // 在Hold桥梁蓝光下保持颜色
                    {
                        spr.color = this.presetColor;
                    }
                    else // 反馈原色
                    {
                        spr.color = Color.white;
                    }
                }
                if (note.type == 1) // 中心音符
                {
                    // The hold base shrinks from 1 at startTime to 0 at the hold end; e.g.
                    // holdLength 1000 and 250 ms in gives 0.75.
                    float size = (note.startTime + note.holdLength - TutorialMainScript.trackTime) / (float)note.holdLength; // 计算缩放（对应键随着时间缩小）
                    gameObject.transform.Find("choldbase").localScale = new Vector3(size, size, 1f); // 设置缩放
                    // Note scale freezes at its value at holdTime, using the same curve as
                    // ForceUpdatePosition; a holdTime before the approach window gives 0.
                    if (note.holdTime >= note.startTime) // 实际的判定点经过了虚拟的判定点
                    {
                        size = 1f + (note.holdTime - note.startTime) / 800f;
                    }
                    else if (note.holdTime >= note.startTime - 100000 / Session.centerSpeed) // 实际的判定点未到虚拟的判定点（刚开始按）
                    {
                        size = 1f - 0.5f *
                            ((note.startTime - note.holdTime) *
                            Session.centerSpeed) / 100000f;
                    }
                    else // 预先经过了虚拟的判定点
                    {
                        size = 0f;
                    }
                    gameObject.transform.localScale = new Vector3(size, size, 1f); // 设置缩放
                    gameObject.transform.localPosition = this.knobPos; // 设置位置为旋钮上对位置
                }
                else // 侧面音符
                {
                    float dt = 0f; // 计算位移
                    // The side head freezes at its distance at holdTime; unlike the unjudged path,
                    // there is no 1000 ms lower limit here.
                    if (note.holdTime >= note.startTime)
                    {
                        dt = 0.912f - (note.holdTime - note.startTime) * 0.001f;
                    }
                    else
                    {
                        dt = 0.912f + (note.startTime - note.holdTime) * Session.sideSpeed / 100000f;
                    }
                    // Bridge length is the remaining hold time in travel units minus how far the
                    // head sits beyond 0.912, so the end cap lands where the hold end would be;
                    // e.g. sideSpeed 100, 400 ms left and a head 100 ms early (dt 1.012) gives 0.4
                    // - 0.1 = 0.3.
                    float hlen = (note.startTime + note.holdLength - TutorialMainScript.trackTime) * Session.sideSpeed / 100000f
                        - (dt - 0.912f); // 计算长度
                    gameObject.transform.Find("holdbridge").localScale = new Vector3(1f, hlen, 1f); // 设置长度
                    gameObject.transform.Find("sholdend").localPosition = new Vector3(0f, hlen); // 设置位置
                    gameObject.transform.localPosition = new Vector3(dt * cosAngle, dt * sinAngle) + knobPos; // 设置位置
                }
            }
            else if (note.status == 0) // 未完成判定
            {
                // Status 0 means unjudged: the same size and distance curves as
                // ForceUpdatePosition apply, plus alpha.
                if (note.type == 1) // 中心音符
                {
                    float size = 0f; // 计算缩放
                    if (TutorialMainScript.trackTime >= note.startTime)
                    {
                        size = 1f + (TutorialMainScript.trackTime - note.startTime) / 800f;
                        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                        foreach (SpriteRenderer spr in renderers)
                        {
                            // After startTime, alpha drops by 1/400 per ms and reaches 0 at 400 ms
                            // late; e.g. 100 ms late gives 0.75.
                            spr.color = new Color(1f, 1f, 1f, 1f - (TutorialMainScript.trackTime - note.startTime) / 400f); // 设置颜色
                        }
                    }
                    else if (TutorialMainScript.trackTime >= note.startTime - 100000 / Session.centerSpeed)
                    {
                        size = 1f - 0.5f * (note.startTime - TutorialMainScript.trackTime) * Session.centerSpeed / 100000f;
                        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                        foreach (SpriteRenderer spr in renderers)
                        {
                            // Alpha is 1 in the last half of the approach window and rises from 0
                            // to 1 over its first half; e.g. with a 500 ms window, 400 ms early
                            // gives 2 - 2*0.8 = 0.4.
                            spr.color = new Color(1f, 1f, 1f, ((note.startTime - TutorialMainScript.trackTime) < 50000 / Session.centerSpeed) ?
                                1 : (2f - 2 * ((note.startTime - TutorialMainScript.trackTime) * Session.centerSpeed) / 100000f)); // 设置颜色
                        }
                    }
                    else
                    {
                        // Before the window the note is invisible and its scale stays 0.
                        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                        foreach (SpriteRenderer spr in renderers)
                        {
                            spr.color = new Color(1f, 1f, 1f, 0f); // 设置颜色
                        }
                    }
                    gameObject.transform.localScale = new Vector3(size, size, 1f); // 设置缩放
                    gameObject.transform.localPosition = this.knobPos; // 设置位置为旋钮对应位置
                }
                else // 侧面音符
                {
                    float dt = 0f; // 计算位移
                    if (TutorialMainScript.trackTime >= note.startTime)
                    {
                        dt = 0.912f - (TutorialMainScript.trackTime - note.startTime) * 0.001f;
                        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                        foreach (SpriteRenderer spr in renderers)
                        {
                            spr.color = new Color(1f, 1f, 1f, 1f - (TutorialMainScript.trackTime - note.startTime) / 400f); // 设置颜色
                        }
                    }
                    else if (TutorialMainScript.trackTime >= note.startTime - 500)
                    {
                        // Within 500 ms before startTime the side note is opaque and moves on the
                        // same approach formula.
                        dt = 0.912f + (note.startTime - TutorialMainScript.trackTime) * Session.sideSpeed / 100000f;
                        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                        foreach (SpriteRenderer spr in renderers)
                        {
                            spr.color = Color.white; // 设置颜色
                        }
                    }
                    else if (TutorialMainScript.trackTime >= note.startTime - 1000)
                    {
                        dt = 0.912f + (note.startTime - TutorialMainScript.trackTime) * Session.sideSpeed / 100000f;
                        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                        foreach (SpriteRenderer spr in renderers)
                        {
                            // Between 1000 and 500 ms early, alpha rises from 0 to 1; e.g. 750 ms
                            // early gives 0.5.
                            spr.color = new Color(1f, 1f, 1f, 1f - (note.startTime - TutorialMainScript.trackTime - 500) / 500f); // 设置颜色
                        }
                    }
                    else
                    {
                        // More than 1000 ms early the note is transparent and dt stays 0, on the
                        // knob.
                        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>(); // 获取渲染器
                        foreach (SpriteRenderer spr in renderers)
                        {
                            spr.color = new Color(1f, 1f, 1f, 0f); // 设置颜色
                        }
                    }
                    gameObject.transform.localPosition = new Vector3(dt * cosAngle, dt * sinAngle) + knobPos; // 设置位置
                }
            }
        }
    }
}
