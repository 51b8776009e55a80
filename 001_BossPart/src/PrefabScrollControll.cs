/*
 * Pages a horizontal row of buttons made from a prefab. SetPrefabsDirect destroys the previous
 * buttons, loads the prefab named btnName, creates listNum copies under this object, links each
 * copy's PrefabScrollTouch back to this object and its FSM, and asks UIGrid to lay them out.
 * objDrop receives a drag distance from PrefabScrollTouch and, when paging is on, moves one page
 * and tweens the row there.
 */
using System;
using UnityEngine;

public class PrefabScrollControll : MonoBehaviour
{
	public string btnName;

	/// <summary>
	/// The number of buttons to create, which also bounds the selected page to 0 to listNum-1.
	/// </summary>
	public int listNum = 10;

	public int m_selectTarget;

	/// <summary>
	/// Records how many buttons the last build made, so the next build destroys exactly those.
	/// </summary>
	public int m_numBtn;

	public bool m_swPaging;

	public PlayMakerFSM m_fsm;

	private GameObject[] m_objPrefab;

	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
	}

	public void objDrop(float x)
	{
		Debug.Log("objDrop:" + x);
		if (this.m_swPaging)
		{
			// A drag of less than 16 units either way keeps the page, but the tween below still
			// snaps the row back into place.
			if (x > -16f && x < 16f)
			{
			}
			else if (x < 0f)
			{
				Debug.Log("inc Target");
				// A drag of x = -40 on page 2 of 10 moves to page 3; on the last page the target
				// stays put.
				if (this.m_selectTarget < this.listNum - 1)
				{
					Debug.Log("inc Target");
					this.m_selectTarget++;
				}
			}
			else if (x > 0f)
			{
				Debug.Log("dec Target");
				if (this.m_selectTarget > 0)
				{
					this.m_selectTarget--;
				}
			}
			// Target x is -page*640 and the duration is the distance still to travel over 3200
			// units per second, so the tween time is never negative.
			float targetX = -this.m_selectTarget * 640f;
			float speed = 3200f;
			LeanTween.moveLocalX(base.gameObject, targetX, Mathf.Abs(base.transform.localPosition.x - targetX) / speed);
		}
	}

	private GameObject CreateButton(GameObject prf, string btnName)
	{
		return UnityEngine.Object.Instantiate(prf) as GameObject;
	}

	private void SetPrefabs(int count, string name)
	{
		this.listNum = count;
		this.btnName = name;
		this.SetPrefabsDirect();
	}

	public GameObject[] SetPrefabsDirect()
	{
		GameObject root = base.gameObject;
		if (root != null)
		{
			if (this.m_objPrefab != null)
			{
				for (int i = 0; i < this.m_numBtn; i++)
				{
					// Old buttons are destroyed before the array is replaced, because afterwards
					// nothing would still hold them.
					NGUITools.Destroy(this.m_objPrefab[i]);
				}
			}
			this.m_objPrefab = new GameObject[this.listNum];
			Debug.Log("SetPrefabsDirect:" + this.btnName);
			GameObject prefabObject = BundleResource.Load(this.btnName) as GameObject;
			for (int i = 0; i < this.listNum; i++)
			{
				GameObject button = CreateButton(prefabObject, this.btnName);
				// The "d2" format appends two digits, so copy 7 gets the suffix "07".
				button.name += i.ToString("d2");
				button.transform.parent = root.transform;
				button.transform.localPosition = Vector3.zero;
				button.transform.localScale = Vector3.one;
				this.m_objPrefab[i] = button;
				PrefabScrollTouch scrollTouch = button.GetComponent<PrefabScrollTouch>();
				if (scrollTouch != null)
				{
					scrollTouch.m_parentObj = base.gameObject;
					scrollTouch.m_parentFsm = this.m_fsm;
				}
			}
			this.m_numBtn = this.listNum;
			base.GetComponent<UIGrid>().repositionNow = true;
		}
		return this.m_objPrefab;
	}
}
