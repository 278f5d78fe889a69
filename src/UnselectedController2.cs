using UnityEngine;

/// <summary>
/// 未选中面板控制器。
/// </summary>
public class UnselectedController2 : MonoBehaviour 
{
	public bool run; // 是否可用
	public StoreMainScript mainControl; // 商店主体控制器
	
	/// <summary>
	/// 初始化。
	/// </summary>
	void Start() 
	{
		this.run = true;
		// Frozen until StartState sets speed 1; AnimationEnd freezes it again and restores run.
		GetComponent<Animator>().speed = 0f; // 禁止动画自动运行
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
		this.mainControl.UpdateUnselectedList(); // 更新项目列表
	}

	/// <summary>
	/// 动画结束。
	/// </summary>
	private void AnimationEnd()
	{
		this.GetComponent<Animator>().speed = 0.00f; // 暂停动画
		// Unlike the music-select version, the panel position is not reset here.
		System.GC.Collect(); // 垃圾回收
		run = true; // 设置为可用
	}

	/// <summary>
	/// 开始状态。
	/// </summary>
	/// <param name="state">State.</param>
	public void StartState(int state)
	{
		// Other state values play no clip but still start the animator and clear run.
		if (state == 1) // 状态1
		{
			this.GetComponent<Animator>().Play("UnselectedAnimation1", -1, 0); // 播放动画
		}
		else if (state == 2) // 状态2
		{
			this.GetComponent<Animator>().Play("UnselectedAnimation2", -1, 0); // 播放动画
		}
		this.GetComponent<Animator>().speed = 1f; // 设置动画正常播放
		this.run = false; // 设置为不可用
	}
}
