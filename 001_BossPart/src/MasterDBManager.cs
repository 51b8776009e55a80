/*
 * Keeps the local master database current. It asks the downloader whether a new DB file exists,
 * can show a progress window during the download, then synchronises master data and waits frame by
 * frame until the updater and the manager both report completion. Every error path goes through
 * SettingRetry, which closes any open window and restarts UpdateMasterDb with a forced check and
 * SYNC.ALWAYS. The popup handler field is the shared state: it is non-null only from OpenProgress
 * until CloseProgress finishes, and callers test it to decide whether to close the window before
 * continuing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターDBのバージョンをチェックして、DB更新を行うクラス
/// </summary>
public class MasterDBManager : BaseSingleton<MasterDBManager>
{
	/// <summary>
	/// プログレスバー表示ウィンドウのアセットパス
	/// </summary>
	const string PopUpPath = "Prefabs/System/DataDownloadWindow";

	/// <summary>
	/// ウィンドウを開く際のアニメーション
	/// </summary>
	const string OpenAnim = "DataDownloadWindow_Open";

	/// <summary>
	/// ウィンドウを閉じる際のアニメーション
	/// </summary>
	const string CloseAnim = "DataDownloadWindow_Close";

	/// <summary>
	/// ダウンローダ
	/// </summary>
	[SerializeField]
	MasterDBDownloader masterDBDownloader;

	/// <summary>
	/// ダウンロード実施条件
	/// </summary>
	public enum SYNC : int
	{
		/// <summary>常に実施する
		/// </summary>
		ALWAYS,

		/// <summary>条件付で実施する
		/// </summary>
		CONDITIONAL,

		/// <summary>実施しない
		/// </summary>
		NONE
	}

	/// <summary>
	/// 進捗透過を時間に合わせて0～1にするために使用する合計レート
	/// </summary>
	float totalRate = 0;

	/// <summary>
	/// 現在の進捗
	/// </summary>
	public float Progress
	{
		get
		{
			// The downloader value is divided by 100 and the sync rate is added; a downloader
			// value of 50 with totalRate 0.3 gives 0.8, which the window receives multiplied by
			// ten as 8.
			var progress = masterDBDownloader.Progress / 100f;
			return progress + totalRate;
		}
	}

	/// <summary>
	/// マスターデータ管理インスタンス
	/// </summary>
	MasterDataManager m_pMasterDataManager;

	/// <summary>
	/// マスターデータ更新インスタンス
	/// </summary>
	MasterDataUpdater m_pMasterDataUpdater;

	/// <summary>
	/// 通信進捗ウィンドウ
	/// </summary>
	MasterDataPopUpHandler m_pPopUpHandler;

	List<string> excluded_scene_names = new List<string>() { "Initialize", "Fox", "Movie", "MultiplatformManage", "Top", "Download" };

	protected override void Awake()
	{
		base.Awake();
		// These are cached after base.Awake so that every later callback uses the same manager and
		// updater instances.
		m_pMasterDataManager = MasterDataManager.Instance;
		m_pMasterDataUpdater = MasterDataUpdater.Instance;
	}

	/// <summary>
	/// マスターデータのアップデートを行います
	/// </summary>
	public void UpdateMasterDb(Action onComplete, bool isDispProgress = true, bool isForceUpdate = false, SYNC sync = SYNC.CONDITIONAL)
	{
		// A non-empty url leads to a file download; an empty one leads to validating the current
		// data and then an optional sync chosen by the sync argument.
		masterDBDownloader.CheckUpdateMasterDb((execute_flg, url) =>
		{
			if (!string.IsNullOrEmpty(url))
			{
				if (isDispProgress)
				{
					OpenProgress();
				}

				masterDBDownloader.StartDownloadDbFile((success) =>
				{
					if (success)
					{
						// After a good download, CreateRequestData and a full sync both have to
						// finish with no message before the file is applied.
						m_pMasterDataManager.UpdateMasterData(true);

						m_pMasterDataUpdater.CreateRequestData((updated, mes) =>
						{
							if(!string.IsNullOrEmpty(mes))
							{
								SettingRetry(mes, onComplete, isDispProgress, true, SYNC.ALWAYS);
							}
							else
							{
								SyncMasterData((updated2, mes2) =>
								{
									if (!string.IsNullOrEmpty(mes2))
									{
										SettingRetry(mes2, onComplete, isDispProgress, true, SYNC.ALWAYS);
									}
									else
									{
										// Apply, the check and the bare request rebuild run only
										// after the sync reported no message, so a failed sync
										// retries without applying the downloaded file.
										masterDBDownloader.Apply();
										m_pMasterDataManager.CheckMasterData(true);

										m_pMasterDataUpdater.CreateRequestData(null);

										if (onComplete != null)
										{
											onComplete();
										}
									}
								});
							}
						});
					}
					else
					{
						// 中断時間が長すぎた場合強制DL
						if (m_pPopUpHandler != null)
						{
							// The window is closed before restarting because OpenProgress would
							// otherwise create a second window and overwrite the only reference to
							// the first.
							CloseProgress(() => UpdateMasterDb(onComplete, isDispProgress, true, SYNC.ALWAYS));
						}
						else
						{
							UpdateMasterDb(onComplete, isDispProgress, true, SYNC.ALWAYS);
						}
					}
				}, url);
			}
			else
			{
				// リリース時、マスターDBのアップデートがある時はビルドによる更新は行われません
				if (!m_pMasterDataManager.CheckMasterData(false))
				{
					// DBデータに異常が検出された場合強制DL
					SettingRetry("schema error", onComplete, isDispProgress, true, SYNC.ALWAYS);
					// Returning here skips the sync and onComplete, so completion comes only from
					// the restarted update.
					return;
				}

				bool isExecuteUpdate = false;
				// For example, CONDITIONAL with execute_flg false skips the sync and calls
				// onComplete at once, while ALWAYS syncs whatever the downloader reported.
				switch(sync)
				{
					case SYNC.ALWAYS: isExecuteUpdate = true; break;
					case SYNC.CONDITIONAL: isExecuteUpdate = execute_flg; break;
					case SYNC.NONE: isExecuteUpdate = false; break;
					default: isExecuteUpdate = false; break;
				}

				if (isExecuteUpdate)
				{
					SyncMasterData((updated, mes) =>
					{
						if (!string.IsNullOrEmpty(mes))
						{
							SettingRetry(mes, onComplete, isDispProgress, true, SYNC.ALWAYS);
						}
						else
						{
							// CheckingLoadComplete passes true for updated in both of its
							// branches, so on this path the request data is always rebuilt.
							if (updated)
							{
								m_pMasterDataUpdater.CreateRequestData(null);
							}

							if (onComplete != null)
							{
								onComplete();
							}
						}
					});
				}
				else
				{
					if (onComplete != null)
					{
						onComplete();
					}
				}
			}
		}, isForceUpdate);
	}

	void SettingRetry(string error_mes, Action onComplete, bool isDispProgress, bool isForceUpdate, SYNC sync)
	{
		if (m_pPopUpHandler != null)
		{
			// The retry prompt appears only after the window has finished closing, and the restart
			// ignores the success flag, so every retry leads back into UpdateMasterDb with the
			// given flags.
			CloseProgress(()=> {
				masterDBDownloader.SettingRetry(error_mes, (success)=> {
					UpdateMasterDb(onComplete, isDispProgress, isForceUpdate, sync);
				});
			});
		}
		else
		{
			masterDBDownloader.SettingRetry(error_mes, (success)=> {
				UpdateMasterDb(onComplete, isDispProgress, isForceUpdate, sync);
			});
		}
	}


	/// <summary>
	/// 進捗表示ウィンドウを表示します
	/// </summary>
	void OpenProgress()
	{
		Debug.Log("OpenProgress called..");
		var pPrefab = ResourceLoader.Load<GameObject>(PopUpPath);
		var pObj = GameObject.Instantiate(pPrefab) as GameObject;
		m_pPopUpHandler = pObj.GetComponent<MasterDataPopUpHandler>();

		// The window goes under the UI root's Frame child when one exists, otherwise under the
		// root itself, and its local transform is reset so it sits at the parent's origin with no
		// rotation and unit scale.
		var pTarget = GameObject.Find(UIManager.UIROOT_PATH).transform;
		var pFrame = pTarget.FindChild("Frame");
		if (pFrame != null)
		{
			pObj.transform.parent = pFrame;
		}
		else
		{
			pObj.transform.parent = pTarget;
		}
		pObj.transform.localPosition = Vector3.zero;
		pObj.transform.localEulerAngles = Vector3.zero;
		pObj.transform.localScale = Vector3.one;

		m_pPopUpHandler.Open();
		m_pPopUpHandler.SetTitle(SystemStrings.Download_Other);
		m_pPopUpHandler.SetMessage(string.Empty);

		StartCoroutine(UpdateProgress());
	}

	/// <summary>
	/// 進捗を更新します
	/// </summary>
	IEnumerator UpdateProgress()
	{
		// This runs once per frame and ends on its own once the handler reports that it is closed.
		while (m_pPopUpHandler.IsOpen)
		{
			m_pPopUpHandler.SetProgress(Progress * 10);

			yield return null;
		}
	}

	/// <summary>
	/// 進捗表示ウィンドウを閉じます
	/// </summary>
	void CloseProgress(Action onComplete = null)
	{
		Debug.Log("CloseProgress called..");
		m_pPopUpHandler.Close(() =>
		{
			// The reference is cleared only inside the close callback, so the field stays non-null
			// while the close animation plays.
			Destroy(m_pPopUpHandler.gameObject);
			m_pPopUpHandler = null;

			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// マスタデータの同期開始
	/// </summary>
	/// <param name="onComplete"></param>
	void SyncMasterData(Action<bool,string> onComplete)
	{
		// マスターデータの同期処理開始
		m_pMasterDataUpdater.UpdateStart ();
		// The watcher started next polls the updater's and the manager's completion flags, and its
		// callback always receives true and a null message.
		m_pMasterDataManager.UpdateMasterData(false);

		StartCoroutine(CheckingLoadComplete(onComplete));
	}

	void UpdateTotalRate()
	{
		// 解凍処理の進捗状況に合わせてレートの最大値を調整
		float updateRate = 0.9f * m_pMasterDataUpdater.LoadUpdateLate();
		// Unpacking counts for 90% and loading for 10%; rates of 0.5 and 1 give 0.45 + 0.1 = 0.55
		// as totalRate.
		float loadRate = 0.1f * m_pMasterDataManager.LoadRate();

		// 足した分がトータルレートになります
		float rate = updateRate + loadRate;
		totalRate = rate;
	}

	/// <summary>
	/// データ解凍が完了するまでの監視を行います
	/// </summary>
	/// <returns>The loading.</returns>
	IEnumerator CheckingLoadComplete(Action<bool,string> onComplete)
	{
		while (m_pMasterDataUpdater.IsUpdateFinish == false || m_pMasterDataManager.LoadComplete == false)
		{
			UpdateTotalRate();
			yield return null;
		}

		// マスターのロードが完了した後プログレスバーを表示します
		if (m_pPopUpHandler != null)
		{
			// When the updater reports no fetched data, the rate is worked out once more so the
			// bar shows its final value before the window closes.
			if (m_pMasterDataUpdater.IsExistGetMasterData == false)
			{
				UpdateTotalRate();
				m_pPopUpHandler.SetProgress(Progress * 10);
			}

			CloseProgress(() =>
			{
				if (onComplete != null)
				{
					onComplete(true, null);
				}
			});
		}
		else
		{
			if (onComplete != null)
			{
				onComplete(true, null);
			}
		}
	}

	/// <summary>
	/// マスター管理クラスの参照を取得が必要なケースに使用（テスト用等）
	/// </summary>
	public MasterDBDownloader GetMasterDBDownloaderInstance()
	{
		return masterDBDownloader;
	}
}
