/*
 * Single-draw confirmation popup that fills the shared base fields and shows itself, leaving
 * GachaCount at 1.
 */
using UnityEngine;
using System;

public class GachaConfirmOnce : GachaConfirmBase
{

    public void OpenPopup(string message, int categoryId, int itemId, int useCount, int haveCount, Action<GachaConfirmBase> onButtonAction)
    {
        SetPopupInfo(message, categoryId, itemId, useCount, haveCount, onButtonAction);
        OpenPopup();
    }
}
