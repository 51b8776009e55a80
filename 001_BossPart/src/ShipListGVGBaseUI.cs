/*
 * Builds the paged ship list for choosing a sortie troop. SetParam starts a coroutine that
 * destroys the boards built before, sorts the user's ships by ShipId, works out how many nine-ship
 * pages are needed and instantiates one board per page under this grid, handing each the sorted
 * ships, its page index and the previously chosen ship. IsLoadEnd reports whether a page's board
 * has finished loading, and DisableOutsideBoard deactivates every page but one.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// グラブルーパーティ 出撃隊選択 基底UIクラス
/// </summary>
public class ShipListGvGBaseUI : MonoBehaviour
{

    public int m_idxBeforeShip;

    public GameObject m_objParent;

    public UILabel m_labelPage;

    /// <summary>
    /// 一覧ボードの種類数
    /// </summary>
    private int m_pageMax;


    /// <summary>
    /// 一覧ボードの実体
    /// </summary>
    private GameObject[] m_objPrefab;

    /// <summary>
    /// USERDATAのUSERSHIP情報(ソート済み)
    /// </summary>
    private Dictionary<int, TUserShip> m_shipInfoDic;

    /// <summary>
    /// 一覧ボードのプレハブパス
    /// 
    /// </summary>
    private string btnName = "Prefabs/Crew/Prepare/GvGShipPage00";
    /// <summary>
    /// Static, so the board prefab is loaded once and shared by every instance of this list.
    /// </summary>
    private static GameObject prf_btn = null;

    void OnEnable()
    {
        // スクロールビューのオフセットを初期化
        Vector3 vec = this.gameObject.transform.localPosition;
        // Only x is reset, putting the scroll view back at its start whenever it is shown.
        vec.x = 0;
        this.gameObject.transform.localPosition = vec;
    }

    /// <summary>
    /// ロードが完了しているかチェック
    /// </summary>
    /// <returns>true:完了</returns>
    public bool IsLoadEnd(int index)
    {
        // False while the boards are not built yet or the page has no board.
        if (m_objPrefab==null ||m_objPrefab[index] == null)
        {
            return false;
        }
        return m_objPrefab[index].GetComponent<ShipListGvGBoardUI>().IsLoadEnd;
    }

    public void SetParam(TUserShip beforeShip)
    {
        // Returns at once; the boards are built over later frames.
        StartCoroutine(SetParamCor(beforeShip));
    }

	/// <summary>
    /// コルーチンでパラメータ作成
	/// </summary>
	/// <param name="beforeShip"></param>
	/// <returns></returns>
    private IEnumerator SetParamCor(TUserShip beforeShip)
    {
        GameObject obj_uiGrid = this.gameObject;

        if (obj_uiGrid != null)
        {
            // 生成済みプレハブインスタンスを破棄
            if (m_objPrefab != null)
            {
                // Old boards are counted with the previous m_pageMax, before it and the array are
                // replaced below; each gets prefabDestroy before its GameObject is destroyed.
                for (int i = 0; i < m_pageMax; ++i)
                {
                    ShipListGvGBoardUI obj_pageBoard = m_objPrefab[i].GetComponent<ShipListGvGBoardUI>();

                    obj_pageBoard.prefabDestroy();
                    GameObject.Destroy(m_objPrefab[i]);
                }
            }
            // ソートされたSHIP管理番号の辞書
            m_shipInfoDic = BaseSingleton<UserDataManager>.Instance.UserShips.OrderByNum(p => p.Value.ShipId).ToDictionary(p => p.Key, p => p.Value);

            // 必要ページ数を算出
            m_pageMax = (BaseSingleton<UserDataManager>.Instance.UserShips.Count - 1) / 9 + 1;

            // ボード保存用パック
            m_objPrefab = new GameObject[m_pageMax];

            // m_pageMax is (ship count - 1) / 9 + 1, e.g. 9 ships give 1 page, 10 give 2, and none
            // give 1 because -1 / 9 truncates to 0. The prefab is loaded only on the first build.
            if (prf_btn == null)
            {
                prf_btn = ResourceLoader.Load<GameObject>(btnName, false, false);
            }
    #region ボード生成処理
            // 全ページを再生成
            for (int i = 0; i < m_pageMax; ++i)
            {
                // 一覧ボードを生成
                GameObject obj_btn = CreateButton(prf_btn, btnName);
                // Instantiate appends "(Clone)", then the page index is added as two digits, e.g.
                // page 3 ends in "03".
                obj_btn.name += i.ToString("d2");
                // Each board is parented to this grid with position and scale reset, so UIGrid can
                // lay it out when repositioned below.
                obj_btn.transform.parent = obj_uiGrid.transform;
                obj_btn.transform.localPosition = Vector3.zero;
                obj_btn.transform.localScale = Vector3.one;

                // 保存
                m_objPrefab[i] = obj_btn;

                // Lets dragging on a board scroll the surrounding scroll view.
                obj_btn.AddComponent<UIDragScrollView>();

                // UIページの初期化&リスト追加
                ShipListGvGBoardUI obj_pageBoard = obj_btn.GetComponent<ShipListGvGBoardUI>();

                obj_pageBoard.m_objParent = m_objParent;

                // Every board receives the whole sorted dictionary together with its own page
                // index.
                obj_pageBoard.SetParam(m_shipInfoDic, i, beforeShip);

                // An unfinished board costs a one-frame wait before the next page; the loop does
                // not wait for it to finish.
                if (!obj_pageBoard.IsLoadEnd)
                {
                    yield return 0;
                }
            }

    #endregion

            // After building, the panel's clip offset x and the grid layout are reset so the first
            // page is in view.
            Vector2 pos = GetComponent<UIPanel>().clipOffset;
            pos.x = 0;
            GetComponent<UIPanel>().clipOffset = pos;

            GetComponent<UIGrid>().repositionNow = true;
        }
        // Schedules StopLoading half a second after the build ends.
        this.Invoke("StopLoading", 0.5f);
    }

    private void StopLoading()
    {
    }

    /// <summary>
    /// 一覧ボード実体生成
    /// </summary>
    /// <param name="prf">一覧ボードのプレハブ</param>
    /// <returns>生成した実体</returns>
    private GameObject CreateButton(GameObject prf, string btnName)
    {

        return (GameObject)GameObject.Instantiate(prf);
    }


    /// <summary>
    /// 指定一覧ボードとプレハブファイル情報配列以外を非アクティブ化
    /// </summary>
    /// <param name="page">一覧ボード</param>
    public void DisableOutsideBoard(int page)
    {
        // 各ボード
        for (int i = 0; i < m_pageMax; ++i)
        {
            // 指定ボードを除く
            if (i != page)
            {
                // The given page is left as it is; it is not activated here.
                m_objPrefab[i].SetActive(false);
            }
        }
    }
}
