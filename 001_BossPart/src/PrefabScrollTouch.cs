/*
 * Reports how far the parent row moved between a press and its release. On press it records the
 * parent's local x; on release it sends the parent's displacement to PrefabScrollControll.objDrop.
 * Nothing is sent unless m_swSendPos is set.
 */
using UnityEngine;

public class PrefabScrollTouch : MonoBehaviour
{
	public GameObject m_parentObj;

	public bool m_swSendPos;

	public PlayMakerFSM m_parentFsm;

	private float m_posClickX;

	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	private void OnPress(bool isDown)
	{
		if (!this.m_swSendPos)
		{
			return;
		}
		if (isDown)
		{
			this.m_posClickX = this.m_parentObj.transform.localPosition.x;
			Debug.Log("OnPress:touch:" + this.m_posClickX);
		}
		else
		{
			Debug.Log("OnPress:release:" + (base.gameObject.transform.localPosition.x - this.m_posClickX));
			// Pressing at parent x -640 and releasing at -700 sends -60, which objDrop treats as a
			// move to the next page.
			this.m_parentObj.GetComponent<PrefabScrollControll>().objDrop(this.m_parentObj.transform.localPosition.x - this.m_posClickX);
		}
	}
}
