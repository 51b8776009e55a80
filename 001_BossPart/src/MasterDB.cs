/*
 * Manages the persistent SQLite master database for the scene, wrapped in an SQLiteAsync that
 * opens and closes with callbacks. Other code reaches it through the static Instance, opens it
 * before queries, and gets the wrapper back through the callback or the Db property. The file path
 * is fixed in Awake, so every open, sync or async, targets the same file under persistentDataPath.
 * Closing also happens automatically on destroy and on application quit.
 */
using UnityEngine;

/// <summary>
/// DBを管理するコンポーネント.
/// </summary>
public class MasterDB : MonoBehaviour
{
    private static MasterDB instance;
    public static MasterDB Instance
    {
        get
        {
            // Lazy lookup: the first access searches the scene, and later accesses reuse the
            // cached component; when none exists it logs and returns null.
            if (instance == null)
            {
                instance = FindObjectOfType<MasterDB>();
            }
            if (instance == null)
            {
                DebugUtils.Log("*** could not find MasterDB!!");
            }
            return instance;
        }
    }

    /// <summary>
    /// Created with the component and shared by every Open and Close call, so IsOpen reflects the
    /// one connection this object owns.
    /// </summary>
    private SQLiteAsync db = new SQLiteAsync();
    public SQLiteAsync Db
    {
        get
        {
            return db;
        }
    }

    private string path;

    void Awake()
    {
        // Same path that MasterDBDownloader.OverwriteDbFile writes the downloaded file to, which
        // is why the downloader closes this database before overwriting it.
        path = Application.persistentDataPath + "/" + AssetBundleDef.DB_FIlE_NAME;
    }

    /// <summary>
    /// DBを開く
    /// </summary>
    public void Open(System.Action<bool, object> callback, object st = null)
    {

        DebugUtils.Log("MasterDB:Open");
        // Opening only when closed keeps a second Open from reopening a live connection; in that
        // case the callback fires at once with true.
        if (!db.IsOpen)
        {
            DebugUtils.Log("path = " + path);

            db.Open(path, (succeed, state) =>
                {
                    if (succeed)
                    {
                        DebugUtils.Log("MasterDB:OpenSuccess");
                    }
                    else
                    {
                        DebugUtils.Log("MasterDB:OpenFailed");
                    }
                    if (callback != null)
                    {
                        // Passes the SQLiteAsync wrapper rather than the state object, so callers
                        // receive the database handle as the object argument.
                        callback(succeed, db);
                    }
                }
            , st);
        }
        else
        {
            if (callback != null)
            {
                callback(true, db);
            }
        }
    }

    /// <summary>
    /// Synchronous variant that returns the SQLiteDB handed back by the wrapper, without the IsOpen
    /// check of the callback overload.
    /// </summary>
    public SQLiteDB Open()
    {
        DebugUtils.Log("SQLiteDB Open path = " + path);
        SQLiteDB db_sync = db.Open(path);
        return db_sync;
    }

    /// <summary>
    /// DBを閉じる
    /// </summary>
    public void Close(System.Action<object> callback = null, object st = null)
    {
        // When already closed, the callback still runs at once with the caller's state, so callers
        // can chain work after Close either way.
        if (!db.IsOpen)
        {
            DebugUtils.Log("already_closed.");
            if (callback != null)
            {
                callback(st);
            }
            return;
        }
        db.Close((state) =>
            {
                DebugUtils.Log("MasterDB:CloseSuccess");
                if (callback != null)
                {
                    callback(state);
                }
            }
        , st);

    }

    /// <summary>
    /// デストロイ
    /// </summary>
    void OnDestroy()
    {
        Close(null, null);
    }

    /// <summary>
    /// アプリキルか終了したら、破棄処理する.
    /// </summary>
    void OnApplicationQuit()
    {
        Close(null, null);
    }

}
