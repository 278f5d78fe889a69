using UnityEngine;

/// <summary>
/// 未选中面板控制器。
/// </summary>
public class UnselectedController : MonoBehaviour
{
    public bool run; // 是否允许运行
    public SongsMainScript mainControl; // 主控制器
    public Vector3 originalPos; // 原位置

    /// <summary>
    /// 初始化。
    /// </summary>
    void Start()
    {
        this.run = true;
        originalPos = new Vector3(0.8f, 0f); // 设置默认位置
        // Frozen at speed 0 until StartState sets speed 1; AnimationEnd freezes it again.
        GetComponent<Animator>().speed = 0f; // 手动控制动画
    }

    /// <summary>
    /// 帧更新。
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// 更改数据。
    /// </summary>
    private void ChangeData()
    {
        this.mainControl.songsInterface.UpdateUnselectedList(); // 更新项目列表
    }

    /// <summary>
    /// 动画结束。
    /// </summary>
    private void AnimationEnd()
    {
        // run stays false from StartState until this runs, and the panel is put back at
        // originalPos.
        this.GetComponent<Animator>().speed = 0.00f; // 暂停动画
        this.gameObject.transform.position = originalPos; // 设置位置默认
        System.GC.Collect(); // 垃圾回收
        run = true; // 设置为可用
    }

    /// <summary>
    /// 开始状态。
    /// </summary>
    /// <param name="state">State.</param>
    public void StartState(int state)
    {
        // A state other than 1 or 2 plays no clip but still resumes the animator and clears run.
        if (state == 1) // 状态1
        {
            // Layer -1 with normalized time 0 restarts the clip from its beginning even if it is
            // already playing.
            this.GetComponent<Animator>().Play("UnselectedAnimation1", -1, 0); // 播放动画
        }
        else if (state == 2) // 状态2
        {
            this.GetComponent<Animator>().Play("UnselectedAnimation2", -1, 0); // 播放动画
        }
        this.GetComponent<Animator>().speed = 1f; // 恢复动画速率
        this.run = false; // 不允许运行
    }
}
