/*
 * Button message carrying a part slot's location, index and part data.
 */
using UnityEngine;

public class DockPartsSelectButtonMessage : UIButtonMessage {
	public DockPartsData.PartsLocation location;
	public int index;
	public DockPartsData partsData;
}
