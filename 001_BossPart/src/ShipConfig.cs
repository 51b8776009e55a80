/*
 * Exposes two inspector-set flags as read-only properties: useChangeShader defaults to true,
 * ignoreCombineMesh to false, and nothing here changes them at runtime.
 */
using UnityEngine;

public class ShipConfig : MonoBehaviour
{
	[SerializeField]
	[Tooltip("コンバインメッシュの対象から外す")]
	private bool ignoreCombineMesh;

	[SerializeField]
	[Tooltip("スクリプトでシェーダーを書き換えるか？のフラグ\nfalseにすると自動でシェーダーの書き換えがされなくなるはず")]
	private bool useChangeShader = true;

	public bool UseChangeShader
	{
		get
		{
			return this.useChangeShader;
		}
	}

	public bool IgnoreCombineMesh
	{
		get
		{
			return this.ignoreCombineMesh;
		}
	}
}
