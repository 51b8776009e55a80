/*
 * Hides its own GameObject when OnClick runs, then shows the effect object if one is assigned.
 */
using UnityEngine;

public class btn_eventTest : MonoBehaviour 
{
	[SerializeField]
	private GameObject parent;
	[SerializeField]
	private GameObject effect;

	// Use this for initialization
	void Start () 
	{	
	}
	
	void OnClick () 
	{
		gameObject.SetActive(false);
		// An unassigned effect is skipped.
		if( effect != null )
		{
			effect.SetActive(true);
		}
	}
}
