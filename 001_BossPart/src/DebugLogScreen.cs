using UnityEngine;
using System;

/// <summary>
/// Debug log screen.
/// </summary>
public class DebugLogScreen : MonoBehaviour
{
    #region 通常ログ
    /// <summary>
    /// Every level funnels through here with its LogType; the body is empty, so Log, LogWarning,
    /// LogError and LogException currently record nothing.
    /// </summary>
    private static void AddLog(object log, LogType logType)
    {
    }

    /// <summary>
    /// ログ追加.
    /// Debug.Logを呼んだ際に飛んでくる。
    /// </summary>
    /// <param name="log">Log.</param>
    public static void Log(object log)
    {
        AddLog(log, LogType.Log);
    }

    /// <summary>
    /// 警告ログ追加.
    /// Debug.LogWarningを呼んだ際に飛んでくる。
    /// </summary>
    public static void LogWarning(object log)
    {
        AddLog(log, LogType.Warning);
    }

    /// <summary>
    /// エラーログ追加.
    /// Debug.LogErrorを呼んだ際に飛んでくる。
    /// </summary>
    public static void LogError(object log)
    {
        AddLog(log, LogType.Error);
    }

    /// <summary>
    /// 例外ログ追加.
    /// Debug.LogException
    /// </summary>
    public static void LogException(object log)
    {
        AddLog(log, LogType.Exception);
    }
    #endregion
}
