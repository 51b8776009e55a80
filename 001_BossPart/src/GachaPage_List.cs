/*
 * Builds the gacha result list page. When the page is enabled, CoInit sets up the bottom buttons
 * and removes containers left from the last visit. It then adds one captioned container per
 * non-empty section, in the order characters, bonus sheet items, extra bonus items and gauge gacha
 * items, stacking each below the ones already placed, and finally resets the scroll view. The
 * buttons lead back to the top page, to the gauge gacha result page, or to a repeat draw through
 * the confirm popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaPage_List : MonoBehaviour {
    #region Constants.
    private const int BUTTON_MARGIN = 130;
    #endregion

    #region Serialize members.
    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UIWidget topMargin;

    [SerializeField]
    private UIButton btnRight;

    [SerializeField]
    private UIButton btnLeft;
    #endregion

    #region Member variables.
    /// <summary>
    /// Containers created on the current visit, in placement order; their summed heights decide
    /// where the next container goes.
    /// </summary>
    private List<GachaPage_ListContainer> containerList = new List<GachaPage_ListContainer>();

    private static readonly string LABEL_GACHA_CAPTION = "船員";                        // ガチャ演出ラベルキャプション.
    private static readonly string LABEL_BONUS_SHEET_CAPTION = "ボーナスシート取得アイテム";    // ボーナスシート獲得ラベルキャプション.
    private static readonly string LABEL_GAUGE_GACHA_CAPTION = "財宝航路取得アイテム"; // 財宝航路ガチャ獲得ラベルキャプション.
    private static readonly string LABEL_OTHER_CAPTION = "おまけアイテム";              // その他ラベルキャプション.
    #endregion

    #region Unity functions.
    #endregion

    #region Public functions.
    public void OnChangeGachaPageTop()
    {
        SoundManager.PlaySelectSound();

        GachaManager.ChangePage(GachaPageType.Top);
    }

    public void OnOneMoreGacha()
    {
        // The repeat draw uses the settings carried in the current result's OneMoreGacha, and the
        // gacha count comes from the popup's confirm callback.
        var oneMore = GachaManager.Instance.GachaResult.GachaResultModel.OneMoreGacha;
        GachaConfirmPopup.Instance.OpenPopup(
            oneMore.ConfirmMessage, oneMore.ObjectCategory, oneMore.ItemId,
            oneMore.Price, oneMore.ItemHaveCount, oneMore.GachaMaxCount,
            confirm =>
            {
                ResourceLoader.Unload();
                GachaManager.Instance.OnExecuteGacha(oneMore.GachaApiType, oneMore.GachaId, oneMore.ItemId, confirm.GachaCount);
            }
        );
    }

    public void OnGaugeGacha()
    {
        SoundManager.PlaySelectSound();
        GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.GaugeGacha);
    }

    void OnPageEnable()
    {
        StartCoroutine(CoInit());
    }

    void OnDisable()
    {
        // Hiding the scroll view on disable keeps the old containers out of sight until the next
        // CoInit has removed them.
        scrollView.gameObject.SetActive(false);
    }

    IEnumerator CoInit()
    {
        var resultModel = GachaManager.Instance.GachaResult.GachaResultModel;

        SetButton();

        // 初期化前に一旦コンテナは削除しておく.
        yield return StartCoroutine(DestroyContainer());

        // By this point the old containers are destroyed and containerList is empty, so height
        // sums start from zero.
        scrollView.gameObject.SetActive(true);

        if (resultModel.ListGacha.Count != 0)
        {
            // Sorted on the keys rarity, character id, current plus and after plus, passed in that
            // order.
            resultModel.ListGacha.Sort(
                charInfo => charInfo.MChar.Rarity,
                charInfo => charInfo.CharId,
                charInfo => charInfo.CurrentPlus,
                charInfo => charInfo.AfterPlus
            );

            yield return CreateContainer(
                LABEL_GACHA_CAPTION,
                container =>
                {
                    for (var i = 0; i < resultModel.ListGacha.Count; i++)
                    {
                        GachaPage_ListContainerCharacter.Create(container.Grid, resultModel.ListGacha[i]);
                    }
                }
            );
        }

        // A non-null bonus sheet gets a container even when none of its entries has getFlag set;
        // only flagged entries become items.
        if (resultModel.BonusSheetModel != null)
        {
            yield return CreateContainer(
                LABEL_BONUS_SHEET_CAPTION,
                container =>
                {
                    for (var i = 0; i < resultModel.BonusSheetModel.itemSheetList.Count; i++)
                    {
                        if (resultModel.BonusSheetModel.itemSheetList[i].getFlag)
                        {
                            int objectCategory = resultModel.BonusSheetModel.itemSheetList[i].categoryId;
                            int objectId = resultModel.BonusSheetModel.itemSheetList[i].itemId;
                            int amount = resultModel.BonusSheetModel.itemSheetList[i].amount;

                            GachaPage_ListContainerItem.Create(container.Grid, objectCategory, objectId, amount);
                        }
                    }
                }
            );
        }

        if (resultModel.ListGachaBonus.Count != 0)
        {
            yield return CreateContainer(
                LABEL_OTHER_CAPTION,
                container =>
                {
                    for (var i = 0; i < resultModel.ListGachaBonus.Count; i++)
                    {
                        int objectCategory = resultModel.ListGachaBonus[i].ObjectCategory;
                        int objectId = resultModel.ListGachaBonus[i].ObjectId;
                        int amount = resultModel.ListGachaBonus[i].Amount;

                        GachaPage_ListContainerItem.Create(container.Grid, objectCategory, objectId, amount);
                    }
                }
            );
        }

        if (resultModel.ListGaugeGachaItem.Count != 0)
        {
            yield return CreateContainer(
                LABEL_GAUGE_GACHA_CAPTION,
                container =>
                {
                    for (var i = 0; i < resultModel.ListGaugeGachaItem.Count; i++)
                    {
                        int objectCategory = resultModel.ListGaugeGachaItem[i].ObjectCategory;
                        int objectId = resultModel.ListGaugeGachaItem[i].ObjectId;
                        int amount = resultModel.ListGaugeGachaItem[i].Amount;

                        GachaPage_ListContainerItem.Create(container.Grid, objectCategory, objectId, amount);
                    }
                }
            );
        }

        // Removes any SpringPanel left on the scroll view before resetting it, so an earlier
        // spring motion does not move the freshly built list.
        SpringPanel springPanel = scrollView.GetComponent<SpringPanel>();
        Destroy(springPanel);
        scrollView.ResetPosition();
    }

    IEnumerator CreateContainer(string caption, Action<GachaPage_ListContainer> onCreateItem)
    {
        var container = GachaPage_ListContainer.Create(scrollView.gameObject);
        // A null container means its prefab could not be loaded; the section is skipped and
        // nothing is added to containerList.
        if (container == null)
        {
            yield break;
        }

        container.LabelCaption = caption;

        onCreateItem(container);
        container.Grid.Reposition();
        // Waiting for the end of the frame lets the repositioned grid settle before the container
        // is positioned.
        yield return new WaitForEndOfFrame();

        SetContainerPosition(container);
        // The container is added only after positioning, so GetContainerHeightSum covered the
        // earlier containers alone.
        containerList.Add(container);
    }

    void SetContainerPosition(GachaPage_ListContainer container)
    {
        Vector3 position = Vector3.zero;
        // Puts the container below the top margin and every earlier container, offset by its size
        // widget: margin 50, widget y -20, height 200 and earlier sum 300 give y = -(50 - 20 + 100
        // + 300) = -430.
        position.y = -(topMargin.height + container.SizeChecker.transform.localPosition.y + container.SizeChecker.height / 2 + GetContainerHeightSum());
        container.transform.localPosition = position;
    }

    float GetContainerHeightSum()
    {
        float sumHeight = 0;

        for (int i = 0; i < containerList.Count; i++)
        {
            sumHeight += containerList[i].SizeChecker.height;
        }

        return sumHeight;
    }

    IEnumerator DestroyContainer()
    {
        for (int i = 0; i < containerList.Count; i++)
        {
            Destroy(containerList[i].gameObject);
        }

        // Destroy takes effect at the end of the frame, so the list is cleared only after waiting
        // for it.
        yield return new WaitForEndOfFrame();

        containerList.Clear();
    }

    void SetButton()
    {
        GachaPage_ResultModel resultModel = GachaManager.Instance.GachaResult.GachaResultModel;
        // On the treasure route the right button leads to the gauge gacha page, and otherwise it
        // returns to the gacha top. EventDelegate.Set replaces any earlier click handler.
        if (resultModel.IsTreasureRoute)
        {
            btnRight.transform.Find("Label").GetComponent<UILabel>().text = "財宝航路へ";
            EventDelegate.Set(btnRight.onClick, OnGaugeGacha);
        }
        else
        {
            btnRight.transform.Find("Label").GetComponent<UILabel>().text = "O K";
            EventDelegate.Set(btnRight.onClick, OnChangeGachaPageTop);
        }

        // ワンモアガチャフラグが存在してたら、右ボタンを変更
        if (IsOneMore)
        {
            // With a repeat draw available, the right and left buttons sit BUTTON_MARGIN units
            // either side of centre.
            SetButtonPosX(btnRight, BUTTON_MARGIN);
            btnLeft.gameObject.SetActive(true);
            SetButtonPosX(btnLeft, -BUTTON_MARGIN);
            btnLeft.transform.Find("Label").GetComponent<UILabel>().text = "続けて紹介";
            EventDelegate.Set(btnLeft.onClick, OnOneMoreGacha);
        }
        else
        {
            // Otherwise the right button is centred and the left one hidden.
            SetButtonPosX(btnRight, 0);
            btnLeft.gameObject.SetActive(false);
        }
    }

    void SetButtonPosX(UIButton btn, int posX)
    {
        // Only x changes; y and z keep their current values.
        Vector3 pos = btn.transform.localPosition;
        pos.x = posX;
        btn.transform.localPosition = pos;
    }
    #endregion

    #region Event handler.
    #endregion
    //ワンモアガチャフラグチェック
    private bool IsOneMore
    {
        // True only when the result carries a OneMoreGacha entry whose IsOneMore flag is set.
        get
        {
            if (GachaManager.Instance.GachaResult.GachaResultModel.OneMoreGacha == null)
            {
                return false;
            }
            if (!GachaManager.Instance.GachaResult.GachaResultModel.OneMoreGacha.IsOneMore)
            {
                return false;
            }
            return true;
        }
    }
}
