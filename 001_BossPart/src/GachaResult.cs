/*
 * Holds the result of a gacha draw for the result screens and switches among their subpages.
 * Initialize builds the page model and passes its character list to the detailed page. Set keeps a
 * separate GachaResultModel and rebuilds an iterator over its characters. ChangePage swaps child
 * objects named after GachaResultPageType members.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaResult : MonoBehaviour
{
    #region Field
    private GachaPage_ResultModel gachaResultModel;
    private GachaResultPageType currentPage;

    [SerializeField]
    private GachaPage_Slot slotPage;
    [SerializeField]
    private GachaPage_BonusSheet bonusSheetPage;
    [SerializeField]
    private GachaPage_Detailed detailedPage;
    [SerializeField]
    private GachaPage_List listPage; 
    #endregion

    #region Field(Property)
    private static GachaResult instance;

    /// <summary>
    /// The gacha result of the scene (made when the scene has none, for the screens that only
    /// keep the result).
    /// </summary>
    public static GachaResult Instance
    {
        // Looks up the scene's GachaResult on first use, or creates a bare GameObject named
        // GachaResult when there is none. Such an object has no serialized pages or page children,
        // which Initialize and ChangePage need.
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GachaResult>();
            }
            if (instance == null)
            {
                instance = new GameObject("GachaResult").AddComponent<GachaResult>();
            }
            return instance;
        }
    }

    /// <summary>
    /// The last draw's result and its characters, one by one.
    /// </summary>
    public GachaResultModel Data { get; private set; } = new GachaResultModel();
    public GachaCharaUtil.Iterator<int, GachaResultModel.GachaResultDetail> CharaIter { get; private set; }

    public GachaResult Set(Dictionary<string, object> data)
    {
        // Returns this so calls can be chained, as in Instance.Set(data).CharaIter.
        Data = new GachaResultModel(data);
        ResetCharaIter();
        return this;
    }

    public void ResetCharaIter()
    {
        // Always replaced with a fresh iterator. It stays empty when there is no data or no detail
        // list; otherwise it is filled with (id, detail) pairs in list order.
        CharaIter = new GachaCharaUtil.Iterator<int, GachaResultModel.GachaResultDetail>();
        if (Data == null || Data.gachaResultDetail == null)
        {
            return;
        }
        foreach (GachaResultModel.GachaResultDetail detail in Data.gachaResultDetail)
        {
            CharaIter.Add(new GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail>(detail.id, detail));
        }
    }

    public GachaPage_ResultModel GachaResultModel
    {
        get { return gachaResultModel; }
    }

    public GachaResultPageType CurrentPage
    {
        get { return currentPage; }
    }

    public GachaPage_Slot SlotPage
    {
        get { return slotPage; }
    }

    public GachaPage_BonusSheet BonusSheetPage
    {
        get { return bonusSheetPage; }
    }

    public GachaPage_Detailed DetailedPage
    {
        get { return detailedPage; }
    }

    public GachaPage_List ListPage
    {
        get { return listPage; }
    }
    #endregion

    #region Method
    public void Initialize(Dictionary<string, object> data)
    {
        gachaResultModel = new GachaPage_ResultModel(data);
        // The detailed page receives the model's own list instance.
        detailedPage.ListCharInfo = gachaResultModel.ListGacha;
    }

    /// <summary>
    /// The same swap as GachaManager.ChangePage, but over children of this transform; asking for
    /// the current page disables and re-enables it.
    /// </summary>
    public void ChangePage(GachaResultPageType pageType)
    {
        GameObject page = transform.Find(currentPage.ToString()).gameObject;
        page.SetActive(false);
        page.SendMessage("OnPageDisable", SendMessageOptions.DontRequireReceiver);

        currentPage = pageType;

        page = transform.Find(currentPage.ToString()).gameObject;
        page.SetActive(true);
        page.SendMessage("OnPageEnable", SendMessageOptions.DontRequireReceiver);
    } 
    #endregion
}
