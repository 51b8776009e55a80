/*
 * Checks with the game API whether the master database needs refreshing, downloads the new file
 * and replaces the local one. CheckUpdateMasterDb sends the last stored timestamp (or the initial
 * one when forced) and reports back whether to proceed and which URL to fetch. StartDownloadDbFile
 * then runs a coroutine chain: download with a stall timeout, delete the old db folder, close
 * MasterDB, rewrite the file and report success. The new timestamp is held in updated_at and saved
 * to PlayerPrefs only when Apply is called. Every failure goes through SettingRetry, which either
 * switches to the maintenance page or asks the player to retry.
 */
using System.Collections;
using UnityEngine;
using System.IO;

/// <summary>
/// MasterDbのダウンローダ
/// </summary>
public class MasterDBDownloader : MonoBehaviour
{
    const float timeOutTime = 10.0f;
    /// <summary>
    /// Timestamp sent when nothing is stored or an update is forced; it is also the fallback when
    /// the response's updated_at is not a string.
    /// </summary>
    const string INIT_AT = "0000-00-00 00:00:00";
    const string UPDATE_AT_KEY = "MasterDataUpdateAt";

    /// <summary>
    /// Download progress in 0..1, updated by the timeout watcher and set to 1 on success or when no
    /// update is needed.
    /// </summary>
    float progress;
    string updated_at = INIT_AT;

    public float Progress
    {
        get
        {
            return progress;
        }
    }

    /// <summary>
    /// Persists the timestamp from the last CheckUpdateMasterDb response; call it after the
    /// download has succeeded so a failed download is retried next time.
    /// </summary>
    public void Apply()
    {
        PlayerPrefs.SetString(UPDATE_AT_KEY, updated_at);
    }

    /// <summary>
    /// 取ってきたデータが有効ではなかったら、初期化して最初からデータを取ってくる.
    /// </summary>
    public void CheckUpdateMasterDb(System.Action<bool, string> onComplete, bool isForceUpdate)
    {
        updated_at = isForceUpdate ? INIT_AT : PlayerPrefs.GetString(UPDATE_AT_KEY, INIT_AT);

        BaseSingleton<GameApiManager>.Instance.UpdateMasterDataApi(updated_at, (success) => {
            var dic = ((JsonWrapper)success).Dic;

            object temp;
            if(dic.TryGetValue("updated_at", out temp)) {
                // Stored only in the field here; PlayerPrefs is not touched until Apply.
                updated_at = temp is string ? (string)temp : INIT_AT;
            }

            bool execute_flg = false;
            if(dic.TryGetValue("execute_flg", out temp)) {
                execute_flg = temp is bool ? (bool)temp : false;
            }

            if(dic.TryGetValue("updated_flg", out temp)) {
                bool updated_flg = temp is bool ? (bool)temp : false;
                // No update needed: onComplete gets an empty URL and progress is reported as
                // complete. If updated_flg is true or missing, control falls through to the url
                // check; if url is also missing, onComplete is never called.
                if(!updated_flg) {
                    progress = 1f;
                    if(onComplete != null) {
                        onComplete.Invoke(execute_flg, string.Empty);
                    }
                    return;
                }
            }

            if(dic.TryGetValue("url", out temp)) {
                string url = temp is string ? (string)temp : string.Empty;
                progress = 0f;
                if(onComplete != null) {
                    onComplete.Invoke(execute_flg, url);
                }
            }
        }, (error) => {
            // The retry callback ignores its bool and reruns the whole check with the same
            // arguments.
            SettingRetry("communication error:" + error, ((is_success) => {
                CheckUpdateMasterDb(onComplete, isForceUpdate);
            }));
        });
    }

    /// <summary>
    /// APIから取得したURLを元にDBをダウンロードし、上書きする
    /// </summary>
    public void StartDownloadDbFile(System.Action<bool> onComplete, string url)
    {
        // The API gives a path without scheme, so the configured HTTP prefix is prepended here.
        StartCoroutine(DownloadDbFile(EnvironmentConfig.HttpString + url, onComplete));
    }

