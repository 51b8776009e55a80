using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// DebugLogWindow PC用.
/// </summary>
public class DebugLogWindow : MonoBehaviour
{
}
