/*
 * Builds the scrolling result list shown after a draw. It holds one row per drawn character from
 * GachaResult, then one row per bonus item, a collider behind the bonus rows, and the OK button
 * row. OnEnable builds the rows only while GachaManager.isResultListLoaded is false and keeps the
 * panel hidden until a zero-delay callback has placed the bonus rows under the last character row.
 * checkLoading then shows the panel and hides the loading indicator. OnDisable destroys the rows
 * while the static DestroyFlg is set, and OnEnable sets that flag on every enable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GachaCharaUtil;
using GachaData;

public class GachaResultListController : BaseViewController {
    public GameObject scroll_table_obj;
    public UIGrid Grid;
    /// <summary>
    /// Rows are kept in build order. The layout callback in OnEnable reads the last character row
    /// and the first and last bonus rows.
    /// </summary>
    private List<GameObject> charaItemList = new List<GameObject>();
    private List<GameObject> bonusItemList = new List<GameObject>();
    private bool isLoadFinish;
    public GameObject introduceBtn, okBtn;
    private int numeralListCount;
    private bool initDispNumeralList;
    private bool isPassSelectNumeral;
    private int numeralSelectNum;
    private int loadCnt;
    public static bool DestroyFlg;
    void OnDisable() {
        if (DestroyFlg) {
            destroyList();
        }
    }
    private void destroyList() {
        // Every child of the table except the one named ZButtonContainer is destroyed, so that
        // container survives a rebuild.
        for (int cnt = 0; cnt < scroll_table_obj.transform.childCount; cnt++) {
            GameObject removeObj = scroll_table_obj.transform.GetChild(cnt).gameObject;
            if (removeObj.name != "ZButtonContainer") {
                Destroy(removeObj);
            }

        }
        charaItemList.Clear();
        bonusItemList.Clear();
        // The scroll is returned to its start and the panel hidden, so the next build starts from
        // an empty, invisible list.
        Grid.Reposition();
        scroll_table_obj.GetComponent<UIScrollView>().SetDragAmount(0, 0, false);
        scroll_table_obj.GetComponent<UIPanel>().alpha = 0;
    }
    void OnEnable() {
        loadCnt = 0;
        DestroyFlg = true;
        // When the list was already built, only loadCnt and DestroyFlg are reset and the existing
        // rows stay as they are.
        if (GachaManager.instance.isResultListLoaded) {
            return;
        }
        isPassSelectNumeral = false;
        string path = GachaManager.PREPARE_PATH.ToString() + "/Button_GachaCharaList";
        var prefab = BundleResource.Load(path) as GameObject;
        var viewNum = 0;
        checkOneMoreGacha();
        foreach (var chara in GachaResult.Instance.CharaIter) {
            GameObject charaRowObj = (GameObject)Instantiate(prefab);
            GachaResultListView resultListView = null;
            // Limit-break results use the GachaResultLimitBreakListView component of the row,
            // other results the plain GachaResultListView. index counts rows in CharaIter order
            // from 0.
            if (chara.Item2.IsBreak) {
                resultListView = charaRowObj.GetComponent<GachaResultLimitBreakListView>();
            } else {
                resultListView = charaRowObj.GetComponent<GachaResultListView>();
            }
            resultListView.UpdateInfo(chara);
            resultListView.index = viewNum;
            ResetTransform(charaRowObj, scroll_table_obj);
            charaRowObj.layer = charaRowObj.transform.parent.gameObject.layer;
            viewNum++;
            charaItemList.Add(charaRowObj);
        }

        var items = GachaResult.Instance.Data.gachaBonus;
        float cellHeight = 0;
        float colliderHeight = 0;
        GameObject prefabCollider = null;
        GameObject bonusColObj = null;
        bool itemFlg = items.Count > 0;
        if (itemFlg) {
            var itemPrefab = BundleResource.Load(GachaManager.PREPARE_PATH + "/OmakeList");
            foreach (var item in items) {
                GameObject tmpItem = (GameObject)Instantiate(itemPrefab);
                ResetTransform(tmpItem, scroll_table_obj);
                tmpItem.layer = tmpItem.transform.parent.gameObject.layer;
                UISprite image = tmpItem.transform.FindChild("ItemImage").GetComponent<UISprite>();
                UILabel name = tmpItem.transform.FindChild("ItemName").GetComponent<UILabel>();
                UILabel description = tmpItem.transform.FindChild("ItemDesc").GetComponent<UILabel>();
                UILabel itemnum = tmpItem.transform.FindChild("ItemCount").GetComponent<UILabel>();
                Debug.Log(item.object_category);
                // Category 13 hides the normal count and its multiplier label and writes the
                // amount into ItemCount_cp instead. It takes its sprite from the category and
                // shows object_id as the name. Every other category takes its sprite from
                // object_id and its name from item.name.
                if (item.object_category == 13) {
                    tmpItem.transform.FindChild("ItemCount_x").gameObject.SetActive(false);
                    itemnum.gameObject.SetActive(false);
                    tmpItem.transform.FindChild("ItemCount_cp").gameObject.SetActive(true);
                    tmpItem.transform.FindChild("ItemCount_cp").GetComponent<UILabel>().text = string.Empty + item.num;
                    image.spriteName = string.Empty + item.object_category;
                    name.text = item.object_id + string.Empty;
                } else {
                    image.spriteName = string.Empty + item.object_id;
                    name.text = item.name;
                }
                itemnum.text = string.Empty + item.num;
                if (string.IsNullOrEmpty(item.description)) {
                    description.text = "おまけの景品";
                } else {
                    description.text = item.description;
                }
                bonusItemList.Add(tmpItem);
            }

            // Bonus rows are 126 units apart, and the collider spans all of them: three bonuses
            // give a collider 378 units high.
            cellHeight = 126;
            colliderHeight = cellHeight * items.Count;
            prefabCollider = BundleResource.Load(GachaManager.PREPARE_PATH + "/OmakeListCollider") as GameObject;
            bonusColObj = (GameObject)Instantiate(prefabCollider);
            ResetTransform(bonusColObj, scroll_table_obj);
            bonusColObj.layer = bonusColObj.transform.parent.gameObject.layer;

        }

        Grid.Reposition();
        scroll_table_obj.GetComponent<UIPanel>().alpha = 0;
        this.WaitThenCallbackRoutine(0f, () => {
            scroll_table_obj.GetComponent<UIPanel>().alpha = 1;

            if (itemFlg) {
                // This needs at least one character row. The first bonus row sits 63 + 63 = 126
                // below the last character row, each further row another 126 below, and the OK
                // button's parent 126 below the last bonus row. With the last character row at y =
                // -150, two bonus rows land at -276 and -402, and the button at -528.
                Vector3 omakePos = charaItemList[charaItemList.Count - 1].transform.localPosition;
                omakePos.y -= (63 + cellHeight*0.5f);
                bonusItemList[0].transform.localPosition = omakePos;
                for (int i = 1; i < bonusItemList.Count; i++) {
                    var prevRow = bonusItemList[i - 1];
                    var row = bonusItemList[i];
                    Vector3 pos = row.transform.localPosition;
                    pos.y = prevRow.transform.localPosition.y - cellHeight;
                    row.transform.localPosition = pos;
                }
                Vector3 poker = bonusItemList[bonusItemList.Count - 1].transform.localPosition;
                poker.y -= cellHeight;
                okBtn.transform.parent.localPosition = poker;
                // The collider keeps its width, takes the full bonus height and is centred between
                // the first and last bonus rows. With rows at -276 and -402, its centre is at y =
                // -339.
                Vector3 size = bonusColObj.GetComponent<BoxCollider>().size;
                size.y = colliderHeight;
                bonusColObj.GetComponent<BoxCollider>().center = Vector3.zero;
                bonusColObj.GetComponent<BoxCollider>().size = size;
                var boxtmp = bonusItemList[0].transform.localPosition + bonusItemList[bonusItemList.Count - 1].transform.localPosition;
                boxtmp *= 0.5f;
                bonusColObj.transform.localPosition = boxtmp;
            }
        });
        StartCoroutine(checkLoading());
        GachaManager.instance.isResultListLoaded = true;
    }

    private IEnumerator checkLoading() {
        yield return null;
        // After one frame, this polls every frame until loadCnt equals CharaIter.Max, which
        // OnEnable reset to 0.
        while (loadCnt != GachaResult.Instance.CharaIter.Max) {
            yield return null;
        }
        scroll_table_obj.GetComponent<UIPanel>().alpha = 1;
        BaseSingleton<Loading>.Instance.SetActive(false);
    }

    public void OnBtnGacha() {
        SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
        GachaManager.instance.ShowOneMoreGacha();
    }
    // トップへボタン
    public void OnGachaTop() {
        SoundManager.instance.PlaySE(SoundManager.SE_SELECT);
        // Shows window 1 and swaps scene object 2 for scene object 0.
        GachaManager.instance.SetDispGachaWindow(1);
        GachaManager.instance.scenes_obj_list[2].SetActive(false);
        GachaManager.instance.scenes_obj_list[0].SetActive(true);
    }

    private void checkOneMoreGacha() {
        // With a draw-again option, OK sits at x = 130 and the draw-again button at x = -130.
        // Without one, the draw-again button is hidden and OK is centred at x = 0. y and z are
        // kept.
        bool canDrawAgain = GachaManager.instance.CheckOneMoreGacha();
        introduceBtn.SetActive(canDrawAgain);
        if (canDrawAgain) {
            Vector3 pos = okBtn.transform.localPosition;
            okBtn.transform.localPosition = new Vector3(130f, pos.y, pos.z);
            pos = introduceBtn.transform.localPosition;
            introduceBtn.transform.localPosition = new Vector3(-130f, pos.y, pos.z);
        } else {
            Vector3 pos = okBtn.transform.localPosition;
            okBtn.transform.localPosition = new Vector3(0, pos.y, pos.z);
        }
    }
}
