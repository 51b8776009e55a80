/*
 * Base for the potential screens, holding the serialized character-card widgets and the shared
 * page entry points. InitPage and UpdatePage do nothing here; subclasses override them and call
 * one of the SetChara overloads. The path overload also loads the icon texture, and the other
 * leaves the icon unchanged.
 */
using UnityEngine;

public class PotentialUIBase : MonoBehaviour
{
    [System.Serializable]
    public class Character
    {
        public UITexture textureIcon;
        public UILabel labelName;
        public UISprite spriteBackground;
        public UISprite spriteRarity;
        public UISprite spriteElement;
        public UISprite spritePotential;
    }

    [SerializeField] protected Character chara;

    public virtual void InitPage(TUserChar charaInfo, string path)
    {
    }

    public virtual void UpdatePage(TUserChar charaInfo)
    {
    }

    protected virtual void SetChara(TUserChar charaInfo, string path)
    {
        // The texture is loaded through ResourceLoader from the given path on each InitPage call.
        this.chara.textureIcon.mainTexture = ResourceLoader.Load<Texture2D>(path);

        this.chara.labelName.text = charaInfo.Name;
        // Sprite names use two-digit padding, so rarity 5 maps to chara_rank05 and potential level
        // 3 to PotentialIcon_Lv03.
        this.chara.spriteRarity.spriteName = "chara_rank" + FormatValue(charaInfo.Rarity);
        this.chara.spriteElement.spriteName = "type_icon_" + charaInfo.ElementInitial;
        this.chara.spritePotential.spriteName = "PotentialIcon_Lv" + FormatValue(charaInfo.PotentialLv);
    }

    protected virtual void SetChara(TUserChar charaInfo)
    {
        this.chara.labelName.text = charaInfo.Name;
        this.chara.spriteRarity.spriteName = "chara_rank" + FormatValue(charaInfo.Rarity);
        this.chara.spriteElement.spriteName = "type_icon_" + charaInfo.ElementInitial;
        this.chara.spritePotential.spriteName = "PotentialIcon_Lv" + FormatValue(charaInfo.PotentialLv);
    }

    private string FormatValue(int value)
    {
        return string.Format("{0:D" + 2 + "}", value);
    }
}
