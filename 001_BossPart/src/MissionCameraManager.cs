/*
 * Runs the battle cameras and keeps a static instance for Get. It aims the main camera at look-at
 * points chosen by direction, runs a short iTween shake on a helper object, and copies that
 * object's motion onto the camera base each frame. It also converts between world positions and
 * NGUI screen coordinates. Start must run before the shake, look-at and conversion methods,
 * because it caches the managers, cameras and UIRoot. A shake also shows the HUD damage board and
 * withholds pause until it completes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ゲーム中のカメラ関連
/// </summary>
public class MissionCameraManager : MonoBehaviour
{
	/// <summary>
	/// Applied to both the main and the sub camera in Start.
	/// </summary>
	private const float CAMERA_FOV = 54f;

	/// <summary>
	/// SetLookAt handles every value except MAX, which reaches its asserting default.
	/// </summary>
	public enum DIRECTION
	{
		FIX = 0,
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
	/// Set in Awake and cleared in OnDestroy, so the last component to wake is the one Get returns.
	/// </summary>
	static MissionCameraManager instance = null;					// シングルトンのインスタンス
	[SerializeField]
	GameObject camera_base = null;									// カメラのベース
	[SerializeField]
	public GameObject main_camera = null;							// メインカメラ
	[SerializeField]
	public GameObject sub_camera = null;							// サブカメラ
	/// <summary>
	/// iTween shakes this object instead of the camera, and Update copies its position and z
	/// rotation onto camera_base.
	/// </summary>
	[SerializeField]
	GameObject shake_obj = null;									// シェイク用空Object
	[SerializeField]
	GameObject uiRoot = null;										// UIルート
	/// <summary>
	/// Its manualHeight is the UI height that every screen conversion below scales against.
	/// </summary>
	public UIRoot ui_root { get; private set; }						// Nguiの管理用
	public Camera cam_main { get; private set; }					// メインカメラ
	public Camera cam_sub { get; private set; }						// サブカメラ
	public Vector3 look_at = new Vector3();							// 注視点

	/// <summary>
	/// While false, SetLookAt ignores every request.
	/// </summary>
	bool is_enable_look_at = true;									// 注視を有効にするか
	bool is_update_smooth_lookat = false;							// 緩やかに注視点移動をしてるか
	public bool is_shake = false;									// シェイク中か
	bool is_trace = false;											// トレースモードか

	QuestBattleManager m_pBattleMng = null;							// 管理クラス
	HudManager m_pHudMng = null;									// HUD管理クラス
	QuestBattleWork m_pBattleWork = null;							// クエスト戦闘進行データ
	/// <summary>
	/// Set by ShakeCamera from whatever iTween sits on shake_obj at that moment. PauseShakeCamera
	/// does nothing while it is null.
	/// </summary>
	iTween camera_shake;											// シェイク用iTweenコンポーネント

	/// <summary>
	/// インスタンスを返す
	/// </summary>
	public static MissionCameraManager Get()
	{
		return instance;
	}

	/// <summary>
	/// 起動時イベント
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// 起動
	/// </summary>
	void Start()
	{
		m_pBattleMng = QuestBattleManager.Instance;
		m_pHudMng = HudManager.Instance;

		GameWork game_work = GameWork.Instance;
		m_pBattleWork = game_work.quest_battle_work;

		// サブカメラに操作コンポーネント追加
		if (sub_camera.GetComponent<CameraControl>() == null)
		{
			sub_camera.AddComponent<CameraControl>();
		}

		cam_main = main_camera.GetComponent<Camera>();
		cam_main.fieldOfView = CAMERA_FOV;
		cam_sub = sub_camera.GetComponent<Camera>();
		cam_sub.fieldOfView = CAMERA_FOV;

		ui_root = uiRoot.GetComponent<UIRoot>();

		look_at = main_camera.transform.position + main_camera.transform.forward;
		is_update_smooth_lookat = false;
	}

	#region シェイク関連処理
	//-------------------------------------------
	// シェイク

	// 更新
	void OnUpdateShake()
	{
		DebugUtils.Log("update:");

		Vector3 pos = main_camera.transform.position;

		// ステージのベロシティで移動させる
		pos += m_pBattleMng.stage_velocity * Time.deltaTime;

		main_camera.transform.position = pos;
	}

	// 振動完了
	void OnCompleteShake()
	{
		// Reached by name through iTween's oncomplete callback and from SetShakeSafety. It hides
		// the damage board and clears the shake flag.
		DebugUtils.Log("OnCompleteShake:");
		is_shake = false;
		m_pHudMng.damage_board.SetActive(false);
		// ポーズ許可
		m_pHudMng.SetPauseEnable(true);

		// チュートリアルの場合はポーズ禁止
		if (m_pBattleWork.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL)
		{
			// Pause is enabled first, then withdrawn again for any tutorial type other than
			// NORMAL.
			m_pHudMng.SetPauseEnable(false);
		}
	}

	/// <summary>
	/// カメラシェイクを中断させる
	/// </summary>
	/// <param name="flag">true:有効, false:無効</param>
	public void PauseShakeCamera(bool flag)
	{
		if (camera_shake != null)
		{
			// true disables the iTween component, which freezes the shake, and false resumes it.
			camera_shake.enabled = !flag;
		}
	}

	/// <summary>
	/// カメラをシェイクさせる
	/// </summary>
	public void ShakeCamera()
	{
		GameObject obj = shake_obj;
		camera_shake = obj.GetComponent<iTween>();
		// An iTween already present on shake_obj is treated as a running tween, so the call
		// returns without starting another shake.
		if (camera_shake != null)
		{
			return;
		}

		m_pHudMng.SetPauseEnable(false);

		is_shake = true;
		m_pHudMng.damage_board.SetActive(true);

		// Forces completion after 1 second, twice the 0.5 second shake, in case the oncomplete
		// callback never fires.
		StartCoroutine(SetShakeSafety());

		// Position shake of 0.3 on x and y. Only this tween carries the callback, which targets
		// this GameObject so iTween calls OnCompleteShake here.
		Hashtable hashParam_x = new Hashtable();
		hashParam_x.Add("x", 0.3f);
		hashParam_x.Add("y", 0.3f);
		hashParam_x.Add("z", 0.0f);
		hashParam_x.Add("time", 0.5f);
		hashParam_x.Add("oncompletetarget", this.gameObject);
		hashParam_x.Add("oncomplete", "OnCompleteShake");

		iTween.ShakePosition(obj, hashParam_x);

		// Rotation shake of up to 10 degrees about z over the same 0.5 seconds. Update turns that
		// angle into camera roll.
		Vector3 vec = new Vector3(0f, 0f, 10f);

		Hashtable hashParam_y = new Hashtable();
		hashParam_y.Add("amount", vec);
		hashParam_y.Add("time", 0.5f);

		iTween.ShakeRotation(obj, hashParam_y);
	}

	/// <summary>
	/// 揺れの終了を保険
	/// </summary>
	System.Collections.IEnumerator SetShakeSafety()
	{
		yield return new WaitForSeconds(1f);

		// 終了できてなければ強制終了
		if (HudManager.Instance.damage_board.activeSelf == true ||
			is_shake == true)
		{
			OnCompleteShake();
		}
	}
	#endregion

	#region 注視点の補完移動
	void UpdateLookAt()
	{
		if (main_camera == null)
		{
			return;
		}

		float look_speed = 6f;

		Quaternion look = Quaternion.LookRotation(look_at - main_camera.transform.position);
		
		// At 60 fps t is 0.1, so each frame covers a tenth of the remaining angle. A frame of 1/6
		// second or longer snaps straight to the target.
		float t = Time.deltaTime * look_speed;
		if (t > 1f)
		{
			t = 1f;
		}
		main_camera.transform.rotation = Quaternion.Slerp(main_camera.transform.rotation, look, t);
	}
	#endregion

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if (is_update_smooth_lookat == true)
		{
			UpdateLookAt();
		}

		if (is_shake == true)
		{
			// While paused, the base keeps its last shaken pose instead of following shake_obj.
			if (m_pBattleMng.IsPause == false)
			{
				camera_base.transform.localPosition = shake_obj.transform.position;
				#region search
				// The shake object's z angle becomes a roll around the main camera's local forward
				// direction.
				float rad_z = shake_obj.transform.localRotation.eulerAngles.z;
				Vector3 hoge = main_camera.transform.localRotation * Vector3.forward;
				Quaternion rotation = Quaternion.AngleAxis(rad_z, hoge);
				camera_base.transform.localRotation = rotation;
				#endregion
			}
		}
		else
		{
			// Outside a shake the base is reset every frame, so the main camera sits at its own
			// local pose.
			camera_base.transform.localPosition = Vector3.zero;
			camera_base.transform.localRotation = Quaternion.identity;
		}
	}

	public void SetSmoothLookAtEnable(bool flag)
	{
		is_update_smooth_lookat = flag;
	}

	public void SetEnableLookAt(bool flag)
	{
		is_enable_look_at = flag;
	}

	public void SetLookAt(DIRECTION direction, Vector3 look_at, bool is_smooth)
	{
		if (main_camera == null || is_enable_look_at == false)
		{
			return;
		}

		// Midpoint of the battle manager's left and right camera positions, used by the front and
		// back variants.
		Vector3 mid_pos = (m_pBattleMng.left_cam_pos + m_pBattleMng.right_cam_pos) * 0.5f;

		// Every direction except FIX moves the camera and overwrites the passed look_at with a
		// point 10 units along the chosen axes from the camera's new world position. FIX keeps
		// both the camera and the given point.
		switch (direction)
		{
			case DIRECTION.FIX:
				break;
			case DIRECTION.FRONT:
				main_camera.transform.localPosition = mid_pos;
				look_at = main_camera.transform.position;
				look_at.z += 10f;
				break;
			case DIRECTION.BACK:
				main_camera.transform.localPosition = mid_pos;
				look_at = main_camera.transform.position;
				look_at.z -= 10f;
				break;
			case DIRECTION.RIGHT:
				// RIGHT places the camera at the left position and looks toward +x, while LEFT
				// uses the right position and looks toward -x.
				main_camera.transform.localPosition = m_pBattleMng.left_cam_pos;
				look_at = main_camera.transform.position;
				look_at.x += 10f;
				break;
			case DIRECTION.LEFT:
				main_camera.transform.localPosition = m_pBattleMng.right_cam_pos;
				look_at = main_camera.transform.position;
				look_at.x -= 10f;
				break;
			case DIRECTION.FRONT_UP:
				main_camera.transform.localPosition = mid_pos;
				look_at = main_camera.transform.position;
				look_at.y += 10f;
				look_at.z += 10f;
				break;
			case DIRECTION.FRONT_DOWN:
				main_camera.transform.localPosition = mid_pos;
				look_at = main_camera.transform.position;
				look_at.y -= 10f;
				look_at.z += 10f;
				break;
			case DIRECTION.BACK_UP:
				main_camera.transform.localPosition = mid_pos;
				look_at = main_camera.transform.position;
				look_at.y += 10f;
				look_at.z -= 10f;
				break;
			case DIRECTION.BACK_DOWN:
				main_camera.transform.localPosition = mid_pos;
				look_at = main_camera.transform.position;
				look_at.y -= 10f;
				look_at.z -= 10f;
				break;
			default:
				DebugUtils.Assert(false);
				break;
		}

		this.look_at = look_at;

		// A non-smooth request turns the camera at once. A smooth one leaves rotation to
		// UpdateLookAt in Update, which keeps running until a later call clears the flag.
		if (is_smooth == false)
		{
			main_camera.transform.LookAt(look_at);
		}
		is_update_smooth_lookat = is_smooth;
	}

	/// <summary>
	/// スクリーン解像度を取得
	/// </summary>
	public Vector2 GetScreenSize()
	{
		float height = ui_root.manualHeight;
		// Width follows the screen aspect, so a manualHeight of 1280 on a 1080x1920 screen gives
		// 720. Both sides are then divided by the NGUI adjust factor.
		float width = (float)Screen.width / (float)Screen.height * height;

		Vector2 screen_size = new Vector2();
		float adjust = NguiSetting.GetAdjustScreen().y;
		screen_size.x = width / adjust;
		screen_size.y = height / adjust;
		return screen_size;
	}

	/// <summary>
	/// 2D座標から3D座標に変換する
	/// </summary>
	/// <param name="pos2d"></param>
	/// <returns></returns>
	public Vector3 ScreenToWorldPoint(Vector3 pos2d)
	{
		float screen_w = Screen.width;
		float screen_h = Screen.height;
		float height = ui_root.manualHeight;
		float width = screen_w / screen_h * height;
		float adjust = NguiSetting.GetAdjustScreen().y;
		// Reverses the private WorldToScreenPoint: it scales up by adjust, converts UI units to
		// pixels, and moves the origin from the screen centre to the bottom-left. z passes through
		// as the distance in front of the camera.
		pos2d.x *= adjust;
		pos2d.y *= adjust;
		pos2d.x = pos2d.x * screen_w / width + (screen_w * 0.5f);
		pos2d.y = pos2d.y * screen_h / height + (screen_h * 0.5f);
		Vector3 pos3d = cam_main.ScreenToWorldPoint(pos2d);
		return pos3d;
	}

	/// <summary>
	/// 3D座標から2D座標に変換する
	/// </summary>
	public Vector3 WorldToScreenPoint(Vector3 pos3d, bool is_limit = false)
	{
		Camera cam = null;

		// メインカメラが有効でサブカメラが無効なら
		if (cam_main.enabled == true &&
			cam_sub.enabled == false)
		{
			cam = cam_main;
		}
		// メインカメラが無効でサブカメラが有効なら
		else if (cam_main.enabled == false &&
				 cam_sub.enabled == true)
		{
			cam = cam_sub;
		}
		// どちらも使用していない
		else
		{
			// When both cameras or neither are enabled, the main camera is used.
			cam = cam_main;
		}

		return WorldToScreenPoint(pos3d, cam, is_limit);
	}

	/// <summary>
	/// 3D座標から2D座標に変換する
	/// </summary>
	private Vector3 WorldToScreenPoint(Vector3 pos3d, Camera cam, bool is_limit = false)
	{
		Vector3 pos2d = cam.WorldToScreenPoint(pos3d);
		float screen_w = Screen.width;
		float screen_h = Screen.height;
		float height = ui_root.manualHeight;
		float width = screen_w / screen_h * height;

		// 範囲制限
		if (is_limit == true)
		{
			// Clamping happens in pixel space before conversion, so clamped points land on the UI
			// edge.
			if (pos2d.x < 0)
			{
				pos2d.x = 0;
			}
			if (pos2d.x > screen_w)
			{
				pos2d.x = screen_w;
			}
			if (pos2d.y < 0)
			{
				pos2d.y = 0;
			}
			if (pos2d.y > screen_h)
			{
				pos2d.y = screen_h;
			}
		}

		float adjust = NguiSetting.GetAdjustScreen().y;
		// Output is centred on the screen in UI units. With width 720 on a 1080 pixel screen,
		// pixel x 1080 becomes (1080 - 540) * (720 / 1080) / adjust = 360 / adjust.
		pos2d.x = (pos2d.x - screen_w * 0.5f) * (width / screen_w) / adjust;
		pos2d.y = (pos2d.y - screen_h * 0.5f) * (height / screen_h) / adjust;
		return pos2d;
	}

	/// <summary>
	/// 3D座標から画面ビューポート座標に変換する
	/// </summary>
	public Vector3 WorldToViewPoint(Vector3 pos3d)
	{
		Vector3 pos2d = cam_main.WorldToViewportPoint(pos3d);
		return pos2d;
	}

	/// <summary>
	/// シェイクしているか
	/// </summary>
	public bool IsShake()
	{
		return is_shake;
	}

	public void SetTraceMode(bool flag)
	{
		// Only stored here and read back through IsTraceMode.
		is_trace = flag;
	}

	/// <summary>
	/// トレースモードか
	/// </summary>
	public bool IsTraceMode()
	{
		return is_trace;
	}

	/// <summary>
	/// サブカメラへの切り替え
	/// </summary>
	public void ChangeSubCamera(bool flag)
	{
		// Exactly one camera is enabled after this call, which is the case the public
		// WorldToScreenPoint uses to pick a camera.
		if (flag == true)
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

	/// <summary>
	/// 破棄時
	/// </summary>
	void OnDestroy()
	{
		m_pBattleMng = null;
		m_pBattleWork = null;
		m_pHudMng = null;
		// Get returns null after this.
		instance = null;
	}
}
