/*
 * Builds one page of a ship selection grid. SetParam starts a coroutine that destroys the previous
 * page's buttons and creates nine new ones, one per frame, from a prefab cached in a static field.
 * It fills the first m_btnCount buttons with ships from shipInfoDic and asks the UIGrid to lay
 * them out. All buttons stay hidden until the last is made; then only the filled ones are shown.
 * IsLoadEnd is false from SetParam until that point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ShipListGvGBoardUI : MonoBehaviour
{
	public GameObject obj_uiGrid = null;
	public GameObject m_objParent;

	/// <summary>
	/// Static, so the prefab loads once and is shared by every instance.
	/// </summary>
	private static GameObject prf_btn = null;
	private string btnName = "Prefabs/Crew/Prepare/ButtonGvGShip00";
	private GameObject[] m_objPrefab;
	private int m_btnCount;
	/// <summary>
	/// Ships per page; page idx covers entries idx * 9 through idx * 9 + 8.
	/// </summary>
	private const int MAX_PANEL = 9;

	private bool isLoadEnd = false;
	public bool IsLoadEnd
	{
		get { return isLoadEnd; }
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void prefabDestroy()
	{
	}

	public void SetParam(Dictionary<int, TUserShip> shipInfoDic, int idx,TUserShip beforeShip)
	{
		isLoadEnd = false;
		StartCoroutine( SetParamCor( shipInfoDic,idx,beforeShip));
	}

	IEnumerator SetParamCor(Dictionary<int, TUserShip> shipInfoDic, int idx, TUserShip beforeShip)
	{
		// With obj_uiGrid null nothing is built, and IsLoadEnd stays false.
		if(obj_uiGrid != null)
		{
			List<KeyValuePair<int, TUserShip>> shipInfo = shipInfoDic.ToList();

			if( m_objPrefab != null )
			{
				for( int i = 0 ; i < m_objPrefab.Length ; ++i )
				{
					if( m_objPrefab[i] != null )
					{
						Destroy(m_objPrefab[i]);
					}
				}
			}
			// 表示するボタンの数
			m_btnCount = (BaseSingleton<UserDataManager>.Instance.UserShips.Count - (idx * MAX_PANEL));

			//表示アイテムが９つ以上なら９つ表示
			if(m_btnCount > MAX_PANEL){
				// Example: with 20 ships, idx 2 gives 20 - 18 = 2 buttons, using entries 18 and
				// 19, and idx 0 gives 20, capped to 9. The count comes from UserShips.Count, so
				// shipInfoDic must hold at least that many entries for the index below to stay in
				// range. A count of zero or less fills and shows no button.
				m_btnCount = MAX_PANEL;
			}

			if( m_objPrefab == null )
			{
				m_objPrefab = new GameObject[MAX_PANEL];
			}

			if( prf_btn == null )
			{
				prf_btn = ResourceLoader.Load<GameObject>( btnName );
			}

			// Nine buttons are created even when fewer ships remain, so the grid always holds a
			// full page; the extra buttons stay hidden.
			for(var i = 0; i < MAX_PANEL; i++)
			{
				GameObject obj_btn = null;

				{
					// 正規アイテムの生成
					obj_btn = CreateButton( prf_btn, btnName );
					// Appends a two-digit suffix, 00 through 08.
					obj_btn.name += i.ToString( "d2" );
				}


				obj_btn.transform.parent = obj_uiGrid.transform;
				obj_btn.transform.localPosition = Vector3.zero;
				obj_btn.transform.localScale = Vector3.one;

				m_objPrefab[i] = obj_btn;
				var ui = obj_btn.GetComponent<ShipListGvGPartsUI>();
				ui.m_objParent = m_objParent;

				// 正規アイテムに情報付与
				if (i < m_btnCount)
				{	//	正規アイテムに情報付与
					var pair = shipInfo[idx * MAX_PANEL + i];
					// The active frame shows only on the ship whose ShipId matches beforeShip.
					ui.SetParam(pair.Value, beforeShip != null && beforeShip.ShipId == pair.Value.ShipId);
				}

				// Hidden while the page builds; a one-frame wait follows each button.
				ui.gameObject.SetActive(false);

				// 1フレーム待機
				yield return 0;
			}

			// 並べ直す
			obj_uiGrid.GetComponent<UIGrid>().repositionNow = true;

			// Set in the same frame, just before the filled buttons are shown.
			isLoadEnd = true;

			//全てロードが完了したらアクティブにする
			for (var i = 0; i < m_btnCount; i++)
			{
				m_objPrefab[i].GetComponent<ShipListGvGPartsUI>().gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Prefaブをボタンに変換
	/// </summary>
	/// <param name="prf">Prefab.</param>
	/// <param name="btnName">Button name.</param>
	GameObject CreateButton( GameObject prf, string btnName )
	{
		// Prefabからオブジェクトを作成
		return ( Instantiate( prf ) as GameObject );
	}
}
