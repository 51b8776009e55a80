/*
 * Fills one grid cell describing a single external part from a DockPartsData. Awake caches the
 * label and sprite references found under the first child Animation, and SetPartsData must run
 * after it. SetPartsData picks the location and index sprites, sizes them from their atlas entries
 * and places the number just right of the location text. It then branches on whether a part is
 * equipped: an empty slot shows a grey placeholder name with no star, skill rows or condition,
 * while an equipped one shows the name, rarity, both skill rows and the condition list. Skill
 * label texts are written in both cases.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 外部パーツ1つを表示するグリッドの子View
/// </summary>
public class ShipDetailPartsGridItem : MonoBehaviour {
    /// <summary>位置情報を表示するスプライト</summary>
    private UISprite partsTypeSprite;
    /// <summary>位置情報の数字を表示するスプライト</summary>
    private UISprite partsTypeNumSprite;
    /// <summary>装備名を表示するラベル</summary>
    private UILabel partsNameLabel;
    /// <summary>レア度を表示するスプライト</summary>
    private UISprite starSprite;
    /// <summary>ミッションスキルのタイトルを表示するスプライト</summary>
    private UISprite missionSkillTitleSprite;
    /// <summary>ミッションスキルの情報を表示するラベル</summary>
    private UILabel missionSkillLabel;
    /// <summary>GvGスキルのタイトルを表示するスプライト</summary>
    private UISprite gvgSkillTitleSprite;
    /// <summary>GvGスキルの情報を表示するラベル</summary>
    private UILabel gvgSkillLabel;
    /// <summary>スキル条件タイトルを表示するスプライト</summary>
    private UISprite skillConditionSprite;
    /// <summary>スキル条件を表示するラベル</summary>
    private UILabel skillConditionLabel;
    /// <summary>スキル条件のコロン</summary>
    private UISprite skillConditionColon;
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Every child is looked up beneath the transform of the first Animation found on this
        // object or its children, so the prefab needs one, and each named child must exist or the
        // chained GetComponent call throws on a null reference.
        Transform animatedRoot = this.gameObject.GetComponentInChildren<Animation>().transform;
        this.partsTypeSprite = animatedRoot.FindChild("PartsType").GetComponent<UISprite>();
        this.partsTypeNumSprite = animatedRoot.FindChild("PartsNo").GetComponent<UISprite>();
        this.partsNameLabel = animatedRoot.FindChild("PartsNameLabel").GetComponent<UILabel>();
        this.starSprite = animatedRoot.FindChild("Rank").GetComponent<UISprite>();
        this.missionSkillTitleSprite = animatedRoot.FindChild("MissionSkillTitleSprite").GetComponent<UISprite>();
        this.missionSkillLabel = animatedRoot.FindChild("MissionSkillLabel").GetComponent<UILabel>();
        this.gvgSkillTitleSprite = animatedRoot.FindChild("GvGSkillTitleSprite").GetComponent<UISprite>();
        this.gvgSkillLabel = animatedRoot.FindChild("GvGSkillLabel").GetComponent<UILabel>();
        this.skillConditionSprite = animatedRoot.FindChild("SkillConditionTitle").GetComponent<UISprite>();
        this.skillConditionLabel = animatedRoot.FindChild("SkillConditionLabel").GetComponent<UILabel>();
        this.skillConditionColon = animatedRoot.FindChild("colon2").GetComponent<UISprite>();
    }

    /// <summary>
    /// 外部パーツ1つのデータを反映する
    /// </summary>
    /// <param name="partsData">外部パーツ1つのデータ</param>
    /// <returns>なし</returns>
    public void SetPartsData(DockPartsData partsData)
    {
        // 位置情報
        switch (partsData.location)
        {
            // A location not listed here falls to default and keeps the sprite name from any
            // earlier call, so the size and position below are computed for that sprite.
            case DockPartsData.PartsLocation.HEAD:
                this.partsTypeSprite.spriteName = "text_head";
                break;
            case DockPartsData.PartsLocation.TOP:
                this.partsTypeSprite.spriteName = "text_top";
                break;
            case DockPartsData.PartsLocation.BOT:
                this.partsTypeSprite.spriteName = "text_bottom";
                break;
            case DockPartsData.PartsLocation.TAIL:
                this.partsTypeSprite.spriteName = "text_tail";
                break;
            case DockPartsData.PartsLocation.SIDE:
                this.partsTypeSprite.spriteName = "text_side";
                break;
            default:
                break;
        }
        // The index is zero-based, so index 0 selects the sprite "text_1".
        this.partsTypeNumSprite.spriteName = "text_" + (partsData.index + 1);
        // Resizing to the atlas entry gives the widget the native pixel size of the sprite just
        // assigned; that width is then kept as the offset for the number.
        this.partsTypeSprite.SetDimensions(
            this.partsTypeSprite.GetAtlasSprite().width,
            this.partsTypeSprite.GetAtlasSprite().height);
        float basePosX = this.partsTypeSprite.GetAtlasSprite().width;
        this.partsTypeNumSprite.SetDimensions(
            this.partsTypeNumSprite.GetAtlasSprite().width,
            this.partsTypeNumSprite.GetAtlasSprite().height);
        Vector3 numPos = this.partsTypeNumSprite.transform.localPosition;
        // The number starts at the right edge of the location text and is pulled back by a quarter
        // of its own width, so the two overlap slightly; e.g. location x 10 and width 80 with a
        // number width of 40 give 10 + 80 - 10 = 80. Only x changes; y and z are kept.
        numPos.x = this.partsTypeSprite.transform.localPosition.x + basePosX - this.partsTypeNumSprite.GetAtlasSprite().width / 4f;
        this.partsTypeNumSprite.transform.localPosition = numPos;
        // パーツ装備なし判定
        if (partsData.id == null)
        {
            // A null id marks an empty slot. The name gets the empty-slot string and is tinted
            // with equal RGB components, a grey, to set it apart from an equipped part's white.
            this.SetPartsName(DockStrings.Empty);
            this.partsNameLabel.color = new Color(0.70588235294117647058823529411765F, 0.70588235294117647058823529411765F, 0.70588235294117647058823529411765F);
            // Rarity 0 hides the star, and the two skill rows and the condition row are all
            // hidden.
            this.SetRarity(0);
            this.SetVisibilityMissionSkill(false);
            this.SetVisibilityGvGSkill(false);
            this.SetVisibilitySkillCondition(false);
        }
        else
        {
            // White must be set here because the grey from the empty-slot branch would otherwise
            // stay on this label.
            this.SetPartsName(partsData.name);
            this.partsNameLabel.color = Color.white;
            this.SetRarity(partsData.rarity);
            this.SetVisibilityMissionSkill(true);
            this.SetVisibilityGvGSkill(true);
            // The condition row's visibility is left to SetSkillCondition, which hides the row
            // when the list is null.
            this.SetSkillCondition(partsData.skillCondition);
        }
        // These run in both branches, so hidden labels still get their text; a missing description
        // becomes the no-equipment string.
        this.SetMissionSkill(partsData.missionSkill);
        this.SetGvGSkill(partsData.gvgSkill);
    }
    /// <summary>
    /// パーツ名を設定する
    /// </summary>
    /// <param name="partsName">外部パーツの名前</param>
    /// <returns>なし</returns>
    private void SetPartsName(string partsName)
    {
        this.partsNameLabel.text = partsName;
    }
    /// <summary>
    /// レア度の表示を設定する
    /// </summary>
    /// <param name="rarity">レア度</param>
    /// <returns>なし</returns>
    private void SetRarity(int rarity)
    {
        // Zero hides the star. Any other value, negatives included, shows it and builds the sprite
        // name; e.g. 3 gives "star_3".
        if (rarity == 0)
        {
            NGUITools.SetActive(this.starSprite.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(this.starSprite.gameObject, true);
            this.starSprite.spriteName = "star_" + rarity;
        }
    }
    /// <summary>
    /// ミッションスキル情報の表示状態を設定する
    /// </summary>
    /// <param name="visibility">局面を表示する場合は<c>true</c>、非表示にするなら<c>false</c></param>
    /// <returns>なし</returns>
    private void SetVisibilityMissionSkill(bool visibility)
    {
        NGUITools.SetActive(this.missionSkillTitleSprite.gameObject, visibility);
        NGUITools.SetActive(this.missionSkillLabel.gameObject, visibility);
    }
    /// <summary>
    /// ミッションスキルの表示を設定する
    /// </summary>
    /// <param name="skillData">ミッションスキル情報</param>
    /// <returns>なし</returns>
    private void SetMissionSkill(DockShipData.MissionSkillData skillData)
    {
        // Null data, a null description and an empty description are all treated alike and show
        // the no-equipment string.
        if (skillData == null || skillData.description == null || skillData.description == string.Empty)
        {
            this.missionSkillLabel.text = DockStrings.NoEquipment;
        }
        else
        {
            this.missionSkillLabel.text = skillData.description;
        }
    }
    /// <summary>
    /// GvGスキル情報の表示状態を設定する
    /// </summary>
    /// <param name="visibility">局面を表示する場合は<c>true</c>、非表示にするなら<c>false</c></param>
    /// <returns>なし</returns>
    private void SetVisibilityGvGSkill(bool visibility)
    {
        NGUITools.SetActive(this.gvgSkillTitleSprite.gameObject, visibility);
        NGUITools.SetActive(this.gvgSkillLabel.gameObject, visibility);
    }
    /// <summary>
    /// GvGスキルの表示を設定する
    /// </summary>
    /// <param name="skillData">GvGスキル情報</param>
    /// <returns>なし</returns>
    private void SetGvGSkill(DockShipData.GvGSkillData skillData)
    {
        // Same rule as the mission skill: only a non-empty description is shown as is.
        if (skillData == null || skillData.description == null || skillData.description == string.Empty)
        {
            this.gvgSkillLabel.text = DockStrings.NoEquipment;
        }
        else
        {
            this.gvgSkillLabel.text = skillData.description;
        }
    }
    /// <summary>
    /// スキル条件の表示状態を設定する
    /// </summary>
    /// <param name="visibility">局面を表示する場合は<c>true</c>、非表示にするなら<c>false</c></param>
    /// <returns>なし</returns>
    private void SetVisibilitySkillCondition(bool visibility)
    {
        // Label, title and colon are toggled together so the row never shows only in part.
        NGUITools.SetActive(this.skillConditionLabel.gameObject, visibility);
        NGUITools.SetActive(this.skillConditionSprite.gameObject, visibility);
        NGUITools.SetActive(this.skillConditionColon.gameObject, visibility);
    }
    /// <summary>
    /// スキル条件の設定を行う
    /// </summary>
    /// <param name="conditon">スキル条件</param>
    /// <returns>なし</returns>
    private void SetSkillCondition(List<string> conditon)
    {
        if(conditon == null)
        {
            this.SetVisibilitySkillCondition(false);
        }else{
            this.SetVisibilitySkillCondition(true);
            // Entries are joined with commas and no spaces; e.g. ["A", "B"] gives "A,B". An empty
            // list leaves the row visible with empty text.
            this.skillConditionLabel.text = string.Join(",", conditon.ToArray());
        }
    }
}
