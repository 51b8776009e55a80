/*
 * Runs the boss-quest camera rig. Awake finds the cameras and a shake object by name, Start sets
 * up the cameras, and each Update either rotates the main camera smoothly toward look_at or copies
 * the shake object's offset onto the camera base. ShakeCamera and HalfShakeCamera start iTween
 * shakes on the shake object; these end through OnCompleteShake, with a one-second coroutine as a
 * backup. SetLookAt places the main camera using the camera positions held by the battle managers.
 * The conversion methods map between Unity screen or world space and NGUI units centred on the
 * screen, scaled by the UI root's manual height and the NguiSetting adjustment.
 */
using UnityEngine;
using System.Collections;

namespace BossPart
{
public class BossQuestCameraManager : MonoBehaviour
{
	/// <summary>
	/// Chooses where SetLookAt puts the main camera and which way it looks. FIX leaves the position
	/// alone and uses the caller's point as the target. MAX reaches the default branch and asserts.
	/// </summary>
	public enum DIRECTION
	{
		FIX,
		FRONT,
		BACK,
		RIGHT,
		LEFT,
		FRONT_UP,
		FRONT_DOWN,
		BACK_UP,
		BACK_DOWN,
		MAX
	}

    /// <summary>
    /// Applied to both the main and the sub camera in Start.
    /// </summary>
    private const float CAMERA_FOV = 54f;

	/// シングルトン実装 ////////////////////////////////
	static private BossQuestCameraManager instance = null;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before Awake and after destruction.
	/// </summary>
	static public BossQuestCameraManager Instance
	{
		get { return instance; }
	}

    /// カメラ制御（ブレ以外は全てシーン側のクラスから操作する）//////////
    GameObject camera_base;             //!< カメラベース
    public GameObject main_camera;           //!< メインカメラ
    public GameObject sub_camera;            //!< サブカメラ
    public GameObject camera_collider;       //!< カメラコリジョン
    public UnityEngine.Camera cam_main { get; private set; }             //!< メインカメラ
	public UnityEngine.Camera cam_sub { get; private set; }              //!< サブカメラ
    /// <summary>
    /// Target point that UpdateLookAt turns the main camera toward on each smooth frame.
    /// </summary>
    public Vector3 look_at;                   //!< カメラの視線
    /// <summary>
    /// When false, SetLookAt returns at once and changes nothing.
    /// </summary>
    bool is_enable_look_at = true;          //!< 視線制御有効フラグ
    bool is_update_smooth_lookat = false;   //!< 滑らかに視線移動
    /// <summary>
    /// Set when a shake starts and cleared by OnCompleteShake. Update reads it each frame to choose
    /// between applying the shake and resetting the camera base.
    /// </summary>
    public bool is_shake = false;                   //!< カメラ揺れ
    /// <summary>
    /// Moved by iTween during a shake. Update copies its world position and its z rotation onto
    /// camera_base.
    /// </summary>
    GameObject shake_obj;
    
	/// 初期化・更新・終了系
	GameObject m_pUiRoot;
    public UIRoot ui_root { get; private set; }
	/// <summary>
	/// GameObject.Find only returns active objects, so each named object must be active in the
	/// scene when Awake runs.
	/// </summary>
	void Awake()
	{
		instance = this;

		camera_base = GameObject.Find("CameraBase");

        main_camera = GameObject.Find("MainCamera");
        sub_camera = GameObject.Find("SubCamera");
        camera_collider = GameObject.Find("CameraCollider");

        shake_obj = GameObject.Find("ShakeObject");
        // Unparenting it and zeroing its local position puts it at the world origin, so its world
        // position afterwards is purely the shake offset.
        shake_obj.transform.parent = null;
        shake_obj.transform.localPosition = Vector3.zero;
        shake_obj.transform.localScale = Vector3.one;

		m_pUiRoot = GameObject.Find("UI Root (2D)");
        effectViewCtl = GameObject.Find("ImageEffectPanel").GetComponent<BattleScreenEff>();
    }
	QuestBattleManager m_pBattleMng;
	BossQuestBattleManager m_pBossBattleMng;
	BossQuestCameraManager m_pCameraMng;

