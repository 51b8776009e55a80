/*
 * Shows a troop's ship summary with element attack totals, HP, level, name and two-digit troop
 * number, fills five crew slots from the ship's crew keyed 1 to 5, then loads the ship image. A
 * filled slot gets its icon, a background shape and an element tint; an unset slot is hidden and
 * drawn as an empty white frame. InitCharaImage hides every crew icon.
 */
using UnityEngine;

public class PartyFormationView : MonoBehaviour
{
    public UILabel atk_r_lbl;
    public UILabel atk_g_lbl;
    public UILabel atk_b_lbl;
    public UILabel hp_lbl;
    public UILabel lv_lbl;
    public UILabel ship_name_lbl;
    public UILabel unit_label;
    public UITexture ship_image;
    public UITexture[] chara_image = new UITexture[5];
    public UISprite[] chara_bg_sp = new UISprite[5];
    public GameObject chanageBaseTroop;
    public int TroopNum { get; private set; }

    private TUserShip ship_info;
    public TUserShip ShipInfo
    {
        get { return ship_info; }
    }
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }
    public void SetShipInfo(TUserShip data, int ship_num)
    {
        this.TroopNum = ship_num;

        ship_info = data;

        // Element ids 1, 2 and 3 feed the red, green and blue labels in that order.
        atk_r_lbl.text = string.Empty + data.GetElementTotalAttack(1);
        atk_g_lbl.text = string.Empty + data.GetElementTotalAttack(2);
        atk_b_lbl.text = string.Empty + data.GetElementTotalAttack(3);

        hp_lbl.text = string.Empty + data.TotalHp;
        lv_lbl.text = string.Empty + data.Lv + "/" + data.MaxLv;
        ship_name_lbl.text = data.Name;
        // D2 pads the troop number, e.g. 3 shows as "03".
        this.unit_label.text = string.Format("{0:D2}", ship_num);

        for (int i = 0; i < 5; ++i)
        {
            // Crew positions are 1-based, so array index i maps to position i + 1.
            if (ship_info.IsSetUserChar(i + 1))
                // キャラ設定されてる時
            {
                TUserChar crew = ship_info.UserChars[i + 1];

                if (crew != null)
                {

                    this.LoadCharaImage(chara_image[i], crew.CharId);

                    // The first four slots use the common background; only the fifth, index 4,
                    // uses the curved one.
                    if (i < 4)
                    {
                        chara_bg_sp[i].spriteName = "common_bg";
                    }
                    else
                    {
                        chara_bg_sp[i].spriteName = "curve_bg";
                    }

                    // An initial other than r, g or b keeps the slot's previous tint.
                    switch (crew.ElementInitial)
                    {
                        case "r":
                            chara_bg_sp[i].color = ColorDefine.MissionPartyFormationElementRed;
                            break;

                        case "g":
                            chara_bg_sp[i].color = ColorDefine.MissionPartyFormationElementGreen;
                            break;

                        case "b":
                            chara_bg_sp[i].color = ColorDefine.MissionPartyFormationElementBlue;
                            break;
                    }
                }
                else
                {
                    // A slot reported as set but holding null only logs an error; its image and
                    // background keep what they showed before.
                    DebugUtils.LogError("no chara data");
                }
            }
            else // キャラ未設定
            {
                chara_image[i].enabled = false;
                chara_bg_sp[i].spriteName = "empty01";
                // Unset slots are reset to opaque white so no tint from an earlier ship remains.
                chara_bg_sp[i].color = new Color(1, 1, 1, 1);
            }
        }

        this.LoadShipImage();
    }
    /// <summary>
    /// Loads a crew icon through ResourceLoader from the icon path for the character id and enables
    /// the texture.
    /// </summary>
    private void LoadCharaImage(UITexture texture, int chara_id)
    {
        string chara_path = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, chara_id);
        texture.enabled = true;
        texture.mainTexture = ResourceLoader.Load<Texture>(chara_path, true, false);
    }
    private void LoadShipImage()
    {
        string ship_path = AssetBundlePath.GetShipTexturePath(this.ship_info.ShipId);
        Texture2D texture = ResourceLoader.Load<Texture2D>(ship_path, true, false);
        this.ship_image.mainTexture = texture;
    }

    public void InitCharaImage()
    {
        this.chara_image.Each((texture, i) =>
        {
            if (texture.enabled)
            {
                texture.enabled= false;
            }
        });
    }
}
