/*
 * Keeps downloaded images for one named group as PNG files in a folder under
 * Application.temporaryCachePath, passing them through CacheTextureManager's EncryptRJ256 and
 * DecryptRJ256, and indexes them in cacheList by converted file name. CreateCacheGroup returns the
 * group already registered under a name or builds a new component. It sets that component's
 * limits, then StartUp creates the folder and builds the index. LoadTexture answers from the
 * cache, or downloads with WWW in a coroutine, saves the result and reads it back from disk. Each
 * index rebuild deletes files written a day or more ago, then the oldest files past the count
 * limit, then past the size limit.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャッシュ画像グループ
/// </summary>
public class CacheTextureGroup : MonoBehaviour
{
    #region 内部クラス

    /// <summary>
    /// One cached file: fileInfo comes from the folder listing, and texture is filled only when the
    /// file is first decoded.
    /// </summary>
    class CacheInfo
    {
        public string baseName;
        public FileInfo fileInfo;
        public Texture2D texture;
    }

    #endregion 内部クラス

    #region メンバ変数

    private DirectoryInfo cacheDirectoryInfo;

    private int maxFileSize;
    private int maxFileCount;
    private int downloadCount;

    /// <summary>
    /// Keyed by file name, which equals NameConvert of the caller's key because files are written
    /// under that name. UpdateFileList clears and refills it, so textures decoded before a rebuild
    /// are dropped and decoded again on the next load.
    /// </summary>
    private Dictionary<string, CacheInfo> cacheList = new Dictionary<string, CacheInfo>();
    private string groupName = string.Empty;

    #endregion メンバ変数

    #region プロパティ

    /// <summary>
    /// 画像キャッシュディレクトリのパス
    /// </summary>
    public string CacheDirectoryPath
    {
        get
        {
            return Application.temporaryCachePath + "/CacheTextures/" + CacheTextureManager.NameConvert(groupName) + "/";
        }
    }

    /// <summary>
    /// 最大容量[byte]
    /// </summary>
    public int MaxFileSize
    {
        get
        {
            return maxFileSize;
        }
    }

    /// <summary>
    /// 最大キャッシュ数
    /// </summary>
    public int MaxFileCount
    {
        get
        {
            return maxFileCount;
        }
    }

    /// <summary>
    /// ダウンロード数
    /// </summary>
    public int DownloadCount
    {
        get
        {
            return downloadCount;
        }
    }

    /// <summary>
    /// キャッシュの数
    /// </summary>
    public int Count
    {
        get
        {
            return cacheList.Count;
        }
    }

    #endregion プロパティ

    #region メソッド

    /// <summary>
    /// キャッシュグループ作成
    /// </summary>
    /// <param name="groupName">グループ名</param>
    /// <param name="maxFileSize">最大容量[byte]</param>
    /// <param name="maxFileCount">最大キャッシュ数</param>
    public static CacheTextureGroup CreateCacheGroup(string groupName, int maxFileSize, int maxFileCount)
    {
        // An existing group is returned as is, and the size and count given here are not applied
        // to it.
        if (CacheTextureManager.ExistsGroup(groupName))
        {
            return CacheTextureManager.GetGroup(groupName);
        }

        CacheTextureGroup textureGroup = new GameObject(groupName).AddComponent<CacheTextureGroup>();
        textureGroup.gameObject.transform.SetParent(CacheTextureManager.Instance.transform);
        textureGroup.groupName = groupName;
        // Limits must be set before StartUp, since its pruning runs against them: with
        // maxFileCount still 0, every cached file would be deleted.
        textureGroup.SetCapacity(maxFileSize, maxFileCount);

        textureGroup.StartUp();

        CacheTextureManager.AddGroup(groupName, textureGroup);

        return textureGroup;
    }

    /// <summary>
    /// キャッシュ容量を設定
    /// </summary>
    /// <param name="maxFileSize">最大容量[byte]</param>
    /// <param name="maxFileCount">最大キャッシュ数</param>
    public void SetCapacity(int maxFileSize, int maxFileCount)
    {
        this.maxFileSize = maxFileSize;
        this.maxFileCount = maxFileCount;
    }

    void StartUp()
    {
        if (!Directory.Exists(CacheDirectoryPath))
        {
            Directory.CreateDirectory(CacheDirectoryPath);
        }

        cacheDirectoryInfo = new DirectoryInfo(CacheDirectoryPath);

        UpdateFileList();
    }

    /// <summary>
    /// キャッシュ情報を全て取得
    /// </summary>
    public void GetAllCacheInfo(Action<string, Texture2D> callback)
    {
        foreach (var data in cacheList)
        {
            callback(data.Key, data.Value.texture);
        }
    }

    /// <summary>
    /// テクスチャをロードするコルーチン
    /// </summary>
    IEnumerator LoadTextureCoroutine(string key, string url, Action<Texture2D> onFinish)
    {
        // downloadCount counts requests in flight. It drops once the response arrives, whether or
        // not the request failed.
        downloadCount++;
        using (WWW www = new WWW(url))
        {
            yield return www;
           
            downloadCount--;
            // On any WWW error the caller gets null and nothing is written.
            if (string.IsNullOrEmpty(www.error) == false)
            {
                Debug.LogError("Image download error. " + www.url);

                if (onFinish != null)
                {
                    onFinish(null);
                }
                yield break;
            }

            Texture2D texture = www.texture;
            SaveTextureToCache(key, texture);
            if (onFinish != null)
            {
                onFinish(LoadTextureFromCache(key));
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// ファイル一覧を更新
    /// </summary>
    void UpdateFileList()
    {
        cacheList.Clear();

        FileInfo[] cacheFileInfos = cacheDirectoryInfo.GetFiles();

        for (int i = 0; i < cacheFileInfos.Length; i++)
        {
            DateTime date = cacheFileInfos[i].LastWriteTime;

            // Age is measured from the last write: a file written at 10:00 yesterday is deleted
            // from 10:00 today onward.
            if (date.AddDays(1.0d) <= DateTime.Now)
            {
                File.Delete(cacheFileInfos[i].FullName);
                continue;
            }

            CacheInfo cacheInfo = new CacheInfo();
            cacheInfo.fileInfo = cacheFileInfos[i];
            cacheList.Add(cacheFileInfos[i].Name, cacheInfo);
        }

        // Count limit: with maxFileCount 3 and five files left, the two oldest are deleted.
        while (cacheList.Count > maxFileCount)
        {
            FileInfo info = GetOldCacheFile();

            File.Delete(CacheDirectoryPath + info.Name);
            cacheList.Remove(info.Name);
        }

        // Size limit, oldest first, but one file always stays: with maxFileSize 1000 and files of
        // 600 and 500 bytes, the older one goes, while a lone 2000-byte file would be kept.
        while (cacheList.Count > 1)
        {
            if (GetCacheSize() <= maxFileSize)
            {
                break;
            }

            FileInfo info = GetOldCacheFile();

            File.Delete(CacheDirectoryPath + info.Name);
            cacheList.Remove(info.Name);
        }
    }

    /// <summary>
    /// １番古いキャッシュファイルを取得
    /// </summary>
    FileInfo GetOldCacheFile()
    {
        // Linear scan for the smallest LastWriteTime. On equal times it keeps the first one found,
        // and it returns null on an empty list, which callers avoid by calling only while entries
        // remain.
        FileInfo fileInfo = null;
        DateTime time = DateTime.Now;

        foreach (var data in cacheList)
        {
            if (fileInfo == null || time > data.Value.fileInfo.LastWriteTime)
            {
                fileInfo = data.Value.fileInfo;
                time = data.Value.fileInfo.LastWriteTime;
            }
        }

        return fileInfo;
    }

    /// <summary>
    /// キャッシュされているファイルの容量
    /// </summary>
    /// <returns>ファイルの合計容量[byte]</returns>
    public long GetCacheSize()
    {
        long size = 0L;
        foreach (var pair in cacheList)
        {
            size += pair.Value.fileInfo.Length;
        }

        return size;
    }

    /// <summary>
    /// まとめられたキャッシュ画像全部削除
    /// </summary>
    public void CacheClear()
    {
        // Deletes every file in the folder, including files not in cacheList. The index is rebuilt
        // only while the application is playing.
        DirectoryInfo directoryInfo = new DirectoryInfo(CacheDirectoryPath);
        FileInfo[] cacheFileInfos = directoryInfo.GetFiles();

        for (int i = 0; i < cacheFileInfos.Length; i++)
        {
            File.Delete(cacheFileInfos[i].FullName);
        }
        if (Application.isPlaying)
        {
            UpdateFileList();
        }
    }

    /// <summary>
    /// キャッシュテクスチャを破棄
    /// </summary>
    public void Unload()
    {
        foreach (var pair in cacheList)
        {
            // Entries stay, so a later LoadTextureFromCache decodes the file again. Dropping the
            // references lets UnloadUnusedAssets free textures that nothing else holds.
            pair.Value.texture = null;
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 指定されたキーのキャッシュが存在するか
    /// </summary>
    /// <param name="key">キー</param>
    public bool ExistsCache(string key)
    {
        return GetCacheInfo(key) != null;
    }

    /// <summary>
    /// 指定のキーのキャッシュ情報を取得
    /// </summary>
    /// <param name="key">キー</param>
    CacheInfo GetCacheInfo(string key)
    {
        key = CacheTextureManager.NameConvert(key);

        if (!cacheList.ContainsKey(key))
        {
            return null;
        }

        return cacheList[key];
    }

    /// <summary>
    /// 指定したキーのキャッシュを読み込む
    /// </summary>
    /// <param name="key">キー</param>
    public Texture2D LoadTextureFromCache(string key)
    {
        if (!ExistsCache(key))
        {
            return null;
        }

        CacheInfo cacheInfo = GetCacheInfo(key);
        if (cacheInfo.texture != null)
        {
            return cacheInfo.texture;
        }

        key = CacheTextureManager.NameConvert(key);

        byte[] bytes = System.IO.File.ReadAllBytes(CacheDirectoryPath + key);
        bytes = CacheTextureManager.DecryptRJ256(bytes);

        // ファイルが存在するのであれば、読込
        cacheInfo.texture = new Texture2D(1, 1, TextureFormat.ARGB32, false, true);
        cacheInfo.texture.LoadImage(bytes);

        return cacheInfo.texture;
    }

    /// <summary>
    /// 取得したテクスチャをキャッシュとして保存する
    /// </summary>
    public void SaveTextureToCache(string key, Texture2D texture)
    {
        key = CacheTextureManager.NameConvert(key);

        byte[] data = texture.EncodeToPNG();
        data = CacheTextureManager.EncryptRJ256(data);

        System.IO.File.WriteAllBytes(CacheDirectoryPath + key, data);
        // The rebuild may prune older files. The new file is the newest, so it survives unless
        // maxFileCount is 0, in which case the later read returns null.
        UpdateFileList();
    }

    /// <summary>
    /// テクスチャを要求
    /// </summary>
    /// <param name="onFinish">要求終了時に呼ばれるコールバック</param>
    public void LoadTexture(string key, string url, Action<Texture2D> onFinish)
    {
        // A cache hit calls onFinish at once, before LoadTexture returns. A miss calls it later
        // from the coroutine.
        if (ExistsCache(key))
        {
            if (onFinish != null)
            {
                onFinish(LoadTextureFromCache(key));
            }
            return;
        }

        StartCoroutine(LoadTextureCoroutine(key, url, onFinish));
    }
    /// <summary>
    /// Same lookup as LoadTexture, but it can be yielded on, so the caller waits until the download
    /// and save have finished.
    /// </summary>
    public IEnumerator LoadTextureCor(string key, string url, Action<Texture2D> callback)
    {
        if (ExistsCache(key))
        {
            if (callback != null)
            {
                callback(LoadTextureFromCache(key));
            }

            yield return null;
        }
        else
        {
            // WWW はコルーチンでしか動かせないのでコルーチンを呼ぶ
            yield return StartCoroutine(LoadTextureCoroutine(key, url, callback));
        }
    }
    /// <summary>
    /// ダウンロード中のものを止める
    /// </summary>
    public void StopAllDownload()
    {
        // Stops every coroutine on this component, so callbacks of stopped downloads are never
        // called.
        StopAllCoroutines();
    }

    #endregion メソッド
}
