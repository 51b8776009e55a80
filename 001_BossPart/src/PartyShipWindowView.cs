/*
 * Shows a ship's per-element attack totals, HP, level, HP and attack corrections, name and image,
 * keeping the ship readable through ShipInfo.
 */
using UnityEngine;

public class PartyShipWindowView : MonoBehaviour
{
	public UITexture ship_image;
	public UILabel atk_r_lbl;
	public UILabel atk_g_lbl;
	public UILabel atk_b_lbl;
	public UILabel hp_lbl;
	public UILabel lv_lbl;
	public UILabel hp_correction_lbl;
	public UILabel atk_correction_lbl;
	public UILabel ship_name_lbl;

	private TUserShip ship_info;
	public TUserShip ShipInfo
    {
        get { return ship_info; }
    }
	
    public void SetShipInfo(TUserShip data)
    {
        ship_info = data;

        atk_r_lbl.text = string.Empty + data.GetElementTotalAttack(1);
        atk_g_lbl.text = string.Empty + data.GetElementTotalAttack(2);
        atk_b_lbl.text = string.Empty + data.GetElementTotalAttack(3);

        hp_lbl.text = string.Empty + data.TotalHp;
        lv_lbl.text = string.Empty + data.Lv + "/" + data.MaxLv;
        // Corrections get a plus sign, e.g. 10 gives "+10%".
        hp_correction_lbl.text = "+" + data.HpCorrection + "%";
        atk_correction_lbl.text = "+" + data.AttackCorrection + "%";
        ship_name_lbl.text = data.Name;

        // The old image is cleared before LoadShipImage loads the texture from the path for the
        // ship id.
        ship_image.mainTexture = null;
        LoadShipImage();
    }

    private void LoadShipImage()
    {
        string ship_path = AssetBundlePath.GetShipTexturePath(this.ship_info.ShipId);

        Texture2D texture = ResourceLoader.Load<Texture2D>(ship_path, true, false);

        this.ship_image.mainTexture = texture;
    }
}
