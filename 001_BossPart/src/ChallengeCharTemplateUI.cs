/*
 * Fills a character detail card from a challenge result. UpdateCharaInfo first hides the
 * limit-break "after" column, looks the character up in UserDataManager by data.objectId, and
 * writes the name, cost, rarity, element, description and three skill texts. It then calls
 * UpdateLvUp or UpdateInfo depending on data.isLimitBreak(). The int-based UpdateCharaInfo
 * overrides inherited from CharTemplateUI do nothing here.
 */
using UnityEngine;

/// <summary>
/// Char tamplate UI.
/// </summary>
public class ChallengeCharTemplateUI : CharTemplateUI
{
	public UILabel name_label;
	public UILabel lv_label;
	public UILabel cost_label;
	public UILabel hp_label;
	public UILabel atk_label;
	
	/// <summary>
	/// Only UpdateLvUp can show these labels and the arrows; every UpdateCharaInfo call hides them
	/// first.
	/// </summary>
	public UILabel lv_after_label;
	public UILabel hp_after_label;
	public UILabel atk_after_label;


	public UISprite rare_sprite;
	public UISprite element_sprite;

	//詳細情報用
	public UILabel chara_desc;
	public UILabel mission_desc;
	public UILabel gvg_regular_desc;
	public UILabel gvg_support_desc;

	//矢印
	public UILabel lv_arrow;
	public UILabel atk_arrow;
	public UILabel hp_arrow;

	//ステータスアイコン
	public UISprite notice_icon;