    // Use this for initialization
    void Start ()
    {
		// Either manager may be null. Later code checks each one, and where both exist the boss
		// manager's block runs second, so its values win.
		m_pBattleMng = QuestBattleManager.Instance;
		m_pBossBattleMng = BossQuestBattleManager.Instance;
		m_pCameraMng = BossQuestCameraManager.Instance;

        // CameraControlはスクリプトから追加しておく必要あり
        if (sub_camera.GetComponent<CameraControl>() == null)
        {
            sub_camera.AddComponent<CameraControl>();
        }

		// Places the camera collider on AttackObject's camera layer.
		camera_collider.layer	= AttackObject.CAMERA_LAYER;

		cam_main = main_camera.GetComponent<UnityEngine.Camera>();
		cam_main.fieldOfView	= CAMERA_FOV;
		cam_sub = sub_camera.GetComponent<UnityEngine.Camera>();
		cam_sub.fieldOfView		= CAMERA_FOV;

        ui_root = m_pUiRoot.GetComponent<UIRoot>();

        // Starts the target one unit ahead of the camera, so enabling smooth look-at does not make
        // the camera turn.
        look_at = main_camera.transform.position + main_camera.transform.forward;
        is_update_smooth_lookat = false;
	}
	
	/// <summary>
	/// Advances the main camera by each present manager's stage velocity times deltaTime. For
	/// example, a velocity of (0,0,2) at dt 0.016 moves it 0.032 along z, and this doubles if both
	/// managers report that velocity.
	/// </summary>
	void OnUpdateShake ()
    {
        Vector3 pos = main_camera.transform.position;
        if(m_pBattleMng != null)
		{
			pos += m_pBattleMng.stage_velocity * Time.deltaTime;
		}
		if(m_pBossBattleMng != null)
		{
			pos += m_pBossBattleMng.stage_velocity * Time.deltaTime;
		}
        main_camera.transform.position = pos;
	}

    /// <summary>
    /// Reached either through iTween's oncomplete message sent to the camera manager's object or
    /// through SetShakeSafety.
    /// </summary>
    void OnCompleteShake()
    {
        is_shake = false;

        effectViewCtl.SetDamageEnd();
    }

    /// <summary>
    /// Has an effect only when camera_shake holds an iTween component.
    /// </summary>
    public void PauseShakeCamera(bool is_pause)
    {
        if (camera_shake != null)
        {
            camera_shake.enabled = !is_pause;
        }
        
    }

    iTween camera_shake;
    BattleScreenEff effectViewCtl;

    /// <summary>
    /// Stores whatever iTween component is already on the shake object, then starts a 0.5 s
    /// position shake of 0.3 on x and y and a 0.5 s roll of 10 on z. Only the position tween
    /// carries the completion callback.
    /// </summary>
    public void ShakeCamera()
    {
        var target = shake_obj;
        var itween = target.GetComponent<iTween>();
        camera_shake = itween;
        is_shake = true;

        GameObject camera_mng_object = m_pCameraMng.gameObject;
        if (camera_mng_object == null)
        {
            DebugUtils.LogError("null object");
        }

        // Backup end for the shake, in case the completion message never arrives.
        StartCoroutine(SetShakeSafety());

        var sp_hs_position = new Hashtable();
        sp_hs_position.Add("x", 0.3f);
        sp_hs_position.Add("y", 0.3f);
        sp_hs_position.Add("z", 0.0f);
        sp_hs_position.Add("time", 0.5f);
        sp_hs_position.Add("oncompletetarget", camera_mng_object);
        sp_hs_position.Add("oncomplete", "OnCompleteShake");
        iTween.ShakePosition(target, sp_hs_position);

        Vector3 vec = new Vector3(0.0f, 0.0f, 10.0f);
        var sp_hs_rotation = new Hashtable();
        sp_hs_rotation.Add("amount", vec);
        sp_hs_rotation.Add("time", 0.5f);
        iTween.ShakeRotation(target, sp_hs_rotation);
    }

