/*
 * Shows the result of an automatic party formation. SetInfo reads the member list and totals from
 * a JSON response, resolves each member's char_id to a user character for five crew slots, and
 * starts a coroutine that draws the slots at the end of the frame. It returns false and changes
 * nothing when the list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PartyQuestAutoFormationView : MonoBehaviour {

	public UILabel hp;
	public UILabel redAttack;
	public UILabel greenAttack;
	public UILabel blueAttack;
	
	public AutoFormationCrewUI[] crew;
	
	/// <summary>
	/// Groups the widgets of one crew slot with the character shown in it.
	/// </summary>
	[System.Serializable]
	public class AutoFormationCrewUI {
		public UITexture chara_image;
		public UISprite chara_back_image;
		public UISprite chara_element_image;

		public UILabel lv_succession_num_lbl;

		[HideInInspector]
		public TUserChar chara_info;
	}
	
	public bool SetInfo(object response, int shipId) {
		
		Dictionary<string, object> response_dic = ((JsonWrapper)response).Dic;
		
		// The list is read under "party", or under "praty" when "party" is absent.
		List<object> auto_args = response_dic.ContainsKey("party") ?
			response_dic.GetObject<List<object>>("party", false)
			: response_dic.GetObject<List<object>>("praty", false);
		
		if (auto_args.Count <= 0)
		{
			return false;
		}
		
		int i = 0;
		for (; i < auto_args.Count ; i ++)
		{

			// Entries that are not dictionaries or lack char_id leave their slot empty.
			Dictionary<string, object> args_dic = auto_args[i] as Dictionary<string, object>;
			TUserChar chara = null;
			if (args_dic != null && args_dic.ContainsKey("char_id"))
			{
				chara = BaseSingleton<UserDataManager>.Instance.UserChars[args_dic.GetObject<int>("char_id", false)];
			}
			
			// crew is indexed for every returned entry and then up to index 4, so it needs at
			// least five elements and at least as many as the response returns.
			crew[i].chara_info = chara;
		}
	
		// Slots past the returned members are cleared, e.g. three members leave slots 3 and 4
		// empty.
		for (; i < 5 ; i ++)
		{
			crew[i].chara_info = null;
		}
	
		
		StartCoroutine(this.LoadCharaImages());
		
		
		Dictionary<int, TUserChar> ship = new Dictionary<int, TUserChar>();
		
		TUserShip us = BaseSingleton<UserDataManager>.Instance.UserShips[shipId];
		
		foreach (KeyValuePair<int, TUserChar> pair in us.UserChars)
		{
			ship[pair.Key] = pair.Value;
		}
		
		// Totals come straight from the response: attack_flame, attack_wind and attack_aqua fill
		// the red, green and blue labels.
		hp.text = response_dic.GetObject<int>("total_hp", false).ToString();
		redAttack.text = response_dic.GetObject<int>("attack_flame", false).ToString();
		greenAttack.text = response_dic.GetObject<int>("attack_wind", false).ToString();
		blueAttack.text = response_dic.GetObject<int>("attack_aqua", false).ToString();
	
		return true;
	}
	
	IEnumerator LoadCharaImages()
	{
		
		// Drawing waits for the end of the frame, after SetInfo has assigned every chara_info.
		yield return new WaitForEndOfFrame();
		
		for (int i = 0; i < 5; i ++)
		{
			
			AutoFormationCrewUI ui = crew[i];
			
			if (ui.chara_info != null)
			{
				ui.chara_image.mainTexture = BaseSingleton<ImagesPoolLoader>.Instance.
					LoadImage(AssetBundlePath.CharacterTextureType.Icon, ui.chara_info.CharId);
				
				ui.chara_back_image.spriteName = "chara_back4" + ui.chara_info.ElementInitial;
				
				ui.chara_image.gameObject.SetActive(true);


                // Level shows current level and cap only, e.g. "12/40".
                ui.lv_succession_num_lbl.text = ui.chara_info.Lv + "/" + ui.chara_info.NowMaxLv ;
                ui.lv_succession_num_lbl.gameObject.SetActive(true);
				
				ui.chara_element_image.gameObject.SetActive(true);
				ui.chara_element_image.spriteName = "type_icon_" +  ui.chara_info.ElementInitial;
			}
			else
			{
				ui.lv_succession_num_lbl.gameObject.SetActive(false);
				ui.chara_image.gameObject.SetActive(false);
				ui.chara_element_image.gameObject.SetActive(false);
				// Empty slots hide icon, level and type and show the empty back.
				ui.chara_back_image.spriteName = "empty00";
			}
		}	
	}
}
