/*
 * Shows one material character slot for composing, looking the character up by its user id in
 * UserDataManager.UserChars, and clears it again. While a character is shown the frame button is
 * disabled; UnsetChara re-enables it.
 */
using UnityEngine;

public class ComposeMaterialCharaUI : BaseComposeCharaUI
{
	public UITexture chara_image;
	public UISprite empty_sp;

	public UISprite chara_frame_sp;
	public UIButton chara_frame_uibtn;

	public UILabel lv_succession_num_lbl;
	public UISprite lv_caption_sp;

	public UISprite element_sp;
	
	public void SetCharaInfo(int TUserCharId)
	{
        TUserChar data = BaseSingleton<UserDataManager>.Instance.UserChars[TUserCharId];

        crew_info = data;


		// Material level has no cap shown, e.g. Lv 5 with Plus 2 gives "5(+2)".
		lv_succession_num_lbl.text = data.Lv + "(+" + data.Plus + ")";
		lv_caption_sp.enabled = true;


		chara_image.gameObject.SetActive(true);
		empty_sp.gameObject.SetActive(false);
	
		// The frame button is off while the slot is filled so the occupied slot can't be pressed.
		chara_frame_uibtn.enabled = false;

        chara_frame_sp.spriteName = "chara_back6" + crew_info.ElementInitial;

        element_sp.spriteName = "type_icon_" + crew_info.ElementInitial;
		element_sp.gameObject.SetActive(true);

        chara_image.mainTexture = BaseSingleton<ImagesPoolLoader>.Instance.LoadImage(
            AssetBundlePath.CharacterTextureType.Icon, crew_info.CharId);

    }
	
	public void UnsetChara()
	{
        DebugUtils.Log("UnsetChara");
		crew_info = null;

		lv_succession_num_lbl.text = string.Empty;
		lv_caption_sp.enabled = false;

		chara_image.gameObject.SetActive(false);
        element_sp.gameObject.SetActive(false);
		empty_sp.gameObject.SetActive(true);

		chara_frame_sp.spriteName = "WindowFlat_Background";

		chara_frame_uibtn.enabled = true;

        DebugUtils.Log("UnsetChara:close");
	}
}
