using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// タイトルの背景動画をダウンロードするクラス
/// </summary>
public class MovieDownloader : MonoBehaviour {

    private static MovieDownloader instance;
    
    /// <summary>
    /// ゲーム内で保持しているムービーファイルのサイズ
    /// </summary>
    private const int movieSize = 14500000;

    /// <summary>
    /// タイムアウトするまでの時間
    /// </summary>
    private const float timeOutTime = 10;

    /// <summary>
    /// ダウンロードする必要があるかどうか判断するキー
    /// </summary>
    public static readonly string MovieFileUpdateKey = "movie_file_update_key";

    private float progress;
    public float Progress {
        get { return progress; }
    }

    private int bytesDownloaded;

    /// <summary>インスタンス取得</summary>
    public static MovieDownloader Get() {
        return instance;
    }

    /// <summary>インスタンス取得</summary>
    public static MovieDownloader Instance() {
        return instance;
    }

    void Awake() {
        instance = this;
    }
    
    /// <summary>
    /// ダウンロードする必要があるかチェックする
    /// </summary>
    public void CheckUpdateMovieFile(string url, string file_path, bool isForce, Action onComplete, Action onError) {

        DebugUtils.Log("CheckUpdateMovieFile start..");

        if (isForce) {
            //　必ずダウンロードする場合
            PlayerPrefs.SetInt(MovieDownloader.MovieFileUpdateKey, 1);
            StartCoroutine(DownloadMovieFile(url, file_path, onComplete, onError));
        } else {
            if (File.Exists(file_path)) {
                //　ファイルがある場合はダウンロードする必要があるか確認する

                int is_update = PlayerPrefs.GetInt(MovieFileUpdateKey, 0);

                bool isDownload = false;
                if (is_update > 0) {
                    isDownload = true;
                }

#if UNITY_EDITOR || UNITY_ANDROID
                FileInfo fInfo = new FileInfo(file_path);
                long file_size = fInfo.Length;

                if (file_size < movieSize) {
                    isDownload = true;
                }
#endif

                if (isDownload) {
                    //　ユーザーデータが更新されているので新しいファイルをダウンロードする
                    StartCoroutine(DownloadMovieFile(url, file_path, onComplete, onError));
                } else {
                    onComplete();
                }

            } else {
                // ファイルがない場合はダウンロードを開始する
                StartCoroutine(DownloadMovieFile(url, file_path, onComplete, onError));
            }
        }

        DebugUtils.Log("CheckUpdateMovieFile finish..");
    }

    /// <summary>
    /// 動画ファイルをダウンロードする
    /// </summary>
    private IEnumerator DownloadMovieFile(string url, string file_path, Action onComplete, Action onError) {

        DebugUtils.Log("movie download start..");

        yield return null;

        bool is_timeout = false;

        using (WWW www = new WWW(url)) {
            yield return StartCoroutine(ResponceCheckForTimeOutWWW(www, timeOutTime, () => {
                is_timeout = true;
            }));

            if (is_timeout) {
                if (onError != null) {
                    //タイムアウトが発生していたらここで弾く
                    onError();
                }
            } else if (www == null) {
                if (onError != null) {
                    //WWWが取得出来なかった場合も弾く
                    onError();
                }
            } else if (www.error != null) {
                if (onError != null) {
                    //通信エラーも弾く
                    onError();
                }
            } else {
                byte[] bytes = www.bytes;
                yield return StartCoroutine(OverWriteDbFile(bytes, file_path, onComplete, onError));
            }
        }

        yield return null;

        DebugUtils.Log("movie download finish..");
    }

    /// <summary>
    /// WWWにタイムアウトチェックをかける
    /// </summary>
    private IEnumerator ResponceCheckForTimeOutWWW(WWW www, float timeout, System.Action callbackWhenTimeout) {
        float requestTime = Time.time;
        float bytesDownloaded = www.bytesDownloaded;

        while (!www.isDone) {

            if (bytesDownloaded != www.bytesDownloaded) {
                bytesDownloaded = www.bytesDownloaded;
                progress = bytesDownloaded / (float)movieSize;

                requestTime = Time.time;
            }

            if (Time.time - requestTime < timeout) {
                yield return null;
            } else {
                DebugUtils.Log("www timeout.");
                callbackWhenTimeout();
                break;
            }
        }

        yield return null;
    }

    /// <summary>
    /// データベースファイルをダウンロードしたファイルで上書きする。
    /// </summary>
    private IEnumerator OverWriteDbFile(byte[] bytes, string file_path, Action onComplete, Action onError) {

		// ファイルが存在していたら削除する
		FileInfo fInfo = new FileInfo(file_path);
		if (fInfo.Exists) {
			// 読み取り専用属性がついていたら削除できないので、削除前チェックを行う
			if ((fInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly){
				fInfo.Attributes = FileAttributes.Normal;
			}
			fInfo.Delete();
		}
		
		// ファイルが完全に削除されるまで待つ
		while (File.Exists(file_path)) {
			yield return null;
		}
		fInfo = null;

		// 新規にファイルを作成して書き込む
		using (FileStream fileStream = new FileStream(file_path, FileMode.Create, FileAccess.ReadWrite, FileShare.None)) {
			fileStream.Write(bytes, 0, bytes.Length);
		}
		
		// ファイルが完全に作成されるまで待つ
		while (!File.Exists(file_path)) {
			yield return null;
		}

        yield return null;

        PlayerPrefs.SetInt(MovieDownloader.MovieFileUpdateKey, 0);

		if(onComplete != null){
        	onComplete();
		}
    }

    public bool ExistMovieFile(string file_name) {
        //動画ファイルのパス
        string file_path = Application.persistentDataPath + "/" + file_name;

        return File.Exists(file_path);
    }
}
