/*
 * Moves the fleet-battle field into its first playable step, polling from Update until the
 * prerequisites are ready. SetFieldInit, NextDemo and LoadingInitTruce each set a pending flag and
 * enable the component. Update then calls the pending one again every frame, in that priority
 * order, and disables itself when nothing is pending. The stored trueStep carries a truce step
 * from LoadingInitTruce into a SetFieldInit that is still waiting, so the field lands in the truce
 * flow instead of the demo.
 */
using UnityEngine;

public class GvGInitializer : MonoBehaviour
{
    GvGUIManager uiManager;
    GvG.GvGPerformanceManager performanceManager;

    /// <summary>
    /// Stays true until the first completed SetFieldInit, so the board and log fetches are sent
    /// once per component instance, not on each re-initialisation.
    /// </summary>
    bool isFirstEmit = true;
    bool isInitStart = false;
    bool isNextDemo = false;
    bool isTruceLogin = false;
    /// <summary>
    /// Step to land in after initialisation; INIT means the normal battle path. It is reset to INIT
    /// after a truce landing, so a later SetFieldInit does not repeat the truce.
    /// </summary>
    GvGManager.STEP trueStep = GvGManager.STEP.INIT;

    void Awake()
    {
        // Starts disabled so Update does no polling until one of the public entry points enables
        // it.
        this.enabled = false;
        this.trueStep = GvGManager.STEP.INIT;
    }

    void Update()
    {
        // When several flags are set, a pending initialisation is finished before a demo or truce
        // request is looked at.
        if (this.isInitStart)
        {
            SetFieldInit(this.uiManager, this.trueStep);
        }
        else if (this.isNextDemo)
        {
            this.NextDemo(this.performanceManager);
        }
        else if (this.isTruceLogin)
        {
            this.LoadingInitTruce(this.uiManager);
        }
        else
        {
            this.enabled = false;
        }
    }

    public void Reset()
    {
        // Only stops polling; the pending flags and trueStep are kept, so enabling the component
        // again resumes whatever was waiting.
        this.enabled = false;
    }

    public void SetFieldInit(GvGUIManager in_uiManager, GvGManager.STEP step)
    {
        // An INIT argument keeps the stored step, which is how Update's retries and an earlier
        // LoadingInitTruce keep a truce step; any other value overrides it.
        if (step != GvGManager.STEP.INIT)
        {
            this.trueStep = step;
        }

        this.uiManager = in_uiManager;
        this.isInitStart = true;
        this.enabled = true;

        // Until the ship manager reports finished, return with isInitStart still set; Update calls
        // back each frame with the same UI manager and step.
        if (GvGManager.instance.guildShipManager.IsFinish() == false)
            return;

        //ロード画面非表示
        this.uiManager.nowLoadingWindowPanel.StopAnimating();

        //ShipManager初期化
        GvGManager.instance.guildShipManager.setDefData(GvGManager.instance.fieldStatus);

        if (this.isFirstEmit == true)
        {
            // ソケットイベント発火
            GvGManager.instance.EmitBBSGet(0, 0);
            GvGManager.instance.EmitLogGet(0, 0);

            // 次回来ないようにfalseを入れておく
            this.isFirstEmit = false;
        }

        //カメラマネージャー初期化
        GuildCameraManager.Instance.InitCamera();

        // Each capital object is hidden when present; a null one is skipped.
        if (GvGManager.instance.guildShipManager.my_capital != null)
        {
            GvGManager.instance.guildShipManager.my_capital.SetActive(false);
        }
        if (GvGManager.instance.guildShipManager.rival_capital != null)
        {
            GvGManager.instance.guildShipManager.rival_capital.SetActive(false);
        }

        this.uiManager.CloseAllWindow();
        // Cleared before the step change so Update stops retrying this call.
        this.isInitStart = false;

        if (this.trueStep != GvGManager.STEP.LOADING_INIT_TRUCE
            && this.trueStep != GvGManager.STEP.LOADING_DATA_TRUCE
            && this.trueStep != GvGManager.STEP.WAITING_START_TRUCE
            && this.trueStep != GvGManager.STEP.TRUCE)
        {
            // 戦闘中
            this.uiManager.SetEnableButtonTruceTime(true);
            GvGManager.instance.SetStep(GvGManager.STEP.DEMO, true);

            // The opening camera pan onto the first rival ship runs at most once, tracked by a
            // static flag on GvGManager. It runs only in a total war, on a first login, with at
            // least one rival ship.
            if (!GvGManager.m_bCameraOnce &&
                GvGManager.instance.isTotalWar && GvGManager.instance.ownStatus.firstLogin == 0x01 &&
                GvGManager.instance.guildShipManager.rival_guild_ship.Count > 0)
            {
                GuildCameraManager.Instance.ExtractCamera(GvGManager.instance.guildShipManager.rival_guild_ship[0]);
                GvGManager.m_bCameraOnce = true;
            }
        }
        else
        {
            // 休戦中
            this.uiManager.SetEnableButtonTruceTime(false);
            // Copy the step before resetting trueStep to INIT, so the truce step is used now but
            // not carried into the next initialisation.
            GvGManager.STEP truceStep = this.trueStep;
            this.trueStep = GvGManager.STEP.INIT;
            GvGManager.instance.SetStep(truceStep, true);
        }
    }

    public void LoadingInitTruce(GvGUIManager in_uiManager)
    {
        this.isTruceLogin = true;

        // すでに準備開始処理に入っていたら一時休戦開始処理に移動
        if (this.isInitStart)
        {
            // Initialisation is still waiting, so only TRUCE is recorded; SetFieldInit reads it
            // and takes the truce branch once the ships are ready.
            this.trueStep = GvGManager.STEP.TRUCE;
            this.isTruceLogin = false;

        }
        else
        {
            // Otherwise the field is already initialised, so the truce button is disabled and the
            // step changes at once.
            this.uiManager = in_uiManager;
            this.uiManager.SetEnableButtonTruceTime(false);
            this.isTruceLogin = false;

            GvGManager.instance.SetStep(GvGManager.STEP.TRUCE, true);
        }
    }

    public void NextDemo(GvG.GvGPerformanceManager in_performanceManager)
    {
        // Enabling and flagging first lets Update repeat this call each frame until the
        // performance manager reports finished.
        this.enabled = true;
        this.isNextDemo = true;
        this.performanceManager = in_performanceManager;

        if (this.performanceManager != null && this.performanceManager.IsFinished())
        {
            // When no camera manager instance exists, one is added to this object before the demo
            // is unpaused and the step returns to DEMO.
            if (GuildCameraManager.Instance == null)
            {
                this.gameObject.AddComponent<GuildCameraManager>();
            }
            GuildCameraManager.Instance.normalDemo.Pause = false;

            this.isNextDemo = false;
            this.enabled = false;
            GvGManager.instance.SetStep(GvGManager.STEP.DEMO, true);
        }
    }
}
