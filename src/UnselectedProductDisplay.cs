using UnityEngine;

/// <summary>
/// 未选中产品显示器。
/// </summary>
public class UnselectedProductDisplay : MonoBehaviour
{
    public UnityEngine.UI.Text productNameText; // 产品名字文本区
    public UnityEngine.UI.Text priceText; // 价格文本区
    public UnityEngine.UI.Text purchaseText; // 购买选择文本区

    public SpriteRenderer bg; // 背景
    public SpriteRenderer plate; // 面板
    public Sprite[] plateKind = new Sprite[2]; // 面板种类
    public bool selected; // 是否选中

	// 设置产品数据
	public void SetProductData(string productName, int price, bool bought, Sprite pic = null)
	{
		this.productNameText.text = productName; // 设置产品名字
		// Only the wording changes with bought; the price is set either way.
		if (bought) // 已经购买
		{
			this.purchaseText.text = DataManager.LocaleString("purchased"); // 设置购买状态文本
		}
		else
		{
			this.purchaseText.text = DataManager.LocaleString("purchase");
		}
		DataManager.SetPriceText(this.priceText, price); // 设置价格
		if (pic != null) // 有图片才设置
		{
			this.bg.sprite = pic; // 设置背景
		}
		// Index 1 is the selected plate and 0 the unselected one; the current selection is kept,
		// not reset.
		this.plate.sprite = plateKind[selected ? 1 : 0]; // 设置面板
	}

    // 触发
    public void Trigger()
    {
        this.selected = !this.selected; // 反转是否选中
        // Same mapping as SetProductData, so both agree on which sprite means selected.
        this.plate.sprite = plateKind[selected ? 1 : 0]; // 设置面板状态
    }

    // 初始化
    void Start()
    {
        this.selected = false; // 设置为不选中
    }

    // 帧更新
    void Update()
    {
    }
}
