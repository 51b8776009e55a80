/*
 * Backs a selectable stamp button: SetData stores the id and send callback and loads the stamp
 * texture, and OnPostStamp forwards the id to that callback. Ids of zero or below clear the
 * texture and never send.
 */
using UnityEngine;

public class BoardPage_Stamp : MonoBehaviour
{
	[SerializeField] private UITexture stampTexture;

	// スタンプID
	private int stampId;

	// 確認ダイアログでYESが呼ばれたときに呼ばれるスタンプ送信メソッド
	private System.Action<int> onPostStamp;

	// スタンプのデータセット.
	public void SetData(int stampId, System.Action<int> callback)
	{
		this.stampId = stampId;
		this.onPostStamp = callback;

		if (stampId > 0)
		{
			string stampIconPath = AssetBundlePath.GetStampTexturePath(stampId);
			stampTexture.mainTexture = ResourceLoader.Load<Texture2D>(stampIconPath, ResourceLoader.LoadType.Bundle);
		}
		else
		{
			stampTexture.mainTexture = null;
		}
	}

	// スタンプを送信
	public void OnPostStamp()
	{
		if (stampId <= 0) { return; }

		onPostStamp(stampId);
	}
}
