/*
 * Entry point for gacha confirmation, reached through a static instance set in Awake. It first
 * checks that the player holds enough of the cost item and, if not, shows a shortage popup chosen
 * by category. Otherwise it works out how many draws the holdings allow and opens either the
 * single or the multi-draw popup.
 */
using UnityEngine;
using System;

public class GachaConfirmPopup : MonoBehaviour
{
    static GachaConfirmPopup instance;
    public static GachaConfirmPopup Instance { get { return instance; } }

    [SerializeField] GachaConfirmOnce oncePopup;
    [SerializeField] GachaConfirmMulti multiPopup;
    [SerializeField] PopupWindow errorPopup;

    static readonly string ERROR_MESSAGE_CRYSTAL = "紹介してもらうためのクリスタルが不足しています\nクリスタルを購入しますか？";
    static readonly string ERROR_MESSAGE_GACHA_POINT = "紹介してもらうための紹介Ptが不足しています";
    static readonly string ERROR_MESSAGE_TICKET = "紹介してもらうためのチケットが不足しています";

    static readonly string YES_TEXT = "は い";
    static readonly string CANCEL_TEXT = "いいえ";

    void Awake()
    {
        instance = this;
    }

    public void OpenPopup(string message, int categoryId, int itemId,  int itemUseCount, int itemHaveCount, int maxGachaCount,  Action<GachaConfirmBase> onButtonAction)
    {
        SoundManager.PlaySelectSound();
        if(itemHaveCount < itemUseCount)
        {
            OpenErrorPopup(categoryId);
            return;
        }
        if(maxGachaCount <= 0)
        {
            DebugUtils.LogError("Error : GachaConfirmPopup. maxGachaCount <= 0.");
            maxGachaCount = 1;
        }

        // A zero cost is treated as 1 to avoid dividing by zero, so the draw count then equals the
        // amount held.
        var useCount = (itemUseCount == 0 ? 1 : itemUseCount);
        // E.g. have 25, use 10 and max 5 give 25 / 10 = 2 draws, so the multi popup offers 1 and
        // 2. With max 1 the count is capped to 1 and the single popup opens.
        var gachaCount = itemHaveCount/useCount;

        if(gachaCount > maxGachaCount)
        {
            gachaCount = maxGachaCount;
        }

        if(gachaCount == 1)
        {
            oncePopup.OpenPopup(message, categoryId, itemId, itemUseCount, itemHaveCount, onButtonAction);
        }
        else
        {
            multiPopup.OpenPopup(message, categoryId, itemId, itemUseCount, itemHaveCount, gachaCount, onButtonAction);
        }
    }

    void OpenErrorPopup(int categoryId)
    {
        errorPopup.YesButtonText = YES_TEXT;
        errorPopup.NoButtonText = CANCEL_TEXT;
        // Only the crystal shortage opens a purchase page on Yes. The other categories show just a
        // message, and their Yes does nothing.
        if(categoryId == (int)GachaCategory.Crystal)
        {
            errorPopup.MessageText = ERROR_MESSAGE_CRYSTAL;
            errorPopup.Open(() =>
                {
                    GachaManager.MoveWebviewPage(EnvironmentConfig.CrystalPageURL);
                }, () => { });
        }
        else if(categoryId == (int)GachaCategory.GachaPoint)
        {
            errorPopup.MessageText = ERROR_MESSAGE_GACHA_POINT;
            errorPopup.Open(() => { }, null);
        }
        else
        {
            errorPopup.MessageText = ERROR_MESSAGE_TICKET;
            errorPopup.Open(() => { }, null);
        }
    }
}
