/*
 * Shows one ship's details and hands the same DockShipData to two buttons through
 * DockShipSelectButtonMessage components, which carry it as the callback argument. Awake caches
 * the labels, adds those components and turns off automatic playback; SetShipData then fills every
 * field and stores the data on both buttons. Animation takes two steps. A Set…Anim method only
 * picks the clip and raises waitAnimation, and the next Update plays it and clears the flag, so
 * the clip starts on a later frame rather than inside the caller.
 */
using UnityEngine;


/// <summary>
/// パーツ一蘭更新ボタンにアタッチする、コールバック引数用コンポーネント
/// </summary>
public class DockShipSelectButtonMessage : UIButtonMessage
{
    /// <summary>選択艦船情報</summary>
    public DockShipData shipData;
}

/// <summary>
/// 艦船情報を表示するView
/// 艦船詳細を子に持つ
/// </summary>
public class ShipDetailView : MonoBehaviour
{
    /// <summary>艦船名</summary>
    private UILabel shipNameLabel;
	/// <summary>レア度を表す星型無地スプライト</summary>
	private UISprite starSprite;
    /// <summary>レベル表示ラベル</summary>
    private UILabel levelLabel;
    /// <summary>経験値表示ラベル</summary>
    private UILabel expLabel;
    /// <summary>方位スキル数値表示ラベル</summary>
    private UILabel skillArkLabel;
    /// <summary>装甲スキル数値表示ラベル</summary>
    private UILabel skillHpLabel;
    /// <summary>ミッションスキル名表示ラベル</summary>
    private UILabel missionSkillLabel;
    /// <summary>GVGスキル名表示ラベル</summary>
    private UILabel gvgSkillLabel;
    /// <summary>艦船詳細アニメーションコンポーネント</summary>
    private Animation detailAnim;
    /// <summary>アニメーション待機フラグ</summary>
    private bool waitAnimation;

    /// <summary>外部パーツ一覧への変更ボタン</summary>
    public DockShipSelectButtonMessage partsSelectButtonMessage;
    /// <summary>出撃艦変更ボタン</summary>
    public DockShipSelectButtonMessage shipDetailButtonMessage;
    
