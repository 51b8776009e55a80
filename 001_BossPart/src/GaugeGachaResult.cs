/*
 * Runs the gauge gacha result page. On enable it hides the effects and the island road, widens the
 * road panel, and calls the treasure route API behind the loading screen. The treasure result
 * becomes a GaugeGachaModel, the start effect plays for its clip length, and the road starts
 * scrolling. When scrolling ends, WaitConfirmButtonCor plays the end effect and shows the icon of
 * each treasure gacha item picked up, and NextPage moves on to the slot page, the list page or the
 * gacha top. The skip button ends the scroll at once and moves on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GaugeGachaResult : MonoBehaviour {
    [SerializeField] private Animation startEffect;
    [SerializeField] private UIPanel itemRoadPanel;
    [SerializeField] private GachaGaugeGachaItemRoad itemRoad;
    [SerializeField] private GameObject confirmPopup;
    [SerializeField] private Animator endEffect;
    [SerializeField] private UITexture oneMoreIconTexture;
    [SerializeField] private Animation oneMoreIconAnim;

    void OnPageEnable()
    {
        endEffect.gameObject.SetActive(false);
        oneMoreIconAnim.gameObject.SetActive(false);
        startEffect.gameObject.SetActive(false);
        itemRoadPanel.gameObject.SetActive(false);
        itemRoad.SetActiveIslands(false);

        var viewSize = itemRoadPanel.GetViewSize();
        // Keeps the panel height and makes the panel 20 units wider than the screen, so a 1280
        // screen gives 1300.
        itemRoadPanel.SetRect(0, 0, Screen.width + 20, viewSize.y);

        BaseSingleton<Loading>.Instance.SetActive(true);
        StartCoroutine(GachaManager.ExecuteTreasureRouteApi(result =>
        {
            if(result == null)
            {
                return;
            }

            // The result model is initialised before the treasure data is read, and NextPage later
            // reads its lists.
            GachaManager.Instance.GachaResult.Initialize(result);

            if (result.ContainsKey("treasure"))
            {
                var dicTreasure = result.GetObject<Dictionary<string, object>>("treasure");
                StartCoroutine(OnApiFinished(dicTreasure));
            }
            else
            {
                GachaManager.OnError("財宝航路結果:Treasure = null.", GachaErrorType.Exception);
            }

            BaseSingleton<Loading>.Instance.SetActive(false);
        }));
    }

    public void OnSkipButton()
    {
        SoundManager.PlaySelectSound();

        itemRoad.ScrollForceFinish();

        NextPage();
    }

    private IEnumerator OnApiFinished(Dictionary<string, object> data)
    {
        if (data.ContainsKey("treasureResult")
         && data.IsDictionary("treasureResult"))
        {
            var multipleModel = new GaugeGachaModel(data.GetObject<Dictionary<string, object>>("treasureResult"));
            itemRoad.SetData(multipleModel);

            itemRoadPanel.gameObject.SetActive(true);
            startEffect.gameObject.SetActive(true);
            // Scrolling starts only after the start effect's clip has run its full length.
            yield return new WaitForSeconds(startEffect.clip.length);
            itemRoad.StartScroll(OnScrollFinished);
        }
        else
        {
            GachaManager.OnError("財宝航路の結果データエラー", GachaErrorType.Exception);
        }

        yield return null;
    }

    public void OnConfirmButton()
    {
        confirmPopup.SetActive(false);
    }

    private IEnumerator WaitConfirmButtonCor()
    {
        bool isGetGacha = false;
        for (int i = 0; i < itemRoad.GetItemInfo.Count; i++)
        {
            if(itemRoad.GetItemInfo[i].category != ItemCategory.TREASURE_GACHA)
            {
                continue;
            }
            isGetGacha = true;
            break;
        }

        endEffect.gameObject.SetActive(true);
        // The end animation branches on whether any picked-up item has the category
        // TREASURE_GACHA.
        endEffect.SetBool("haveOneMore", isGetGacha);
        yield return new WaitForSeconds(3f);

        if(isGetGacha)
        {
            for (int i = 0; i < itemRoad.GetItemInfo.Count; i++)
            {
                if (itemRoad.GetItemInfo[i].category != ItemCategory.TREASURE_GACHA)
                {
                    continue;
                }
                oneMoreIconTexture.mainTexture = ItemUtility.GetTexture(itemRoad.GetItemInfo[i].category, itemRoad.GetItemInfo[i].id);
                oneMoreIconAnim.gameObject.SetActive(true);
                // Each such item shows its icon for 1.5 seconds in turn, so two items take 3
                // seconds after the 3-second end effect, then 1 more second before moving on.
                yield return new WaitForSeconds(1.5f);
                oneMoreIconAnim.gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }

        NextPage();
        yield return null;
    }


    private void NextPage()
    {
        var gachaList = GachaManager.Instance.GachaResult.GachaResultModel.ListGacha;
        var itemList = GachaManager.Instance.GachaResult.GachaResultModel.ListGaugeGachaItem;

        var ExistsGacha = gachaList.Count > 0;
        var ExistsItem = itemList.Count > 0;

        // Characters take priority: any drawn character leads to the slot page, items alone lead
        // to the list page, and neither leads back to the gacha top.
        if (ExistsGacha)
        {
            GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.Slot);
        }
        else if (ExistsItem)
        {
            GachaManager.Instance.GachaResult.ChangePage(GachaResultPageType.List);
        }
        else
        {
            GachaManager.ChangePage(GachaPageType.Top);
        }
    }

    private void OnScrollFinished()
    {
        StartCoroutine(WaitConfirmButtonCor());
    }
}