    /// <summary>
    /// Returns without shaking while the shake object still has an iTween component, so a running
    /// shake is never restarted. The position shake passes no amounts, and the roll is 1 on z.
    /// </summary>
    public void HalfShakeCamera()
    {
        var target = shake_obj;
        var itween = target.GetComponent<iTween>();
        camera_shake = itween;
        if (itween != null)
        {
            return;
        }

        is_shake = true;

        GameObject camera_mng_object = m_pCameraMng.gameObject;
        if (camera_mng_object == null)
        {
            DebugUtils.LogError("null object");
        }

        StartCoroutine(SetShakeSafety());

        var sp_hs_position = new Hashtable();
        sp_hs_position.Add("time", 0.5f);
        sp_hs_position.Add("oncompletetarget", camera_mng_object);
        sp_hs_position.Add("oncomplete", "OnCompleteShake");
        iTween.ShakePosition(target, sp_hs_position);

        Vector3 vec = new Vector3(0.0f, 0.0f, 1.0f);
        var sp_hs_rotation = new Hashtable();
        sp_hs_rotation.Add("amount", vec);
        sp_hs_rotation.Add("time", 0.5f);
        iTween.ShakeRotation(target, sp_hs_rotation);
    }

    /// <summary>
    /// Waits 1 s, twice the 0.5 s tween time. If is_shake is still set at that point, it ends the
    /// shake itself.
    /// </summary>
    IEnumerator SetShakeSafety()
    {
        yield return new WaitForSeconds(1.0f);
        
        if( is_shake )
        {
            OnCompleteShake();
        }
    }

    void UpdateLookAt()
    {
        if (main_camera == null)
        {
            return;
        }

        // The step is t = deltaTime × 6, capped at 1. At 60 fps, t ≈ 0.1, so each frame covers
        // about 10% of the remaining angle; at a frame time of 1/6 s or more the camera snaps to
        // the target.
        float speed = 6.0f;
        Quaternion to_rot = Quaternion.LookRotation(look_at - main_camera.transform.position);
        float t = Time.deltaTime * speed;
        if (t > 1.0f)
        {
            t = 1.0f;
        }
        main_camera.transform.rotation = Quaternion.Slerp(main_camera.transform.rotation, to_rot, t);
    }

    // Update is called once per frame
    void Update()
    {
        // 滑らかカメラ制御
        if (is_update_smooth_lookat)
        {
            UpdateLookAt();
        }

        if (is_shake)
        {
            // ブレさせたカメラ（揺れ補正）
			if(m_pBattleMng != null && !m_pBattleMng.IsPause)
			{
				// Moves the camera base to the shake offset and rolls it about the main camera's
				// local forward axis by the shake's z angle.
				camera_base.transform.localPosition = shake_obj.transform.position;
				float z = shake_obj.transform.localRotation.eulerAngles.z;
				Vector3 vec = main_camera.transform.localRotation * Vector3.forward;
				Quaternion rot = UnityEngine.Quaternion.AngleAxis(z, vec);
				camera_base.transform.localRotation = rot;
			}

			if(m_pBossBattleMng != null)
			{
				camera_base.transform.localPosition = shake_obj.transform.position;
				float z = shake_obj.transform.localRotation.eulerAngles.z;
				Vector3 vec = main_camera.transform.localRotation * Vector3.forward;
				Quaternion rot = UnityEngine.Quaternion.AngleAxis(z, vec);
				camera_base.transform.localRotation = rot;
			}
        }
        else
        {
            // Reset every frame when no shake is active, so no leftover offset remains.
            camera_base.transform.localPosition = Vector3.zero;
            camera_base.transform.localRotation = Quaternion.identity;
        }

    }

    public void SetSmoothLookAtEnable(bool enable)
    {
        is_update_smooth_lookat = enable;     //!< 滑らかに視線移動
    }

    public void SetEnableLookAt(bool enable)
    {
        is_enable_look_at = enable;           //!< 視線制御有効フラグ
    }

