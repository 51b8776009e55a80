/*
 * Holds the dock's parts inventory and ship data, and rebuilds the displayed ship model whenever
 * that data changes. Init turns the dock JSON into per-location lists of owned parts and a
 * dictionary of owned ships, picks the equipped ship and builds the first model. Two ship data
 * fields are kept: currentShipData is the committed state, and currentVisibleShipData is a clone
 * used for previews. RevertShipData reclones the committed data into the visible field, and
 * CommitShipData clones it back. Changes end in UpdateBattleShipInfo, which replaces the model
 * through the shared BattleShipInfo while keeping its pose, and ChangeHavePartsRestCount moves
 * remaining counts when parts are swapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 全船パーツの管理
/// 変更したい場合はここにリストを追加する
/// </summary>
public class DockShipPartsManager : MonoBehaviour
{
	/// <summary>持っている頭パーツ</summary>
	public List<DockPartsData> haveHeads;
	
	/// <summary>持っている上パーツ</summary>
	public List<DockPartsData> haveTops;
	
	/// <summary>持っている下パーツ</summary>
	public List<DockPartsData> haveBots;
	
	/// <summary>持っている後ろ</summary>
	public List<DockPartsData> haveTails;
	
	/// <summary>持っている脇パーツ</summary>
	public List<DockPartsData> haveSides;
	
	/// <summary>持っている船情報</summary>
	public Dictionary<string, DockShipData>	myShipDataDict = new Dictionary<string, DockShipData>();
	
	/// <summary>
	/// This is the pending pair of the part leaving a slot and the part entering it. CommitShipData
	/// adds one to the first's remaining count, subtracts one from the second's, and then clears
	/// both.
	/// </summary>
	public DockPartsData		beforePartsData;
	public DockPartsData		afterPartsData;
	
	/// <summary>船のGameObject</summary>
	public BattleShipInfo		bsi;
	
	/// <summary>見えている状態の船データ</summary>
	public DockShipData			currentVisibleShipData;

	/// <summary>確定されている船データ</summary>
	public DockShipData			currentShipData;
	
	/// <summary>ロードで取得するデフォルト位置</summary>
	Vector3						defaultPos;
	
	/// <summary>ロードで取得するデフォルト角度</summary>
	Quaternion					defaultRot;
	
	/// <summary>
	/// シングルトン
	/// </summary>
	public static DockShipPartsManager instance { get; private set; }
	
	/// <summary>
	/// This runs during AddComponent in DockManager.Start, so bsi exists before Init and before the
	/// touch manager copies it.
	/// </summary>
	void Awake()
	{
		instance = this;
		bsi = gameObject.AddComponent<BattleShipInfo>();
	}
	
	/// <summary>
	/// DockParamをもとに全データを初期化する
	/// </summary>
	public void Init(DockJson dockJson, Transform defaultTransform)
	{
		// Dict化してわかりやすくしておく
		Dictionary<string, DockShipPartsInfoJson> partsInfo = new Dictionary<string, DockShipPartsInfoJson>();
		// Every id listed in shipPartsJson needs an entry in this dictionary. Otherwise the
		// partsInfo[id] lookups below throw KeyNotFoundException.
		foreach (KeyValuePair<string, DockShipPartsInfoJson> kv in dockJson.shipPartsInfoJsonDict)
		{
			string key					= kv.Key;
			DockShipPartsInfoJson value	= kv.Value;
			partsInfo.Add(key, value);
		}

		// 画面で表示しているパーツ
		DockShipPartsJson partsJson = dockJson.shipPartsJson;
		// A location whose id array is null leaves its owned list null rather than empty, and
		// GetHavePartsData then returns null for it.
		if (partsJson.head != null)
		{
			haveHeads = new List<DockPartsData>();
			// Each listed id produces its own DockPartsData, so an id listed twice gives two
			// separate entries.
			foreach (string id in partsJson.head)
			{
				DockShipPartsInfoJson psj = partsInfo[id];
				haveHeads.Add(new DockPartsData(psj));
			}
		}
		if (partsJson.top != null)
		{
			haveTops = new List<DockPartsData>();
			foreach (string id in partsJson.top)
			{
				DockShipPartsInfoJson psj = partsInfo[id];
				haveTops.Add(new DockPartsData(psj));
			}
		}
		if (partsJson.bot != null)
		{
			haveBots = new List<DockPartsData>();
			foreach (string id in partsJson.bot)
			{
				DockShipPartsInfoJson psj = partsInfo[id];
				haveBots.Add(new DockPartsData(psj));
			}
		}
		if (partsJson.tail != null)
		{
			haveTails = new List<DockPartsData>();
			foreach (string id in partsJson.tail)
			{
				DockShipPartsInfoJson psj = partsInfo[id];
				haveTails.Add(new DockPartsData(psj));
			}
		}
		if (partsJson.side != null)
		{
			haveSides = new List<DockPartsData>();
			foreach (string id in partsJson.side)
			{
				DockShipPartsInfoJson psj = partsInfo[id];
				haveSides.Add(new DockPartsData(psj));
			}
		}
		
		string setShipID = dockJson.setShipID;
		foreach (KeyValuePair<string, DockMyShipJson> kv in dockJson.myShipJsonDict)
		{
			string shipID					= kv.Key;
			DockMyShipJson myShipParam		= kv.Value;
			// Each owned ship is built from its JSON together with the parts tables, and stored
			// under the same key it had in myShipJsonDict.
			DockShipData shipData = new DockShipData(myShipParam, partsJson, partsInfo);
			myShipDataDict.Add(shipID, shipData);
			
			// 現在ついている船情報に設定
			if (myShipParam.code == setShipID)
			{
				// The ship whose code matches setShipID becomes both the committed and the visible
				// data. If several match, the last one wins. If none matches, both stay null and
				// the call below only logs and returns.
				SetCurrentShipData(shipData);
			}
		}
		
		// This pose is the fallback placement for later rebuilds when no transform is passed and
		// no ship object exists.
		defaultPos = defaultTransform.position;
		defaultRot = defaultTransform.rotation;

		// The marker transform is passed so the first model appears at the marker's pose.
		UpdateBattleShipInfo(currentVisibleShipData, defaultTransform);
	}
	
	/// <summary>
	/// 最初の船データをセットする
	/// </summary>
	public void SetCurrentShipData(DockShipData shipData)
	{
		currentShipData			= shipData;
		// The visible data is a clone, so preview edits leave the committed data alone until
		// CommitShipData.
		currentVisibleShipData	= this.currentShipData.Clone();
	}
	
	/// <summary>
	/// shipDataを更新する
	/// </summary>
	public void ChangeShipData(DockShipData shipData, bool preview)
	{
		if (preview)
		{
			// The passed object is assigned by reference here, without the Clone used elsewhere.
			currentVisibleShipData = shipData;
		}
		else
		{
			// Outside preview, the committed data changes but the visible field keeps its old
			// value until RevertShipData or SetCurrentShipData reclones it.
			currentShipData = shipData;
		}
		UpdateBattleShipInfo(shipData);
	}

	/// <summary>
	/// 指定部分のパーツデータを更新する
	/// </summary>
	public void ChangeShipPartsData(DockPartsData.PartsLocation location, int index, DockPartsData partsData, bool preview)
	{
		if (preview)
		{
			currentVisibleShipData.SetPartsData(location, index, partsData);
			UpdateBattleShipInfo(currentVisibleShipData);
		}
		else
		{
			currentShipData.SetPartsData(location, index, partsData);
			UpdateBattleShipInfo(currentShipData);
		}
	}
	
	/// <summary>
	/// Moves remaining counts right away, then fits dpd into the visible data only. The committed
	/// data picks it up when CommitShipData clones the visible copy. For example, if the committed
	/// part in dpd's slot has rest 0 and dpd has rest 2, afterwards both have rest 1.
	/// </summary>
	public void ResetShipPartsData(DockPartsData dpd)
	{
		DockShipPartsManager.instance.beforePartsData = DockShipPartsManager.instance.currentShipData.GetPartsData(dpd.location, dpd.index);
		DockShipPartsManager.instance.afterPartsData = dpd;
		
		// An empty committed slot yields null here, and then only dpd's count moves.
		if (DockShipPartsManager.instance.beforePartsData != null)
        {
			ChangeHavePartsRestCount(DockShipPartsManager.instance.beforePartsData.location, DockShipPartsManager.instance.beforePartsData.dbCode, 1);
        }
		
		if (DockShipPartsManager.instance.afterPartsData != null)
        {
			ChangeHavePartsRestCount(DockShipPartsManager.instance.afterPartsData.location, DockShipPartsManager.instance.afterPartsData.dbCode, -1);
        }
		// The counts are moved here, once per slot, so CommitShipData must not move them again.
		DockShipPartsManager.instance.beforePartsData = null;
		DockShipPartsManager.instance.afterPartsData = null;

		currentVisibleShipData.SetPartsData(dpd.location, dpd.index, dpd);
		UpdateBattleShipInfo(currentVisibleShipData);
	}

	/// <summary>
	/// プレビューデータを元に戻す
	/// </summary>
	public void RevertShipData()
	{
		// The committed data is recloned so the visible copy is independent again and the model
		// shows the committed ship.
		currentVisibleShipData = this.currentShipData.Clone();
		UpdateBattleShipInfo(currentVisibleShipData);
	}
	
	/// <summary>
	/// 表示データを確定して反映する
	/// </summary>
	public void CommitShipData()
	{
		// 元に戻す
		if (this.beforePartsData != null)
		{
			// Adjusts the counts once for the pair set by the parts change; ResetShipPartsData has
			// already moved its own counts and left no pair.
			ChangeHavePartsRestCount(this.beforePartsData.location, this.beforePartsData.dbCode, 1);
		}
		
		// 使用中
		if (this.afterPartsData != null)
		{
			ChangeHavePartsRestCount(this.afterPartsData.location, this.afterPartsData.dbCode, -1);
		}
		this.beforePartsData = null;
		this.afterPartsData = null;
		
		// The visible data becomes the committed ship. A ship whose dbCode is not already a key is
		// committed but not added to the dictionary.
		currentShipData = this.currentVisibleShipData.Clone();
		if (this.myShipDataDict.ContainsKey(this.currentShipData.dbCode))
		{
			this.myShipDataDict[this.currentShipData.dbCode] = this.currentShipData;
		}
	}
	
	/// <summary>
	/// 船情報を更新する
	/// </summary>
	private void UpdateBattleShipInfo(DockShipData shipData, Transform shipTransform = null)
	{
		// Null data, for example when no owned ship matched setShipID in Init, leaves the current
		// model as it is.
		if (shipData == null)
		{
			DebugUtils.Log("failed to parse shipData");
			return;
		}
		
		Vector3 pos; 
		Quaternion rot;
		// Placement priority: an explicit transform first, then the pose of the model being
		// replaced, then the defaults captured in Init. This keeps the ship in place when its
		// parts change.
		if (shipTransform != null)
		{
			pos = shipTransform.position;
			rot = shipTransform.rotation;
		}
		else if (bsi.obj_ship != null)
		{
			pos = bsi.obj_ship.transform.position;
			rot = bsi.obj_ship.transform.rotation;
		}
		else
		{
			pos = defaultPos;
			rot = defaultRot;
		}
		
		// The old model is destroyed and its part names cleared before the new names are set, so
		// parts of the previous ship don't carry over.
		if (bsi.obj_ship != null)
		{
			Destroy(bsi.obj_ship);
			bsi.obj_ship = null;
			bsi.ClearPrefabPartsName();
		}
		
		bsi.ShipName = shipData.bodyID;
		if (shipData.bodyID != null)
		{
			// 設置なので重ならないインデックス0番固定
			bsi.SetPrefabPartsName(ShipPartsLocation.BODY, 0, shipData.bodyID);
		}
		else
		{
			// 胴体未装備の場合はデフォルトの船を表示しておく
			bsi.SetPrefabPartsName(ShipPartsLocation.BODY, 0, "ship000");
		}
		
		// パーツ
		if (shipData.heads != null)
		{
			// 複数存在ありえる＝インデックスが変化する部分はインデックス番号も重要
			for (int i = 0; i < shipData.heads.Count; i++)
			{
				bsi.SetPrefabPartsName(ShipPartsLocation.HEAD, i, shipData.heads[i].id);
			}
		}
		
		if (shipData.tops != null)
		{
			for (int i = 0; i < shipData.tops.Count; i++)
			{
				bsi.SetPrefabPartsName(ShipPartsLocation.TOP, i, shipData.tops[i].id);
			}
		}
		
		if (shipData.bots != null)
		{
			for (int i = 0; i < shipData.bots.Count; i++)
			{
				bsi.SetPrefabPartsName(ShipPartsLocation.BOT, i, shipData.bots[i].id);
			}
		}
		
		if (shipData.tails != null)
		{
			for (int i = 0; i < shipData.tails.Count; i++)
			{
				bsi.SetPrefabPartsName(ShipPartsLocation.TAIL, i, shipData.tails[i].id);
			}
		}
		
		if (shipData.sides != null)
		{
			for (int i = 0; i < shipData.sides.Count; i++)
			{
				// Each side part fills the same index on both sides. An id X loads X on the left
				// and X_R on the right.
				bsi.SetPrefabPartsName(ShipPartsLocation.SIDE_L, i, shipData.sides[i].id);
				bsi.SetPrefabPartsName(ShipPartsLocation.SIDE_R, i, shipData.sides[i].id + "_R");
			}
		}
		
		// If obj_ship is still null after loading, the position assignment below throws. The catch
		// logs the error and returns before the physics setup.
		bsi.LoadPrefab(0);
		
		try
		{
			bsi.obj_ship.transform.position = pos;
			bsi.obj_ship.transform.rotation = rot;
		}
		catch (Exception e)
		{
			DebugUtils.LogError(e.Message);
			return;
		}
		
		
		Rigidbody rigidbody = bsi.obj_ship.GetComponent<Rigidbody>();
		// With gravity off, the rigidbody does not pull the model away from its placed pose.
		rigidbody.useGravity =false;
		
		CapsuleCollider collider = bsi.GetCapsuleCollider();
		if (collider == null)
		{
			DebugUtils.LogError("collider not found.");
			return;
		}
		// The sphere radius is half the capsule height plus the capsule radius. For height 4 and
		// radius 1 it is 3. DockTouchManager subtracts this radius from camera depth when limiting
		// pinch zoom.
		float radius = (collider.height / 2f) + collider.radius;
		SphereCollider sphereCollider = bsi.obj_ship.AddComponent<SphereCollider>();
		sphereCollider.radius = radius;
		
		// 胴体未装備の場合は見えない様に半透明状態にする
		if (shipData.bodyID == null)
		{
			// This is applied after loading, so it tints the fallback ship000 body chosen above.
			Color c = Color.black;
			c.a = 0.9f;
			bsi.SetColorRGB(c);
		}
	}

	/// <summary>
	/// 船パーツにデフォルトとなる物を当てる
	/// 船IDが入っているが船がないなどの対応
	/// </summary>
	public void SetShipDefaultParts()
	{
		Vector3 pos = bsi.obj_ship.transform.position;
		
		// BSI初期化（一度削除）
		if (bsi.obj_ship != null) {
			Destroy(bsi.obj_ship);
			bsi.obj_ship = null;
		}
		
		// Unlike UpdateBattleShipInfo, no part names are cleared or set here, so LoadPrefab
		// rebuilds from whatever names bsi already holds.
		bsi.LoadPrefab(0);
		bsi.obj_ship.transform.position = pos;
		
		Rigidbody rigidbody = bsi.obj_ship.GetComponent<Rigidbody>();
		rigidbody.useGravity =false;
		CapsuleCollider collider = bsi.GetCapsuleCollider();
		float radius = (collider.height / 2f) + collider.radius;
		SphereCollider sphereCollider = bsi.obj_ship.AddComponent<SphereCollider>();
		sphereCollider.radius = radius;
	}

	/// <summary>
	/// 部位データから該当パーツのリストを取得する
	/// </summary>
	public List<DockPartsData> GetHavePartsData(DockPartsData.PartsLocation location)
	{
		// Returns the live list field, so edits by callers change the inventory. Returns null for
		// other locations, or for lists Init left null.
		switch (location)
		{
			case DockPartsData.PartsLocation.HEAD:
				return haveHeads;
			case DockPartsData.PartsLocation.TOP:
				return haveTops;
			case DockPartsData.PartsLocation.BOT:
				return haveBots;
			case DockPartsData.PartsLocation.TAIL:
				return haveTails;
			case DockPartsData.PartsLocation.SIDE:
				return haveSides;
		}
		
		return null;
	}

	/// <summary>
	/// 部位データとインデックスから表示ラベルを取得する
	/// </summary>
	public static string GetPartsTypeName(DockPartsData.PartsLocation location, int index)
	{
		// Labels are one-based: HEAD at index 0 gives HEAD1, and BOT at index 2 gives BOTTOM3.
		string indexStr = (index + 1).ToString();
		switch (location)
		{
			case DockPartsData.PartsLocation.HEAD:
			{
				return "HEAD" + indexStr;
			}
			case DockPartsData.PartsLocation.TOP:
			{
				return "TOP" + indexStr;
			}
			case DockPartsData.PartsLocation.BOT:
			{
				return "BOTTOM" + indexStr;
			}
			case DockPartsData.PartsLocation.TAIL:
			{
				return "TAIL" + indexStr;
			}
			case DockPartsData.PartsLocation.SIDE:
			{
				return "SIDE" + indexStr;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// 部位データからデータを特定して所持数を加減する
	/// </summary>
	private void ChangeHavePartsRestCount(DockPartsData.PartsLocation location, string dbCode, int changeCount)
	{
		// The loops keep scanning after a match, so when several owned entries share a dbCode, the
		// last one is adjusted. With no match, or a location outside the five cases, nothing
		// changes.
		DockPartsData changeData = null;
		switch (location)
		{
			case DockPartsData.PartsLocation.HEAD:
			{
				foreach (DockPartsData partsData in haveHeads)
				{
					if (partsData.dbCode == dbCode)
					{
						changeData = partsData;
						continue;
					}
				}
				break;
			}
			case DockPartsData.PartsLocation.TOP:
			{
				foreach (DockPartsData partsData in haveTops)
				{
					if (partsData.dbCode == dbCode)
					{
						changeData = partsData;
						continue;
					}
				}
				break;
			}
			case DockPartsData.PartsLocation.BOT:
			{
				foreach (DockPartsData partsData in haveBots)
				{
					if (partsData.dbCode == dbCode)
					{
						changeData = partsData;
						continue;
					}
				}
				break;
			}
			case DockPartsData.PartsLocation.TAIL:
			{
				foreach (DockPartsData partsData in haveTails)
				{
					if (partsData.dbCode == dbCode)
					{
						changeData = partsData;
						continue;
					}
				}
				break;
			}
			case DockPartsData.PartsLocation.SIDE:
			{
				foreach (DockPartsData partsData in haveSides)
				{
					if (partsData.dbCode == dbCode)
					{
						changeData = partsData;
						continue;
					}
				}
				break;
			}
		}
		
		if (changeData != null)
		{
			changeData.rest += changeCount;
		}
	}

	private void OnDestroy()
	{
		// The lists and dictionary are cleared in place, and the static instance is reset so it no
		// longer points at this destroyed component.
		if (myShipDataDict != null)
		{
			myShipDataDict.Clear();
		}
		
		if (haveBots != null)
		{
			haveBots.Clear();
		}
		
		if (haveHeads != null)
		{
			haveHeads.Clear();
		}
		
		if (haveSides != null)
		{
			haveSides.Clear();
		}
		
		if (haveTails != null)
		{
			haveTails.Clear();
		}
		
		if (haveTops != null)
		{
			haveTops.Clear();
		}
		
		beforePartsData = null;
		
		afterPartsData = null;
		
		bsi = null;
		
		currentShipData = null;
		
		currentVisibleShipData = null;
		
		instance = null;
	}
}
