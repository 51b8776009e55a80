/*
 * Lists the drop rewards of one quest area as buttons in an NGUI grid. On enable, a coroutine
 * shows the loading indicator and waits one frame. It then takes the MQuestArea from
 * page_move_args, or a fixed master-data area when none is given, and starts Init. Init clears the
 * grid, waits a frame, and adds one DropItemUI per distinct drop before repositioning the grid and
 * resetting the scroll view. SetPageMoveArgs rejects arguments whose first element is not an
 * MQuestArea.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionDropViewController : BaseViewController
{
	public PlayMakerFSM fsm;
	public GameObject grid_obj;
	private GameObject item_content_pref;
	private MQuestArea quest_area;
	/// <summary>
	/// Holds the DropItemUI of every button created.
	/// </summary>
	List<DropItemUI> drop_item_uis = new List<DropItemUI>();

    protected override string DefaultBGM{
        get{ return "bgm_1001"; }
    }

	public override void Awake ()
	{
		base.Awake ();
        GameObject.Find("TopCamera").transform.FindChild("Top").transform.gameObject.SetActive(true);
        // The button prefab is loaded once and instanced for each shown drop.
        item_content_pref = ResourceLoader.Load<GameObject>("Prefabs/Mission/Prepare/Button_Drop00", false, false);
	}

	void Start ()
	{
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		StartCoroutine (EnableRoutine ());
	}

	private IEnumerator EnableRoutine ()
	{
        ((Loading)Loading.Instance).SetActive(true);

		yield return null;
		if (page_move_args != null && page_move_args.Length > 0) {
			quest_area = page_move_args [0] as MQuestArea;
		} else {
			quest_area = MasterDataManager.Instance.MQuestAreaList.Get (20011); // 仮
		}
		StartCoroutine (Init ());
	}

	public override void SetPageMoveArgs (params object[] args)
	{
		// args must hold at least one element, or indexing throws before this type check.
		if (!(args [0] is MQuestArea)) {
			throw new UnityException ("args is not MQuestArea.");
		}

		base.SetPageMoveArgs (args);
	}

	IEnumerator Init ()
	{
		// The yield gives Unity's end-of-frame destruction time to remove the old buttons before
		// new ones are added and the grid repositions.
		ClearContents ();
		yield return null;
		PrepareContentPrefs ();
	}

	/// <summary>
	/// 表示するオブジェクトクリア
	/// </summary>
	void ClearContents ()
	{
		// GetComponentsInChildren also returns grid_obj's own transform, which the name comparison
		// skips.
		grid_obj.GetComponentsInChildren<Transform> ().Each ((child, i) => {
			if (!child.name.Equals (grid_obj.name)) {
				NGUITools.Destroy (child.gameObject);
            }
        });
	}

	/// <summary>
	/// ドロップ情報入ったページ用意&並びかえ
	/// </summary>
	void PrepareContentPrefs ()
	{
        Dictionary<ItemCategory, List<int>> dict = new Dictionary<ItemCategory, List<int>> ();
		quest_area.QuestDropAll.Each ((data, i) => {
            var isExist = false;

			// すでに表示しているIDであれば追加しない
            switch(data.Category)
            {
                // Despite the note, GOLD, INTRODUCE_POINT and CP are checked by category only, so
                // only the first drop of each is shown. Other categories are deduplicated by item
                // ID, so two drops of item 5 in one category give one button.
                case ItemCategory.GOLD:    //　ゴールドとかポイントは同じIDでも表示しなければいけない
                case ItemCategory.INTRODUCE_POINT:
                case ItemCategory.CP:
                    isExist = dict.ContainsKey(data.Category);
                    break;
                default:
                    isExist = dict.ContainsKey(data.Category)
                            ? dict[data.Category].Contains(data.ItemId)
                            : false;
                    break;
            }
            
        	if (!isExist) {
                if (!dict.ContainsKey(data.Category)) {
                    dict[data.Category] = new List<int>();
				}
                dict[data.Category].Add(data.ItemId);
				GameObject obj = NGUITools.AddChild(grid_obj, item_content_pref);

                var itemContentPref = obj.GetComponent<DropItemUI>();
                itemContentPref.SetDataOnUI(data);

                this.drop_item_uis.Add(itemContentPref);
            }
        });
		// Runs once after all buttons are added, so the layout and scroll position cover the full
		// list.
		grid_obj.GetComponent<UIGrid> ().Reposition ();
		grid_obj.GetComponent<UIScrollView> ().ResetPosition ();
	}

	private void OnDestroy ()
	{
		// Releases the prefab, FSM and quest area references when the view is destroyed.
		item_content_pref = null;
		fsm = null;
		quest_area = null;
	}
}