    // カメラを向く
    public void SetLookAt(DIRECTION direction, Vector3 look_at, bool is_smooth)
    {
        // Does nothing without a main camera or while look control is disabled.
        if(main_camera == null || !is_enable_look_at)
        {
            return;
        }

        // Midpoint of the left and right camera positions, or zero if neither manager exists. For
        // example, left (-4,2,0) and right (4,2,0) give (0,2,0).
        Vector3 camera_pos = Vector3.zero;

		if(m_pBattleMng != null)
		{
	        camera_pos = (m_pBattleMng.left_cam_pos + m_pBattleMng.right_cam_pos) * 0.5f;
		}

		if(m_pBossBattleMng != null)
		{
	        camera_pos = (m_pBossBattleMng.left_cam_pos + m_pBossBattleMng.right_cam_pos) * 0.5f;
		}

        switch (direction)
        {
            case DIRECTION.FIX:
                break;

            case DIRECTION.FRONT:
                // Sets the local position, but builds the target from the world position plus 10
                // along world z.
                main_camera.transform.localPosition = camera_pos;
                look_at = main_camera.transform.position;
                look_at.z += 10.0f;
                break;

            case DIRECTION.BACK:
                main_camera.transform.localPosition = camera_pos;
                look_at = main_camera.transform.position;
                look_at.z -= 10.0f;
                break;

            case DIRECTION.RIGHT:
				// RIGHT uses left_cam_pos and looks toward +x; LEFT below uses right_cam_pos and
				// looks toward -x.
				if(m_pBattleMng != null)
				{
	                main_camera.transform.localPosition = m_pBattleMng.left_cam_pos;
				}

				if(m_pBossBattleMng != null)
				{
	                main_camera.transform.localPosition = m_pBossBattleMng.left_cam_pos;
				}


                look_at = main_camera.transform.position;
                look_at.x += 10.0f;
                break;

            case DIRECTION.LEFT:
				if(m_pBattleMng != null)
				{
	                main_camera.transform.localPosition = m_pBattleMng.right_cam_pos;
				}

				if(m_pBossBattleMng != null)
				{
	                main_camera.transform.localPosition = m_pBossBattleMng.right_cam_pos;
				}

                look_at = main_camera.transform.position;
                look_at.x -= 10.0f;
                break;

            case DIRECTION.FRONT_UP:
                main_camera.transform.localPosition = camera_pos;
                look_at = main_camera.transform.position;
                look_at.y += 10.0f;
                look_at.z += 10.0f;
                break;

            case DIRECTION.FRONT_DOWN:
                main_camera.transform.localPosition = camera_pos;
                look_at = main_camera.transform.position;
                look_at.y -= 10.0f;
                look_at.z += 10.0f;
                break;

            case DIRECTION.BACK_UP:
                main_camera.transform.localPosition = camera_pos;
                look_at = main_camera.transform.position;
                look_at.y += 10.0f;
                look_at.z -= 10.0f;
                break;

            case DIRECTION.BACK_DOWN:
                main_camera.transform.localPosition = camera_pos;
                look_at = main_camera.transform.position;
                look_at.y -= 10.0f;
                look_at.z -= 10.0f;
                break;

            default:
                DebugUtils.Assert(false);
                break;
        }

        // Stores the target. For FIX this is the caller's point unchanged; every other case has
        // overwritten it.
        this.look_at = look_at;

        // A non-smooth call turns the camera at once and also switches smoothing off for later
        // frames.
        if (is_smooth == false)
        {
            // 非滑らかカメラ制御
            main_camera.transform.LookAt(look_at);
        }
        is_update_smooth_lookat = is_smooth;
    }

    // 画面サイズ取得
    public Vector2 GetScreenSize()
    {
        // Height is the UI root's manual height, and width follows the screen aspect. At 1920×1080
        // with height 640, width ≈ 1137.8; both are then divided by the scale.
        float height = ui_root.manualHeight;
        float width = ((float)Screen.width / (float)Screen.height) * height;

        Vector2 screen_size;

        // 画面比率補正値取得
        float scale_rate = NguiSetting.GetAdjustScreen().y;

        // スケール補正
        screen_size.x = width / scale_rate;
        screen_size.y = height / scale_rate;
        
        return screen_size;
    }

