/*
 * Scans the ship resource folders when the scene starts, builds default-part lists and a full
 * parts catalogue, writes both to text files on the desktop, then logs a JSON string built from
 * them. Start runs three steps in a fixed order: CreateShipDefaultPartsFile, then
 * CreateAllPartsFile, then OutputDockJSON, which consumes both results. The bsi field is shared
 * state: CreateShipDefaultPartsFile loads a ship into it before SearchDefaultPartsIDs reads that
 * ship's joints. Color variants are folders named after the ship ID plus one uppercase letter plus
 * "tex", and each gets a cloned part list whose color is swapped.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;
using CreateMasterData;

public class CreateAllShipAndPartsInfo : MonoBehaviour
{
	/// <summary>
	/// Each part type is probed at slot indexes 0 through 6, so part IDs run from suffix 00 to 06.
	/// </summary>
	private static readonly int PARTS_MAX_COUNT = 7;
	/// <summary>
	/// Placeholder IDs are numbered from here upward, one per empty slot that still has a joint;
	/// with at most seven slots they stay within 90 to 96, which OutputDockJSON recognises by the
	/// trailing "9" plus one digit.
	/// </summary>
	private static readonly int	NO_EQUIPMENT_PARTS_INDEX = 90;																		// 艦パーツエフェクト無しパーツのデフォルトインデックス
	/// <summary>
	/// Both output files live on the current user's desktop and are deleted at the start of the
	/// method that rebuilds them.
	/// </summary>
	private static readonly string SHIP_DEFAULT_PARTS_FILE = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "/DefaultPartsList.txt";
	private static readonly string SHIP_ALL_PARTS_FILE = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory) + "/AllShipParts.csv";
	/// <summary>
	/// Set to a freshly added component for each ship in CreateShipDefaultPartsFile and read by
	/// SearchDefaultPartsIDs for its joint array.
	/// </summary>
	private BattleShipInfo bsi;
	private List<CreateMasterData.ShipData> shipDefaultParts = new List<CreateMasterData.ShipData>();
	private List<string> allParts = new List<string>();
	
	// 各パーツIDを生成する(引数：艦種類XID、パーツ位置タイプ、パーツ配置位置の記号)
	private string ToPartsID(string shipID, PartsTypes.PartsType partsType, int index)
	{
		// Two-digit, zero-padded index: for example "ship000", Head and 3 give "ship000_HEADP03",
		// and 90 gives "..._HEADP90". Part types not listed below return null.
		string suffix = index.ToString("D2");
		switch (partsType)
		{
		case PartsTypes.PartsType.Bot:  return shipID + "_BOTP" + suffix;
		case PartsTypes.PartsType.Head: return shipID + "_HEADP" + suffix;
		case PartsTypes.PartsType.Side: return shipID + "_SIDEP" + suffix;
		case PartsTypes.PartsType.Tail: return shipID + "_TAILP" + suffix;
		case PartsTypes.PartsType.Top:  return shipID + "_TOPP" + suffix;
		}
		return null;
	}
	
	// 自作パーツタイプを ShipPartsLocation に変換する
	private ShipPartsLocation ToBattleShipInfoPartsLocation(PartsTypes.PartsType partsType) {
		switch (partsType) {
		case PartsTypes.PartsType.Bot:  return ShipPartsLocation.BOT;
		case PartsTypes.PartsType.Head: return ShipPartsLocation.HEAD;
		// Side parts map to the left side only, so joint checks for Side use the left joints.
		case PartsTypes.PartsType.Side: return ShipPartsLocation.SIDE_L;
		case PartsTypes.PartsType.Tail: return ShipPartsLocation.TAIL;
		case PartsTypes.PartsType.Top:  return ShipPartsLocation.TOP;
		}
		return ShipPartsLocation.MAX;
	}
	
	
	// 引数で指定した艦IDのパーツの一覧をを取得する
	private List<string> GetAllPartsFileName(string shipID)
	{
		List<string> allFileNames = new List<string>();
		// Only the loaded objects' names are kept, so a ship folder yields names such as the body
		// "ship000" and parts like "ship000_BOTP00".
		foreach (GameObject o in Resources.LoadAll("Ships/" + shipID, typeof(GameObject)))
		{
			allFileNames.Add(o.name);
		}
		return allFileNames;
	}

	// 引数で指定した艦の指定パーツのデフォルトパーツの一覧を取得する
	// shipAllFileName このメソッド内でデフォルトパーツを検索する配列
	// shipID 艦ID
	// partsType パーツ
	// 戻り値 指定したパーツのデフォルトパーツ一覧
	private List<string> SearchDefaultPartsIDs(List<string> shipAllFileName, string shipID, PartsTypes.PartsType partsType)
	{
		// A local counter, so placeholder numbering restarts at 90 for each ship and each part
		// type.
		int no_equipment_parts_index = NO_EQUIPMENT_PARTS_INDEX;
		List<string> defaultPartsNames = new List<string>();
		string prefIndexPartsName = null;
		
		for (int i = 0; i < PARTS_MAX_COUNT; i++)
		{
			string partsName = ToPartsID(shipID, partsType, i);
			string dummyPartsName = partsName + "_DMY";
			// A real part is added and remembered, so that a later dummy slot can repeat it.
			if (shipAllFileName.Contains(partsName))
			{
				defaultPartsNames.Add(partsName);
				prefIndexPartsName = partsName;
			}
			else if (shipAllFileName.Contains(dummyPartsName))
			{
				defaultPartsNames.Add(prefIndexPartsName);
			}
			else
			{
				// With neither file present, the slot gets a placeholder only if the loaded ship
				// has a joint there; otherwise nothing is added and the list gets shorter. For
				// example, slot 0 real, slot 1 dummy, slot 2 missing with a joint and slot 3
				// missing with no joint give [P00, P00, P90].
				ShipPartsLocation loc = ToBattleShipInfoPartsLocation(partsType);
				GameObject[] parts = bsi.jnt_parts[(int)loc];
				if (i < parts.Length && (parts[i] != null))
				{
					defaultPartsNames.Add(ToPartsID(shipID, partsType, no_equipment_parts_index++));
				}
			}
		}
		return defaultPartsNames;
	}
	
	// 引数で指定した艦の指定パーツの一覧を取得する
	// shipAllFileName このメソッド内でデフォルトパーツを検索する配列
	// shipID 艦ID
	// partsType パーツ
	// 戻り値 指定したパーツの一覧
	private List<string> SearchAllPartsIDs(List<string> shipAllFileName, string shipID, PartsTypes.PartsType partsType)
	{
		List<string> allPartsNames = new List<string>();
		// Unlike SearchDefaultPartsIDs, only real part names are collected, with no dummies,
		// placeholders or nulls.
		for (int i = 0; i < PARTS_MAX_COUNT; i++)
		{
			string partsName = ToPartsID(shipID, partsType, i);
			if (shipAllFileName.Contains(partsName))
			{
				allPartsNames.Add(partsName);
			}
		}
		return allPartsNames;
	}
	
	private List<string> SearchUniquePartsByPartsType(PartsTypes.PartsType partsType)
	{
		List<string> uniqueParts = new List<string>();
		// Prefabs are loaded from the Parts folder for this type, and only those for which
		// GetUniquePartsType returns something other than Unknown are kept.
		foreach (GameObject o in Resources.LoadAll("Parts/" + partsType.ToString(), typeof(GameObject)))
		{
			PartsTypes.PartsType partsTypeByUnique = PartsTypes.GetUniquePartsType(o.name);
			if (partsTypeByUnique != PartsTypes.PartsType.Unknown)
			{
				uniqueParts.Add(o.name);
			}
		}
		return uniqueParts;
	}
	
	// すべての艦のすべてのデフォルトパーツを一覧を作る
	// 艦のハッチ内で初めて装着する時のデフォルトパーツ（OPEN_DEFAULT）と違う艦がハッチ内にある時用のメニューでのデフォルトパーツ
	// 各艦が最初、それぞれ決めれられたパーツじゃないと、
	// ハッチ内にある艦にデフォルトパーツを装着した後にハッチにその艦がはいると指定以外のパーツになる(肩パーツなんかが常に変わっちゃう)
	// のでハッチ内にある艦にデフォルトパーツを装着してメニュー移動した時にメニュー側で艦からデフォルトパーツを探して装着する場合用に作った
	private List<CreateMasterData.ShipData> CreateShipDefaultPartsFile()
	{
		List<CreateMasterData.ShipData> shipDefaultDataList = new List<CreateMasterData.ShipData>();
		// The file is rebuilt from scratch on each run, because WriteToFile is then called once
		// per ship and once per color variant inside the loop.
		System.IO.File.Delete(SHIP_DEFAULT_PARTS_FILE);
		DirectoryInfo ret = new DirectoryInfo(Application.dataPath + "/AssetBundle/Resources/Ships");
		// Only subfolders whose names start with "ship" are treated as ships.
		DirectoryInfo[] shipDirInfo = ret.GetDirectories("ship*");
		foreach (DirectoryInfo info in shipDirInfo)
		{
			string shipID = info.Name;
			Debug.Log("shipID:" + shipID);
			List<string> allParts = GetAllPartsFileName(shipID);
			// Folders that hold no prefab named exactly like the folder are skipped.
			if (!allParts.Contains(shipID))
				continue;
			
			// A new BattleShipInfo component is given only this ship's body prefab and loaded, so
			// that jnt_parts is filled before the five SearchDefaultPartsIDs calls read it.
			bsi = gameObject.AddComponent<BattleShipInfo>();
			bsi.ShipName = shipID;
			bsi.ClearPrefabPartsName();
			bsi.SetPrefabPartsName(ShipPartsLocation.BODY, 0, shipID);
			bsi.LoadPrefab(0);
			
			CreateMasterData.ShipData shipData = new CreateMasterData.ShipData(shipID);
			shipData.BotIDs = SearchDefaultPartsIDs(allParts, shipID, PartsTypes.PartsType.Bot);
			shipData.HeadIDs = SearchDefaultPartsIDs(allParts, shipID, PartsTypes.PartsType.Head);
			shipData.SideIDs = SearchDefaultPartsIDs(allParts, shipID, PartsTypes.PartsType.Side);
			shipData.TailIDs = SearchDefaultPartsIDs(allParts, shipID, PartsTypes.PartsType.Tail);
			shipData.TopIDs = SearchDefaultPartsIDs(allParts, shipID, PartsTypes.PartsType.Top);
			shipData.WriteToFile(SHIP_DEFAULT_PARTS_FILE);
			shipDefaultDataList.Add(shipData);
			
			DirectoryInfo texDir = new DirectoryInfo(Application.dataPath + "/AssetBundle/Resources/Ships/" + shipID);
			DirectoryInfo[] texDirInfo = texDir.GetDirectories(shipID + "*tex");
			foreach (DirectoryInfo texInfo in texDirInfo)
			{
				// Accepts exactly one uppercase letter between the ship ID and "tex", for example
				// "ship000Atex"; the base "ship000tex" folder does not match.
				if (Regex.IsMatch(texInfo.Name, "^" + shipID + "[A-Z]tex$"))
				{
					// Removing "tex" turns "ship000Atex" into "ship000A", the variant ID that
					// ReplaceColor is given.
					string suffix = texInfo.Name.Replace("tex", string.Empty); // 色の付いたデフォルトパーツ一覧を生成する
					// The variant works on a clone, so ReplaceColor leaves the base entry that was
					// already added unchanged.
					CreateMasterData.ShipData shipData_tex = shipData.Clone();
					shipData_tex.ReplaceColor(suffix);
					shipData_tex.WriteToFile(SHIP_DEFAULT_PARTS_FILE);
					shipDefaultDataList.Add(shipData_tex);
				}
			}
			
			// game_newのためにメモリを開けておく
			GameObject.DestroyObject(bsi);
		}
		return shipDefaultDataList;
	}
	
	// パーツIDと名前を読み込む
	private PartsData CreateAllPartsFile()
	{
		PartsData partsData = new PartsData();
		System.IO.File.Delete(SHIP_ALL_PARTS_FILE);
		
		// 各パーツの一覧を取得する
		partsData.AddUniquePartsIDs(PartsTypes.PartsType.Bot,  SearchUniquePartsByPartsType(PartsTypes.PartsType.Bot));
		partsData.AddUniquePartsIDs(PartsTypes.PartsType.Head, SearchUniquePartsByPartsType(PartsTypes.PartsType.Head));
		partsData.AddUniquePartsIDs(PartsTypes.PartsType.Side, SearchUniquePartsByPartsType(PartsTypes.PartsType.Side));
		partsData.AddUniquePartsIDs(PartsTypes.PartsType.Tail, SearchUniquePartsByPartsType(PartsTypes.PartsType.Tail));
		partsData.AddUniquePartsIDs(PartsTypes.PartsType.Top,  SearchUniquePartsByPartsType(PartsTypes.PartsType.Top));
		
		// 各艦の各パーツ数を読む
		string baseDir = Application.dataPath + "/AssetBundle/Resources/Ships";
		string bodyID = null;
		DirectoryInfo ret = new DirectoryInfo(baseDir);
		DirectoryInfo[] shipDirInfo = ret.GetDirectories("ship*");
		foreach (DirectoryInfo info in shipDirInfo)
		{
			string shipID = info.Name;
			List<string> allParts = GetAllPartsFileName(shipID);
			if (!allParts.Contains(shipID))
				continue;

			// 各パーツ取得
			CreateMasterData.ShipData shipData = new CreateMasterData.ShipData(shipID);
			// The body key is the full path to the ship's base "tex" folder; the base ship is
			// registered under its ship ID and each variant under its own folder path with its
			// suffix.
			bodyID = baseDir + "/" + shipID + "/" + shipID + "tex";
			// Real part IDs only, so this catalogue lists what exists, while the default lists
			// also hold repeats and placeholders.
			shipData.BotIDs  = SearchAllPartsIDs(allParts, shipID, PartsTypes.PartsType.Bot);
			shipData.HeadIDs = SearchAllPartsIDs(allParts, shipID, PartsTypes.PartsType.Head);
			shipData.SideIDs = SearchAllPartsIDs(allParts, shipID, PartsTypes.PartsType.Side);
			shipData.TailIDs = SearchAllPartsIDs(allParts, shipID, PartsTypes.PartsType.Tail);
			shipData.TopIDs  = SearchAllPartsIDs(allParts, shipID, PartsTypes.PartsType.Top);
			
			// 基本艦装着
			partsData.AddBody(bodyID, shipID);
			partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Bot, shipData.BotIDs);
			partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Head, shipData.HeadIDs);
			partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Side, shipData.SideIDs);
			partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Tail, shipData.TailIDs);
			partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Top, shipData.TopIDs);
			
			// 色違いの艦も存在した場合取得する
			DirectoryInfo texDir = new DirectoryInfo(baseDir + "/" + shipID);
			DirectoryInfo[] texDirInfo = texDir.GetDirectories(shipID + "*tex");
			foreach (DirectoryInfo texInfo in texDirInfo)
			{
				if (Regex.IsMatch(texInfo.Name, "^" + shipID + "[A-Z]tex$"))
				{
					bodyID = baseDir + "/" + shipID + "/" + texInfo.Name;
					Debug.Log(bodyID);
					string suffix = texInfo.Name.Replace("tex", string.Empty); // 色の付いたデフォルトパーツ一覧を生成する
					CreateMasterData.ShipData shipData_tex = shipData.Clone();
					shipData_tex.ReplaceColor(suffix);
					partsData.AddBody(bodyID, suffix);
					partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Bot, shipData_tex.BotIDs);
					partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Head, shipData_tex.HeadIDs);
					partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Side, shipData_tex.SideIDs);
					partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Tail, shipData_tex.TailIDs);
					partsData.AddPartsIDs(bodyID, PartsTypes.PartsType.Top, shipData_tex.TopIDs);
				}
			}
		}
		
		// Written once, after every ship and variant has been added.
		partsData.WriteToFile(SHIP_ALL_PARTS_FILE);
		return partsData;
	}
	
	// DOCK.JSON の文字列をログに出力する
	private void OutputDockJSON(List<CreateMasterData.ShipData> shipDataList, PartsData partsData)
	{
		Dictionary<string, object> dockJson = new Dictionary<string, object>();
		
		// 全パーツ情報を作る
		Dictionary<string, object> partsJson = new Dictionary<string, object>();
		// Every part gets a fixed count of 99 plus its name; Dictionary.Add throws if the same ID
		// appears in more than one of the five lists.
		foreach (PartsMetaData meta in partsData.Bots)
		{
			partsJson.Add(meta.ID, new Dictionary<string, object> { {"count", 99}, {"name", meta.Name}});
		}
		foreach (PartsMetaData meta in partsData.Heads)
		{
			partsJson.Add(meta.ID, new Dictionary<string, object> { {"count", 99}, {"name", meta.Name}});
		}
		foreach (PartsMetaData meta in partsData.Sides)
		{
			partsJson.Add(meta.ID, new Dictionary<string, object> { {"count", 99}, {"name", meta.Name}});
		}
		foreach (PartsMetaData meta in partsData.Tails)
		{
			partsJson.Add(meta.ID, new Dictionary<string, object> { {"count", 99}, {"name", meta.Name}});
		}
		foreach (PartsMetaData meta in partsData.Tops)
		{
			partsJson.Add(meta.ID, new Dictionary<string, object> { {"count", 99}, {"name", meta.Name}});
		}
		dockJson.Add("parts_info", partsJson);
		
		// 全パーツ情報を作る
		Dictionary<string, object> partsDict = new Dictionary<string, object>();
		
		// The same IDs again, grouped by type under the keys bot, head, side, tail and top.
		List<object> botDict = new List<object>();
		foreach (PartsMetaData meta in partsData.Bots)
		{
			botDict.Add(meta.ID);
		}
		partsDict.Add("bot", botDict);
		
		List<object> headDict = new List<object>();
		foreach (PartsMetaData meta in partsData.Heads)
		{
			headDict.Add(meta.ID);
		}
		partsDict.Add("head", headDict);
		
		List<object> sideDict = new List<object>();
		foreach (PartsMetaData meta in partsData.Sides)
		{
			sideDict.Add(meta.ID);
		}
		partsDict.Add("side", sideDict);
		
		List<object> tailDict = new List<object>();
		foreach (PartsMetaData meta in partsData.Tails)
		{
			tailDict.Add(meta.ID);
		}
		partsDict.Add("tail", tailDict);
		
		List<object> topDict = new List<object>();
		foreach (PartsMetaData meta in partsData.Tops)
		{
			topDict.Add(meta.ID);
		}
		partsDict.Add("top", topDict);
		
		dockJson.Add("parts", partsDict);
		
		// 艦情報を作る
		List<object> shipDictArray = new List<object>();
		foreach (CreateMasterData.ShipData data in shipDataList)
		{
			Dictionary<string, object> shipDict = new Dictionary<string, object>();
			// The display name comes from the catalogue, looked up by the ship's body ID.
			shipDict.Add("name", partsData.GetBodyName(data.BodyID));
			shipDict.Add("body", data.BodyID);
			
			if (data.BotIDs != null)
			{
				List<object> botIDsDict = new List<object>();
				foreach (string partsID in data.BotIDs)
				{
					// Null slots and placeholder IDs become JSON null: "ship000_TOPP90" becomes
					// null, while "ship000_TOPP03" is kept.
					if (partsID == null || Regex.IsMatch(partsID, "9[0-9]$"))
						botIDsDict.Add(null);
					else
						botIDsDict.Add(partsID);
				}
				shipDict.Add("bot", botIDsDict);
			}
			
			if (data.HeadIDs != null)
			{
				List<object> headIDsDict = new List<object>();
				foreach (string partsID in data.HeadIDs)
				{
					if (partsID == null || Regex.IsMatch(partsID, "9[0-9]$"))
						headIDsDict.Add(null);
					else
						headIDsDict.Add(partsID);
				}
				shipDict.Add("head", headIDsDict);
			}
			
			if (data.SideIDs != null)
			{
				List<object> sideIDsDict = new List<object>();
				foreach (string partsID in data.SideIDs)
				{
					if (partsID == null || Regex.IsMatch(partsID, "9[0-9]$"))
						sideIDsDict.Add(null);
					else
						sideIDsDict.Add(partsID);
				}
				shipDict.Add("side", sideIDsDict);
			}
			
			if (data.TailIDs != null)
			{
				List<object> tailIDsDict = new List<object>();
				foreach (string partsID in data.TailIDs)
				{
					if (partsID == null || Regex.IsMatch(partsID, "9[0-9]$"))
						tailIDsDict.Add(null);
					else
						tailIDsDict.Add(partsID);
				}
				shipDict.Add("tail", tailIDsDict);
			}
			
			if (data.TopIDs != null)
			{
				List<object> topIDsDict = new List<object>();
				foreach (string partsID in data.TopIDs)
				{
					if (partsID == null || Regex.IsMatch(partsID, "9[0-9]$"))
						topIDsDict.Add(null);
					else
						topIDsDict.Add(partsID);
				}
				shipDict.Add("top", topIDsDict);
			}
			
			// Every ship gets the same fixed stats, level and experience values.
			shipDict.Add("next_exp", 999);
			shipDict.Add("rarity", 1);
			shipDict.Add("lv", 1);
			shipDict.Add("max_lv", 99);
			shipDict.Add("hp", 999);
			shipDict.Add("attack", 999);
			shipDict.Add("exp", 0);
			shipDict.Add("next_total_exp", 0);
			shipDictArray.Add(shipDict);
		}
		dockJson.Add("my_ship", shipDictArray);

		// The selected ship is always "ship000", whatever ships were found.
		dockJson.Add("set_ship", "ship000");			// 使用される艦を指定
		
		string jsonRet = DataSerializer.Serialize(dockJson).ToString();
		// Quotes are escaped so that the logged line reads as a C# string assignment, jsonString =
		// "...";.
		Debug.Log("jsonString = \"" + jsonRet.Replace("\"", "\\\"") + "\";");
	}
	
	/// <summary>
	/// The order matters: the default lists need bsi loaded for each ship, and OutputDockJSON needs
	/// the results of both earlier steps.
	/// </summary>
	void Start () {
		List<CreateMasterData.ShipData> shipDataList = CreateShipDefaultPartsFile();
		PartsData allpartsMeta = CreateAllPartsFile();
		OutputDockJSON(shipDataList, allpartsMeta);
	}
}
