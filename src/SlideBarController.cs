using UnityEngine;

/// <summary>
/// SlideBar控制器。
/// </summary>
public class SlideBarController : MonoBehaviour 
{
	public UnityEngine.UI.Text text; // 显示值
	public GameObject slider; // 滑块
	public float saveValue; // 当前值

	/// <summary>
	/// 初始化。
	/// </summary>
	void Start() 
	{
	}

	/// <summary>
	/// 更新值。
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="str_value">String value.</param>
	public void UpdateValue(float value, string str_value)
	{
		saveValue = value;
		// Maps value 0..1 to x = -75..+75 around the centre, e.g. 0.5 gives x = 0; the label text
		// is passed in separately.
		slider.transform.localPosition = new Vector3((value - 0.5f) * 150f, 0);
		this.text.text = str_value;
	}

	/// <summary>
	/// 帧更新。
	/// </summary>
	void Update() 
	{
	
	}
}
