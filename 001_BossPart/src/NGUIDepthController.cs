/*
 * Gathers every UIWidget under this object, widens a depth range from their depths, and maps each
 * widget's name to a UIParameter that holds the widget and the atlas of its UISprite or UIFont.
 * Awake and OnValidate both rebuild this through Refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class NGUIDepthController : MonoBehaviour
{
	/// <summary>
	/// These start at the extremes so the first widget seen replaces them. They are never reset, so
	/// repeated refreshes can only widen the range.
	/// </summary>
	public int minDepth = 32767;
	public int maxDepth = -32768;

	/// <summary>
	/// パラメータから引っ張ってきたデプスに動的に更新したいもの用
	/// Nameからパラメーターを引っ張ってくる
	/// </summary>
	public Dictionary<string, UIParameter> paramgers = new Dictionary<string, UIParameter>();


	private void Awake()
	{
		Refresh();
	}

	void OnValidate()
	{
		Refresh();
	}

	/// <summary>
	/// Depthを更新するやつ。一個でもオブジェクトを追加したら呼んでくだされ
	/// </summary>
	public void Refresh()
	{
		RefreshDepth();
	}

	private void RefreshDepth()
	{
		UIWidget[] children = gameObject.GetComponentsInChildren<UIWidget>();
		if (children != null)
		{
			for (int i = 0; i < children.Length; i++)
			{
				UIWidget child = children[i];
				maxDepth = Mathf.Max(child.depth, maxDepth);
				minDepth = Mathf.Min(child.depth, minDepth);

				UIAtlas atlas;
				UISprite sprite = child.gameObject.GetComponent<UISprite>();
				UIFont font = child.gameObject.GetComponent<UIFont>();
				if (sprite) atlas = sprite.atlas;
				else if (font) atlas = font.atlas;
				else atlas = null;
				// Widgets that share a name share one entry, and the last one visited wins.
				if (paramgers.ContainsKey(child.name))
				{
					paramgers[child.name].widget = child;
					paramgers[child.name].atlas = atlas;
				}
				else
				{
					paramgers.Add(child.name, new UIParameter(child, atlas));
				}
			}
		}
	}
}
