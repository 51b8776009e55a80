/*
 * Caches character images downloaded from the image host, keyed by character id, and makes sure
 * each id is fetched only once at a time. StartDownloadCharaImage is the single entry point: it
 * reports success at once when a texture is already cached, waits on a running download when the
 * id is in currentDownloadList, and otherwise starts the download coroutine. That coroutine puts
 * an entry in gachaCharaDic before the request and marks the id busy until it finishes. Awake must
 * run first because it creates both collections. Clear and OnDestroy destroy the cached textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaCharaManager : MonoBehaviour
{
    public Dictionary<int, GachaCharaObject> gachaCharaDic;
    public List<int> currentDownloadList;
    public System.Action loadedCallback;
    /// <summary>
    /// Set in Awake and reset to null in OnDestroy, so it is null before the component wakes and
    /// after it is destroyed.
    /// </summary>
    public static GachaCharaManager Instance;

    public class GachaCharaObject
    {
        public enum DownloadState
        {
            NONE,
            DOWNLOADING,
            DOWNLOADED
        }
        public DownloadState State;
        public Texture2D CharaTexture;

        public void Destroy()
        {
            UnityEngine.Object.Destroy(CharaTexture);
            CharaTexture = null;
        }
    }

    void Awake()
    {
        Instance = this;
        gachaCharaDic = new Dictionary<int, GachaCharaObject>();
        currentDownloadList = new List<int>();
    }

    public bool CheckExistChara(int charaId)
    {
        if (gachaCharaDic.ContainsKey(charaId))
        {
            // An entry can exist with a null texture while its download runs or after it failed,
            // so only a stored texture counts as present.
            if (gachaCharaDic[charaId].CharaTexture != null)
                return true;
            return false;
        }
        return false;
    }

    public Texture2D GetCharaImage(int charaId)
    {
        if (CheckExistChara(charaId))
            return gachaCharaDic[charaId].CharaTexture;
        else
            return null;
    }

    public void StartDownloadCharaImage(int charaId, Action<bool> complete)
    {
        Debug.Log("StartDownload charaId:" + charaId);
        // The cache check comes before the in-progress check, so a finished download answers at
        // once without starting a coroutine.
        if (CheckExistChara(charaId))
        {
            complete(true);
            return;
        }

        if (currentDownloadList.Contains(charaId))
        {
            // The waiter polls once per frame and never starts a second request for the same id.
            StartCoroutine(WaitCurrentDownload(charaId, complete));
            return;
        }
        StartCoroutine(DownloadCharaImage(charaId, complete));
    }

    public void Clear()
    {
        foreach (var obj in gachaCharaDic.Values)
        {
            obj.Destroy();
        }
        gachaCharaDic.Clear();
        currentDownloadList.Clear();
        // Collecting, waiting for finalizers and collecting again runs before UnloadUnusedAssets,
        // so objects freed by finalizers are already gone when the unused assets are released.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Reports whether the texture is present once the id leaves the download list.
    /// </summary>
    IEnumerator WaitCurrentDownload(int charaId, System.Action<bool> complete)
    {
        while (currentDownloadList.Contains(charaId))
        {
            yield return null;
        }
        complete(CheckExistChara(charaId));
    }

    IEnumerator DownloadCharaImage(int charaId, System.Action<bool> complete)
    {
        currentDownloadList.Add(charaId);
        gachaCharaDic[charaId] = null;
        gachaCharaDic[charaId] = new GachaCharaObject();
        GachaCharaObject charaObj = gachaCharaDic[charaId];

        charaObj.State = GachaCharaObject.DownloadState.DOWNLOADING;

        // For charaId 12 this builds ImageHostURL + "/character/fullsize/12.png".
        string url = EnvironmentConfig.ImageHostURL + "/character/fullsize/" + charaId + ".png";
        using (var www = new WWW(url))
        {
            yield return www;
            if(string.IsNullOrEmpty(www.error))
            {
                charaObj.State = GachaCharaObject.DownloadState.DOWNLOADED;
                charaObj.CharaTexture = www.texture;
                complete(true);
            }
            else
            {
                // On error the entry keeps a null texture, so a later StartDownloadCharaImage call
                // for this id sends the request again.
                complete(false);
            }
            // The id is removed after complete runs, so waiting coroutines see it gone on the next
            // frame and read the stored texture through CheckExistChara.
            currentDownloadList.Remove(charaId);
        }
    }

    /// <summary>
    /// オブジェクトが削除される時の処理
    /// </summary>
    void OnDestroy()
    {
        DebugUtils.Log("GachaCharaManager OnDestroy called..");

        foreach (var obj in gachaCharaDic.Values)
        {
            obj.Destroy();
        }
        gachaCharaDic.Clear();
        gachaCharaDic = null;
        currentDownloadList.Clear();
        currentDownloadList = null;
        GachaCharaManager.Instance = null;
    }
}
