/*
 * Resizes the screen in Awake, then one frame after Start sends the game on to the scene stored by
 * MyPageSceneManager, or to Top when none is stored. For certain main scenes not reached from the
 * download page, it first asks GameApiManager for the latest data version and compares it with
 * GameWork's. A newer data version, or a master DB update URL, opens a forced-download dialog
 * instead of changing the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadManager : MonoBehaviour 
{

	private void Awake () 
	{
		MypageNguiSetting.ResizeScreen();
	}

	private void Start()
	{
		MyPageSceneManager.Scene scene;
		scene = MyPageSceneManager.GetCurrentScene();
		string sceneName = string.Empty;
		if (scene != null)
			sceneName = scene.sceneName;

		if (string.IsNullOrEmpty(sceneName))
		{
			sceneName = TFSceneManager.TOP;
		}

        StartCoroutine(CheckAssetBundle());
    }

	private IEnumerator CheckAssetBundle()
	{
		// Waits one frame before reading the current scene.
		yield return null;

		MyPageSceneManager.Scene scene_data = MyPageSceneManager.GetCurrentScene();
		if (scene_data == null)
		{
			TFSceneManager.ChangeSceneAsync(TFSceneManager.TOP);
			yield break;
		}
        string sceneName = scene_data.sceneName;
        string pageName = scene_data.pageName;
		string beforeUrl = scene_data.beforeUrl;
        // beforeUrl must not be null here, because calling Equals on null throws
        // NullReferenceException.
        bool beforeDownload = beforeUrl.Equals("Download");

		// Coming from the download page skips every version check and goes straight to the scene.
		if (beforeDownload == false) {
			// 最低限のアセットがロードできてAPIの通信ができたら
			if ( (sceneName.Equals (TFSceneManager.MYPAGE) && pageName.Equals (TFSceneManager.MYPAGE)) 
				|| (sceneName.Equals (TFSceneManager.MISSION) && pageName.Equals (TFSceneManager.WORLD)) 
				|| (sceneName.Equals (TFSceneManager.LIMIT_MISSION) && pageName.Equals (TFSceneManager.LIMIT_MISSION_LIST))
				|| (sceneName.Equals (TFSceneManager.CREW_MANAGEMENT_TOP))
                || sceneName.Equals(TFSceneManager.Story)
                || sceneName.Equals(TFSceneManager.GACHA_TOP)
			)
			{
                GameWork gw = BaseSingleton<GameWork>.Instance;
                //nativeから直接アプリバージョンを取得
                BaseSingleton<GameApiManager>.Instance.GetNativeDataVersion(success =>
                {
                    // The success value is cast to JsonWrapper; a data_version entry replaces
                    // GameWork.latest_data_version, and without one the stored value is compared.
                    var success_data = (JsonWrapper)success;
                    var success_data_dic = success_data.Dic;
                    if (success_data_dic.ContainsKey("data_version"))
                    {
                        gw.latest_data_version = success_data_dic.GetObject<string>("data_version");
                    }

                    // Both versions are parsed as integers, so a current version of "105" against
                    // a latest of "112" gives 105 < 112 and opens the download dialog; a
                    // non-numeric string makes int.Parse throw.
                    var tmp_current_int = int.Parse(gw.data_version);
                    var tmp_latest_int = int.Parse(gw.latest_data_version);

                    DebugUtils.Log("current:" + tmp_current_int + " latest:" + tmp_latest_int);

                    if (tmp_current_int < tmp_latest_int)
                    {
                        //ダウンロード画面へ遷移して、新しいバイナリを使ってもらう。
                        OpenDownloadConfirmWindow();
                    }
                    else
                    {
                        //物語に関しては、General.jsonを誤って消したときにも物語が遊べるようにする。
                        if (!sceneName.Equals(TFSceneManager.Story))
                        {
                            // The manager is fetched on first use and kept in the field that
                            // CheckMasterDataUpdate reads.
                            if (masterDBManager == null)
                            {
                                masterDBManager = BaseSingleton<MasterDBManager>.Instance;
                            }
                            CheckMasterDataUpdate(sceneName);
                        }
                        else
                        {
                            TFSceneManager.ChangeSceneAsync(sceneName);
                        }


                        
                    }
                },
                    error =>
                    {
                        //アセットだけ取れていないかもしれないので、次へ進む。
                        TFSceneManager.ChangeSceneAsync(sceneName);
                    });
                // The API callbacks run later, and any scene change for these scenes happens
                // inside them, so the coroutine ends here.
                yield break;
			}
		}
		beforeUrl = string.Empty;

		TFSceneManager.ChangeSceneAsync (sceneName);
    }


	private void OpenDownloadConfirmWindow()
	{
		MessageWindowOk messageWindowOk;
		// The OK button changes to the download scene; the close callback is empty, so closing the
		// dialog leaves the game in this scene.
		messageWindowOk = gameObject.AddComponent<MessageWindowOk>();
		messageWindowOk.Open(
			SystemStrings.ForceDownload,
			() =>
			{
                //現状DLページに飛ばして、最新データがあるかをしらべる。
                TFSceneManager.ChangeScene(TFSceneManager.DOWNLOAD, false);
			},
			() =>
			{
			},
			720f, 300f
		);
	}

    private void CheckMasterDataUpdate( string sceneName )
    {
        MasterDBDownloader masterDBDownloader;
        masterDBDownloader = masterDBManager.GetMasterDBDownloaderInstance();
        // A non-empty URL from the downloader opens the download dialog; a null or empty one loads
        // the stored scene.
        masterDBDownloader.CheckUpdateMasterDb((execution_flg, url)=>{
            if (string.IsNullOrEmpty(url) == false)
            {
                OpenDownloadConfirmWindow();
            }
            else
            {
                TFSceneManager.ChangeSceneAsync(sceneName);
            }
        },false);

    }

    /// <summary>
    /// Must be set before CheckMasterDataUpdate runs; the success callback in CheckAssetBundle
    /// assigns it first.
    /// </summary>
    MasterDBManager masterDBManager;
}
