/*
 * Holds references to one clear-condition entry's condition, reward image, star count and
 * clear-state widgets for other code to fill; it has no behaviour of its own.
 */
using UnityEngine;

public class StageDropConditionSetting : MonoBehaviour {

    public UILabel Label_Condition;         //攻略条件
    public UILabel Label_Reward;            //報酬

    public UITexture Texture_Reward;        //報酬画像    

    public UILabel   Label_StarNum;         //スター数
    public UISprite  Sprite_Clear;          //クリア状態
    public GameObject StarObj;              //星の親オブジェクト

}
