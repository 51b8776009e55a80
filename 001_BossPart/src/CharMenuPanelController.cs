using UnityEngine;

/// <summary>
/// キャラメニュー画面
/// </summary>
public class CharMenuPanelController : MonoBehaviour {
	#region イベントハンドラ
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake() {
	}
	#endregion
}
