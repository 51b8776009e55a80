using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardPage_StampWindow : MonoBehaviour
{
	[SerializeField]
	private NguiScrollViewExtention scrollExtention;

	private Action<int> onPostStamp;

	private Action onCancelButton;

	public void Init()
	{
		List<int> list = new List<int>();
		List<int> list2 = new List<int>(BoardManager.Instance.BoardModel.StampSummaryList);
		// One page holds ItemCountHorizon times ItemCountVertical slots, e.g. 4 by 3 gives 12.
		int num = scrollExtention.ItemCountHorizon * scrollExtention.ItemCountVertical;
		// Recent stamps are trimmed or padded to exactly one page so owned stamps begin on the
		// next page; with no recent stamps, owned stamps start on the first page.
		if (list2.Count > 0)
		{
			if (list2.Count > num)
			{
				int count = list2.Count - num;
				list2.RemoveRange(num, count);
			}
			else if (list2.Count < num)
			{
				int num2 = num - list2.Count;
				for (int i = 0; i < num2; i++)
				{
					// -1 fills the leftover page slots.
					list2.Add(-1);
				}
			}
		}
		list.AddRange(list2);
		list.AddRange(BoardManager.Instance.BoardModel.HaveStampList);
		scrollExtention.Initialize(OnChangeViewItem, list);
		scrollExtention.UpdatePageWidget();
		// Reset so the view reopens at the first page.
		scrollExtention.gameObject.transform.localPosition = Vector3.zero;
		scrollExtention.GetComponent<UIPanel>().clipOffset = Vector2.zero;
	}

	public void Open(Action<int> callback, Action cancel)
	{
		base.gameObject.SetActive(true);
		onPostStamp = callback;
		onCancelButton = cancel;
	}

	public void OnCancelButton()
	{
		if (onCancelButton != null)
		{
			onCancelButton();
		}
		Close();
	}

	private void OnChangeViewItem(NguiScrollViewExtention.ItemInfo item)
	{
		int stampId = (int)item.ItemData;
		BoardPage_Stamp component = item.ItemGameObject.GetComponent<BoardPage_Stamp>();
		component.SetData(stampId, OnPostStamp);
	}

	private void Close()
	{
		base.gameObject.SetActive(false);
	}

	private void OnPostStamp(int stampId)
	{
		onPostStamp(stampId);
		Close();
	}
}
