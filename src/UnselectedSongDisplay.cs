using UnityEngine;

/// <summary>
/// 未选中歌曲显示器。
/// </summary>
public class UnselectedSongDisplay : MonoBehaviour
{
    public UnityEngine.UI.Text songNameText; // 歌曲名称
    public UnityEngine.UI.Text diffText; // 难度

    public SpriteRenderer bg; // 背景
    public SpriteRenderer diffCorner; // 难度角标
    public SpriteRenderer plate; // 面板
    public SpriteRenderer ratingPic; // 评分图

    public Sprite[] diffColor = new Sprite[5]; // 歌曲难度对应图片
    public Sprite[] plateKind = new Sprite[4]; // 面板种类
    public Sprite[] ratingKind = new Sprite[10]; // 评分种类
    public bool selected; // 是否选中

	/// <summary>
	/// 设置歌曲数据。
	/// </summary>
	/// <param name="songName">Song name.</param>
	/// <param name="diff">Diff.</param>
	/// <param name="level">Level.</param>
	/// <param name="pic">Pic.</param>
	/// <param name="rating">Rating.</param>
    public void SetSongData(string songName, int diff, int level, Sprite pic = null, int rating = 0)
    {
        this.songNameText.text = songName; // 设置曲名
        // diff must be a valid index into both diffNames and diffColor, and its name needs at
        // least three characters or Substring throws.
        this.diffText.text = DataManager.diffNames[diff].Substring(0, 3) + " " + level.ToString(); // 设置难度
        if (pic != null) // 有图片才设置
        {
            this.bg.sprite = pic; // 设置背景图
        }
        this.diffCorner.sprite = diffColor[diff]; // 设置角标图
        // Plate index is +2 when selected and +1 when rated: 0 unselected unrated, 1 unselected
        // rated, 2 selected unrated, 3 selected rated.
        if (selected)
        {
            if (rating == 0)
            {
                this.plate.sprite = plateKind[2]; // 设置面板图
            }
            else
            {
                this.plate.sprite = plateKind[3]; // 设置面板图
            }
        }
        else
        {
            if (rating == 0)
            {
                this.plate.sprite = plateKind[0]; // 设置面板图
            }
            else
            {
                this.plate.sprite = plateKind[1]; // 设置面板图
            }
        }
        // Negative ratings clear the picture like 0; rating 1 uses ratingKind[0], so rating must
        // not exceed the array length.
        if (rating > 0)
        {
            this.ratingPic.sprite = ratingKind[rating - 1]; // 有评分则设置为对应评分图
        }
        else
        {
            this.ratingPic.sprite = null; // 无则置空
        }
    }

    /// <summary>
    /// 触发。
    /// </summary>
    public void Trigger()
    {
        this.selected = !this.selected; // 反转是否选中
        if (this.selected)
        {
            // Trigger infers rated or unrated from the current sprite; any plate other than
            // plateKind[0] is treated as rated.
            if (this.plate.sprite == plateKind[0])
            {
                this.plate.sprite = plateKind[2]; // 设置面板图
            }
            else
            {
                this.plate.sprite = plateKind[3]; // 设置面板图
            }
        }
        else
        {
            if (this.plate.sprite == plateKind[2])
            {
                this.plate.sprite = plateKind[0]; // 设置面板图
            }
            else
            {
                this.plate.sprite = plateKind[1]; // 设置面板图
            }
        }
    }

    /// <summary>
    /// 初始化。
    /// </summary>
    void Start()
    {
        this.selected = false; // 设置为不选中
    }

    /// <summary>
    /// 帧更新。
    /// </summary>
    void Update()
    {
    }
}
