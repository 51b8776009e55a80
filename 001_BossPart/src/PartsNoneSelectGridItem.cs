/*
 * Grid cell for the no-part choice; it adds nothing to the base item's setup.
 */
using UnityEngine;

public class PartsNoneSelectGridItem : PartsSelectGridItem
{
	public override void Awake()
	{
		base.Awake();
	}
};
