/*
 * Draws an integer as a row of NGUI sprites from one atlas, one sprite per character of its
 * decimal string, each named spriteName plus that character. Setting NumberValue calls
 * UpdateSprite, which grows the sprite pool through CreateSprite whenever the character count
 * changes. It hides the unused sprites and sets names, pixel-perfect sizes and color. It adds up
 * the widths and spacing into an optional UIWidget's width and lays the sprites out left to right
 * from an x offset chosen by the pivot.
 */
using System.Collections.Generic;
using UnityEngine;

public class NguiNumberSprite : MonoBehaviour
{
	// 表示数字.
	[SerializeField]
	private int numberValue;
	public int NumberValue
	{
		get
		{
			return numberValue;
		}
		set
		{
			numberValue = value;
			UpdateSprite ();
		}
	}

	// 表示する位置の場所.
	[SerializeField]
	private NumberPivot pivot;

	public enum NumberPivot
	{
		Center,
		Right,
		Left,
	}

	// 表示するアトラス.
	[SerializeField]
	private UIAtlas atlas;					
	// 表示するスプライト.
	[SerializeField]
	private string spriteName = string.Empty;
	// Depth.
	[SerializeField]
	private int depth;			
	// スペース.
	[SerializeField]
	private int spacing;		
	// 色.
	[SerializeField]
	private Color spriteColor = new Color(1f, 1f, 1f, 1f);

	// spriteの数.
	[SerializeField, HideInInspector]
	private List<UISprite> spriteList = new List<UISprite>();	
	// 最後にやった時の数値.
	private int lastNumCount = -1;	

	// スプライトリセット.
	[ContextMenu("Reset")]
	public void ResetSprite()
	{
		// Destroys every pooled sprite object, skipping entries that are already null, and
		// rebuilds from nothing; DestroyImmediate lets this run from the editor context menu as
		// well.
		lastNumCount = -1;
		if (spriteList != null)
		{
			for (int i = 0; i < spriteList.Count; i++)
			{
				if (spriteList [i] == null)
				{
					continue;
				}
				DestroyImmediate (spriteList[i].gameObject);
			}
		}
		spriteList.Clear ();
		UpdateSprite ();
	}

	// スプライトの数が一緒じゃなかったら差分を出す.
	void CreateSprite()
	{
		// 差分があったら.
		if( spriteList.Count <= lastNumCount )
		{
			GameObject obj = new GameObject ("sprite" + spriteList.Count);
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;
			UISprite sprite = obj.AddComponent<UISprite> ();
			sprite.atlas = atlas;			// atlas set
			spriteList.Add (sprite);		// 作ったのをリストに入れていく
			CreateSprite ();				// もっかい足りてるかみる
		}
	}

	[ContextMenu("UpdateSprite")]
	public void UpdateSprite()
	{
		// 文字数が違ったら作りなおす ( 差分を出す )
		UIWidget widget = gameObject.GetComponent<UIWidget> ();
		string numberString = numberValue.ToString ();
		// Sprite creation and visibility are redone only when the character count changes; a new
		// value with the same length only renames the sprites.
		if (lastNumCount != numberString.Length)
		{
			lastNumCount = numberString.Length;
			CreateSprite ();													// もしかしたらいるかも
			for (int i = 0; i < spriteList.Count; i++){
				spriteList [i].gameObject.SetActive (i < lastNumCount);
			}
		}
		int width = 0;
		// Spriteの内容を変える
		for (int i = 0; i < spriteList.Count; i++)
		{
			// Sprites past the string length get the "0" sprite but stay hidden, and only active
			// sprites count toward the width.
			if (numberString.Length <= i)
			{
				spriteList [i].spriteName = spriteName + "0";
			}
			else
			{
				spriteList [i].spriteName = spriteName + numberString [i];
			}
			spriteList [i].MakePixelPerfect ();
			spriteList [i].color = spriteColor;
			
			if (spriteList[i].gameObject.activeSelf){
				width += spriteList [i].width;
			}
		}
		// 間隔から,Widthの調整
		width += (lastNumCount - 1) * spacing;
		if (widget != null) {
			widget.width = width;
		}
		int localPosX = 0;
		// 表示場所の設定
		switch (pivot)
		{
		case NumberPivot.Center :
			// Center starts at minus half the width, so with width 64 the first sprite's centre
			// lands at -32 + its half width; Right starts at -64 and Left at 0.
			localPosX = - width / 2;
			break;
		case NumberPivot.Left :
			localPosX = 0;
			break;
		case NumberPivot.Right:
			localPosX = - width;
			break;
		}

		// 場所に応じて設定していく
		for (int i = 0; i < spriteList.Count; i++)
		{
			spriteList [i].depth = depth;
			// Each sprite is positioned by its centre, offset plus half its width, and keeps its y
			// and z. Hidden trailing sprites are also moved but come after the visible ones.
			spriteList [i].transform.localPosition = new Vector3 (localPosX + spriteList [i].width / 2, spriteList[i].transform.localPosition.y, spriteList[i].transform.localPosition.z);
			localPosX += spriteList [i].width + spacing;
		}
	}
}
