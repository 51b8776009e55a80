/*
 * Holds a compiled-in table for capital000: one PartsData per ShipPartsLocation slot, each with
 * index 0, wrapped in a PartsList keyed "capital000". It is a static array separate from the one
 * BattleShipData.GetPartsList loads from XML.
 */
using UnityEngine;

public class CapitalData : BattleShipData {
	//================================================
	#region CAPITAL_000
	//================================================
	private readonly static BattleShipData.PartsData[] capital000 = new BattleShipData.PartsData[]{
		new BattleShipData.PartsData(
			ShipPartsLocation.BODY, 0, "capital000"),//本体
		new BattleShipData.PartsData(
			ShipPartsLocation.BOT, 0, "capital000_BOTP00"),//下部
		new BattleShipData.PartsData(
			ShipPartsLocation.HEAD, 0, "capital000_HEADP00"),//頭部
		new BattleShipData.PartsData(
			ShipPartsLocation.SIDE_L, 0, "capital000_SIDEP00"),//サイド
		new BattleShipData.PartsData(
			ShipPartsLocation.TAIL, 0, "capital000_TAILP00"),//尾部
	};
	#endregion
	
	//パーツ番号連想配列
	public readonly static BattleShipData.PartsList[] parts_list = new BattleShipData.PartsList[]{
		new BattleShipData.PartsList("capital000", capital000),
	};
}
