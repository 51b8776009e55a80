/*
 * Runs the startup download sequence as a state machine driven by Update, and ends by changing
 * scene. The sequence fetches the tips text, the data version, the asset bundle hash list and,
 * when bundles are missing from the cache, a size limit and a cache size. It then downloads every
 * listed file, updates the master database and picks the next scene. Each text file goes through
 * StartDownloadFile, which retries until its callback accepts the response, while Update polls
 * is_download_file_finish before it moves to the next step. The bundle list and loaded bundles are
 * static, so they outlive this component and GetAssetBundle can read them. A failed request opens
 * a dialog and pauses the loops through is_continue_download until the dialog closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;


public class DownloadManager : MonoBehaviour
{
	/// <summary>
	/// One row of the hash list. The version is used both as the cache version and in the download
	/// URL, and fileSize is the weight this entry adds to the progress bar.
	/// </summary>
	private class PackageData
	{
		public string name;
		public string hash;
		public int version;
		/// <summary>ファイルサイズ</summary>
		public long fileSize;

		/// <summary>
		/// ダウンロード済のファイルサイズ
		/// </summary>
		public long downloadedFileSize{
			// Only DownloadWaing writes this, as fileSize times the current request's progress,
			// and ClearDownloadedFileRate sets it back to zero. GetDownloadedFileRate adds it up
			// across all entries.
			get;
			set;
		}

		public PackageData(string _name, string _hash, int _version, long _fileSize)
		{
			name = _name;
			hash = _hash;
			version = _version;
			fileSize = _fileSize;
		}

		public string GetDownloadUrl()
		{
			return AssetBundleDef.GetDownloadURL(name, version.ToString());
		}

		public string GetTempFolderPath()
		{
			return Application.temporaryCachePath + "/" + name;
		}

		public string GetTempFolderUrl()
		{
			return "file://" + GetTempFolderPath();
		}

		public string GetDownloadMessage() {
			// The checks run in order and the first substring that matches wins. For example,
			// "Texture_Chara_01.unity3d" matches only the Texture_Chara_ check and gets that
			// message, and a name that matches nothing keeps Download_Other.
			string mes = SystemStrings.Download_Other;
			if( name.Contains("Prefab_") ) {
				mes = SystemStrings.Download_Prefab;
			}
			else if( name.Contains("Sound_") ) {
				mes = SystemStrings.Download_Sound;
			}
			else if( name.Contains("Texture.unity3d") ) {
				mes = SystemStrings.Download_Texture;
			}
			else if( name.Contains("Texture_Etc.unity3d") ) {
				mes = SystemStrings.Download_Texture_Etc;
			}
			else if( name.Contains("Texture_Chara_") ) {
				mes = SystemStrings.Download_Texture_Chara;
			}
			else if( name.Contains("Texture_Ship.unity3d") ) {
				mes = SystemStrings.Download_Texture_Ship;
			}
			else if( name.Contains("Texture_Parts.unity3d") ) {
				mes = SystemStrings.Download_Texture_Parts;
			}
			return mes;
		}
	}

	/// <summary>
	/// Both lists are static. Start clears them and ClearCaching clears them, and on both paths the
	/// bundles are unloaded before the list is cleared. The hash list callback only appends to
	/// package_data, so the list must be cleared before the hash list is parsed again.
	/// </summary>
	private static List<PackageData> package_data = new List<PackageData>();
	private static List<AssetBundle> bundle_data = new List<AssetBundle>();

	private const string TEMP_DIRECTORY_VERSION = "/version";

	private GameObject black_board;
	private UILabel downloader_tips;
	private UILabel downloader_progress_TXT_message;
	private UILabel downloader_progress_TXT_count;
	private UISlider downloader_progress_bar;
	private WWW www;
	private bool is_disposed;

	/// <summary>
	/// Every retry and wait loop holds on this flag in half-second steps. SettingRetry and
	/// SettingClose set it to false, and CallbackClose or the start of DownloadFile sets it back to
	/// true.
	/// </summary>
	private bool is_continue_download = true;
	/// <summary>
	/// Counts the entries that DownloadBundleFile has finished with NEXT. DownloadWaing uses it as
	/// the index of the entry in progress and as the signal that all entries are done.
	/// </summary>
	private int check_count;
	private bool is_all_files_cached;
	/// <summary>
	/// -1 marks that one low-space restart has already happened, so a second failed space check in
	/// LIMIT_CHECK quits instead of restarting. A passing check sets it to 1.
	/// </summary>
	private int sizeCheckCnt;
	/// <summary>
	/// The start value is 1024*1024*1024*3/2 = 1610612736 bytes. CbDownloadCaheSize replaces it
	/// with the value read from BundleSize.txt.
	/// </summary>
	private long cacheSize = 1024L * 1024 * 1024 * 3 / 2;
	private long totalDounwloadSize;

	/// <summary>最大%</summary>
	public float MaxRate {
		// Top of the movie phase. It equals movieRate plus movieUpdateRate (0.84 + 0.05), and the
		// database phase later draws from 0.9 upward.
		get { return 0.89f; }
	}
	/// <summary>ゲージ最大時の%</summary>
	private const float bundleRate = 0.79f;
	/// <summary>ムービーDL開始時の%</summary>
	private const float movieRate = 0.84f;
	/// <summary>ローディングの最大時間</summary>
	private const float timeOutTime = 60.0f;
	/// <summary>ローディング時間のタイマー</summary>
	private float wait_timer;
	/// <summary>ムービーDL中に加算する割合</summary>
	private const float movieUpdateRate = 0.05f;//84-89%
	/// <summary>前に更新した割合</summary>
	private float loadUpdateRate;

	/// <summary>
	/// These three are taken from their singletons in Start, so only DB_CHECK and DB_CHECKING in
	/// Update depend on them being set.
	/// </summary>
	private MasterDataManager m_pMasterDataManager;
	private MasterDataUpdater m_pMasterDataUpdater;
	private MasterDBManager m_pMasterDBManager;
	private CharTips tips;

	/// <summary>
	/// Return true to accept the response and end DownloadFile's loop. Return false to make
	/// DownloadFile request the same URL again once is_continue_download is true.
	/// </summary>
	public delegate bool CallbackDownload(WWW www);

	/// <summary>
	/// ダウンロードで得られたファイルの処理
	/// </summary>
	private enum DownloadState {
		/// <summary>リトライ</summary>
		RETRY,
		/// <summary>次のファイル</summary>
		NEXT,
		/// <summary>壊れている</summary>
		BROKEN,
	}

	/// <summary>処理ステップ</summary>
	private enum STEP {
		/// <summary>通常処理</summary>
		INIT,
		/// <summary>
		/// tips.txt発行
		/// </summary>
		DOWNLOAD_TIPS,
		/// <summary>
		/// バージョンファイル発行
		/// </summary>
		DOWNLOAD_DATA_VERSION,
		/// <summary>
		/// アセットバンドル追加発行
		/// </summary>
		CHECK,
		/// <summary>
		/// 制限容量ダウンロード発行
		/// </summary>
		LIMIT_CHECK,
		/// <summary>
		/// BundleSize.txt発行
		/// </summary>
		CACHESIZE_CHECK,
		/// <summary>
		/// アセットバンドルダウンロード
		/// </summary>
		DOWNLOAD_FILE,
		/// <summary>
		/// ローディング中
		/// </summary>
		WAIT,
		/// <summary>
		/// ムービーDL開始
		/// </summary>
		DOWNLOAD_MOVIE,
		/// <summary>
		/// ムービーファイルDL待機
		/// </summary>
		DOWNLOAD_MOVIE_WAIT,
		/// <summary>
		/// masterdatabase 更新処理
		/// </summary>
		DB_CHECK,
		/// <summary>
		/// masterdatabase 更新状況監視
		/// </summary>
		DB_CHECKING,
		/// <summary>
		/// masterdatabase 更新時処理
		/// </summary>
		DB_UPDATING,
		/// <summary>
		/// チュートリアル
		/// </summary>
		TUTORIAL_CHECK,
		/// <summary>
		/// 同期終了
		/// </summary>
		END,
	}

	// Use this for initialization
	void Awake()
	{
		// step is reset to INIT here, so Update starts the whole chain from the tips download on
		// the first frame after Start has found the UI labels.
		MypageNguiSetting.ResizeScreen();

		Debug.Log("?????");

		// Keeps the screen awake during long downloads. OnDestroy and OnApplicationQuit restore
		// the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = -1;

		Initialize.Check();
		is_continue_download = true;
		sizeCheckCnt = 0;
		step = DownloadManager.STEP.INIT;
	}
	private MessageWindow mw;
	/// <summary>
	/// The retry dialog maps its buttons as follows: Left goes back to the Top scene, and Right or
	/// Center only close the window. Closing the window ends in CallbackClose.
	/// </summary>
	private void CallbackLeft()
	{
		Debug.Log("====================== CallbackLeft");
		TFSceneManager.ChangeScene( "Top", false );
	}
	private void CallbackCenter()
	{
		DebugUtils.Log("center");
		mw.Close();
	}
	private void CallbackRight()
	{
		DebugUtils.Log("＝＝＝＝＝＝＝＝＝＝＝＝right");
		mw.Close();
	}
	/// <summary>
	/// Closing the dialog by any button lands here. Clearing mw and setting is_continue_download
	/// back to true releases every loop that is waiting on the flag, so the request that failed is
	/// sent again.
	/// </summary>
	private void CallbackClose()
	{
		DebugUtils.Log("close");
		mw = null;
		is_continue_download = true;
	}

	/// <summary>
	/// WWWを生成
	/// </summary>
	/// <returns>The www.</returns>
	/// <param name="url">URL.</param>
	private WWW CreateWWW(string url) {
		//HttpClientからWWWデータ取得
		return HttpClient.CreateWWW(url, null);
	}

	/// <summary>
	/// リトライ設定
	/// </summary>
	/// <param name="error_mes">エラーメッセージ文字列</param>
	private void SettingRetry( string error_mes ) {
		// When the error text contains "503" anywhere, the user is sent to the simple web view
		// showing EnvironmentConfig.MaintePageURL. No dialog opens and is_continue_download stays
		// unchanged.
		if( error_mes.IndexOf( "503" ) >= 0 ) {
			GameWork gw = BaseSingleton<GameWork>.Get();
			gw.simple_webview_url = EnvironmentConfig.MaintePageURL;
			TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, false );
		}else {
		MessageWindowYesNo messageWindow = this.gameObject.AddComponent<MessageWindowYesNo>();
		mw = messageWindow;
		// The Yes/No window is added as a new component on this object each time, and mw keeps
		// only the latest one for CallbackRight and CallbackCenter to close.
		messageWindow.Open( SystemStrings.CommunicationFailedMessage, new MessageWindow.CallbackButton(CallbackRight), new MessageWindow.CallbackButton(CallbackLeft), new MessageWindow.CallbackButton(CallbackClose), 720F, 300F);
		DebugConsole.AddMessage(error_mes);
		is_continue_download = false;//once
		}
	}
	/// <summary>
	/// データ解凍後終了
	/// </summary>
	private void CallbackQuit() {
		DebugUtils.Log("right");
		Application.Quit();
	}
	/// <summary>
	/// 終了設定
	/// </summary>
	/// <param name="error_mes">エラーメッセージ文字列</param>
	private void SettingClose( string error_mes ) {
		step = STEP.END;
		// step becomes END before any dialog opens, so Update stops advancing. Both buttons of the
		// OK window call CallbackQuit, so the only way out is to quit the application.
		if( error_mes.IndexOf( "503" ) >= 0 ) {
			GameWork gw = BaseSingleton<GameWork>.Get();
			gw.simple_webview_url = EnvironmentConfig.MaintePageURL;
			TFSceneManager.ChangeScene( TFSceneManager.SIMPLE_WEBVIEW, false );
		}else {
			MessageWindowOk messageWindow = this.gameObject.AddComponent<MessageWindowOk>();
			mw = messageWindow;
			messageWindow.Open( SystemStrings.SizeOverMessage, new MessageWindow.CallbackButton(CallbackQuit), new MessageWindow.CallbackButton(CallbackQuit), 720F, 300F);
			DebugConsole.AddMessage(error_mes);
			is_continue_download = false;//once
		}
	}

	/// <summary>
	/// The finish flag must be cleared before the coroutine starts. If it were not, Update could
	/// see the previous download's true value and move to the next step at once.
	/// </summary>
	private void StartDownloadFile( string url, CallbackDownload cb_download )
	{
		is_download_file_finish = false;
		StartCoroutine( DownloadFile(url, cb_download) );
	}
	private bool is_download_file_finish;
	private bool IsFinishDownloadFile()
	{
		return is_download_file_finish;
	}

	/// <summary>
	/// ファイルをダウンロード
	/// </summary>
	IEnumerator DownloadFile( string url, CallbackDownload cb_download )
	{
		// 準備できるまで待つ
		while( !Caching.ready ) {
			yield return null;
		}

		is_continue_download = true;

		// Keeps requesting the same URL until the callback accepts the response. When a callback
		// calls SettingRetry, is_continue_download turns false, and the next request waits until
		// the dialog closes.
		while( true ) {
			while( !is_continue_download )
				yield return new WaitForSeconds(0.5f);

			using( www = new WWW(url) ) {

				// ダウンロード終了まで待つ
				yield return www;

				// データ取得できているかチェックし、できていればリターンする
				if( cb_download != null && cb_download(www) )
					break;
			}
		}

		// Reached only after a response is accepted. A callback that throws ends the coroutine
		// early, and then this flag is never set.
		is_download_file_finish = true;

		// データが正常だった場合はここに来る
	}

	/// <summary>
	/// データバージョンをダウンロード
	/// </summary>
	/// <param name="www">Www.</param>
	private bool CbDownloadDataVersion( WWW www ) {
		if( www.error == null ) {
			string ver_text = www.text;
			// Removes CRLF pairs from the body, so a body of "12\r\n" is stored as "12".
			// latest_data_version is given the same value.
			BaseSingleton<GameWork>.Get().data_version = ver_text.Replace("\r\n",String.Empty);
			BaseSingleton<GameWork>.Get().latest_data_version = BaseSingleton<GameWork>.Get().data_version;
			return true;
		} else {
			SettingRetry(www.error);
			www.Dispose();
			www = null;
			return false;
		}
	}

	/// <summary>
	/// 制限サイズダウンロード
	/// </summary>
	/// <param name="www">Www.</param>
	private bool CbDownloadLimitSize( WWW www ) {
		if( www.error == null ) {
			string limit_size_text = www.text;
			BaseSingleton<GameWork>.Get().limit_size = limit_size_text.Replace("\r\n",String.Empty);
			return true;
		} else {
			SettingRetry(www.error);
			www.Dispose();
			www = null;
			return false;
		}
	}
	private bool CbDownloadCaheSize( WWW www ) {
		if( www.error == null ) {
			// Int64.Parse throws on a body that is not a number. If the body is "1000000000", the
			// cache limit becomes 1000000000*3/2 = 1500000000 bytes.
			cacheSize = Int64.Parse(www.text);
			Debug.Log("■CbDownloadCaheSize : " + cacheSize);
			Caching.maximumAvailableDiskSpace = cacheSize*3/2;
			return true;
		} else {
			SettingRetry(www.error);
			return false;
		}
	}

	/// <summary>
	/// ハッシュリストをダウンロード
	/// </summary>
	/// <param name="www">Www.</param>
	private bool CbDownloadBundleHashList( WWW www ) {
		if( www.error == null ) {
			// Removes carriage returns and splits into lines, skipping blank ones. Each line must
			// read name,hash,version,size. For example, "Prefab_A.unity3d,ab12,3,2048" becomes an
			// entry with version 3 and fileSize 2048.
			string[] line = www.text.Replace("\r", "").Split('\n');

			foreach( string entry in line ) {
				if( string.IsNullOrEmpty(entry) )
					continue;

				// A line with fewer than four comma-separated fields, or with a version or size
				// that is not numeric, throws here and ends the download coroutine.
				string[] token = entry.Split(',');
				string data_name = token[0];
				string data_hash = token[1];
				int data_version = int.Parse(token[2]);
				long data_size = long.Parse(token[3]);

				PackageData package_data = new PackageData( data_name, data_hash
				                                           , data_version, data_size);

				// Entries are appended in file order. DownloadBundleFile downloads them in that
				// order and check_count indexes into the same order.
				DownloadManager.package_data.Add( package_data );
			}

			// ハッシュリストはファイルに保存
			SaveBundleHashListFile( www.text );

			return true;
		}else {
			SettingRetry(www.error);
			www.Dispose();
			www = null;
			return false;
		}
	}

	/// <summary>
	/// 既所持ファイルチェック
	/// </summary>
	/// <returns><c>true</c>もし、既所持していない場合<c>false</c>.</returns>
	bool IsLoadedAllFile() {
		// The result is true for an empty list. Movie entries are skipped, so only asset bundles
		// decide whether the download phase can show the fixed "file check" progress.
		bool is_all_cached = true;

		// 持っているファイルは全て持っているかどうか
		foreach( PackageData pd in package_data ) {
			if (pd.name.Contains(".mp4")) {
				continue;
			}
			// The first entry that is not cached stops the scan.
			if( !Caching.IsVersionCached( pd.GetTempFolderUrl(), pd.version ) ) {
				is_all_cached = false;
				break;
			}
		}

		return is_all_cached;
	}

	/// <summary>
	/// バンドルをダウンロード
	/// </summary>
	IEnumerator DownloadBundleFile() {
		// 準備できるまで待つ
		while (!Caching.ready) {
			yield return null;
		}
		// i moves forward only on NEXT. RETRY stays on the same entry, and BROKEN starts the list
		// over from 0.
		int i = 0;
		while( i < package_data.Count ) {
			while( !is_continue_download )
				yield return new WaitForSeconds(0.5f);

			Debug.Log("package_data[i].name="+package_data[i].name);

			// Any name containing ".mp4" is treated as a movie. The movie goes through a size
			// check and is then saved as a file instead of being loaded as a bundle.
			if( package_data[i].name.LastIndexOf(".mp4") >= 0 ) {
				downloadStatus = DownloadState.NEXT;
				CheckContentLength( package_data[i] );
				// CheckContentLength sets the status to NEXT before it checks anything, and only a
				// failed HEAD request changes it to RETRY. On RETRY the loop starts the same entry
				// again after the dialog closes.
				if (downloadStatus != DownloadState.RETRY) {
					// ムービーファイルダウンロード
					yield return StartCoroutine(DownloadMP4File( package_data[i] ));
				}else {
					continue;
				}
			}else {
				yield return StartCoroutine(DownloadAssetBundleFile( package_data[i] ));
			}

			switch( downloadStatus ) {
			case DownloadState.RETRY:
				// なにもしない
				break;
			// Clears the whole cache, unloads every bundle loaded so far and zeroes the progress,
			// so the next pass downloads everything again.
			case DownloadState.BROKEN:
				// キャッシュを消去
				Caching.CleanCache();
				foreach( AssetBundle bundle in bundle_data ) {
					bundle.Unload(true);
				}
				bundle_data.Clear();

				ClearDownloadedFileRate();

				// 最初からやり直す
				i = 0;
				break;

			// check_count is incremented together with i, so DownloadWaing's index follows the
			// entry being downloaded.
			case DownloadState.NEXT:
			default:
				check_count++;
				i++;
				break;
			}
		}
	}

	private void CheckContentLength( PackageData pd ) {
		string  filePath = Path.GetFileName(pd.name);
		long fileSize = GetMovieFileSize( filePath );

		DebugUtils.Log("movie name : "+filePath+":"+fileSize);

		long packageSize = 0;
		if( pd.GetDownloadUrl().IndexOf( "http://" ) >= 0 ) {
			try {
				var webRequest = (HttpWebRequest)HttpWebRequest.Create(pd.GetDownloadUrl());
				webRequest.Method = "HEAD";
				//レスポンスを取得
				var webResponse = (HttpWebResponse)webRequest.GetResponse();
				//サイズを取得
				packageSize = webResponse.ContentLength;
			}catch (Exception e) {
				// On an exception, the retry dialog opens, any current request is disposed and the
				// status becomes RETRY.
				DebugUtils.Log(e.ToString());
				SettingRetry (e.ToString());

				if( www != null ) {
					www.Dispose();
					www = null;
				}
				downloadStatus = DownloadState.RETRY;
				return;
			}
			if (fileSize == packageSize) {
				downloadStatus = DownloadState.NEXT;
			}
		}else {
			// パスからFILE:// を置き換える
			string file_path = pd.GetDownloadUrl().Replace("file://", string.Empty);

			// ファイルサイズ取得
			packageSize = GetFileSize(file_path);

			if( fileSize == packageSize ) {
				downloadStatus = DownloadState.NEXT;
			}
		}
	}

	/// <summary>
	/// ムービーファイルをダウンロード
	/// </summary>
	/// <param name="pd">Pd.</param>
	IEnumerator DownloadMP4File( PackageData pd ) {
		string movie_file_name = Path.GetFileName( pd.name );
		// Assigns the shared www field, so DownloadWaing can read the movie's progress while
		// is_disposed is false.
		using( www = new WWW(pd.GetDownloadUrl()) ) {
			this.is_disposed = false;

			yield return www;
					
			this.is_disposed = true;

			if( www.error != null )
			{
				SettingRetry(www.error);
				downloadStatus = DownloadState.RETRY;
			}
			else
			{
				// Writes the whole response to persistentDataPath under the file name from
				// pd.name. File.Create replaces any existing file of that name.
				CreateFile( movie_file_name, www.bytes );
				downloadStatus = DownloadState.NEXT;
			}
		}
	}

	/// <summary>
	/// アセットバンドルをダウンロード
	/// </summary>
	/// <param name="pd">Pd.</param>
	IEnumerator DownloadAssetBundleFile( PackageData pd )
	{
		// Loads from the cache when this URL and version are already cached, and downloads
		// otherwise.
		using( www = WWW.LoadFromCacheOrDownload(pd.GetDownloadUrl(),pd.version) ) {
			float requestTime = Time.time;
			float progress = www.progress;
			bool isTimeOut = false;

			// The timeout timer restarts whenever progress changes. For example, if progress stays
			// at 0.4 from Time.time 10, the request times out once Time.time reaches 70.
			while( !www.isDone ) {
				if( progress != www.progress ) {
					progress = www.progress;
					requestTime = Time.time;
				}
				if( (Time.time - requestTime) < timeOutTime )
					yield return null;
				else {
					isTimeOut = true;
					break;
				}
			}
			
			if( isTimeOut ) {
				DebugUtils.Log("www timeout.");

				www.Dispose();
				www = null;

				// とりあえずリトライ
				SettingRetry("www timeout.");
				downloadStatus = DownloadState.RETRY;
				yield break;
			}
	
			if( www == null ) {
				SettingRetry("www is null.");
				downloadStatus = DownloadState.RETRY;
				yield break;
			}

			// 正常にダウンロードできた場合
			if( www.error == null ) {
				// A successful bundle is renamed to the package name, which is the key
				// GetAssetBundle looks it up by.
				AssetBundle bundle = www.assetBundle;
				bundle.name = pd.name;
				bundle_data.Add( bundle );

				downloadStatus = DownloadState.NEXT;
				www.Dispose(); www = null;
				yield break;
			}

			// ディスクキャパシティ不足による失敗
			if( is_disposed ) {
				// If is_disposed is true, the status becomes RETRY without SettingRetry, so no
				// dialog opens and the loop requests the entry again at once.
				www.Dispose();
				www = null;

				// リトライ
				downloadStatus = DownloadState.RETRY;
				yield break;
			}

			// エラーした場合
			if( www.error != null ) {
				SettingRetry(www.error);
				downloadStatus = DownloadState.RETRY;
			}

			www.Dispose();
			www = null;
		}
	}

	/// <summary>
	/// ファイルサイズを取得
	/// </summary>
	/// <returns>ファイルサイズ</returns>
	/// <param name="file_path">ファイルパス</param>
	long GetFileSize( string file_path ) {
		// Returns 0 for a missing file, so GetMovieFileSize gives the same result for a missing
		// movie and for an empty one.
		if( !File.Exists(file_path) )
			return 0;
		
		long file_size = 0;
		using( FileStream fs = File.OpenRead(file_path) ) {
			file_size = fs.Length;
			fs.Close();
		}
		return file_size;
	}

	/// <summary>
	/// ムービーフォルダパスを取得
	/// </summary>
	/// <returns>The movie folder path.</returns>
	static public string GetMovieFolderPath() {
		// Movies are kept in persistentDataPath. CreateFile and GetMovieFileSize both build their
		// paths from this folder.
		string path_name = Application.persistentDataPath;

		DebugUtils.Log("path_name="+path_name);

		return path_name;
	}
	/// <summary>
	/// ムービーファイル名でサイズ取得
	/// </summary>
	/// <returns>The movie file size.</returns>
	/// <param name="movie_name">Movie name.</param>
	long GetMovieFileSize( string movie_name ) {
		string file_path = GetMovieFolderPath() + "/" + movie_name;
		return GetFileSize( file_path );
	}
	/// <summary>
	/// ファイル作成
	/// </summary>
	/// <param name="movie_name">ムービーファイル名</param>
	/// <param name="data">バイナリデータ</param>
	void CreateFile( string movie_name, byte[] data ) {
		string file_path = GetMovieFolderPath() + "/" + movie_name;
		using( FileStream fs = File.Create(file_path) ) {
			fs.Write( data, 0, data.Length );
			fs.Close();
		}
	}

	private string tips_text;
	private bool CbDownloadTipsText( WWW www ) {
		if( www.error == null ) {
			// Keeps the raw body. The DOWNLOAD_TIPS step passes it to ParseTipsJson once the
			// download finishes.
			tips_text = www.text;
			return true;
		} else {
			SettingRetry(www.error);
			return false;
		}
	}

	// Use this for initialization
	void Start()
	{
		Debug.Log("*****************************DownloadManager Start");


		// Scales the UI frame before the labels are looked up. If any of the GameObject.Find paths
		// below finds nothing, the GetComponent call that follows throws.
		NguiSetting.ResizeScreen();
		GameObject _uiFrame = GameObject.Find(UIManager.UIFRAME_PATH);
		_uiFrame.transform.localScale = NguiSetting.GetAdjustScreen();

		DebugConsole.ClearMessage();
		DebugConsole.AddMessage("base url = " + EnvironmentConfig.BaseURL);
		DebugConsole.AddMessage("Screen.width = " + Screen.width);
		DebugConsole.AddMessage("Screen.height = " + Screen.height);
		DebugConsole.AddMessage("NguiSetting.adjust_scale.x = " + NguiSetting.GetAdjustScale().x);
		DebugConsole.AddMessage("NguiSetting.adjust_scale.y = " + NguiSetting.GetAdjustScale().y);
		m_pMasterDataManager = MasterDataManager.Instance;
		m_pMasterDataUpdater = MasterDataUpdater.Instance;
		m_pMasterDBManager = BaseSingleton<MasterDBManager>.Instance;
		// 変数ハッシュを初期化
		package_data.Clear();

		// ダウンロード済みのアセットバンドルを解放
		foreach( AssetBundle bundle in bundle_data ) {
			// Unloads bundles left from an earlier run of this scene, because the static list
			// outlives the component.
			bundle.Unload( true );
		}
		bundle_data.Clear();

		// BlackBoardを取得する
		black_board = GameObject.Find( UIManager.UIFRAME_PATH+"PanelWindow/BlackBoard" );
		// The black board is hidden at start. Nothing else here shows it again.
		this.black_board.SetActive( false );

		string face_path = UIManager.UIFRAME_PATH + "MainPanel";
		GameObject text_obj;
		//ローディングの文字
		text_obj = GameObject.Find( face_path + "/Tips" );
		downloader_tips = text_obj.GetComponent<UILabel>();

		text_obj = GameObject.Find( face_path + "/Label" );
		downloader_progress_TXT_message = text_obj.GetComponent<UILabel>();

		text_obj = GameObject.Find( face_path + "/LabelCount" );
		downloader_progress_TXT_count = text_obj.GetComponent<UILabel>();

		text_obj = GameObject.Find( face_path + "/Progress Bar" );
		downloader_progress_bar = text_obj.GetComponent<UISlider>();
		downloader_progress_TXT_message.text = SystemStrings.FileCheck;
		downloader_progress_TXT_count.text = string.Empty;

		downloader_progress_bar.value = 0.0f;
	}

	void ParseTipsJson( string jsonStr ) {
		DebugUtils.Log(jsonStr);

		// The tips JSON must be an object whose values are objects with string "name" and
		// "description". For example, {"1":{"name":"A","description":"B"}} adds the line "A\nB",
		// and a different shape makes the casts throw.
		var config = DataSerializer.Deserialize(jsonStr);

		GameWork gw = BaseSingleton<GameWork>.Get();
		gw.tips_list.Clear();
		foreach( string key in config.Keys ) {
			var dict = (Dictionary<string, object>)config[key];
			string name = (string)dict["name"];
			string description = (string)dict["description"];
			gw.tips_list.Add(name+"\n"+description);
		}
	}

	STEP step;

	// Update is called once per frame
	void Update()
	{
		// Each case either starts a download and moves on, or waits for IsFinishDownloadFile
		// before it does. Only one StartDownloadFile request is pending at a time because they all
		// share is_download_file_finish.
		switch( step ) {
		case STEP.INIT:
			wait_timer = 0.0f;
			StartDownloadFile( EnvironmentConfig.TipsPageURL,new CallbackDownload(CbDownloadTipsText) );
			step = STEP.DOWNLOAD_TIPS;
			downloader_tips.text = SystemStrings.WifiDownload;
			break;

		case STEP.DOWNLOAD_TIPS:
			// 終了待ち
			if (IsFinishDownloadFile()) {
				// The version.txt request starts only after the tips have been parsed.
				ParseTipsJson( tips_text );
				downloader_tips.text = SystemStrings.WifiDownload;
				StartDownloadFile( AssetBundleDef.GetDownloadURL("version.txt"),new CallbackDownload(CbDownloadDataVersion) );
				step = STEP.DOWNLOAD_DATA_VERSION;
			}
			break;

		case STEP.DOWNLOAD_DATA_VERSION:
			// 終了待ち
			if( IsFinishDownloadFile() ) {
				StartDownloadFile( AssetBundleDef.GetDownloadURL("asset_bundle_hash_list.txt"),new CallbackDownload(CbDownloadBundleHashList) );
				step = STEP.CHECK;
			}
			break;

		case STEP.CHECK:
			if( !IsFinishDownloadFile() )
				return;
			// When every bundle is cached, the limit and size checks are skipped and the step goes
			// straight to DOWNLOAD_FILE. is_all_files_cached then makes the progress bar show a
			// fixed 79%.
			if( IsLoadedAllFile() ) {
				is_all_files_cached = true;
			} else {
				step = STEP.LIMIT_CHECK;
				StartDownloadFile( AssetBundleDef.GetDownloadURL("limitation.txt"),new CallbackDownload(CbDownloadLimitSize) );
				break;
			}
			step = STEP.DOWNLOAD_FILE;
			break;

		case STEP.LIMIT_CHECK:
			if( IsFinishDownloadFile() ) {
				try{
					// A missing or unreadable limit falls back to 1200000000, which is compared
					// with free space as a byte count.
					totalDounwloadSize = long.Parse(BaseSingleton<GameWork>.Instance.limit_size);
				}catch {
					totalDounwloadSize = 1200000000;
				}
					// When free space is lower than the limit, the first failure clears the cache
					// and restarts at INIT, which downloads the tips, version and hash list again.
					// A second failure calls SettingClose.
					if( CheckDonwloadSizeError(totalDounwloadSize) ) {
						//ダウンロードサイズエラー
						if(sizeCheckCnt == -1) {
							SettingClose("sizeOver");
						}
						else {
							step = STEP.INIT;
							sizeCheckCnt = -1;
						}
						break;
					}
				sizeCheckCnt = 1;
				// sizeCheckCnt becomes 1 once the space check passes, so a later failure restarts
				// once again instead of quitting.
				StartDownloadFile(AssetBundleDef.GetDownloadURL("BundleSize.txt"),new CallbackDownload(CbDownloadCaheSize));
				step = STEP.CACHESIZE_CHECK;
			}
			break;
			
		case STEP.CACHESIZE_CHECK:
			if( IsFinishDownloadFile() ) {
				step = STEP.DOWNLOAD_FILE;
			}
			break;

		case STEP.DOWNLOAD_FILE:
			wait_timer = 0.0f;
			// The bundle coroutine starts only once, because the step leaves DOWNLOAD_FILE in the
			// same frame. The coroutine then works without further calls from Update.
			StartCoroutine( DownloadBundleFile() );
			// Keeps END in place if step had already been set to END by then.
			if( step != STEP.END ) {
				step = STEP.WAIT;
			}
			break;

		case STEP.WAIT:
			wait_timer += Time.deltaTime;
			//ファイルが有り時
			if (package_data != null) {
				DownloadWaing ();
			}
			break;
			
		case STEP.DOWNLOAD_MOVIE:
			DownloadMovie();
			break;

		case STEP.DOWNLOAD_MOVIE_WAIT:
			DownloadMovieWaiting();
			break;

		case STEP.DB_CHECK:
			downloader_progress_TXT_message.text = SystemStrings.Download_Other;
			// UpdateMasterDb gets a callback that switches to DB_UPDATING when it completes. Until
			// then, DB_CHECKING draws the progress.
			m_pMasterDBManager.UpdateMasterDb(()=>{
				step = STEP.DB_UPDATING;
				return;
			}, false, false, MasterDBManager.SYNC.ALWAYS );
			step = STEP.DB_CHECKING;
			break;
		case STEP.DB_CHECKING:
			// Progress is added on top of 0.9. For example, 0.05 shows "95.00%". The labels are
			// only rewritten when the value changes.
			float rate = 0.9f + m_pMasterDBManager.Progress;
			if (rate != loadUpdateRate) {
				loadUpdateRate = rate;
				downloader_progress_TXT_count.text = (rate*100f).ToString("F2") + "%";
				downloader_progress_bar.value = rate;
			}
			break;
		case STEP.DB_UPDATING:
			downloader_progress_TXT_count.text = "100.00%";
			downloader_progress_bar.value = 1f;
			step = STEP.TUTORIAL_CHECK;
			break;

		case STEP.TUTORIAL_CHECK:
			// On the first run, the "StartOPMovie" pref is 0, so the Movie scene loads and the
			// pref is set to 1. Every later run goes to TutorialCheck.
			if( PlayerPrefs.GetInt("StartOPMovie", 0) == 1 ) {
				DebugUtils.Log("DownloadManager To TutorialCheck");
				TFSceneManager.ChangeScene( "TutorialCheck", false );
			} else {
				DebugUtils.Log("DownloadManager To Movie");
				TFSceneManager.ChangeScene( "Movie", false );
				PlayerPrefs.SetInt("StartOPMovie", 1);
			}
			step = STEP.END;
			break;

		case STEP.END:
			break;
		}
	}

	private bool is_finish;
	public bool IsFinish()
	{
		return is_finish;
	}

	/// <summary>
	/// Linear search of the static list by bundle name. It returns the first match, or null when
	/// the name was never loaded.
	/// </summary>
	public static AssetBundle GetAssetBundle( string bundle_name )
	{
		foreach( AssetBundle ab in bundle_data ) {
			if( ab.name.Equals(bundle_name) ) {
				return ab;
			}
		}

		return null;
	}

	private DownloadState downloadStatus;

	/// <summary>
	/// ムービーファイルをダウンロード
	/// </summary>
	private void DownloadMovie()
	{

		// ダウンロード中のテキスト表示をセットします。
		step = STEP.DOWNLOAD_MOVIE_WAIT;
		// The movie phase starts at movieRate, which is 84%.
		downloader_progress_TXT_message.text = SystemStrings.Download_Other;
		downloader_progress_TXT_count.text = movieRate.ToString("0.00%");
		downloader_progress_bar.value = movieRate;

		string movieName = "movie00.mp4";
		string movieUrl = AssetBundleDef.GetDownloadURL(movieName);
		string saveName = Application.persistentDataPath + "/" + movieName;
		// Checks movie00.mp4 against the copy saved under persistentDataPath. On success, the bar
		// moves to MaxRate and the step goes to DB_CHECK.
		MovieDownloader.Get().CheckUpdateMovieFile( movieUrl, saveName, false,
		                                           () => {
			step = STEP.DB_CHECK;
			downloader_progress_TXT_count.text = MaxRate.ToString("0.00%");
			downloader_progress_bar.value = MaxRate;
		},
		                                           () => {
			// On failure, a Yes/No window opens. The first button only closes it, the second goes
			// to the Top scene, and closing sets the step back to DOWNLOAD_MOVIE so the check runs
			// again.
			var messageWindow = this.gameObject.AddComponent<MessageWindowYesNo>();
			this.mw = messageWindow;
			messageWindow.Open( SystemStrings.CommunicationFailedMessage, 
			                   new MessageWindow.CallbackButton( ()=> {
				messageWindow.Close();
				return;
			}), new MessageWindow.CallbackButton(()=>{
				TFSceneManager.ChangeScene( "Top", false );
				return;
			}), new MessageWindow.CallbackButton(()=>{
				this.mw = null;
				step = STEP.DOWNLOAD_MOVIE;
				return;
			}), 720f, 300f);
		});
	}
	/// <summary>
	/// ムービーファイルDL中
	/// </summary>
	private void DownloadMovieWaiting()
	{
		// Maps movie progress onto the 84–89% band. For example, progress 0.5 gives 0.84 +
		// 0.05*0.5 = 0.865, which shows as "86.50%".
		float rate = movieRate + (movieUpdateRate*MovieDownloader.Instance().Progress);
		downloader_progress_TXT_count.text = rate.ToString("0.00%");
		downloader_progress_bar.value = rate;
	}

	/// <summary>
	/// ダウンロード待ち状態
	/// </summary>
	private void DownloadWaing()
	{
		// The bundle phase is capped at bundleRate (79%) so that the movie and database phases
		// have room above it.
		float rate = GetDownloadedFileRate();
		if( rate >= bundleRate ) {
			rate = bundleRate;
		}

		if( check_count < package_data.Count ) {
			// When everything was already cached, the bar stays at 79% and shows the file-check
			// text while the entries are loaded from the cache.
			if( is_all_files_cached ) {
				// 全て持っている場合、ファイルチェックにする
				downloader_progress_TXT_message.text = SystemStrings.FileCheck;

				downloader_progress_TXT_count.text = bundleRate.ToString("0.00%");
				downloader_progress_bar.value = bundleRate;
			} else {
				// 持っていない場合は現在持っているファイルの%を求める
				downloader_progress_TXT_message.text = package_data[check_count].GetDownloadMessage();
				if( www != null && !is_disposed ) {
					// 現在ダウンロード中のファイルのサイズをダウンロード済ファイルのサイズに足してみる
					long total_byte = package_data[check_count].fileSize;
					// Only the current entry's share is updated. For example, with sizes 100 and
					// 300, where the first already counts 100 and the second is at progress 0.5,
					// the total is 250/400, which shows as "62.50%".
					package_data[check_count].downloadedFileSize = (long)(total_byte*www.progress);

					rate = GetDownloadedFileRate();
					if (rate >= bundleRate) {
						rate = bundleRate;
					}
					downloader_progress_TXT_count.text = rate.ToString("0.00%");
					downloader_progress_bar.value = rate;
				}
				else {
					downloader_progress_TXT_count.text = rate.ToString("0.00%");
					downloader_progress_bar.value = rate;
				}
			}
		}
		else {
			downloader_progress_TXT_count.text = bundleRate.ToString("0.00%");
			downloader_progress_bar.value = bundleRate;

			// Reached when check_count equals the entry count, which is immediately for an empty
			// list. The bar is fixed at 79% and the master database update starts.
			is_finish = true;
			step = STEP.DB_CHECK;
		}
	}

	IEnumerator ResponceCheckForTimeOutWWW(WWW www, float timeout, System.Action callbackWhenTimeout){
		// Uses the same rule as the bundle timeout: the timer restarts on each change in progress,
		// and the callback runs once when progress stays unchanged for the timeout.
		float requestTime = Time.time;
		float progress = www.progress;

		while (!www.isDone) {
			if(progress != www.progress){
				progress = www.progress;
				requestTime = Time.time;
			}

			if(Time.time - requestTime < timeout)
				yield return null;
			else{
				DebugUtils.Log("www timeout.");
				callbackWhenTimeout();
				break;
			}
		}
		// Waits one more frame after the request finishes or times out, before the coroutine ends.
		yield return null;
	}

	/// <summary>
	/// bundle_hash_listFile Save Load
	/// </summary>
	/// <returns>The bundle hash list file.</returns>
	static public string LoadBundleHashListFile()
	{
		// Reads the copy saved by SaveBundleHashListFile. It returns an empty string when no copy
		// exists.
		string file_path = Application.temporaryCachePath + TEMP_DIRECTORY_VERSION + "/asset_bundle_hash_list.txt";
		string ver = string.Empty;
		if( System.IO.File.Exists(file_path) ) {
			ver = System.IO.File.ReadAllText(file_path);
		}
		return ver.ToString();
	}

	static private void SaveBundleHashListFile( string text_data )
	{
		DebugUtils.Log("Application.temporaryCachePath : " + Application.temporaryCachePath);

		string file_path = Application.temporaryCachePath + TEMP_DIRECTORY_VERSION + "/asset_bundle_hash_list.txt";

		// ファイルを保存するディレクトリが無ければ作る
		string dir_name = Application.temporaryCachePath + TEMP_DIRECTORY_VERSION;
		// The version folder under temporaryCachePath may not exist on first run, and WriteAllText
		// needs the directory to exist first.
		if( !Directory.Exists( dir_name ) )
			Directory.CreateDirectory( dir_name );
	
		System.IO.File.WriteAllText(file_path, text_data);
	}

	void OnDestroy()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	void OnApplicationQuit(){
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	private bool CheckDonwloadSizeError(long cmpSize) {
DebugUtils.LogWarning("firstSizeCheck");
		long driveSapce = 0;
		// Free bytes come from CheckDriveSpace for the volume that holds persistentDataPath, and
		// are compared with the limit from limitation.txt.
		driveSapce = (long)CheckDriveSpace.getAvailableSpaceInBytes(Application.persistentDataPath);
		DebugUtils.LogWarning("driveSapce = " + driveSapce.ToString("#,0") + "byte");
		DebugUtils.LogWarning("cmpSize = " + cmpSize.ToString("#,0") + "byte");
		// When free space is too low, the clearing coroutine is started without waiting for it,
		// and true is returned.
		if( driveSapce < (cmpSize) ) {
			StartCoroutine(ClearCaching());
			return true;
		}
		return false;
	}
	
	private IEnumerator ClearCaching(){
		// Empties the bundle cache and the in-memory lists, then waits until Caching reports
		// ready.
		Caching.CleanCache();

		package_data.Clear();
		foreach (AssetBundle ab in bundle_data) {
			ab.Unload(true);
		}
		bundle_data.Clear();
		ClearDownloadedFileRate();
		while (!Caching.ready) {
			yield return null;
		}
	}

	/// <summary>
	/// ダウンロード済のファイルサイズ％を設定
	/// </summary>
	/// <returns>The downloaded file rate.</returns>
	private float GetDownloadedFileRate() {
		long totalSize = 0;
		long downloaededSize = 0;

		foreach( PackageData pd in package_data ) {
			totalSize += pd.fileSize;
			downloaededSize += pd.downloadedFileSize;
		}

		// An empty list counts as 100%, which DownloadWaing then caps at bundleRate.
		if( totalSize == 0 ) {
			return 1;
		}

		//進捗バーが0のの時
		if (downloader_progress_bar.value == 0) {
			// Both branches return the downloaded bytes divided by the total bytes of all entries,
			// movie entries included.
			return ((float)downloaededSize)/((float)totalSize);
		} else {
			return ((float)downloaededSize)/((float)totalSize);
		}
	}

	private void ClearDownloadedFileRate() {
		// Called after the cache is wiped, so that the progress sums start again from zero.
		foreach( PackageData pd in package_data ) {
			pd.downloadedFileSize = 0;
		}
	}
}