	/// <summary>
	/// 限界突破後の値を非表示にする
	/// </summary>
	public void HideAfterLabels(){

		lv_after_label.gameObject.SetActive(false);
		hp_after_label.gameObject.SetActive(false);
		atk_after_label.gameObject.SetActive(false);

		lv_arrow.gameObject.SetActive(false);
		atk_arrow.gameObject.SetActive(false);
		hp_arrow.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// 艦娘リストの艦娘詳細を更新
	/// </summary>
	public void UpdateCharaInfo(Challenge.ChallengeModel.ResultData data){
		// Hiding first means a card reused after a limit-break result does not keep its old after
		// column; UpdateInfo never turns that column back on.
		HideAfterLabels ();

		//player_charインスタンスからデータを取得
		var chara_instance = BaseSingleton<UserDataManager>.Instance.UserChars[data.objectId];

		name_label.text = chara_instance.Name;
		cost_label.text = chara_instance.Cost.ToString();

		// For rarity 3 this gives sprite "icon_star03" sized 144x54, one 48-pixel star per rarity
		// point.
		rare_sprite.spriteName = "icon_star0" + chara_instance.Rarity.ToString();
		rare_sprite.SetDimensions(48 * chara_instance.Rarity, 54);

		element_sprite.spriteName = "type_icon_" + chara_instance.ElementInitial;
		// The element icon goes just right of the name, estimated as fontSize times character
		// count plus 20. For fontSize 24 and a 5-character name, x is 140.
		float x_pos = name_label.fontSize * chara_instance.Name.Length + 20.0f;
		Vector3 original_pos = element_sprite.transform.localPosition;
		element_sprite.transform.localPosition = new Vector3(x_pos , original_pos.y, original_pos.z);

		// The description stores line breaks as the two characters backslash and n; they are
		// turned into real newlines here.
		chara_desc.text = chara_instance.Description.Replace ("\\n", "\n");

		if (chara_instance.QuestSkill != null) {
			mission_desc.text = chara_instance.QuestSkill.Name;
			// The bracketed hex codes are NGUI colour tags, so "Lv:" is tinted and the numbers are
			// white, for example "Lv: 3/10".
			mission_desc.text += " [abe4ff]Lv: [ffffff]" + chara_instance.QuestSkillLv + "/" + chara_instance.QuestSkill.MaxLevel + "\n";
			mission_desc.text += chara_instance.QuestSkill.Description;
		} else {
			mission_desc.text = "なし";
		}
		
		if (chara_instance.GvGRegularSkill != null) {
			// TP cost and use count are computed for the character's current skill level, not the
			// skill's maximum level.
			int tp = chara_instance.GvGRegularSkillUseTP (chara_instance.GvGRegularSkillLv);
			int max_use_num = chara_instance.GvGRegularSkillMaxUseNum (chara_instance.GvGRegularSkillLv);
			
			gvg_regular_desc.text = chara_instance.GvGRegularSkill.Name;
			gvg_regular_desc.text += " [abe4ff]Lv: [ffffff]" + chara_instance.GvGRegularSkillLv + "/" + chara_instance.GvGRegularSkill.MaxLevel + "\n";
			gvg_regular_desc.text += " [abe4ff]消費TP: [ffffff]" + tp + " [abe4ff]使用回数: [ffffff]" + max_use_num + "\n";
			gvg_regular_desc.text += chara_instance.GvGRegularSkill.Description;
		} else {
			gvg_regular_desc.text = "なし";
		}
		
		if (chara_instance.GvGSupportSkill != null) {
			int tp = chara_instance.GvGSupportSkillUseTP (chara_instance.GvGSupportSkillLv);
			int max_use_num = chara_instance.GvGSupportSkillMaxUseNum (chara_instance.GvGSupportSkillLv);

			gvg_support_desc.text = chara_instance.GvGSupportSkill.Name;
			gvg_support_desc.text += " [abe4ff]Lv: [ffffff]" + chara_instance.GvGSupportSkillLv + "/" + chara_instance.GvGSupportSkill.MaxLevel + "\n";
			gvg_support_desc.text += " [abe4ff]消費TP: [ffffff]" + tp + " [abe4ff]使用回数: [ffffff]" + max_use_num + "\n";
			gvg_support_desc.text += chara_instance.GvGSupportSkill.Description;
		} else {
			gvg_support_desc.text = "なし";
		}

		// 表示の切り替え
		ChangeStamp (chara_instance.Rarity);
		if (data.isLimitBreak ()) {
			UpdateLvUp(data);
		} else {
			UpdateInfo (data);
		}
	}

	/// <summary>
	/// 限界突破していない場合のステータスとアイコンを更新
	/// </summary>
	private void UpdateInfo(Challenge.ChallengeModel.ResultData data){
		TUserChar instance = BaseSingleton<UserDataManager>.Instance.UserChars[data.objectId];


		// The maximum shown comes from the result data, not the character, for example
		// "10/50(+2)".
		lv_label.text = instance.Lv.ToString() + "/" + data.max_lv + "(+" + instance.Plus + ")";
		hp_label.text = data.hp.ToString ();
		hp_after_label.text = "";
		atk_label.text = data.attack.ToString ();
		atk_after_label.text = "";

		// The new badge wins over the max badge; the icon is hidden when neither applies.
		if(data.is_new){
			notice_icon.gameObject.SetActive(true);
			notice_icon.spriteName = "new";
			notice_icon.SetDimensions(100, 40);
		}else if(data.max_lv >= instance.LimitMaxLv){
			notice_icon.gameObject.SetActive(true);
			notice_icon.spriteName = "max";
			notice_icon.SetDimensions(240, 40);
		}else{
			notice_icon.gameObject.SetActive(false);
		}
	}

	private void UpdateLvUp(Challenge.ChallengeModel.ResultData data){
		TUserChar instance = BaseSingleton<UserDataManager>.Instance.UserChars[data.objectId];
		Challenge.ChallengeModel.ResultData.AfterLimitBreakData limitBreakData = data.afterLimitBreakData;

		// "Before" values come from afterLimitBreakData. The after level cap and plus come from
		// there too, while the after HP and attack come from data itself.
		lv_label.text = instance.Lv + "/" + limitBreakData.before_max_lv + "(+" + limitBreakData.before_plus + ")";
		lv_after_label.text = instance.Lv + "/" + limitBreakData.max_lv + "(+" + limitBreakData.plus + ")";
		hp_label.text = limitBreakData.before_hp + "";
		hp_after_label.text = data.hp + "";
		atk_label.text = limitBreakData.before_attack + "";
		atk_after_label.text = data.attack + "";

		// Only the max badge is set here; this path never shows the new badge.
		if(data.max_lv >= instance.LimitMaxLv){
			notice_icon.gameObject.SetActive(true);
			notice_icon.spriteName = "max";
			notice_icon.SetDimensions(240, 40);
		}else{
			notice_icon.gameObject.SetActive(false);
		}

		// With LimitMaxLv 80, a before cap of 70 shows the arrows and after labels, while a before
		// cap of 80 hides them and leaves only the before values.
		if (limitBreakData.before_max_lv >= instance.LimitMaxLv) {
			//非表示
			atk_arrow.gameObject.SetActive(false);
			hp_arrow.gameObject.SetActive(false);
			lv_arrow.gameObject.SetActive(false);
			
			atk_after_label.gameObject.SetActive(false);
			hp_after_label.gameObject.SetActive(false);
			lv_after_label.gameObject.SetActive(false);
		} else {
			//表示
			atk_arrow.gameObject.SetActive(true);
			hp_arrow.gameObject.SetActive(true);
			lv_arrow.gameObject.SetActive(true);
			
			atk_after_label.gameObject.SetActive(true);
			hp_after_label.gameObject.SetActive(true);
			lv_after_label.gameObject.SetActive(true);
		}
	}

	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Both int-based overrides are empty, so this card updates only through the ResultData
	/// overload.
	/// </summary>
	public override void UpdateCharaInfo(int chara_id){

	}
	
	public override void UpdateCharaInfo(int chara_id, GachaResultModel.GachaResultDetail result){
		
	}
}
