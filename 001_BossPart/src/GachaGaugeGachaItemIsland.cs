/*
 * Adds a shadow label to the reward island view, so SetItemName writes the same name to both
 * labels.
 */
using UnityEngine;

/// <summary>
/// ゲージガチャの報酬島の見た目をセットするクラス
/// 影付きのUILabelにセットすることが必要な場合にオーバーライドして使用.
/// </summary>
public class GachaGaugeGachaItemIsland : GachaGaugeGachaItemIslandBase
{
    [SerializeField]
    private UILabel itemNameLabelShadow;

    public override void SetItemName(string itemName)
    {
        base.SetItemName(itemName);
        itemNameLabelShadow.text = itemName;
    }
}
