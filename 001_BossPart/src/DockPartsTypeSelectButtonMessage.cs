/*
 * UIButtonMessage that also carries ship data, part location and slot index.
 */
using UnityEngine;

public class DockPartsTypeSelectButtonMessage : UIButtonMessage
{
	// 艦コードと現在の艦を表すインデックスをペアで持たせる
	public DockShipData shipData;
	public DockPartsData.PartsLocation location;
	public int index;
}
