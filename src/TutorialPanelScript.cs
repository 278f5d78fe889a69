/*
 * Shows the tutorial messages of parentWindow one at a time. The animation event AnimationEnd1
 * pauses the Animator and starts ShowAllMsg. ShowAllMsg spawns a message prefab, waits until it
 * reports finished, then allows a tap. A tap in Update destroys the message, which lets the
 * coroutine move to the next state. After the last message the closing animation plays, and its
 * AnimationEnd2 event destroys the panel.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 教程面板脚本。
/// </summary>
public class TutorialPanelScript : InteractableInterface
{
    public TutorialMainScript parentWindow; // 父窗口
    public UnityEngine.UI.Text titleText; // 标题文本
    public GameObject msgPrefab; // 消息预设
    private GameObject nowObject; // 当前对象
    private int state; // 状态
    public AudioClip sfx; // 音效

    /// <summary>
    /// 初始化。
    /// </summary>
    void Start()
    {
        this.titleText.text = DataManager.LocaleString("tutorial2"); // 设置标题文本
        this.interactable = false; // 设置为不可用
        // -1 means the message loop has not started; AnimationEnd1 sets it to 0.
        this.state = -1; // 设置状态
    }

    // 动画结束进入，部分1
    void AnimationEnd1()
    {
        this.GetComponent<Animator>().speed = 0f; // 暂停动画
        this.state = 0; // 设置状态
        StartCoroutine(this.ShowAllMsg()); // 显示全部消息
    }

    // 动画结束消失，部分2
    void AnimationEnd2()
    {
        Destroy(this.gameObject); // 销毁游戏对象
    }

    // 帧更新
    void Update()
    {
        // Taps count only after the current message has finished, and each tap is taken once,
        // because interactable is cleared straight away.
        if (this.interactable && CrossPlatformInput.TouchDown(0)) // 被点击
        {
            this.GetComponent<AudioSource>().PlayOneShot(this.sfx); // 播放音效
            this.interactable = false; // 设置为不可用
            Destroy(this.nowObject); // 销毁游戏对象
            this.nowObject = null; // 设置当前对象为空
        }
    }

    // 显示全部消息
    IEnumerator ShowAllMsg()
    {
        this.nowObject = null; // 设置当前对象为空
        yield return null; // 等待下一帧后执行
        // state is the index of the message being shown.
        while (this.state < this.parentWindow.tutorialMsg.Count) // 显示全部消息
        {
            this.nowObject = Instantiate(this.msgPrefab); // 生成消息预设
            WithoutJacketUnlockPrefabScript ctrl = this.nowObject.GetComponent<WithoutJacketUnlockPrefabScript>(); // 获取控制器
            ctrl.SetText(this.parentWindow.tutorialMsg[this.state]); // 设置文本
            while (!ctrl.finished) // 未完成
            {
                yield return null; // 等待下一帧后执行
            }
            this.interactable = true; // 设置为可用
            // Waits until a tap in Update destroys the message.
            while (this.nowObject != null) // 当前对象不为空，阻塞
            {
                yield return null; // 等待下一帧后执行
            }
            this.state++; // 递增状态
            yield return null; // 等待下一帧后执行
        }
        this.GetComponent<Animator>().Play("UnlockUIAnimation2", -1, 0f);
        this.GetComponent<Animator>().speed = 1f;
    }
}
