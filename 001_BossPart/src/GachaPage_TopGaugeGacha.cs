/*
 * Runs the gauge gacha panel on the gacha top. SetData builds a GaugeGachaModel and passes it to
 * the road view. It enables the button only when the model has items, and marks the item list for
 * rebuilding. On the first open after that, OnItemListButton builds a snake-shaped map of islands,
 * five per row with alternating direction, plus an extra leading prologue island. It then places
 * the character between islands according to the gauge value and scrolls the view to it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャトップのゲージガチャ
/// </summary>
public class GachaPage_TopGaugeGacha : MonoBehaviour
{
	/// <summary>
	/// Layout: 5 islands per row, each cell 156 wide, rows 250 apart, first row at y -220.
	/// </summary>
	private const int ITEM_COLUMN_COUNT = 5;

	private const int ITEM_WIDTH = 156;
	private const int ITEM_HEIGHT = 250;
	private const int ITEM_START_POSITION_Y = -220;

	[SerializeField]
	private GachaGaugeGachaItemListIsland itemListIslandPrefab = null;

	[SerializeField]
	private UIWidget scrollRangeWidget = null;

	[SerializeField]
	private GameObject gaugeGachaTop = null;

	[SerializeField]
	private UIButton gaugeGachaButton = null;

	[SerializeField]
	private GachaGaugeGachaItemRoad gaugeGachaItemRoad = null;

	[SerializeField]
	private GameObject aboutPopupObject;

	[SerializeField]
	private GameObject itemListPopupObject;

	[SerializeField]
	private UIWidget itemListParent;

	[SerializeField]
	private UIWidget itemListCharacter;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIWidget scrollAreaSize;

	private List<GachaGaugeGachaItemListIsland> itemObjectList = new List<GachaGaugeGachaItemListIsland>();

	/// <summary>
	/// Whether CreateItemList has run for the current model; SetData clears it so the list is
	/// rebuilt.
	/// </summary>
	private bool isInitializeItemList;

	private GaugeGachaModel gaugeGachaModel;

	private static readonly Color DISABLE_COLOR = new Color(150 / 255.0f, 150 / 255.0f, 150 / 255.0f, 255 / 255.0f);
	private static readonly Color ENABLE_COLOR = new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f, 255 / 255.0f);

	public void OnAboutButton()
	{
		aboutPopupObject.SetActive(true);
	}

	public void OnItemListButton()
	{
		if (!isInitializeItemList)
		{
			isInitializeItemList = true;
			CreateItemList();
		}
		itemListPopupObject.SetActive(true);

		scrollView.ResetPosition();

		// Scrolls so the character sits mid-panel. With the character at y -900 and a 600-high
		// panel, moveY is 600. Values under half a panel become 0, and values past the scroll area
		// minus the panel are clamped; with a 1000-high area the 600 becomes 400.
		float moveY = -itemListCharacter.transform.localPosition.y - scrollView.panel.height / 2.0f;
		if (moveY < scrollView.panel.height / 2.0f)
		{
			moveY = 0;
		}
		else if (moveY > scrollAreaSize.height - scrollView.panel.height)
		{
			moveY = scrollAreaSize.height - scrollView.panel.height;
		}
		scrollView.MoveRelative(new Vector3(0, moveY, 0));

	}

	private void CreateItemList()
	{
		NGUITools.DestroyChildren(itemListParent.transform);
		itemObjectList.Clear();

		// ゲージガチャアイテムリストデータから、プロローグ部分を１つ追加しておく
		List<GaugeGachaModel.ItemInfo> itemInfoList = new List<GaugeGachaModel.ItemInfo>(gaugeGachaModel.ItemList);
		itemInfoList.Insert(0, new GaugeGachaModel.ItemInfo());

		// Row count by ceiling division: 12 items plus the prologue give 13 islands, so (13 - 1) /
		// 5 + 1 = 3 rows.
		int islandCount = (itemInfoList.Count - 1) / ITEM_COLUMN_COUNT + 1;
		// Islands already reached, wrapped by the list length. Islands with index at or below it
		// are greyed; a count of 4 greys islands 0 to 4.
		int gaugeValueItemCount = GachaGaugeGachaItemRoad.GaugeToItemCount(gaugeGachaModel.FromGaugeValue) % itemInfoList.Count;
		for (int i = 0; i < itemInfoList.Count; i++)
		{
			var itemInfo = itemInfoList[i];
			var island = Instantiate<GachaGaugeGachaItemListIsland>(itemListIslandPrefab);
			island.transform.SetParent(itemListParent.transform);
			island.transform.localScale = Vector3.one;
			island.transform.localPosition = Vector3.zero;
			island.gameObject.SetActive(true);

			island.SetItemName(itemInfo.itemName);
			island.SetAmount(itemInfo.amount);
			island.SetItemIcon(itemInfo.category, itemInfo.id);
			island.SetIslandSprite(itemInfo.islandType);

			if (i <= gaugeValueItemCount)
			{
				island.SetColor(DISABLE_COLOR);
			}
			else
			{
				island.SetColor(ENABLE_COLOR);
			}

			island.DisableLine();
			// Row and column of island i within the 5-wide grid.
			int islandIndex = i / ITEM_COLUMN_COUNT; // 現在の段数
			int itemIndex = i % ITEM_COLUMN_COUNT;	// 段の中でのアイテム番号

			// ラインの表示
			if (islandIndex == 0 && itemIndex == 0)
			{
				island.SetHorizontalLeftLine(true);
			}
			if (itemIndex == ITEM_COLUMN_COUNT - 1)
			{
				if (islandCount <= islandIndex + 1)
				{
					island.SetHorizontalRightLine(true);
				}
				else
				{
					island.SetVerticalLine();
				}
			}
			else if (islandIndex % 2 == 0)
			{
				island.SetHorizontalRightLine(false);
			}
			else
			{
				island.SetHorizontalLeftLine(false);
			}
			itemObjectList.Add(island);
		}

		// 配置
		int offsetX = (itemListParent.width - (ITEM_WIDTH * ITEM_COLUMN_COUNT)) / (ITEM_COLUMN_COUNT + 1); // 左端からの距離
		int itemParentInterval = ITEM_WIDTH /* アイテムのサイズ */ + offsetX; // ObjectPos間のInterval
		int itemParentIntervalY = ITEM_HEIGHT;
		// Starts half an interval in from the left edge; with width 900 that is -450 + 88 = -362.
		Vector2 itemPosition = new Vector2(((-itemListParent.width / 2) + (itemParentInterval / 2)), ITEM_START_POSITION_Y);
		int intervalDirection = 1;
		for (int i = 0; i < itemObjectList.Count; i++)
		{
			Vector2 addPosition = Vector2.zero;
			itemObjectList[i].transform.localPosition = (Vector3)itemPosition;
			// After every fifth island the direction flips and the next position drops a row, so
			// rows alternate left-to-right and right-to-left.
			if (i % 5 == ITEM_COLUMN_COUNT - 1)
			{
				intervalDirection *= -1;
				addPosition.y = -itemParentIntervalY;
				addPosition.x += intervalDirection;
			}
			else
			{
				addPosition.x = itemParentInterval * intervalDirection;
			}
			itemPosition += addPosition;
		}

		SetCharPosition(gaugeGachaModel.FromGaugeValue);

		// The scroll area is rows times 250 high, and its collider matches that size, centred
		// below the widget's top.
		scrollRangeWidget.height = islandCount * ITEM_HEIGHT;
		var collider = scrollRangeWidget.GetComponent<BoxCollider>();
		collider.size = (Vector3)scrollRangeWidget.localSize;
		collider.center = new Vector3(0, -scrollRangeWidget.height / 2.0f, 0);
	}

	public void SetData(Dictionary<string, object> data)
	{
		if (data == null)
		{
			gaugeGachaButton.isEnabled = false;
			return;
		}

		gaugeGachaModel = new GaugeGachaModel(data);
		// An empty item list leaves the button disabled and skips the road setup.
		if (gaugeGachaModel.ItemList.Count <= 0)
		{
			gaugeGachaButton.isEnabled = false;
			return;
		}

		gaugeGachaItemRoad.SetData(gaugeGachaModel);

		// 一旦ゲージガチャリストの状態を初期化する
		this.isInitializeItemList = false;

		gaugeGachaButton.isEnabled = true;
	}

	public void SetCharPosition(int gaugeValue)
	{
		// At least two islands are needed to place the character between a pair.
		if (itemObjectList == null || itemObjectList.Count <= 1)
		{
			return;
		}

		// アイテム番号
		int itemIndex = GachaGaugeGachaItemRoad.GaugeToItemCount(gaugeValue);

		// ゲージの残り量
		gaugeValue %= 100;

		// 移動距離計算処理
		itemIndex %= (itemObjectList.Count - 1);
		Vector2 position1 = itemObjectList[itemIndex].transform.position;
		Vector2 position2 = itemObjectList[itemIndex + 1].transform.position;
		// The gauge remainder sets the fraction between the two islands; 25 puts the character a
		// quarter of the way.
		itemListCharacter.transform.position = position1 + (position2 - position1) * (gaugeValue / 100.0f);

		// 右に移動中
		var localScale = this.itemListCharacter.transform.localScale;
		// Faces right when the next island is further right, and is mirrored otherwise.
		localScale.x = position1.x < position2.x ? 1.0f : -1.0f;
		this.itemListCharacter.transform.localScale = localScale;
	}

	public void SetActiveGaugeGacha(bool active)
	{
		gaugeGachaTop.SetActive(active);
	}

	/// <summary>
	/// クルーランクボタン
	/// </summary>
	public void OnCrewRateButton()
	{
		// Reports an error and stays on the page when the model has no webview URL.
		if (gaugeGachaModel.WebviewURL == null)
		{
			GachaManager.OnError("webviewURL == null", GachaErrorType.Error);
			return;
		}

		GachaManager.MoveWebviewPage(gaugeGachaModel.WebviewURL);
	}

	private void OnEnable()
	{
		// Disabled on each enable until SetData finds items.
		gaugeGachaButton.isEnabled = false;
	}
	private void OnDisable()
	{
		UISprite sprite = gaugeGachaButton.GetComponent<UISprite>();
		sprite.color = gaugeGachaButton.disabledColor;
	}
	private void Awake()
	{
		// The gauge gacha top starts hidden until SetActiveGaugeGacha(true).
		SetActiveGaugeGacha(false);
	}
}
