using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 标题Logo动画。
/// </summary>
public class TitleLogoAnimation : MonoBehaviour 
{
	private float[] positions; // LOGO图素位置
	public GameObject[] objects = new GameObject[9]; // 游戏对象
	public float[] speeds = new float[9]; // 移动速度

	/// <summary>
	/// 初始化。
	/// </summary>
	void Start () 
	{
		positions = new float[9];
	}
	
	/// <summary>
	/// 帧更新。
	/// </summary>
	void Update () 
	{
		for (int i = 0; i < 9; i++) // 循环移动平铺的LOGO
		{
			positions[i] += speeds[i] * Time.deltaTime; // 计算移动
			// Wraps each tile into [0, 8): 8.3 becomes 0.3 and -0.2 becomes 7.8; a step over 8
			// units in one frame stays out of range.
			if (positions[i] >= 8f)
			{
				positions[i] -= 8f; 
			}
			else if (positions[i] < 0)
			{
				positions[i] += 8f;
			}
			objects[i].transform.position = new Vector3(positions[i], 0); // 设置位置
		}
	}
}
