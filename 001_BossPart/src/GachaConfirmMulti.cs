/*
 * Confirmation popup that also lets the player choose how many draws to make. A pulldown lists
 * buttons from 1 to the allowed maximum. Picking one updates GachaCount, the count label and the
 * balance preview, moves the highlight and plays the close animation. The use and have counts are
 * kept from SetPopupInfo for that recomputation. isResetPulldown scrolls the list back to its
 * start only on the first pulldown open after the popup was confirmed or cancelled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GachaConfirmMulti : GachaConfirmBase
{
    /// <summary>
    /// Components are given on a 0–255 scale and divided down, e.g. 90 / 255 ≈ 0.35.
    /// </summary>
    static readonly Color DEFAULT_COLOR = (new Color(90, 90, 90, 255)) / 255;
    static readonly Color SELECTED_COLOR = (new Color(66, 200, 200, 255)) / 255;

    [SerializeField] GameObject pulldownWindow;
    [SerializeField] UIButton pullDownButton;
    [SerializeField] UILabel lblGachaCount;
    [SerializeField] Animation pulldownWindowAnim;
    [SerializeField] UIScrollView pulldownScrollView;

    UIButton selectedItem;

    int useCount;
    int haveCount;

    /// <summary>
    /// True until the pulldown has been opened once during this showing of the popup.
    /// </summary>
    bool isResetPulldown = true;
    
    public void OpenPopup(string message, int categoryId, int itemId,  int useCount, int haveCount, int maxGachaCount,  Action<GachaConfirmBase> onButtonAction)
    {
        SetPopupInfo(message, categoryId, itemId, useCount, haveCount, maxGachaCount, onButtonAction);
        OpenPopup();
    }

    protected void SetPopupInfo(string message, int categoryId, int itemId, int useCount, int haveCount, int maxGachaCount, Action<GachaConfirmBase> onButtonAction)
    {
        base.SetPopupInfo(message, categoryId, itemId, useCount, haveCount, onButtonAction);

        this.useCount = useCount;
        this.haveCount = haveCount;

        lblGachaCount.text = GachaCount.ToString();

        SetPulldownButton(maxGachaCount);
    }

    void SetPulldownButton(int maxGachaCount)
    {
        // Buttons from an earlier opening are destroyed before new ones are made for the current
        // maximum.
        DestroyPulldownButton();
        var grid = pulldownScrollView.transform.Find("Grid").GetComponent<UIGrid>();

        for(int i = 1; i <= maxGachaCount; i++)
        {
            GachaPulldownItemButton.CreateButton(grid, i, (buttonData) =>
                {
                    buttonData.name = i + "_PulldownButton";
                    buttonData.OnButtonClick = OnPulldownItemClick;
                    // The base SetPopupInfo has just reset GachaCount to 1, so on opening the
                    // button for 1 is the highlighted one.
                    if(GachaCount == buttonData.Num)
                    {
                        selectedItem = buttonData.Button;
                        buttonData.Button.defaultColor = SELECTED_COLOR;
                    }
                    grid.repositionNow = true;
                });
        }
    }

    void DestroyPulldownButton()
    {
        var grid = pulldownScrollView.transform.Find("Grid").GetComponent<UIGrid>();
        foreach(Transform child in grid.transform){ Destroy(child.gameObject); }
    }

    public override void OnNegativeButtonClick()
    {
        base.OnNegativeButtonClick();

        isResetPulldown = true;
    }

    ///ボタン//////////////////////////////////////////////////////////////////////////////////////

    public override void OnPositiveButtonClick()
    {
        base.OnPositiveButtonClick();

        isResetPulldown = true;
    }

    public void OnPulldownButtonClick()
    {
        pulldownWindow.SetActive(true);

        if(isResetPulldown)
        {
            pulldownScrollView.SetDragAmount(0, 0, true);
        }

        isResetPulldown = false;
    }

    public void OnPulldownItemClick(GachaPulldownItemButton itemButton)
    {
        GachaCount = itemButton.Num;
        lblGachaCount.text = GachaCount.ToString();
        // Uses the counts cached in SetPopupInfo, e.g. choosing 3 with have 40 and use 10 shows
        // "40 → 10".
        SetItemCount(haveCount, useCount);

        ChangeSelectedItemColor(itemButton.Button);

        ClosePulldown();
    }

    void ChangeSelectedItemColor(UIButton button)
    {
        selectedItem.defaultColor = DEFAULT_COLOR;
        selectedItem = button;
        selectedItem.defaultColor = SELECTED_COLOR;
    }

    public void OnClosePulldown()
    {
        ClosePulldown();
    }

    void ClosePulldown()
    {
        StartCoroutine(ClosePulldownWindow());
    }

    IEnumerator ClosePulldownWindow()
    {
        // The window is switched off only after the close animation finishes, polling once per
        // frame.
        pulldownWindowAnim = pulldownWindow.GetComponent<Animation>();
        pulldownWindowAnim.Play("Numeral_List_Close");

        while(pulldownWindowAnim.isPlaying)
        {
            yield return null;
        }

        pulldownWindow.SetActive(false);
    }

    //////////////////////////////////////////////////////////////////////////////////////ボタン///
}
