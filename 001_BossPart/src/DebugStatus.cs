using UnityEngine;

public class DebugStatus : MonoBehaviour
{
	private UILabel m_messageLine;

	// Use this for initialization
	void Start ()
	{
		// Adds a label with nothing assigned to it, and Update leaves it unused.
		m_messageLine = gameObject.AddComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update ()
	{
			
	}
}
