/*
 * Scrolls the children of targetParent along one axis as an endless carousel and reports which
 * child is selected. MoveButton shifts every child and tracks the total shift in scrollValue.
 * SetIndex either jumps at once or sets adjustScrollValue, which Update eases toward zero each
 * frame through UpdateButtonPosition. When the easing ends, OnSelected turns scrollValue into a
 * step count, updates selectedIndex with wrap-around and invokes OnSelect. A child more than half
 * a cell past the panel's edge is moved by the full strip length, so the row repeats.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SlideButton : MonoBehaviour
{
	public enum Direction
	{	// 移動方向
		Horizontal,	// 横
		Vertical,	// 縦
	}

	[SerializeField] private GameObject targetParent;

	[SerializeField] private float cellWidth = 100;
	[SerializeField] private float cellHeight = 100;
	[SerializeField] private Direction direction;
	[SerializeField] private float slideSpeed = 0.1f;
	[SerializeField] private bool moveReverse;

	public Action<int> OnSelect { get { return this.onSelect;  } set { this.onSelect = value; } }
	public Action OnSlideStart { get { return this.onSlideStart;  } set { this.onSlideStart = value; } }

	public List<Transform> GetChildList ()
	{
		List<Transform> childList = new List<Transform> ();
		// Built fresh on each call in hierarchy order, and that order is what selectedIndex
		// counts.
		for (int i = 0, length = this.targetParent.transform.childCount; i < length; i++) {
			childList.Add (this.targetParent.transform.GetChild (i));
		}
		return childList;
	}

	/// <summary>
	/// スライドアニメーションの再生中かどうか
	/// </summary>
	public bool IsPlaySlideAnimation
	{
		get {return this.adjustScrollValue != 0;}
	}

	private void UpdateButtonPosition ()
	{
		if (isTouch == false && this.adjustScrollValue != 0) {
			// Eases geometrically: with slideSpeed 0.1 each frame moves a tenth of what remains,
			// so -200 moves -20 and leaves -180; below 1 unit the rest is applied at once and the
			// selection is reported.
			if (Mathf.Abs (this.adjustScrollValue) < 1) {
				this.MoveButton (this.adjustScrollValue);
				this.OnSelected ();
				this.adjustScrollValue = 0;
				this.scrollValue = 0;
			}
			else {
				this.MoveButton (this.adjustScrollValue * slideSpeed);
				this.adjustScrollValue -= this.adjustScrollValue * slideSpeed;
			}
		}

		List<Transform> childList = this.GetChildList ();
		switch (direction) {
		case Direction.Horizontal:
			for (int i=0; i < childList.Count; i++) {
				// With 5 children, cellWidth 100 and a 400-wide panel, a child left of -250 jumps
				// right by 500 to the far end, and one right of 250 jumps back by 500.
				if (childList[i].localPosition.x < -this.minePanel.width/2 - cellWidth/2) {
					childList [i].localPosition += new Vector3 (childList.Count * this.cellWidth, 0, 0);
				}
				else if(childList[i].localPosition.x > this.minePanel.width/2 + cellWidth/2) {
					childList [i].localPosition -= new Vector3 (childList.Count * this.cellWidth, 0, 0);
				}
			}
			break;
		case Direction.Vertical:
			for (int i=0; i < childList.Count; i++) {
				if (childList [i].localPosition.y < -this.minePanel.height / 2 - cellHeight/2) {
					childList [i].localPosition += new Vector3 (0, childList.Count * this.cellHeight, 0);
				}
				else if(childList[i].localPosition.y > this.minePanel.height/2 + cellHeight/2) {
					childList [i].localPosition -= new Vector3 (0, childList.Count * this.cellHeight, 0);
				}
			}
			break;
		}
	}

	/// <summary>
	/// セレクトタイミング管理?
	/// </summary>
	private void OnSelected ()
	{
		int childCount = this.GetChildList().Count;
		switch (direction) {
		case Direction.Horizontal:
			// Integer division counts half cells: a shift of 199.9 with cellWidth 100 gives 199 /
			// 50 = 3.
			this.selectedScrollIndex = (int)this.scrollValue / (int)(this.cellWidth / 2);
			break;
		case Direction.Vertical:
			this.selectedScrollIndex = (int)this.scrollValue / (int)(this.cellHeight / 2);
			break;
		}
		// Half cells round up to whole steps: 3 half cells give 3/2 + 1 = 2, so a small float
		// shortfall still lands on the intended child.
		this.selectedIndex += (this.selectedScrollIndex/2 + this.selectedScrollIndex % 2);
		if (this.selectedIndex >= childCount) {
			this.selectedIndex = this.selectedIndex % childCount;
		}
		else if (this.selectedIndex < 0) {
			// Brings a negative index into range: with 5 children, both -2 and -7 give (5 + -2) %
			// 5 = 3.
			this.selectedIndex = (childCount + this.selectedIndex %childCount)%childCount;
		}
		if (OnSelect != null) {
			OnSelect(this.selectedIndex);
		}
	}

	/// <summary>
	/// タッチポジションを取得
	/// </summary>
	/// <returns>The touch position.</returns>
	private Vector2 GetTouchPosition ()
	{
		return Input.touches [0].position;
	}

	/// <summary>
	/// セレクトポジションを起動時、このメソッドを実行してください。
	/// スライドアニメーションを再生しない場合は、第２引数にfalseを渡してください。
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetIndex (int index, bool slideAnimation)
	{
		// A request made while an eased slide is still running is ignored.
		if (this.IsPlaySlideAnimation) {
			return;
		}
		float moveValue = 0;
		switch (this.direction) {
		case Direction.Horizontal:
			// One cell per index step: going from 1 to 3 with cellWidth 100 gives 200 before the
			// sign is applied.
			moveValue = this.cellWidth * (index - this.selectedIndex);
			break;
		case Direction.Vertical:
			moveValue = this.cellHeight * (index - this.selectedIndex);
			break;
		}
		// Together with the factor in MoveButton, the children shift by minus this distance
		// whatever moveReverse is, and scrollValue grows by plus it.
		moveValue *= (this.moveReverse ? 1 : -1);
		if (slideAnimation == false) {
			this.MoveButton (moveValue);
			this.selectedIndex = index;
		}
		else {
			// scrollValue starts at zero, so OnSelected measures only this slide from the current
			// selectedIndex.
			this.selectedScrollIndex = 0;
			this.scrollValue = 0;
			this.adjustScrollValue = moveValue;
		}
	}

	public void MoveButton (float moveValue)
	{
		List<Transform> childList = this.GetChildList ();
		float slideValue = moveValue * (this.moveReverse ? -1 : 1);
		// scrollValue gathers the opposite of each applied shift, so moving the children by -200
		// adds 200.
		this.scrollValue -= slideValue;
		switch (direction) {
		case Direction.Horizontal:
			for (int i = 0; i < childList.Count; i++) {
				childList [i].transform.localPosition += new Vector3 (slideValue, 0);
			}
			break;
		case Direction.Vertical:
			for (int i = 0; i < childList.Count; i++) {
				childList [i].transform.localPosition += new Vector3 (0, slideValue);
			}
			break;
		}
	}

	private void Awake ()
	{
		// The panel's width and height bound the visible area used for wrap-around.
		this.minePanel = this.gameObject.GetComponent<UIWidget>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (this.isTouch) {
			Vector2 newTouchPosition = this.GetTouchPosition();
			// touchStartPosition is replaced every frame, so each move is the per-frame delta, cut
			// to whole units before it is applied.
			Vector2 moveValue = newTouchPosition - this.touchStartPosition;
			this.touchStartPosition = GetTouchPosition();
			switch (direction) {
			case Direction.Horizontal:
				this.MoveButton ((int)moveValue.x);
				break;
			case Direction.Vertical:
				this.MoveButton ((int)moveValue.y);
				break;
			}
		}
		// Runs every frame, dragging or not, so easing and wrap-around go on after input stops.
		this.UpdateButtonPosition();
	}

	private Vector2 touchStartPosition = Vector2.zero;
	private bool isTouch;
	private float scrollValue;
	private float adjustScrollValue;
	private int selectedIndex;
	private int selectedScrollIndex;
	private System.Action<int> onSelect;
	private System.Action onSlideStart;

	private UIWidget minePanel;
}
