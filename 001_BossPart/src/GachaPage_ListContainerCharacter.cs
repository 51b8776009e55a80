/*
 * Creates one character entry in a result list grid and handles taps on it. Create loads and
 * instantiates the entry prefab under the grid and stores the character info. It then sets the
 * icon texture, the background colour and element sprite from the element, the rarity sprite, the
 * plus label and the notice icon. Element values 1, 2 and 3 map to red, green and blue, and
 * anything else logs an error. OnClick passes the stored character to the detailed page and
 * switches to it.
 */
using UnityEngine;
using System;

public class GachaPage_ListContainerCharacter : MonoBehaviour {
    #region Constants.
    private static readonly string CHARACTER_PREFAB_PATH = "Prefabs/Gacha/GachaResultListCharacter";    // キャラプレハブのパス.
    #endregion

    #region Serialize members.
    [SerializeField]
    private UITexture charIcon;

    [SerializeField]
    private UISprite elementIcon;

    [SerializeField]
    private UISprite rarityIcon;

    [SerializeField]
    private UISprite noticeIcon;

    [SerializeField]
    private UILabel plusLabel;

    [SerializeField]
    private UISprite background;
    #endregion

    #region Member variables.
    private GachaPage_ResultModel.GachaChar charInfo;
    #endregion

    #region Unity functions.
    #endregion

    #region Public functions.
    public static void Create(UIGrid grid, GachaPage_ResultModel.GachaChar charInfo)
    {
        GameObject prefab = ResourceLoader.Load<GameObject>(CHARACTER_PREFAB_PATH, false, false);
        if (prefab == null)
        {
            Debug.LogError("GachaPage_ResultModel : Error prefab is null.");
            // A missing prefab is only logged; the caller gets no signal and the grid gains no
            // entry.
            return;
        }

        GameObject obj = Instantiate(prefab) as GameObject;
        GachaPage_ListContainerCharacter listChar = obj.GetComponent<GachaPage_ListContainerCharacter>();
        listChar.transform.SetParent(grid.transform);
        listChar.transform.localPosition = Vector3.zero;
        listChar.transform.localScale = Vector3.one;
        listChar.charInfo = charInfo;

        // charIcon. 
        string charTextureKey = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, charInfo.CharId);
        // The icon texture path comes from the character id, and the rarity sprite below is built
        // from chara_rank plus a two-digit rarity, so rarity 5 gives chara_rank05.
        listChar.charIcon.mainTexture = ResourceLoader.Load<Texture2D>(charTextureKey, true, false);

        // background.
        listChar.background.color = listChar.GetBackgroundColor(charInfo.MChar.Element);

        // elementIcon.
        listChar.elementIcon.spriteName = listChar.GetCharElement(charInfo.MChar.Element);

        // rarityIcon.
        listChar.rarityIcon.spriteName = String.Format("chara_rank{0:D2}", charInfo.MChar.Rarity);

        // plusLabel.
        if (charInfo.IsBreak == true)
        {
            // Shown only on a break: current 1 and after 2 give "(+1) → [FFE200FF](+2)[-]", where
            // the bracket codes colour the new value.
            listChar.plusLabel.text =
                string.Format("(+{0}) → [FFE200FF](+{1})[-]",
                charInfo.CurrentPlus,
                charInfo.AfterPlus);
        }
        else
        {
            listChar.plusLabel.text = null;
        }

        // noticeIcon.
        if (charInfo.IsNew == true)
        {
            // IsNew is checked first, so a new character that is also at max shows only the new
            // mark.
            listChar.noticeIcon.spriteName = "new";
        }
        else if (charInfo.IsMax == true)
        {
            listChar.noticeIcon.spriteName = "max_sizeList";
        }
        else
        {
            listChar.noticeIcon.spriteName = null;
        }
    }

    /// <summary>
    /// 背景の色を属性値に合わせて取得.
    /// </summary>
    /// <returns>背景色.</returns>
    /// <param name="element">属性値.</param>
    private Color GetBackgroundColor(int element)
    {
        switch (element)
        {
            // 赤属性.
            case 1:
                return ColorDefine.MissionPartyFormationElementRed;

            // 緑属性.
            case 2:
                return ColorDefine.MissionPartyFormationElementGreen;

            // 青属性.
            case 3:
                return ColorDefine.MissionPartyFormationElementBlue;

            default:
                // An unknown element value falls back to white after logging.
                DebugUtils.LogError("Error : GachaPage_ResultListCharacter. element : " + element + " is warning.");
                return Color.white;
        }
    }

    /// <summary>
    /// キャラ属性を属性値に合わせて取得.
    /// </summary>
    /// <returns>キャラ属性.</returns>
    /// <param name="element">属性値.</param>
    private string GetCharElement(int element)
    {
        switch (element)
        {
            // 赤属性.
            case 1:
                return "type_icon_r";

            // 緑属性.
            case 2:
                return "type_icon_g";

            // 青属性.
            case 3:
                return "type_icon_b";

            default:
                DebugUtils.LogError("Error : GachaPage_ResultListCharacter. element : " + element + " is warning.");
                // An unknown element value logs an error and returns a null sprite name.
                return null;
        }
    }
    #endregion

    #region Event handler.
    public void OnClick()
    {
        // IsFromResultList and CharInfo are both set before the page change, so the detailed page
        // has them when it opens.
        GachaManager.Instance.GachaResult.DetailedPage.IsFromResultList = true;
        GachaManager.Instance.GachaResult.DetailedPage.CharInfo = charInfo;
        GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.Detailed);
    }
    #endregion
}
