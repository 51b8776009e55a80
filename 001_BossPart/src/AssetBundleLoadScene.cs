/*
 * Drives the asset bundle update screen. It compares the locally stored build version with the
 * server's, deletes the files the info lists as dropped, downloads new or changed bundles two at a
 * time, then refreshes the master database and changes scene. Start runs PreInit, which reads the
 * local version, creates the download slots and starts CheckVersion. CheckVersion either goes
 * straight to UpdateDatabase or shows a size prompt, and the prompt's button starts DownloadAsset,
 * which ends by calling CheckDatabase. Per-file completion flags are saved to a progress file so
 * an interrupted download can resume, and Update copies the shared counters onto the labels and
 * bar every frame.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleLoadScene : MonoBehaviour
{
    private static readonly string ERROR_MESSAGE_CONNECTION = "通信に失敗しました\nリトライしますか?";
    private static readonly string ERROR_MESSAGE_DEVICE_MEMORY1 = "端末の容量が不足しています";
    private static readonly string ERROR_MESSAGE_DEVICE_MEMORY2 = "MB以上の容量が必要です";
    private static readonly string YES_TEXT = "は い";
    private static readonly string CANCEL_TEXT = "いいえ";
    /// <summary>
    /// TimeOut has no case in OnDownloadError, so it falls to default and shows the connection
    /// message.
    /// </summary>
    private enum ErrorType : int
    {
        ConnectionError,
        DeviceMemoryError,
        TimeOut,
    }
    /// <summary>
    /// Progress file for a resumable download: the server version followed by one comma-separated
    /// 0/1 flag per new file. SaveDownloadInfo writes it and CheckVersion reads it back.
    /// </summary>
    private static string UserDownloadInfoPath
    {
        get { return AssetBundleSetting.AssetBundleDirectory + "/" + AssetBundleSetting.EXPORT_PATH + "/DownloadInfo.txt"; }
    }
    /// <summary>
    /// Holds the version number of the installed asset set; if it is absent, PreInit treats the
    /// device as having no assets (version -1).
    /// </summary>
    private static string UserVersionPath
    {
        get { return AssetBundleSetting.AssetBundleDirectory + "/" + AssetBundleSetting.BUILD_VERSION_FILE_NAME; }
    }
    /// <summary>
    /// Base URL to which CheckVersion and DownloadAsset append file names and relative paths.
    /// </summary>
    private static string DownloadPath
    {
        get { return AssetBundleDef.GetDownloadURL(String.Empty); }
    }

    /// <summary>
    /// Number of parallel download slots; sets the length of downloadData.
    /// </summary>
    const int SIMULTANEOUSLY_DOWNLOAD_COUNT = 2;
    /// <summary>
    /// Multiplied by 1000 and compared with each downloader's TimeFromUpdate; a timeout is raised
    /// only when every active slot has passed it.
    /// </summary>
    const int DOWNLOAD_TIMEOUT = 60;
    IEnumerator coCheckVersion;
    IEnumerator coUpdateDatabase;

    /// <summary>
    /// True from the start of DownloadAsset until it completes, and it stays true when
    /// DownloadAsset stops on an error. SaveDownloadInfo writes nothing while it is false.
    /// </summary>
    bool isDownloadedAsset = false;
    /// <summary>
    /// -1 when no version file exists, so any server version counts as newer.
    /// </summary>
    long currentAssetVersion;
    long serverAssetVersion;
    int updateFileCount;
    int downloadCount;
    /// <summary>
    /// Total bytes to fetch for this update; together with downloadFileSize (bytes done, including
    /// those restored from the progress file) it gives DownloadProgress.
    /// </summary>
    long updateFileSize;
    long downloadFileSize;
    string[] newFiles;
    /// <summary>
    /// One flag per entry of the list being downloaded, index-aligned with newFiles or the retry
    /// list; finished entries are skipped when slots are filled.
    /// </summary>
    bool[] isDownloadFinished;
    /// <summary>
    /// 100 MiB (104857600 bytes) of free space required beyond the update size before the download
    /// prompt is shown.
    /// </summary>
    long DEVICE_MEMORY_SIZE_MARGIN = 104857600;//端末容量と本来必要な容量の差異

    [SerializeField]
    private PopupWindow errorPopupWindow;
    [SerializeField]
    private UILabel stageLabel;
    [SerializeField]
    private UILabel progressLabel;
    [SerializeField]
    private UISlider progressBar;
    [SerializeField]
    private UILabel assetNameLabel;
    [SerializeField]
    private UILabel fileSizeLabel;
    [SerializeField]
    private GameObject recommendWindow;
    [SerializeField]
    private GameObject loadingIcon;

    /// <summary>
    /// State of one download slot; a null fileDownloader marks the slot as free.
    /// </summary>
    private class DownloadData
    {
        public int fileIndex = 0;
        public FileDownloader fileDownloader = null;
        public long fileSize = 0;
        public string fileName = string.Empty;
        public string saveDir = string.Empty;
        public string loadDir = string.Empty;
    }
    /// <summary>
    /// The elements are created in PreInit, and DownloadAsset needs them in place.
    /// </summary>
    private DownloadData[] downloadData = new DownloadData[SIMULTANEOUSLY_DOWNLOAD_COUNT];

    float downloadProgress;
    /// <summary>
    /// Clamped at 1.0 so the bar and percentage never exceed 100%; there is no lower clamp.
    /// </summary>
    private float DownloadProgress
    {
        get { return this.downloadProgress; }
        set
        {
            downloadProgress = value;
            if (downloadProgress > 1.0f) {
                downloadProgress = 1.0f;
            }
        }
    }

    private void SetAssetName(string assetName)
    {
    }

    /// <summary>
    /// Fetches the server version, then the file-group info, which is stored in UserDataManager for
    /// later lookups. Any fetch error opens the connection-error popup and stops.
    /// </summary>
    private IEnumerator CheckVersion()
    {
        //サーバーバージョン取得
        using (WWW www = new WWW(DownloadPath + AssetBundleSetting.BUILD_VERSION_FILE_NAME))
        {
            yield return www;
            if (www.error != null)
            {
                this.OnDownloadError(ErrorType.ConnectionError);
                yield break;
            }
            serverAssetVersion = long.Parse(www.text);
        }
        //　情報ファイル取得
        using (WWW www = new WWW(DownloadPath + AssetBundleSetting.BUILD_GROUP_INFO_NAME))
        {
            yield return www;
            if (www.error != null)
            {
                this.OnDownloadError(ErrorType.ConnectionError);
                yield break;
            }
            UserDataManager.Instance.BUNDLE_FILE_INFO = AssetBundleFileInfo.Parse(www.text);
        }
        // バージョン比較
        if (serverAssetVersion <= currentAssetVersion)
        {
            // リトライ情報
            string retryPath = Application.persistentDataPath + "/" + AssetBundleSetting.BUILD_RETRY_NAME;
            // The server is not newer; without a retry list the assets are current and only the
            // database step remains.
            if (!File.Exists(retryPath))
            {
                CheckDatabase();
                yield break;
            }
            // リトライ情報読み込み
            List<String> arRetryList = new List<String>();
            try
            {
                using (StreamReader sr = new StreamReader(retryPath))
                {
                    // Blank lines are skipped. Each remaining line is a path relative to the
                    // export folder and is downloaded like an entry of newFiles.
                    while (sr.Peek() > -1)
                    {
                        string strLine = sr.ReadLine();
                        if (strLine != string.Empty)
                        {
                            arRetryList.Add(strLine);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A read failure is only logged; if nothing was read, the list stays empty and the
                // database update below runs.
                Debug.LogError(ex.Message);
            }
            // リトライ情報読み込み
            if (arRetryList.Count > 0)
            {
                loadingIcon.SetActive(true);

                // リトライ情報複数
                updateFileSize = arRetryList.Count;
                updateFileCount = arRetryList.Count;
                isDownloadFinished = new bool[updateFileCount];
                DownloadProgress = 0;
                // DownloadAsset calls CheckDatabase itself when it finishes, so only the
                // empty-list branch calls it here.
                yield return StartCoroutine(DownloadAsset(arRetryList.ToArray()));
                // DownloadAsset leaves isDownloadedAsset set when it stops on an error; keep the retry list then.
                if (isDownloadedAsset)
                {
                    yield break;
                }
            }
            else
            {
                CheckDatabase();
            }
            // リトライ情報クリア
            File.Delete(retryPath);
            yield break;
        }

        //　削除ファイル削除
        string[] deleteFiles = UserDataManager.Instance.BUNDLE_FILE_INFO.GetDeleteFileFromNewVersion(currentAssetVersion);
        for (int i = 0; i < deleteFiles.Length; i++)
        {
            string deleteFilePath = Application.persistentDataPath + "/" + AssetBundleSetting.EXPORT_PATH + "/" + deleteFiles[i];
            if (!IsInsideDirectory(Application.persistentDataPath + "/" + AssetBundleSetting.EXPORT_PATH, deleteFilePath))
            {
                continue;
            }
            if (File.Exists(deleteFilePath))
            {
                File.Delete(deleteFilePath);
            }
        }

        // 更新ファイル情報
        newFiles = UserDataManager.Instance.BUNDLE_FILE_INFO.GetFilePathFromNewVersion(currentAssetVersion);
        // Nothing new to fetch, so the prompt is skipped and the database is updated.
        if (newFiles.Length == 0)
        {
            CheckDatabase();
            yield break;
        }
        updateFileSize = UserDataManager.Instance.BUNDLE_FILE_INFO.GetFileSizeFromNewVersion(currentAssetVersion);
        updateFileCount = newFiles.Length;
        isDownloadFinished = new bool[updateFileCount];

        //ダウンロード済み情報読み込み、更新
        if (File.Exists(UserDownloadInfoPath))
        {
            string[] data = File.ReadAllText(UserDownloadInfoPath).Split(',');
            long version = long.Parse(data[0]);
            // Saved progress from another target version is ignored, which leaves all flags false.
            if (version == serverAssetVersion && version > currentAssetVersion)
            {
                downloadCount = 0;
                downloadFileSize = 0;
                // Example: "120,1,0,1" with three new files marks files 0 and 2 done and adds
                // their listed sizes to downloadFileSize.
                for (int i = 0; i < data.Length - 1; i++)
                {
                    if (data[i + 1] == "1")
                    {
                        isDownloadFinished[i] = true;
                        downloadFileSize += UserDataManager.Instance.BUNDLE_FILE_INFO.GetFileSize(newFiles[i]);
                        downloadCount++;
                    }
                }
                DownloadProgress = (float)downloadFileSize / (float)updateFileSize;
            }
        }

        // 容量確認
        long memSize = GetDeviceMemorySize();
        // Remaining size in MB plus one, truncated: 50.3 MB remaining gives 51. The *10/10 leaves
        // the value unchanged.
        long fileSize = (long)((float)(updateFileSize - downloadFileSize) / 1024.0f / 1024.0f * 10.0f / 10.0f + 1.0f);
        // A negative free-space value skips the check; otherwise the remaining bytes plus the
        // margin must fit.
        if (memSize >= 0 && memSize < updateFileSize - downloadFileSize + DEVICE_MEMORY_SIZE_MARGIN)
        {
            this.OnDownloadError(ErrorType.DeviceMemoryError, fileSize);
            yield break;
        }

        // ダウンロードメッセージ
        fileSizeLabel.text = fileSize + "MB";
        // The download itself waits until OnRecommendButton is pressed on this window.
        recommendWindow.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Fetches newFiles, or assetPaths when a retry list is given, through the two slots. Each
    /// frame a free slot takes the next unfinished index and a busy slot is polled for completion
    /// or timeout. The loop ends once every index has been handed out and no slot reported work
    /// this frame.
    /// </summary>
    private IEnumerator DownloadAsset(string[] assetPaths = null)
    {
        isDownloadedAsset = true;

        int downloadIndex = 0;
        while (true)
        {
            bool downloadEnd = true;
            float currentDownloadFileSize = 0f;
            int downloadDataCount = 0;
            int downloadTimeOutCount = 0;

            for (int i = 0; i < downloadData.Length; i++)
            {
                // Moves past entries already marked finished, such as those restored from the
                // progress file.
                for (; isDownloadFinished.Length > downloadIndex && isDownloadFinished[downloadIndex]; downloadIndex++) ;

                if (downloadData[i].fileDownloader == null && downloadIndex < updateFileCount)
                {
                    string fileName = assetPaths == null ? newFiles[downloadIndex] : assetPaths[downloadIndex];
                    string saveBaseDir = Application.persistentDataPath + "/" + AssetBundleSetting.EXPORT_PATH;
                    string bundleBaseDir = AssetBundleSetting.AssetBundleDirectory + "/" + AssetBundleSetting.EXPORT_PATH;
                    // A name that resolves outside either base folder, such as one containing
                    // "..", aborts the whole download with the connection-error popup.
                    if (!IsInsideDirectory(saveBaseDir, saveBaseDir + "/" + fileName) ||
                        !IsInsideDirectory(bundleBaseDir, bundleBaseDir + "/" + fileName))
                    {
                        OnDownloadError(ErrorType.ConnectionError);
                        yield break;
                    }
                    // The URL uses the listed folder plus the name with the bundle extension,
                    // while the downloader writes to the listed path under the export folder.
                    downloadData[i].fileName =
                        Path.GetFileNameWithoutExtension(fileName) + AssetBundleSetting.BUNDLE_FILE_EXTENSION;
                    downloadData[i].saveDir = Path.GetDirectoryName(
                        AssetBundleSetting.AssetBundleDirectory + "/" +
                        AssetBundleSetting.EXPORT_PATH + "/" + fileName);
                    downloadData[i].loadDir =
                        DownloadPath + Path.GetDirectoryName(fileName) + "/" + downloadData[i].fileName;
                    // Ensures the file's folder exists under the bundle directory before the
                    // download starts.
                    Directory.CreateDirectory(downloadData[i].saveDir);
                    downloadData[i].fileSize =
                        assetPaths == null ? UserDataManager.Instance.BUNDLE_FILE_INFO.GetFileSize(fileName) : downloadIndex;
                    downloadData[i].fileDownloader = new FileDownloader(
                        downloadData[i].loadDir,
                        Application.persistentDataPath + "/" + AssetBundleSetting.EXPORT_PATH + "/" + fileName
                    );
                    downloadData[i].fileIndex = downloadIndex;
                    downloadIndex++;
                    downloadEnd = false;
                    SetAssetName(downloadData[i].fileName);
                }
                else if (downloadData[i].fileDownloader != null)
                {
                    downloadDataCount++;
                    // Counts slots that have been idle past the timeout; the check runs after the
                    // slot loop.
                    if (downloadData[i].fileDownloader.TimeFromUpdate >= DOWNLOAD_TIMEOUT * 1000)
                    {
                        downloadTimeOutCount++;
                    }

                    if (downloadData[i].fileDownloader.IsFinished)
                    {
                        // A finished download with no bytes counts as a connection failure and
                        // stops everything.
                        if (downloadData[i].fileDownloader.DownloadByte <= 0)
                        {
                            OnDownloadError(ErrorType.ConnectionError);
                            yield break;
                        }
                        downloadCount++;
                        downloadFileSize += assetPaths == null ? downloadData[i].fileDownloader.DownloadByte : downloadIndex;
                        downloadData[i].fileDownloader.Dispose();
                        downloadData[i].fileDownloader = null;
                        isDownloadFinished[downloadData[i].fileIndex] = true;
                        // Saves the flags every 50 completions, which limits what an unexpected
                        // exit loses, and releases unused assets at the same rate.
                        if (downloadCount % 50 == 0)
                        {
                            SaveDownloadInfo();
                        }
                        if (downloadCount % 50 == 0)
                        {
                            Resources.UnloadUnusedAssets();
                        }
                    }
                    else if (downloadData[i].fileDownloader.IsDownloaded)
                    {
                        // Bytes of still-running downloads count toward progress but are not added
                        // to downloadFileSize.
                        currentDownloadFileSize += downloadData[i].fileDownloader.DownloadByte;
                        downloadEnd = false;
                    }
                }
            }
            // Raises the timeout only when every busy slot has stalled; one slot that is still
            // active keeps the download going.
            if (downloadDataCount > 0 && downloadDataCount == downloadTimeOutCount)
            {
                OnDownloadError(ErrorType.TimeOut);
                yield break;
            }
            this.DownloadProgress = (downloadFileSize + currentDownloadFileSize) / updateFileSize;

            // Done: the progress file is no longer needed, and the new version is recorded before
            // the database step.
            if (downloadIndex >= updateFileCount && downloadEnd)
            {
                File.Delete(UserDownloadInfoPath);
                this.DownloadProgress = 1.0f;
                break;
            }
            yield return null;
        }
        // Cleared before the version is written, so later save callbacks no longer write progress.
        isDownloadedAsset = false;
        File.WriteAllText(UserVersionPath, String.Empty + serverAssetVersion);
        CheckDatabase();
    }

    //	データ更新
    private IEnumerator UpdateDatabase()
    {
        // Shows the spinner and resets the bar for the database step.
        loadingIcon.SetActive(true);
        DownloadProgress = 0;
        SetAssetName("DB更新");
        bool isDatabaseLoad = false;
        // Always synced, as DownloadManager's start-up does: nothing else loads the master data
        // when the database is already up to date.
        MasterDBManager.Instance.UpdateMasterDb(() =>
        {
            isDatabaseLoad = true;
        }, sync: MasterDBManager.SYNC.ALWAYS);

        // Polls the manager's progress each frame until the completion callback sets the flag.
        while (!isDatabaseLoad)
        {
            DownloadProgress = MasterDBManager.Instance.Progress;
            yield return null;
        }
        // Counts the database as the extra stage shown in the stage label (updateFileCount + 1).
        downloadCount++;
        DownloadProgress = 1.0f;
        yield return null;

        GameWork.Instance.data_version = GameWork.Instance.latest_data_version = this.serverAssetVersion.ToString();
        // On the first run the scene changes to Movie and StartOPMovie is set, so later runs go to
        // TutorialCheck.
        if (PlayerPrefs.GetInt("StartOPMovie", 0) == 1)
        {
            TFSceneManager.ChangeScene("TutorialCheck");
        }
        else
        {
            TFSceneManager.ChangeScene("Movie");
            PlayerPrefs.SetInt("StartOPMovie", 1);
        }
    }

    /// <summary>
    /// Disposes active downloaders, restores the system sleep timeout that Awake set to
    /// never-sleep, and saves progress if a download was underway.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < downloadData.Length; i++)
        {
            if (downloadData[i] != null && downloadData[i].fileDownloader != null)
            {
                downloadData[i].fileDownloader.Dispose();
            }
        }
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SaveDownloadInfo();
    }
    void OnApplicationQuit()
    {
        SaveDownloadInfo();
    }
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveDownloadInfo();
        }
    }
    /// <summary>
    /// Writes the progress file only while a download is running or has stopped on an error.
    /// </summary>
    void SaveDownloadInfo()
    {
        if (!isDownloadedAsset)
        {
            return;
        }
        StringBuilder sb = new StringBuilder();
        sb.Append(serverAssetVersion);
        for (int i = 0; i < isDownloadFinished.Length; i++)
        {
            sb.Append("," + (isDownloadFinished[i] ? 1 : 0));
        }
        File.WriteAllText(UserDownloadInfoPath, sb.ToString());
    }
    /// <summary>
    /// Reloads the Download scene, which restarts the check from the beginning.
    /// </summary>
    void OnRetryButton()
    {
        TFSceneManager.LoadScene("Download");
    }
    void OnTopButton()
    {
        TFSceneManager.LoadScene("Top");
    }
    /// <summary>
    /// ConnectionError and TimeOut share the retry prompt. The storage error clears the yes button
    /// text and puts YES_TEXT on the no button. Any running downloaders are disposed.
    /// </summary>
    private void OnDownloadError(ErrorType errorType, params object[] datas)
    {
        switch (errorType)
        {
            case ErrorType.ConnectionError:
            default:
                this.errorPopupWindow.MessageText = ERROR_MESSAGE_CONNECTION;
                this.errorPopupWindow.YesButtonText = YES_TEXT;
                this.errorPopupWindow.NoButtonText = CANCEL_TEXT;
                break;
            case ErrorType.DeviceMemoryError:
                // datas[0] must be a boxed long holding the MB count for the cast to succeed.
                this.errorPopupWindow.MessageText = ERROR_MESSAGE_DEVICE_MEMORY1 + "\n" + ((long)datas[0]) + ERROR_MESSAGE_DEVICE_MEMORY2;
                this.errorPopupWindow.YesButtonText = null;
                this.errorPopupWindow.NoButtonText = YES_TEXT;
                break;
        }
        this.errorPopupWindow.Open(this.OnRetryButton, this.OnTopButton);

        for (int i = 0; i < downloadData.Length; i++)
        {
            if (downloadData[i] != null && downloadData[i].fileDownloader != null)
            {
                downloadData[i].fileDownloader.Dispose();
            }
        }
    }

    void Awake()
    {
        // Keeps the screen awake during the download; OnDestroy restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = -1;
        Initialize.Check();
    }

    /// <summary>
    /// Installed for .NET web requests in PreInit; accepts a certificate only when no SSL policy
    /// errors are reported.
    /// </summary>
    bool OnRemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    void Start()
    {
        this.PreInit();
    }

    /// <summary>
    /// The version is read and the slots are created before CheckVersion starts, and a running
    /// check is stopped first so that two never run at once.
    /// </summary>
    public void PreInit()
    {
        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(OnRemoteCertificateValidationCallback);
        //現在のアセットのバージョン確認
        if (!File.Exists(UserVersionPath))
        {
            // No version file means no installed assets: -1 makes every server version newer, and
            // the bundle cache is cleared.
            currentAssetVersion = -1;
            Caching.CleanCache();
        }
        else
        {
            currentAssetVersion = long.Parse(File.ReadAllText(UserVersionPath));
            UserDataManager.Instance.IS_ASSET_DOWNLOAD = true;
        }

        for (int i = 0; i < downloadData.Length; i++)
        {
            downloadData[i] = new DownloadData();
        }
        if (coCheckVersion != null)
        {
            StopCoroutine(coCheckVersion);
            coCheckVersion = null;
        }
        coCheckVersion = CheckVersion();
        StartCoroutine(coCheckVersion);
    }

    public void OnRecommendButton()
    {
        recommendWindow.SetActive(false);
        loadingIcon.SetActive(true);
        // Starts the main download with assetPaths null, so newFiles and their listed sizes are
        // used.
        StartCoroutine(DownloadAsset());
    }

    void CheckDatabase()
    {
        // Stops a previous UpdateDatabase run before starting a new one.
        if (coUpdateDatabase != null)
        {
            StopCoroutine(coUpdateDatabase);
            coUpdateDatabase = null;
        }
        coUpdateDatabase = UpdateDatabase();
        StartCoroutine(coUpdateDatabase);
    }

    private static bool IsInsideDirectory(string baseDir, string path)
    {
        try
        {
            // Compares full paths by ordinal prefix. The trailing separator keeps "/data/export"
            // from matching "/data/exports/x", and any path error returns false.
            string root = Path.GetFullPath(baseDir).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private long GetDeviceMemorySize()    //ストレージ空き容量
    {
        return (long)CheckDriveSpace.getAvailableSpaceInBytes(Application.persistentDataPath);
    }

    void Update()
    {
        // For example, 10 files gives "0/11"; the last stage is the database update.
        stageLabel.text = downloadCount + "/" + (updateFileCount + 1);
        // Shows two decimals: 0.12345 becomes 1234, then 12.34%.
        progressLabel.text = " " + (int)(DownloadProgress * 10000) / 100f + "%";
        progressBar.value = DownloadProgress;
    }
}
