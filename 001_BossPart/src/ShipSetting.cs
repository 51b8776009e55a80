/*
 * Shows the ship that can be obtained: SetShipSettingData looks up the ship by id in the master
 * data, loads "Textures/ships/<id>" as its image and writes its name after a coloured prefix.
 */
using UnityEngine;

public class ShipSetting : MonoBehaviour {

    public UITexture shipTexture = null;        //獲得可能船画像2016/03/08
    public UILabel shipNameLabel = null;        //獲得可能船名2016/03/08

    public void SetShipSettingData(int shipID)
    {
        MShip ship = MasterDataManager.Instance.MShipList.Get(shipID);

        //画像をセット
        Texture2D img_ = ResourceLoader.Load<Texture2D>("Textures/ships/" + shipID.ToString());
        shipTexture.mainTexture = img_;     //画像をセット

        //船名をセット
        shipNameLabel.text = "[99CCFF]獲得可能船：[-]" + ship.Name;
    }
}
