/*
 * Shows a paged stamp picker: Init fills the scroll view with one page of recent stamps followed
 * by owned stamps, and Open shows the window and stores the post and cancel callbacks. Picking a
 * stamp or cancelling runs the matching callback and hides the window.
 */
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
		List<int> stampIds = new List<int>();
		List<int> recentStamps = new List<int>(BoardManager.Instance.BoardModel.StampSummaryList);
		// Slots per page; a 4 by 2 grid gives 8.
		int pageSlotCount = scrollExtention.ItemCountHorizon * scrollExtention.ItemCountVertical;
		// With no recent stamps nothing is padded, so owned stamps start at the first slot.
		if (recentStamps.Count > 0)
		{
			if (recentStamps.Count > pageSlotCount)
			{
				int count = recentStamps.Count - pageSlotCount;
				recentStamps.RemoveRange(pageSlotCount, count);
			}
			else if (recentStamps.Count < pageSlotCount)
			{
				// Pads with -1 so owned stamps start on the next page; 3 recent stamps in 8 slots
				// get 5 padding entries.
				int padCount = pageSlotCount - recentStamps.Count;
				for (int i = 0; i < padCount; i++)
				{
					recentStamps.Add(-1);
				}
			}
		}
		stampIds.AddRange(recentStamps);
		stampIds.AddRange(BoardManager.Instance.BoardModel.HaveStampList);
		scrollExtention.Initialize(OnChangeViewItem, stampIds);
		scrollExtention.UpdatePageWidget();
		// Resets the position and clip offset so the list shows from its first page.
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
		// Padding slots pass -1 here too, and the stamp item receives it unchanged.
		int stampId = (int)item.ItemData;
		BoardPage_Stamp stamp = item.ItemGameObject.GetComponent<BoardPage_Stamp>();
		stamp.SetData(stampId, OnPostStamp);
	}

	private void Close()
	{
		base.gameObject.SetActive(false);
	}

	private void OnPostStamp(int stampId)
	{
		// Reports the chosen id to the caller of Open, then hides the window.
		onPostStamp(stampId);
		Close();
	}
}
