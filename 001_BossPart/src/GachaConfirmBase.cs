/*
 * Shared base for the gacha confirmation popups. SetPopupInfo fills the message, icons and counts
 * and stores the confirm callback, and OpenPopup shows the object. The positive button hides the
 * popup and then passes the popup itself to that callback, so the caller can read GachaCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GachaConfirmBase : MonoBehaviour
{
    [SerializeField] protected UILabel lblMessage;
    [SerializeField] protected UITexture[] itemTextures;
    [SerializeField] protected UILabel lblUseCount;
    [SerializeField] protected UILabel lblHaveCount;

    [SerializeField] protected UIButton positiveButton;
    [SerializeField] protected UIButton negativeButton;
    [SerializeField] protected UIButton closeButton;

    int gachaCount;
    public int GachaCount
    {
        get { return gachaCount; }
        set
        {
            gachaCount = value;
            // The count is clamped so at least one draw is requested; 0 or a negative value
            // becomes 1.
            if(gachaCount < 1) { gachaCount = 1; }
        }
    }
    Action<GachaConfirmBase> actionPositiveButton;
    public Action<GachaConfirmBase> ActionPositiveButton
    {
        get { return actionPositiveButton; }
        set { actionPositiveButton = value; }
    }

    protected virtual void OpenPopup()
    {
        gameObject.SetActive(true);
    }

    protected virtual void SetPopupInfo(string message, int categoryId, int itemId, int useCount, int haveCount, Action<GachaConfirmBase> onButtonAction)
    {
        // Reset before SetItemCount so the balance preview starts from a single draw.
        GachaCount = 1;

        lblMessage.text = message;

        for(int i = 0; i < itemTextures.Length; i++)
        {
            itemTextures[i].mainTexture = ItemUtility.GetTexture(categoryId, itemId);
        }

        lblUseCount.text = useCount.ToString();

        SetItemCount(haveCount, useCount);

        ActionPositiveButton = onButtonAction;

        // NGUI's EventDelegate.Set replaces any earlier click handler, so reopening the popup does
        // not stack handlers.
        EventDelegate.Set(positiveButton.onClick, OnPositiveButtonClick);
    }

    //ボタン/////////////////////////////////////////////////////////////////////////////////////

    public virtual void OnPositiveButtonClick()
    {
        SoundManager.PlaySelectSound();
        StartCoroutine(CoActionPositiveButton());
    }

    public virtual void OnNegativeButtonClick()
    {
        SoundManager.PlayCancelSound();
        gameObject.SetActive(false);
    }

    /////////////////////////////////////////////////////////////////////////////////////ボタン//

    IEnumerator CoActionPositiveButton()
    {
        // Hidden before the callback. Nothing is yielded first, so both steps run within the
        // StartCoroutine call.
        gameObject.SetActive(false);
        if(ActionPositiveButton != null)
        {
            ActionPositiveButton(this);
        }
        yield break;
    }

    protected void SetItemCount(int haveCount, int useCount)
    {
        // Balance after the chosen draws, e.g. have 25, use 10 and count 2 give "25 → 5", with the
        // second number in an NGUI colour tag. The result can be negative.
        var leftItemHaveCount = haveCount - useCount * gachaCount;
        lblHaveCount.text = string.Format("{0} → [F56363FF]{1}", haveCount, leftItemHaveCount);
    }
}