    // 2D座標から3D座標変換
    public Vector3 ScreenToWorldPoint(Vector3 pos2d)
    {
		// Reverses the mapping in WorldToScreenPoint. Pixel x is 1920/1137.78 = 1.6875 times the
		// UI x, plus half the screen width, so UI x 100 at scale 1 gives 1128.75. The z value
		// passes through as the distance from the camera.
		float screen_w = Screen.width;
		float screen_h = Screen.height;
		float manual_height = ui_root.manualHeight;
		float screen_w2 = screen_w / screen_h * manual_height;

        float scale_rate = NguiSetting.GetAdjustScreen().y;

        // スケール補正
        pos2d.x *= scale_rate;
        pos2d.y *= scale_rate;

        pos2d.x = pos2d.x * screen_w / screen_w2 + screen_w * 0.5f;
        pos2d.y = pos2d.y * screen_h / manual_height + screen_h * 0.5f;

        Vector3 pos3d = cam_main.ScreenToWorldPoint(pos2d);

        return pos3d;
    }

    // 3D座標から2D座標変換
    public Vector3 WorldToScreenPoint(Vector3 pos3d, bool is_limit = false)
    {
        UnityEngine.Camera camera = null;
        // Uses whichever camera is the only one enabled. If both or neither are enabled, it falls
        // back to main.
        if (cam_main.enabled == true && cam_sub.enabled == false)
        {
            camera = cam_main;
        }
        else if (cam_main.enabled == false && cam_sub.enabled == true)
        {
            camera = cam_sub;
        }
        else
        {
            camera = cam_main;
        }

        return WorldToScreenPoint(pos3d, camera, is_limit);
    }

    // 雛形（カメラ指定版）
    Vector3 WorldToScreenPoint(Vector3 pos3d, UnityEngine.Camera cam, bool is_limit = false)
	{
        // Converts to pixels, optionally clamps to the screen rectangle, then changes to UI units
        // centred on the screen. Pixel (1440,540) on 1920×1080 with manual height 640 gives
        // (284.4, 0) at scale 1, and z keeps the depth.
        Vector3 pos2d = cam.WorldToScreenPoint(pos3d);

        float screen_w = Screen.width;
        float screen_h = Screen.height;
        float manual_height = ui_root.manualHeight;

        // 縦を比率固定としてスケール化
        float screen_w2 = screen_w / screen_h * manual_height;

        if (is_limit == true)
        {
            if (pos2d.x < 0.0f)
            {
                pos2d.x = 0.0f;
            }
            if (pos2d.x > screen_w)
            {
                pos2d.x = screen_w;
            }
            if (pos2d.y < 0.0f)
            {
                pos2d.y = 0.0f;
            }
            if (pos2d.y > screen_h)
            {
                pos2d.y = screen_h;
            }
        }
        
        // スケール取得
        float scale_rate = NguiSetting.GetAdjustScreen().y;

        // スケール補正
        pos2d.x = (pos2d.x - screen_w * 0.5f) * (screen_w2 / screen_w) / scale_rate;
        pos2d.y = (pos2d.y - screen_h * 0.5f) * (manual_height / screen_h) / scale_rate;

        return pos2d;
    }

    // 3D座標から3D座標変換
    // ビューポート空間の座標を返す
    //  左上　：(0.0f, 1.0f)
    //  右上　：(1.0f, 1.0f)
    //  左下　：(0.0f, 0.0f)
    //  右下　：(1.0f, 0.0f)
    public Vector3 WorldToViewPoint(Vector3 pos3d)
	{
        // Always uses the main camera, even while the sub camera is the enabled one.
        Vector3 pos_view = cam_main.WorldToViewportPoint(pos3d);

        return pos_view;
    }

    // カメラが揺れているか
    public bool IsShake()
    {
        return is_shake;
    }

    /// <summary>
    /// Only stored and returned by the two methods below.
    /// </summary>
    bool is_trace = false;

    // 追跡モード
    public void SetTraceMode(bool enable)
    {
        is_trace = enable;
    }

    // 追跡モードか
    public bool IsTraceMode()
    {
        return is_trace;
    }

    // カメラ切り替え
    public void ChangeSubCamera(bool use_sub)
    {
        // メイン
        if (use_sub == false)
        {
            // Exactly one camera ends up enabled, which is what WorldToScreenPoint relies on to
            // pick its camera.
            cam_main.enabled = true;
            cam_sub.enabled = false;
        }
        // サブ
        else
        {
            cam_main.enabled = false;
            cam_sub.enabled = true;
        }
    }
	
	private void OnDestroy()
	{
		instance = null;
    }

}
}
