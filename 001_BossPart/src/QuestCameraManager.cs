/*
 * Owns the quest battle cameras: Awake registers the singleton and finds the camera rig objects by
 * name, and Start caches the battle, HUD and work singletons, so those must exist by then.
 * SetLookAt places the main camera and picks a point to face, either at once or through a
 * per-frame slerp in Update. ShakeCamera runs iTween shakes on a separate ShakeObject whose
 * position and roll Update copies onto CameraBase, while the pause button and damage board are
 * switched for the shake. The other methods convert between world points and NGUI coordinates
 * centred on the screen.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// カメラマネージャー
/// </summary>
public class QuestCameraManager : MonoBehaviour
{
    /// <summary>
    /// Placements for SetLookAt; values run 0 to 8 and MAX is 9, which SetLookAt has no case for
    /// and rejects through its default assert.
    /// </summary>
    public enum DIRECTION
    {
        FIX = 0,
        FRONT = 1,
        BACK = (FRONT + 1),
        RIGHT = (BACK + 1),
        LEFT = (RIGHT + 1),
        FRONT_UP = (LEFT + 1),
        FRONT_DOWN = (FRONT_UP + 1),
        BACK_UP = (FRONT_DOWN + 1),
        BACK_DOWN = (BACK_UP + 1),

        MAX = (BACK_DOWN + 1)
    }

    // アタッチオブジェクト系
    private GameObject camera_base;         // カメラベース
    /// <summary>
    /// These public objects are overwritten by the name lookups in Awake, so values assigned in the
    /// Inspector do not survive.
    /// </summary>
    public GameObject main_camera;          // Mainカメラ
    public GameObject sub_camera;           // サブカメラ
    public GameObject camera_collider;

    public Vector3 look_at;
    /// <summary>
    /// True while Update keeps turning the main camera toward look_at; SetLookAt sets it from its
    /// is_smooth argument.
    /// </summary>
    private bool is_update_smooth_lookat;
    /// <summary>
    /// Set by ShakeCamera and cleared by OnCompleteShake; Update offsets CameraBase only while it
    /// is true.
    /// </summary>
    public bool is_shake;
    GameObject shake_obj;
    private bool is_trace = false;   //デバッグトレース中はtrue

    //! カメラの視野角
    private const float CAMERA_FOV = 54.0f;

    //! シングルトン実装
    private static QuestCameraManager   instance = null;
    //! シングルトンアクセス用公開プロパティ
    public static QuestCameraManager    Instance
    {
        // Null until this component's Awake has run.
        get { return instance; }
    }

    //! ゲームオブジェクトの取得
    private GameObject  m_pUiRoot = null;

    //! ゲームオブジェクトの取得
    private QuestBattleManager  m_pBattleMng = null;
    private HudManager          m_pHudMng = null;
    private QuestBattleWork     m_pBattleWork = null;
    /// <summary>
    /// Set in Start from Instance, which Awake has already pointed at this component, so it refers
    /// to this object.
    /// </summary>
    private QuestCameraManager  m_pCameraMng = null;

    /// <summary>
    /// Both cameras get the same CAMERA_FOV of 54 degrees in Start.
    /// </summary>
    public Camera cam_main { get; private set; }       // Mainカメラのコンポーネント
    public Camera cam_sub { get; private set; }        // サブカメラのコンポーネント

    //  ルートコンポーネント
    public UIRoot   ui_root { get; private set; }

    //! コンポーネントの初期化
    void Awake()
    {
        // Set first so other components' Start can reach this manager; a second instance would
        // replace the first.
        instance = this;

        camera_base = GameObject.Find("CameraBase");
        main_camera = GameObject.Find("Main Camera");
        sub_camera = GameObject.Find("SubCamera");
        camera_collider = GameObject.Find("CameraCollider");

        shake_obj = GameObject.Find("ShakeObject");

        // The leading slash makes Find look only at root-level objects.
        m_pUiRoot = GameObject.Find("/UI Root (2D)");
    }

    // Use this for initialization
    void Start()
    {
        m_pBattleMng = QuestBattleManager.Instance;
        m_pHudMng = HudManager.Instance;
        m_pBattleWork = BaseSingleton<GameWork>.Instance.quest_battle_work;
        m_pCameraMng = QuestCameraManager.Instance;

        // A new CameraControl is added to the sub camera on every Start of this manager.
        sub_camera.AddComponent<CameraControl>();

        camera_collider.layer = AttackObject.CAMERA_LAYER;

        cam_main = main_camera.GetComponent<Camera>();
        cam_main.fieldOfView = CAMERA_FOV;
        cam_sub = sub_camera.GetComponent<Camera>();
        cam_sub.fieldOfView = CAMERA_FOV;

        // ui_root supplies manualHeight, the NGUI reference height that every coordinate
        // conversion below uses.
        ui_root = m_pUiRoot.GetComponent<UIRoot>();

        // The initial look_at is one unit ahead of the camera, so enabling smoothing before any
        // SetLookAt keeps the current facing.
        look_at = main_camera.transform.position + main_camera.transform.forward;
        is_update_smooth_lookat = false;
    }
    private void OnUpdateShake()
    {
        DebugUtils.Log("update:");
        Vector3 pos = main_camera.transform.position;
        pos += m_pBattleMng.stage_velocity * Time.deltaTime;
        main_camera.transform.position = pos;


    }
    /// <summary>
    /// Reached by name through iTween's oncomplete message and from SetShakeSafety. The pause
    /// button is re-enabled and then disabled again for any tutorial type other than NORMAL, so the
    /// order of those two calls decides the final state.
    /// </summary>
    private void OnCompleteShake()
    {
		DebugUtils.Log("OnCompleteShake:");
        is_shake = false;
        m_pHudMng.damage_board.SetActive(false);
        m_pHudMng.SetPauseEnable(true);   //ポーズボタン復活
        if( m_pBattleWork.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL )
        {
            m_pHudMng.SetPauseEnable(false);  //チュートリアルだったらポーズボタン無し
        }
    }
    /// <summary>
    /// Holds the iTween component found on shake_obj at the latest ShakeCamera call;
    /// PauseShakeCamera does nothing while it is null.
    /// </summary>
    private iTween   camera_shake = null;

    public void PauseShakeCamera(bool pause)
    {
        if( camera_shake != null )
        {
            camera_shake.enabled = !pause;
        }
    }

    //カメラシェイク
    public void ShakeCamera()
    {

        // An iTween already on shake_obj means a shake is running, so the call returns before
        // touching the HUD or starting another shake.
        iTween iTweenComponent = shake_obj.GetComponent<iTween>();
        camera_shake = iTweenComponent;
        //既に動いていたらreturn
        if ( iTweenComponent != null )
        {
            return;
        }
        m_pHudMng.SetPauseEnable(false);  //きず判定の場合ポーズボタン削除
        is_shake = true;
        m_pHudMng.damage_board.SetActive(true);

        // cameraObj is this manager's own GameObject, which receives the OnCompleteShake message;
        // a null result is only logged.
        GameObject cameraObj = m_pCameraMng.gameObject;
        if(cameraObj == null)
        {
            DebugUtils.LogError("null object");
        }

        
        // The safety check fires 1 second after the start, twice the 0.5 second shake length.
        StartCoroutine(SetShakeSafety());
        //カメラシェイク
        Hashtable hash = new Hashtable();
        // Position shake of up to 0.3 units on x and y for 0.5 seconds; only this tween carries
        // the completion callback.
        hash.Add("x", 0.3f);//ブレる範囲
        hash.Add("y", 0.3f);
        hash.Add("z", 0.0f);
        hash.Add("time", 0.5f);//ブレる時間
        hash.Add("oncompletetarget", cameraObj);//カメラのゲームオブジェクト
        hash.Add("oncomplete", "OnCompleteShake");  //OnCompleteShakeを呼び出し
        iTween.ShakePosition(shake_obj, hash);

        // Rotation shake of up to 10 degrees around z over the same 0.5 seconds; Update reads its
        // z angle as the camera roll.
        Vector3 ang = new Vector3(0f, 0f, 10f);
        Hashtable rotation_hash = new Hashtable();
        rotation_hash.Add("amount", ang);//どこまで移動するか
        rotation_hash.Add("time", 0.5f);//ブレる時間
        iTween.ShakeRotation(shake_obj, rotation_hash);


    }

    private IEnumerator SetShakeSafety()
    {
        // WaitForSeconds uses scaled time, so the wait stretches when the time scale drops. If the
        // board is still shown or is_shake is still set, the normal completion has not run and
        // OnCompleteShake is forced; otherwise nothing happens.
        yield return new WaitForSeconds(1.0f);
        if( HudManager.Instance.damage_board.activeSelf || is_shake )
        {
            OnCompleteShake();  //念のため呼んでおく
        }
    }

    private void UpdateLookAt()
    {
        // 存在しない場合は何もしない
        if (main_camera == null)
        {
            return;
        }

        // 回転速度
        float smooth = 6.0f;

        // メインカメラから見た注視点の角度
        Quaternion target_rot = Quaternion.LookRotation(look_at - main_camera.transform.position);

        // 回転補間
        float rate = Time.deltaTime * smooth;
        // rate is the share of the remaining angle closed this frame: at 60 fps it is about 0.0167
        // * 6 = 0.1, so the camera eases in by a tenth of the gap per frame; frames of 1/6 second
        // or longer clamp to 1 and snap straight to the target.
        if (rate > 1.0f)
        {
            rate = 1.0f;
        }
        main_camera.transform.rotation = Quaternion.Slerp(main_camera.transform.rotation, target_rot, rate);
    }

    //! 更新
    void Update()
    {
        if( is_update_smooth_lookat )
        {
            UpdateLookAt();
        }

        // While paused the rig keeps its last shaken offset instead of resetting.
        if (is_shake == true)//揺らす時
        {
            if(!m_pBattleMng.IsPause)
            {
                // ShakeObject's world position becomes CameraBase's local offset, so the offset
                // equals ShakeObject's displacement from the world origin.
                camera_base.transform.localPosition = shake_obj.transform.position;
                // eulerAngles.z is reported in 0 to 360, so a roll of -5 degrees reads as 355, and
                // AngleAxis(355) gives the same rotation. The roll is applied about the main
                // camera's local forward axis, tilting the image around the view direction.
                float shakeAngle = shake_obj.transform.localRotation.eulerAngles.z;
                Vector3 shakeAxis = main_camera.transform.localRotation * Vector3.forward;
                Quaternion rot = Quaternion.AngleAxis(shakeAngle, shakeAxis);
                camera_base.transform.localRotation = rot;
            }
        }
        else//揺らさない時
        {
            // Once is_shake clears, the rig returns to zero offset in that same frame.
            camera_base.transform.localPosition = Vector3.zero;
            camera_base.transform.localRotation = Quaternion.identity;
        }
    }

    public void SetSmoothLookAtEnable(bool enable)
    {
        is_update_smooth_lookat = enable;
    }

    //! カメラの注視点変更可/不可の設定
    private bool is_enable_look_at = true;
    /// <summary>
    /// While disabled, SetLookAt returns at once without moving or turning the camera; a smooth
    /// turn already running continues.
    /// </summary>
    public void SetEnableLookAt(bool enable)
    {
        is_enable_look_at = enable;
    }

    /// <summary>
    /// The look_at parameter shadows the field, and every case except FIX overwrites it, so the
    /// caller's point is used only with FIX.
    /// </summary>
    public void SetLookAt(DIRECTION direction, Vector3 look_at, bool is_smooth = false)
    {
        // 存在しない場合は何もしない
        if ((main_camera == null) || (!is_enable_look_at))
        {
            return;
        }

        // 中心座標を動かしたかったらずらしてください
        Vector3 center_pos = (m_pBattleMng.left_cam_pos + m_pBattleMng.right_cam_pos) * 0.5f;
        // center_pos is the midpoint of the battle manager's left and right camera positions; for
        // example (-4,2,0) and (4,2,0) give (0,2,0).
        switch (direction)
        {
        case DIRECTION.FIX:
            // 自由
            break;

        case DIRECTION.FRONT:
            // 前
            main_camera.transform.localPosition = center_pos;
            // Positions are set as local, but look_at is taken from the resulting world position;
            // each direction places the target 10 units off along its axes.
            look_at = main_camera.transform.position;
            look_at.z += 10.0f;
            break;

        case DIRECTION.BACK:
            // 後ろ
            main_camera.transform.localPosition = center_pos;
            look_at = main_camera.transform.position;
            look_at.z -= 10.0f;
            break;

        // RIGHT sits at left_cam_pos looking toward +x, while LEFT sits at right_cam_pos looking
        // toward -x.
        case DIRECTION.RIGHT:
            // 右
            main_camera.transform.localPosition = m_pBattleMng.left_cam_pos;
            look_at = main_camera.transform.position;
            look_at.x += 10.0f;
            break;

        case DIRECTION.LEFT:
            // 左
            main_camera.transform.localPosition = m_pBattleMng.right_cam_pos;
            look_at = main_camera.transform.position;
            look_at.x -= 10.0f;
            break;

        case DIRECTION.FRONT_UP:
            // 前上
            main_camera.transform.localPosition = center_pos;
            look_at = main_camera.transform.position;
            look_at.y += 10.0f;
            look_at.z += 10.0f;
            break;

        case DIRECTION.FRONT_DOWN:
            // 前下
            main_camera.transform.localPosition = center_pos;
            look_at = main_camera.transform.position;
            look_at.y -= 10.0f;
            look_at.z += 10.0f;
            break;

        case DIRECTION.BACK_UP:
            // 後上
            main_camera.transform.localPosition = center_pos;
            look_at = main_camera.transform.position;
            look_at.y += 10.0f;
            look_at.z -= 10.0f;
            break;

        case DIRECTION.BACK_DOWN:
            // 後下
            main_camera.transform.localPosition = center_pos;
            look_at = main_camera.transform.position;
            look_at.y -= 10.0f;
            look_at.z -= 10.0f;
            break;

        // MAX or a cast value outside the enum only asserts; look_at is still stored and applied
        // after the switch.
        default:
            DebugUtils.Assert(false);
            break;
        }

        this.look_at = look_at;
        if (!is_smooth)
        {
            main_camera.transform.LookAt(look_at);
        }
        // A non-smooth call turns at once and also stops any smooth turn that was running.
        is_update_smooth_lookat = is_smooth;
    }
    /// <summary>
    /// 3D世界におけるスクリーンサイズの取得
    /// </summary>
    /// <returns>2Dでのスクリーンサイズを含めた値</returns>
    public Vector2 GetScreenSize()
    {
        // 基準となるサイズから縦幅を取得する
        float height = ui_root.manualHeight;
        
        // 基準サイズのアスペクト比と実際の画面のアスペクト比の違いから横幅を計算する
        float width = (float)Screen.width / (float)Screen.height * height;

        // 2D世界と3D世界を合わせる為に視点座標と平行な位置までずらす為の移動量を計算する
        Vector2 scale;
        // Both sizes are divided by GetAdjustScreen().y; for a 1920x1080 screen with manualHeight
        // 640, width is 1920 / 1080 * 640 ≈ 1137.8 before that division.
        float coef = NguiSetting.GetAdjustScreen().y;
        scale.x = width / coef;
        scale.y = height / coef;
        return scale;
    }

	/// <summary>
    /// スクリーン座標からワールド座標に変換する関数
    /// メインカメラを基準に処理する
    /// <param name="pos2d">スクリーン座標</param>
    /// <returns>ワールド座標</returns>
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 pos2d)
	{
        // 各数値の取得
	    float screen_width = Screen.width;
        // Inverse of the private WorldToScreenPoint: input is in NGUI units with (0,0) at the
        // screen centre, multiplied by the adjust factor, then turned into pixels. With a
        // 1920x1080 screen, manualHeight 640 and a factor of 1, x = 100 becomes 100 * 1920 /
        // 1137.8 + 960 ≈ 1128.8. z passes through unchanged and serves as the distance in front of
        // the main camera.
        float screen_height = Screen.height;
        float manual_height = ui_root.manualHeight;
        float manual_width = screen_width / screen_height * manual_height;
        float amount = NguiSetting.GetAdjustScreen().y;

        // 移動量分処理する
        pos2d.x *= amount;
        pos2d.y *= amount;

        // 座標の取得
        pos2d.x = (pos2d.x * screen_width / manual_width) + (screen_width / 2);
        pos2d.y = (pos2d.y * screen_height / manual_height) + (screen_height / 2);

        return cam_main.ScreenToWorldPoint(pos2d);
	}

	/// <summary>
    /// ワールド座標からスクリーン座標に変換する関数
    /// メインカメラ、サブカメラのどちらかを検出し処理する
    /// <param name="pos3d">ワールド座標</param>
    /// <returns>スクリーン座標</returns>
    /// </summary>
	public Vector3 WorldToScreenPoint( Vector3 pos3d, bool is_limit = false )
	{
        // The camera that is the only one enabled is used; when both or neither are enabled, the
        // main camera is chosen.
        Camera used_camera = null;
        if (cam_main.enabled == true && cam_sub.enabled == false)
        {
            used_camera = cam_main;
        }
        else if (cam_main.enabled == false && cam_sub.enabled == true)
        {
            used_camera = cam_sub;
        }
        else
        {
            used_camera = cam_main;  
        }

        // 検出したカメラで変換する
        return WorldToScreenPoint(pos3d, used_camera, is_limit);
	}

	/// <summary>
    /// ワールド座標からスクリーン座標に変換する関数
    /// <param name="pos3d">ワールド座標</param>
	/// <param name="cam">基準とするカメラ</param>
    /// <returns>スクリーン座標</returns>
    /// </summary>
	private Vector3 WorldToScreenPoint( Vector3 pos3d, Camera cam, bool is_limit = false )
	{
        // 各数値の取得
		Vector3		pos2d			= cam.WorldToScreenPoint( pos3d );
	    // With is_limit the clamp works on pixel coordinates before conversion, so the result
	    // stays within half of manual_width and manual_height of the centre, divided by the
	    // factor.
	    float		screen_width	= Screen.width;
        float		screen_height	= Screen.height;
        float		manual_height	= ui_root.manualHeight;
        float		manual_width	= screen_width / screen_height * manual_height;
        
        
        // 画面内におさまるように
        if( is_limit )
        {
			if( pos2d.x < 0.0f ){ pos2d.x = 0.0f; }
			if( pos2d.x > screen_width ){ pos2d.x = screen_width; }
			if( pos2d.y < 0.0f ){ pos2d.y = 0.0f; }
			if( pos2d.y > screen_height ){ pos2d.y = screen_height; }
		}

        float	amount			= NguiSetting.GetAdjustScreen().y;
        // 座標の変換
        pos2d.x = (pos2d.x - screen_width  * 0.5f) * ( manual_width  / screen_width  ) / amount;
        pos2d.y = (pos2d.y - screen_height * 0.5f) * ( manual_height / screen_height ) / amount;

        return pos2d;
	}

	/// <summary>
    /// ワールド座標からビューポート座標に変換する関数
    /// メインカメラを基準に処理する
    /// <param name="pos3d">ワールド座標</param>
    /// <returns>ビューポート座標</returns>
    /// </summary>
	public Vector3 WorldToViewPoint( Vector3 pos3d )
	{
		// Always uses the main camera, whichever camera is active; viewport x and y run from 0 to
		// 1 across the view.
		Vector3 out_point = cam_main.WorldToViewportPoint( pos3d );

		return out_point;
	}

    public bool IsShake()
    {
        return is_shake;
    }

    /// <summary>
    /// The trace flag is only stored and read back here; nothing in this class acts on it.
    /// </summary>
    public void SetTraceMode(bool enable)
    {
        is_trace = enable;
    }
    public bool IsTraceMode()
    {
        return is_trace;
    }

    /// <summary>
    /// Enables exactly one camera, which keeps the camera choice in the public WorldToScreenPoint
    /// unambiguous.
    /// </summary>
    public void ChangeSubCamera(bool useSubCamera)
    {
        if (useSubCamera)
        {
            cam_main.enabled = false;
            cam_sub.enabled = true;
        }
        else
        {
            cam_main.enabled = true;
            cam_sub.enabled = false;
        }
    }
}
