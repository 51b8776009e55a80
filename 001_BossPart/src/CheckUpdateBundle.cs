using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene change entry point; the asset bundle check is a one-frame wait before the actual scene
/// change.
/// </summary>
public class CheckUpdateBundle : BaseSingleton<CheckUpdateBundle> {
    AsyncOperation ret;

    MessageWindow window;

    /// <summary>
    /// シーン遷移
    /// </summary>
    public AsyncOperation ChangeSceneAsync(string sceneName, string pageName, string beforeUrl, List<object> args)
    {
        {
            ret = null;
            StartCoroutine(CheckAssetBundle(sceneName, pageName, beforeUrl, args));
        }
        // The load starts a frame later, after the check, so there is no operation of this request
        // yet: null, never the previous load's operation.
        return ret;
    }

    private IEnumerator CheckAssetBundle(string sceneName, string pageName, string beforeUrl, List<object> args)
    {
        yield return null;


        ret = MyPageSceneManager.ChangeSceneAsyncMain( sceneName, pageName, beforeUrl, args );

    }

    private void CreateConfirmDownloadWindow()
    {
        window = gameObject.AddComponent<MessageWindowOk>();
        ((MessageWindowOk)window).Open(SystemStrings.ForceDownload, OnDownloadOk, OnDownloadCloseWindow, 720f, 300f);
    }

    /// <summary>
    /// ダウンロードOKを押した
    /// </summary>
    private void OnDownloadOk()
    {
        // ウィンドウを閉じる
        window.Close();
    }
    private void OnDownloadCloseWindow()
    {
        // アップデート画面に遷移
        TFSceneManager.ChangeScene("Download");
    }
}
