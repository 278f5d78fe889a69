using UnityEngine;

/// <summary>
/// 标题动画进入。
/// </summary>
public class TitleAnimationIn : MonoBehaviour 
{
	public CanvasGroup titleCanvas; // 标题UI组，用于不透明度渐变
	public SpriteRenderer cq; // CQ
	public SpriteRenderer startgame; // 点击开始
	public AudioSource title; // 标题背景音乐
	public AudioClip titleGoIn; // 进标题音效
	
	/// <summary>
	/// 初始化。
	/// </summary>
	void Start() 
	{
		// Music is held back until AnimationEnd, so it starts only after the intro.
		this.title.Stop(); // 停止标题背景音乐
	}
	
	/// <summary>
	/// 帧更新。
	/// </summary>
	void Update()
	{
	
	}

	/// <summary>
	/// 动画开始，进标题。
	/// </summary>
	private void AnimationStart()
	{
		// PlayClipAtPoint plays through a temporary object, independent of the title AudioSource.
		AudioSource.PlayClipAtPoint(titleGoIn, Vector3.zero); // 播放进标题音效
	}

	/// <summary>
	/// 动画结束，可以开始操作。
	/// </summary>
	private void AnimationEnd()
	{
		this.title.Play(); // 播放标题背景音乐
		// Sets the fully visible end state directly, whatever values the clip ended on.
		this.titleCanvas.alpha = 1f; // 设置不透明度
		this.cq.color = Color.white; // 设置颜色
		this.startgame.color = Color.white; // 设置颜色
	}
}
