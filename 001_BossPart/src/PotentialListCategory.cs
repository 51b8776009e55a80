/*
 * Exposes the header category label, which Awake finds by path, overriding any inspector value.
 */
using UnityEngine;

public class PotentialListCategory : MonoBehaviour 
{
	[SerializeField]
	private UILabel labelCategory;
	public UILabel LabelCategory
	{
		get { return labelCategory; }
	}

	private void Awake()
	{
		labelCategory = transform.Find("Header/Label_Category").GetComponent<UILabel>();
	}
}
