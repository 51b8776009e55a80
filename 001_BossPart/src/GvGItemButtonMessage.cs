//---------------------------------------------
/// <summary>
/// 引数付きのUIButtonMessage
/// </summary>
//---------------------------------------------
using UnityEngine;

public class GvGItemButtonMessage : UIButtonMessage
{
	/// <summary>
	/// ItemData carried with the click, read back by GvGItemWindow handlers.
	/// </summary>
	public ItemData		itemData;
}
