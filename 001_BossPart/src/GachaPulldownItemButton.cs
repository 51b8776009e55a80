/*
 * One numbered button in the draw-count pulldown. CreateButton builds it under a grid and hands it
 * to a callback for the caller to configure, and OnClick forwards clicks to the handler that
 * callback set.
 */
using UnityEngine;
using System;

public class GachaPulldownItemButton : MonoBehaviour
{
    static readonly string GACHA_PULLDOWN_BUTTON_ITEM_PATH = "Prefabs/Gacha/GachaPulldownItemButton";

    [SerializeField] UILabel labelNum;
    [SerializeField] UIButton button;
    int num;
    Action<GachaPulldownItemButton> onButtonClick;

    public UIButton Button { get { return button; } }

    public int Num { get { return num; } }

    /// <summary>
    /// ガチャ回数ボタンを作成
    /// </summary>
    public static void CreateButton(UIGrid parent, int num, Action<GachaPulldownItemButton> callback)
    {
        var prefab = ResourceLoader.Load<GameObject>(GACHA_PULLDOWN_BUTTON_ITEM_PATH, false, false);
        // If the prefab cannot be loaded, an error is reported and the callback still runs, with
        // null.
        if(prefab == null)
        {
            GachaManager.OnError("GachaConfirmPopup : Error prefab is null.", GachaErrorType.Error);
            callback(null);
            return;
        }
        var button = GameObject.Instantiate(prefab) as GameObject;
        var buttonData = button.GetComponent<GachaPulldownItemButton>();
        buttonData.num = num;
        buttonData.labelNum.text = num.ToString();

        button.transform.SetParent(parent.transform);
        button.transform.localPosition = Vector3.zero;
        button.transform.localScale = Vector3.one;
        // The callback runs before CreateButton returns.
        callback(buttonData);
    }

    /// <summary>
    /// ボタン押下時のコールバック
    /// </summary>
    public Action<GachaPulldownItemButton> OnButtonClick
    {
        set { onButtonClick = value; }
        get { return onButtonClick; }
    }

    public void OnClick()
    {
        // Clicks are ignored until a handler has been assigned.
        if(OnButtonClick != null)
        {
            OnButtonClick(this);
        }
    }
}
