/*
 * Holds references to one lucky-drop entry's part name, position, reward texture and star widgets
 * for other code to fill; it has no behaviour of its own.
 */
using UnityEngine;


public class StageDropLuckSetting : MonoBehaviour {
    public UILabel Label_PartsName;         //パーツ名
    public UILabel Label_PartsPosition;     //部位

    public UITexture Texture_Reward;        //テクスチャ
    
    public GameObject Star_Object;          //スターオブジェクト
    public UILabel Label_StarNum;           //スター数

    public UISprite Sprite_Star;            //スプライトスター
}
