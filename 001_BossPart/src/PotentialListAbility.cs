/*
 * Looks up the name and value labels of one list row by child name in Awake and exposes them
 * read-only so the list controller can fill them.
 */
using UnityEngine;

public class PotentialListAbility : MonoBehaviour 
{
	private UILabel labelName;
	public UILabel LabelName
	{
		get
		{
			return labelName;
		}
	}

	private UILabel labelValue;
	public UILabel LabelValue
	{
		get
		{
			return labelValue;
		}
	}

	private void Awake()
	{
		labelName = transform.Find("Label_Name").GetComponent<UILabel>();
		labelValue = transform.Find("Label_Value").GetComponent<UILabel>();
	}
}
