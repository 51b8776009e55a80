/*
 * Builds and fills one panel for each potential level of a character. Create instantiates the
 * panel prefab under a UIGrid. SetPanelInfo then picks one of three looks from the character's
 * potential level and limit-break count: released, unlockable at maximum experience, or still
 * locked behind limit breaks. The Ability entries hold the row widgets that the panel writes into.
 */
using System;
using UnityEngine;


/// <summary>
/// 秘奥義パネル.
/// </summary>
public class PotentialPanel : MonoBehaviour
{
    private static readonly string POTENTIAL_PANEL_PATH = "Prefabs/Crew/Potential/PotentialPanel";
    /// <summary>
    /// Semi-transparent white used to gray out a panel whose limit-break condition is not yet met.
    /// </summary>
    private static readonly Color GRAY_OUT_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.588f);

    [SerializeField]
    private UISprite background;
    [SerializeField]
    private UISprite iconMaster;
    [SerializeField]
    private UISprite iconLv;
    [SerializeField]
    private UILabel labelTeams;
    [SerializeField]
    private Ability[] abilityList = new Ability[2];

    /// <summary>
    /// Returns null only when the prefab cannot be loaded. The panel is reparented under the grid
    /// and its local position and scale are reset, because setting transform.parent keeps the world
    /// transform.
    /// </summary>
    public static PotentialPanel Create(UIGrid grid, int panelIndex)
    {
        GameObject prefab = ResourceLoader.Load<GameObject>(POTENTIAL_PANEL_PATH, false, false);
        if(prefab == null)
        {
            Debug.LogError("PotentialPanel : Error prefab is null.");
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        PotentialPanel panel = prefab.GetComponent<PotentialPanel>();
        panel.transform.parent = grid.transform;
        panel.transform.localPosition = Vector3.zero;
        panel.transform.localScale = Vector3.one;

        return panel;
    }

    public void SetPanelInfo(int panelIndex, GachaPage_ResultModel.GachaChar charInfo)
    {
        // panelIndex is zero-based, and level is the number the player sees. Example: with
        // PotentialLv 2 and LimitBreak 3, panel 1 (level 2) is released, panel 2 (level 3) waits
        // for maximum experience, and panel 3 (level 4) is grayed out.
        int level = panelIndex + 1;
        bool isReleased = panelIndex < charInfo.PotentialLv;
        bool isLimitBreaked = panelIndex < charInfo.LimitBreak;

        // panelIndex must be a valid index into the character's potential ids, and abilityList
        // needs at least two entries.
        MCharPotential potential = MasterDataManager.Instance.MCharPotentialList.Get(charInfo.MChar.CharPotentialIds[panelIndex]);
        abilityList[0].LabelAbility.text = potential.Description;
        if(charInfo.MChar.HasGvgAwakeningSkill)
        {
            // The second row shows the awakening skill level step; for example, panel 0 shows LV1
            // → LV2. Characters without that skill show dashes instead.
            abilityList[1].LabelAbility.text = string.Format("秘奥義LV{0} → 秘奥義LV{1}", level, level + 1);
        }
        else
        {
            abilityList[1].LabelAbility.text = "--";
        }

        if(isReleased)
        {
            this.background.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            this.background.spriteName = "Frame_Potential_G01";
            // D2 pads the level to two digits, so level 3 selects "Text_PotentialLV03_Gold".
            this.iconLv.spriteName = string.Format("Text_PotentialLV{0:D2}_Gold", level);
            abilityList[0].IconDot.spriteName = "ListDot_Blue";
            abilityList[1].IconDot.spriteName = "ListDot_Blue";
            this.iconMaster.spriteName = "Ribbon_Master";
            labelTeams.text = "解放済み";
        }
        else
        {
            this.background.spriteName = "Frame_Potential_W01";
            this.iconLv.spriteName = string.Format("Text_PotentialLV{0:D2}_Silver", level);
            abilityList[0].IconDot.spriteName = "ListDot_White";
            abilityList[1].IconDot.spriteName = "ListDot_White";
            // Clearing the name removes the master ribbon sprite on panels that are not released.
            this.iconMaster.spriteName = null;
            // Both branches set the color, so a panel refilled after being grayed returns to full
            // opacity once its condition is met.
            if(isLimitBreaked)
            {
                this.background.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                labelTeams.text = "経験値MAXで解放";
            }
            else
            {
                this.background.color = GRAY_OUT_COLOR;
                labelTeams.text = string.Format("限界突破{0}回で解放可能", level);
            }
        }
    }

    /// <summary>
    /// 個々の秘奥義.
    /// </summary>
    [Serializable]
    public class Ability
    {
        /// <summary>
        /// Serializable so that each row's dot and label can be assigned in the inspector as an
        /// array element.
        /// </summary>
        [SerializeField]
        private UISprite iconDot;
        [SerializeField]
        private UILabel labelAbility;

        public UISprite IconDot
        {
            get
            {
                return this.iconDot;
            }
        }

        public UILabel LabelAbility
        {
            get
            {
                return this.labelAbility;
            }
        }
    }
}
