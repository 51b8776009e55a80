/*
 * Shows a mission-obtained ship's name and its acquisition text from a DockShipData. Awake caches
 * the references and turns off automatic animation playback, and SetShipMissionData fills them
 * afterwards. The star sprite is optional in the prefab.
 */
using UnityEngine;


/// <summary>
/// 建造艦詳細情報を表示するView
/// ミッションリストから艦を選択した際に表示
/// </summary>
public class ShipMissionDetailView : MonoBehaviour
{
    /// <summary>艦船名</summary>
    private UILabel shipNameLabel;
    /// <summary>星スプライト</summary>
    private UISprite starSprite;
    /// <summary>取得条件ラベル</summary>
    private UILabel mittionGetConditionLabel;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
    {
        // 表示アニメーションを自動再生しないように設定
        if (this.gameObject.GetComponent<Animation>() != null)
        {
            // Only the autoplay flag is changed; nothing in this view starts the animation.
            this.gameObject.GetComponent<Animation>().playAutomatically = false;
        }
        // 艦船名ラベル参照取得
        this.shipNameLabel = base.transform.FindChild("ShipNameLabel").GetComponent<UILabel>();
        // 星スプライト参照取得
        Transform starSpriteTransform = base.transform.FindChild("StarSprite");
        // A missing StarSprite child leaves the field null, which SetRarity checks for.
        if (starSpriteTransform != null)
        {
            this.starSprite = starSpriteTransform.GetComponent<UISprite>();
        }
        // 取得条件参照取得
        this.mittionGetConditionLabel = base.transform.FindChild("MissionGetConditionLabel").GetComponent<UILabel>();
    }
    /// <summary>
    /// 艦船情報を表示に反映する
    /// </summary>
    /// <param name="shipData">艦船情報</param>
    public void SetShipMissionData(DockShipData shipData)
    {
        // 艦船名設定
        this.SetShipName(shipData.shipName);
        // レア度設定
        this.SetRarity(shipData.rarity);
		// 取得条件設定
		this.SetMissionGetCondition(shipData.message);
    }
    /// <summary>
    /// 艦船名を表示反映する
    /// </summary>
    /// <param name="shipName">艦船名</param>
    /// <returns>なし</returns>
    private void SetShipName(string shipName)
    {
        this.shipNameLabel.text = shipName;
    }
    /// <summary>
    /// レアリティの表示を設定する
    /// </summary>
    /// <param name="rarity">レアリティ</param>
    /// <returns>なし</returns>
    private void SetRarity(int rarity)
    {
        // The star is hidden whatever rarity is passed, and skipped when the prefab has none.
        if (this.starSprite == null){ return; }
        NGUITools.SetActive(this.starSprite.gameObject, false);
    }
    private void SetMissionGetCondition(string condition)
    {
        // The message field of the ship data is shown unchanged as the condition text.
        this.mittionGetConditionLabel.text = condition;
    }
}
