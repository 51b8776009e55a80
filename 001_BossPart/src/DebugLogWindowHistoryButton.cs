using UnityEngine;

/// <summary>
/// ログ履歴ボタン.
/// </summary>
public class DebugLogWindowHistoryButton : MonoBehaviour
{

}
