/*
 * Fills one cell of the ship list. Awake caches the background, name, star, level and experience
 * widgets under the first child Animation, and SetShipData writes them, drawing text white for
 * owned ships and gray otherwise. Selection is held only in the background sprite's name, which
 * SetSelected swaps and IsSelected compares, so there is no separate flag.
 */
using UnityEngine;

/// <summary>
/// 建造艦一覧のグリッド表示用Grid要素
/// </summary>
public class ShipSelectGridItem : MonoBehaviour
{
    /// <summary>
    /// Text colours for owned and unowned ships; the same colour goes to the name, level and
    /// experience labels.
    /// </summary>
    private static readonly Color HaveColor = Color.white;
    private static readonly Color DontHaveColor = Color.gray;

    /// <summary>
    /// IsSelected compares against this name, so the two sprite names must differ.
    /// </summary>
    private static readonly string BASE_ON_SPRITE_NAME = "WindowFlat_Background_Blue";
    private static readonly string BASE_SPRITE_NAME = "WindowFlat_Background";
    /// <summary>表示対象のゲームオブジェクト/shipListGridView/【このゲームオブジェクト】</summary>
    private GameObject gridItem;
    /// <summary>表示対象のゲームオブジェクトの子/shipListGridView/【このゲームオブジェクト】/【このゲームオブジェクト】</summary>
    private GameObject gridItemBase;

    /// <summary>背景画像の参照</summary>
    private UISprite baseSprite;

    #region 表示要素定義（[子オブジェクト名],表示データ）
    /// <summary>艦船名</summary>
    private UILabel shipNameLabel;
    
    /// <summary>レア度を表す星型スプライト</summary>
    private UISprite starSprite;

    /// <summary>レベル表示ラベル</summary>
    private UILabel levelLabel;
    
    /// <summary>経験値表示ラベル</summary>
    private UILabel expLabel;
    #endregion


    /// <summary>
    /// 起動時処理（初回のみ）
    /// </summary>
    private void Awake()
    {
        // 子要素取得
        Transform childTransform = ((Animation)base.transform.GetComponentInChildren(typeof(Animation))).transform;
        // 背景画像参照取得
        this.baseSprite = childTransform.FindChild("Base").GetComponent<UISprite>();
        // 艦船名ラベル参照取得
        this.shipNameLabel = childTransform.FindChild("ShipNameLabel").GetComponent<UILabel>();
        // 星スプライト参照取得
        this.starSprite = childTransform.FindChild("StarSprite").GetComponent<UISprite>();
        // レベルラベル参照取得
        this.levelLabel = childTransform.FindChild("LevelLabel").GetComponent<UILabel>();
        // 経験値ラベル参照取得
        this.expLabel = childTransform.FindChild("EXPLabel").GetComponent<UILabel>();
    }

    /// <summary>
    /// 建造艦情報を表示に反映する
    /// </summary>
    /// <param name="shipData">建造艦情報</param>
    /// <param name="haveShip">艦船を所持しているか</param>
    public void SetShipData(DockShipData shipData, bool haveShip)
    {
        
        // The colour is chosen once and passed to each text setter, while rarity takes the
        // ownership flag directly.
        var color = haveShip ? HaveColor : DontHaveColor;
        
        // 艦船名設定
        this.SetShipName(shipData.shipName, color);
        // レベル設定
        this.SetLevel(shipData.level, shipData.maxLevel, color);
        // 経験値設定
        this.SetEXP(shipData.GetEXPPercentage(), color);
        // レアリティ設定
        this.SetRarity(shipData.rarity, haveShip);
    }
    /// <summary>
    /// 艦船名を表示反映する
    /// </summary>
    /// <param name="shipName">艦船名</param>
    /// <returns>なし</returns>
    private void SetShipName(string shipName, Color color)
    {
        this.shipNameLabel.text = shipName;
        this.shipNameLabel.color = color;
    }

    /// <summary>
    /// レアリティの表示を設定する
    /// </summary>
    /// <param name="rarity">レアリティ</param>
    /// <returns>なし</returns>
    private void SetRarity(int rarity, bool haveShip)
    {
        // Unowned ships hide the star. Owned ships with a positive rarity show it, e.g. 4 gives
        // "star_4"; an owned ship with rarity zero or less leaves the star as it was.
        if(haveShip)
        {
            if (0 < rarity)
            {
                NGUITools.SetActive(this.starSprite.gameObject, true);
                this.starSprite.spriteName = "star_" + rarity;
            }
        }
        else
        {
            NGUITools.SetActive(this.starSprite.gameObject, false);
        }


    }
    /// <summary>
    /// レベルを表示に反映する
    /// </summary>
    /// <param name="current">現在のレベル</param>
    /// <param name="max">最大レベル</param>
    /// <returns>なし</returns>
    private void SetLevel(int current, int max, Color color)
    {
        this.levelLabel.text = current + "/" + max;

        this.levelLabel.color = color;
    }
    /// <summary>
    /// 経験値を表示に反映する
    /// </summary>
    /// <param name="percentage">経験値</param>
    /// <returns>なし</returns>
    private void SetEXP(float percentage, Color color)
    {
        // The cast truncates, so 49.9 shows as "49%".
        this.expLabel.text = ((int) percentage).ToString () + "%";

        this.expLabel.color = color;
    }

    public void SetSelected(bool selected)
    {
        if(selected)
        {
            baseSprite.spriteName = BASE_ON_SPRITE_NAME;
        }
        else
        {
            baseSprite.spriteName = BASE_SPRITE_NAME;
        }        
    }

    public bool IsSelected()
    {
        // Returns true only while the background shows the selected sprite, so setting that sprite
        // name from anywhere else also counts as selected.
        return baseSprite.spriteName == BASE_ON_SPRITE_NAME;
    }
}
