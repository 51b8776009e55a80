using UnityEngine;

/// <summary>
/// ゲージガチャの報酬島の見た目をセットする基底クラス
/// </summary>
public class GachaGaugeGachaItemIslandBase : MonoBehaviour
{
    /// <summary>
    /// ItemIconのオブジェクト親
    /// </summary>
    [SerializeField]
    private GameObject itemObjectParent;
    /// <summary>
    /// Item Icon.
    /// </summary>
    [SerializeField]
    private UITexture itemIcon;
    /// <summary>
    /// 島画像.
    /// </summary>
    [SerializeField]
    private UISprite islandSprite;
    /// <summary>
    /// アイテム名ラベル.
    /// </summary>
    [SerializeField]
    private UILabel itemNameLabel;
    /// <summary>
    /// 所持数ラベル.
    /// </summary>
    [SerializeField]
    private UILabel amountLabel;
    [SerializeField]
    private UISprite effectSprite;

    public Vector3 GetIconPosition()
    {
        return this.itemIcon.worldCenter;
    }

    /// <summary>
    /// アイテムのアクティブ、非アクティブ.
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    public void SetItemActive(bool active)
    {
        this.itemObjectParent.SetActive(active);
    }

    /// <summary>
    /// アイテム名.
    /// </summary>
    /// <param name="itemName"> Item name.</param>
    public virtual void SetItemName(string itemName)
    {
        this.itemNameLabel.text = itemName;
    }
    /// <summary>
    /// 色を設定.
    /// </summary>
    /// <param name="color"> Color.</param>
    public void SetColor(Color color)
    {
        // GetComponentsInChildren skips inactive objects by default, so hidden widgets keep their
        // old color.
        UIBasicSprite[] widgets = this.gameObject.GetComponentsInChildren<UIBasicSprite>();
        for (int i = 0; i < widgets.Length; i++)
        {
            widgets[i].color = color;
        }
        UILabel[] labels = this.gameObject.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].color = color;
        }
    }
    /// <summary>
    /// 数量をセット.
    /// </summary>
    public void SetAmount(int amount)
    {
        // The amount is shown with a "×" prefix, e.g. 5 appears as "×5".
        this.amountLabel.text = "×" + amount;
    }
    /// <summary>
    /// アイテムアイコンをセット.
    /// </summary>
    /// <param name="category"> Category.</param>
    /// <param name="itemId"> Item identifier.</param>
    public void SetItemIcon(ItemCategory category, int itemId)
    {
        // A negative itemId hides the whole icon group instead of loading a texture.
        if (itemId < 0)
        {
            SetItemActive(false);
        }
        else
        {
            this.itemObjectParent.SetActive(true);
            this.itemIcon.mainTexture = ItemUtility.GetTexture(category, itemId);
            // Sizes the widget to the texture's native pixels, and keeps the old size when no
            // texture is found.
            if (this.itemIcon.mainTexture != null)
            {
                this.itemIcon.width = this.itemIcon.mainTexture.width;
                this.itemIcon.height = this.itemIcon.mainTexture.height;
            }
        }
    }
    /// <summary>
    /// 島画像をセット.
    /// </summary>
    /// <param name="rank"> Rank.</param>
    public void SetIslandSprite(int rank)
    {
        // effectSprite is optional. Ranks up to 1 hide the halo; rank 3 uses "ItemIcon_Halo3".
        if (this.effectSprite != null)
        {
            if (rank <= 1)
            {
                this.effectSprite.gameObject.SetActive(false);
            }
            else
            {
                this.effectSprite.gameObject.SetActive(true);
                this.effectSprite.spriteName = "ItemIcon_Halo" + rank;
            }
        }

        if (this.islandSprite != null)
        {
            // The island name pads the rank to two digits, so rank 3 uses "Island03" and rank 12
            // uses "Island12".
            this.islandSprite.spriteName = "Island" + rank.ToString("D2");
        }
    }
}
