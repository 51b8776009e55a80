/*
 * Holds two visibility toggles for GvG cut-ins in a single static instance, which is built when
 * the class is first used. The instance loads both toggles from PlayerPrefs, and every setter
 * writes its new value straight back as 1 or 0.
 */
using UnityEngine;

public class GvGSetting {

    //ゲームに1つしかない設定
    private static GvGSetting instance = new GvGSetting();

    private readonly string gvg_visibilityEnemyAndSubCutin ="gvg_visibilityEnemyAndSubCutin";
    private readonly string gvg_visibilityChatCutin = "gvg_visibilityChatCutin";
    private bool visibilityGvGEnemyAndSubCutin = true;
    private bool visibilityGvGChatCutin = true;

    private GvGSetting()
    {
        // The default of 1 makes a key that was never saved read as visible; any stored value
        // other than 1 reads as hidden.
        visibilityGvGEnemyAndSubCutin = PlayerPrefs.GetInt(gvg_visibilityEnemyAndSubCutin, 1) == 1 ? true : false;
        visibilityGvGChatCutin = PlayerPrefs.GetInt(gvg_visibilityChatCutin, 1) == 1 ? true : false;
    }

    public bool VisibilityGvGEnemyAndSubCutin
    {
        get { return visibilityGvGEnemyAndSubCutin; }
        set {
            visibilityGvGEnemyAndSubCutin = value;
            // The field and PlayerPrefs are updated together, so the getter and the next load
            // agree.
            PlayerPrefs.SetInt(gvg_visibilityEnemyAndSubCutin, value ? 1 : 0);
        }
    }    

    public bool VisibilityGvGChatCutin
    {
        get { return visibilityGvGChatCutin; }
        set {
            visibilityGvGChatCutin = value;
            PlayerPrefs.SetInt(gvg_visibilityChatCutin, value ? 1 : 0);
        }
    }

    public static GvGSetting GetInstance()
    {
        return instance;
    }
    
}