    /// <summary>
    /// 起動時処理（初回のみ）
    /// </summary>
    private void Awake()
    {
        // アニメーションコンポーネント取得
        this.detailAnim = this.gameObject.GetComponent<Animation>();
        if (this.detailAnim != null)
        {
            // Without this the clip would start on its own when the object is enabled; here
            // playback starts only from Update.
            this.detailAnim.playAutomatically = false;
        }
        // 艦船名ラベル参照取得
        this.shipNameLabel = base.transform.FindChild("ShipNameLabel").GetComponent<UILabel>();
		// レア度スプライト参照取得
		this.starSprite = base.transform.transform.FindChild("Rank").GetComponent<UISprite>();
        // レベルラベル参照取得
        this.levelLabel = base.transform.FindChild("LevelLabel").GetComponent<UILabel>();
        // 経験値ラベル参照取得
        this.expLabel = base.transform.FindChild("ExpLabel").GetComponent<UILabel>();
        // 方位スキル数値表示ラベル参照取得
        this.skillArkLabel = base.transform.FindChild("SkillArkLabel").GetComponent<UILabel>();
        // 装甲スキル数値表示ラベル参照取得
        this.skillHpLabel = base.transform.FindChild("SkillHPLabel").GetComponent<UILabel>();
        // ミッションスキル名表示ラベル
        this.missionSkillLabel = base.transform.FindChild("MissionSkillLabel").GetComponent<UILabel>();
        // GVGスキル名表示ラベル
        this.gvgSkillLabel = base.transform.FindChild("GvGSkillLabel").GetComponent<UILabel>();
        /** コールバック引数コンポーネントを付与する **/
        // 外部パーツ一覧ボタン
        GameObject leftButton = base.transform.FindChild("LeftButton").gameObject;
        // The components are added here rather than looked up, so whatever the public fields held
        // before Awake is replaced.
        this.partsSelectButtonMessage = leftButton.AddComponent<DockShipSelectButtonMessage>();
        // ショップモデル表示中は外部パーツ一覧ボタンを非表示にする
        if (BaseSingleton<GameWork>.Instance.isShowShopModel)
        {
            // Only the button object is deactivated; its component is still added, so SetShipData
            // can store data on it.
            NGUITools.SetActive(leftButton, false);
        }
        //出撃艦変更ボタン
        GameObject rightButton = base.transform.FindChild("RightButton").gameObject;
        this.shipDetailButtonMessage = rightButton.AddComponent<DockShipSelectButtonMessage>();
        // アニメーション再生待ち状態をfalseにしておく
        this.waitAnimation = false;
    }
    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    private void Update()
    {
        // Playing from Update defers the clip until after the Set…Anim call. If several are called
        // before the next Update, only the last chosen clip plays.
        if (this.waitAnimation == true)
        {
            this.detailAnim.Play();
            this.waitAnimation = false;
        }
    }
    /// <summary>
    /// 艦船情報を表示に反映する
    /// </summary>
    /// <param name="shipData">艦船情報</param>
    public void SetShipData(DockShipData shipData)
    {
        // ボタンに必要な情報を設定する
        this.partsSelectButtonMessage.shipData = shipData;
        // Both buttons receive the same reference, so either callback sees the ship currently
        // shown.
        this.shipDetailButtonMessage.shipData = shipData;
        // 艦船名設定
        this.SetShipName(shipData.shipName);
		// レア度設定
		this.SetRarity(shipData.rarity);
        // レベル設定
        this.SetLevel(shipData.level, shipData.maxLevel);
        // 経験値設定
        this.SetEXP(shipData.GetEXPPercentage());
        // スキル設定
        this.SetSkill(
            shipData.hpCorrection,
            shipData.bonusHPCorrection,
            shipData.attackCorrection,
            shipData.bonusAttackCorrection);
        // ミッションスキル設定
        this.SetMissionSkill(shipData.missionSkill);
        // GVGスキル設定
        this.SetGvGSkill(shipData.gvgSkill);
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
    /// レア度の表示を設定する
    /// </summary>
    /// <param name="rarity">レア度</param>
    /// <returns>なし</returns>
    private void SetRarity(int rarity)
    {
        // Only a positive rarity changes the star, building a name such as "star_5"; zero or less
        // leaves the star in its current state.
        if (0 < rarity)
        {
            NGUITools.SetActive(this.starSprite.gameObject, true);
            this.starSprite.spriteName = "star_" + rarity;
        }
    }
    /// <summary>
    /// レベルを表示に反映する
    /// </summary>
    /// <param name="current">現在のレベル</param>
    /// <param name="max">最大レベル</param>
    /// <returns>なし</returns>
    private void SetLevel(int current, int max)
    {
        this.levelLabel.text = current + "/" + max;
    }
    /// <summary>
    /// 経験値を表示に反映する
    /// </summary>
    /// <param name="percentage">経験値</param>
    /// <returns>なし</returns>
    private void SetEXP(float percentage)
    {
        // The cast truncates, so 99.9 shows as "99%".
        this.expLabel.text = ((int) percentage).ToString () + "%";
    }
    /// <summary>
    /// スキルを表示に反映する
    /// </summary>
    /// <param name="hpCorrection">装甲補正</param>
    /// <param name="hpBonusCorrection">装甲ボーナス補正</param>
    /// <param name="attackCorrection">方位補正</param>
    /// <param name="attackBonusCorrection">方位ボーナス補正</param>
    /// <returns>なし</returns>
    private void SetSkill(
        float hpCorrection, float hpBonusCorrection,
        float attackCorrection, float attackBonusCorrection)
    {
        // The bonus part is wrapped in NGUI colour markup, where [-] ends the colour; e.g. 10 and
        // 5 give "10% [ff3246]+5%[-]". Floats use their default formatting, so 12.5 shows as
        // "12.5".
        this.skillHpLabel.text = string.Empty + hpCorrection + "% [ff3246]+" + hpBonusCorrection + "%[-]";
        this.skillArkLabel.text = string.Empty + attackCorrection + "% [ff3246]+" + attackBonusCorrection + "%[-]";
    }
    /// <summary>
    /// ミッションスキルの表示を設定する
    /// </summary>
    /// <param name="skillData">ミッションスキル情報</param>
    /// <returns>なし</returns>
    private void SetMissionSkill(DockShipData.MissionSkillData skillData)
    {
        // Unlike the parts grid, this shows the skill name rather than the description. Null data,
        // a null name or an empty name show the no-equipment string.
        if (skillData == null || skillData.name == null || skillData.name == string.Empty)
        {
            this.missionSkillLabel.text = DockStrings.NoEquipment;
        }
        else
        {
			this.missionSkillLabel.text = skillData.name;
        }
    }
    /// <summary>
    /// GvGスキルの表示を設定する
    /// </summary>
    /// <param name="skillData">GvGスキル情報</param>
    /// <returns>なし</returns>
    private void SetGvGSkill(DockShipData.GvGSkillData skillData)
    {
        if (skillData == null || skillData.name == null || skillData.name == string.Empty)
        {
            this.gvgSkillLabel.text = DockStrings.NoEquipment;
        }
        else
        {
            this.gvgSkillLabel.text = skillData.name;
        }
    }
    /// <summary>
    /// 艦船詳細を表示するアニメーションを再生する
    /// </summary>
    public void SetOpenAnim()
    {
        // GetClip needs a clip of this name on the Animation component. This only sets the clip
        // and the flag; Update starts it.
        this.detailAnim.clip = this.detailAnim.GetClip("ShipDetail_Open");
        this.waitAnimation = true;
    }
    /// <summary>
    /// 艦船詳細をクラス変更表示するアニメーションを再生する
    /// </summary>
    public void SetChangeClAnim()
    {
        this.detailAnim.clip = this.detailAnim.GetClip("ShipDetail_ChangeCl");
        this.waitAnimation = true;
    }
    /// <summary>
    /// 艦船詳細を閉じるアニメーションを再生する
    /// </summary>
    public void SetCloseAnim()
    {
        this.detailAnim.clip = this.detailAnim.GetClip("ShipDetail_Close");
        this.waitAnimation = true;
    }
}