    IEnumerator DownloadDbFile(string url, System.Action<bool> onComplete)
    {
        // WWWで各ストレージからファイルをGET取得
        bool is_timeout = false;
        using(var www = new WWW(url)) {
            yield return StartCoroutine(this.ResponceCheckForTimeOutWWW(www, timeOutTime, () => {
				is_timeout = true;
			}));

            // Checks run in order: a stall timeout wins even if the request later finished, and a
            // success branch requires a null error.
            if(is_timeout) {
                SettingRetry("www timeout.", onComplete);
            } else if(www == null) {
                SettingRetry("www is null.", onComplete);
            } else if(www.error == null) {
				// db待避:他のファイルは上書き可
				progress = 1f;
                // The whole db folder under persistentDataPath is removed recursively before the
                // new file is written; a read-only attribute is cleared first.
                string db_path = Application.persistentDataPath + "/db/";
                DirectoryInfo dInfo = new DirectoryInfo(db_path);
                if(dInfo.Exists) {

                    if((dInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                        dInfo.Attributes = FileAttributes.Normal;
                    }
                    dInfo.Delete(true);
                    dInfo = null;
                }

                // Bytes are copied out before the close callback because that callback runs later,
                // after the WWW is disposed at the end of the using block.
                var data = www.bytes;

				DebugUtils.Log("MasterDB Close");
                // The database must be closed before its file is replaced; the overwrite starts
                // only from the close callback.
                MasterDB.Instance.Close((state) => {
					DebugUtils.Log("OverwriteDbFile");
					StartCoroutine(OverwriteDbFile(data, AssetBundleDef.DB_FIlE_NAME, onComplete));
				},null);
				
            }else if(www.error != null) {
        		SettingRetry(www.error, onComplete);
			}
        }
    }

		// ファイル書き込み処理
    IEnumerator OverwriteDbFile(byte[] bytes, string filename, System.Action<bool> onComplete) {
        // ファイル保存のパスを取得
        var path = Application.persistentDataPath;
        var filepath = path + "/" + filename;
        // ファイル生成
        FileInfo fInfo = new FileInfo(filepath);
        // A read-only flag would block Delete, so it is reset to Normal first.
        if(fInfo.Exists) {
			if((fInfo.Attributes & FileAttributes.ReadOnly) ==  FileAttributes.ReadOnly) {
				fInfo.Attributes = FileAttributes.Normal;
			}
            fInfo.Delete();
        }
        // Waits frame by frame until the deleted file is really gone before creating the new one.
        while(true) {
            if(!File.Exists(filepath)) {
                break;
            }
            yield return null;
        }
        fInfo = null;

		// バイナリ書き込み
        using(FileStream fileStream = new FileStream(filepath,FileMode.Create,FileAccess.ReadWrite,FileShare.None)){
            fileStream.Write(bytes, 0, bytes.Length);
		}
			DebugUtils.Log("File.WriteAllBytes : db file");

        // ストレージにファイルが生成される迄待機
        while(true) {
            if(File.Exists(filepath)) {
                break;
            }
            yield return null;
        }
		if(onComplete != null) {
			onComplete.Invoke(true);
		}
    }

    /// <summary>
    /// The timeout measures stalls, not total time: requestTime resets whenever progress changes.
    /// With timeout 10, a download that advances every few seconds never times out, but one stuck
    /// at 0.4 for 10 seconds calls callbackWhenTimeout and stops watching.
    /// </summary>
    IEnumerator ResponceCheckForTimeOutWWW(WWW www, float timeout, System.Action callbackWhenTimeout){
        float requestTime = Time.time;
        progress = www.progress;

        while (!www.isDone)
        {
            if (progress != www.progress)
            {
                progress = www.progress;
                requestTime = Time.time;
            }

            if( (Time.time - requestTime) < timeout) {
                yield return null;
            } else {
                DebugUtils.Log("www timeout.");
                callbackWhenTimeout();
                break;
            }
        }

        yield return null;
    }

    public void SettingRetry(string error_mes, System.Action<bool> onComplete)
    {
        // Any message containing 503 sends the player to the maintenance web view and never calls
        // onComplete.
        if(error_mes.IndexOf("503") >= 0) {
            BaseSingleton<GameWork>.Instance.simple_webview_url = EnvironmentConfig.MaintePageURL;
			TFSceneManager.ChangeScene(TFSceneManager.SIMPLE_WEBVIEW);
            return;
        }

        // Otherwise a yes/no window is added: the center button closes it and calls
        // onComplete(false), which in CheckUpdateMasterDb triggers a new attempt; the right button
        // leaves to the Top scene.
        MessageWindowYesNo mw = gameObject.AddComponent<MessageWindowYesNo>();
        mw.Open(SystemStrings.CommunicationFailedMessage, (() => {
        	DebugUtils.Log("center");
            mw.Close();
            onComplete(false);
        }), (() => {
        	DebugUtils.Log("right");
			TFSceneManager.ChangeScene("Top");
        }), (() => {
        	DebugUtils.Log("close");
			mw = null;
		}),720, 300);
    }
}
