/*
 * Exposes the scene's camera coordinator through Instance, converting world positions for the UI
 * and switching view modes. Awake finds the main camera and UI root by name, so both must exist
 * when it runs. InitCamera finds or adds the demo camera component and reapplies any mode chosen
 * earlier. ChangeMyCamera then cycles the demo, own-ship and side views by adding and destroying
 * camera components on this object. Separately, ExtractCamera spawns a boss camera that hides the
 * main and UI cameras until OnCamFin restores them, triggered by the animation's end, a released
 * touch or ClearCamera.
 */
using UnityEngine;

public class GuildCameraManager : MonoBehaviour {
  private static GuildCameraManager instance;

  public static GuildCameraManager Instance {
    get { return instance; }
  }

  public GameObject main_camera;
  private UICamera ui_camera;
  private UIRoot ui_root;

  public PerformanceNormalDemo normalDemo { get; private set; }
  public PerformanceBase my_ship_camera { get; private set; }

  private enum PERF_CAMERA_TYPE {
    DEMO = 0,
    MY_SHIP,
    SIDE,
    MAX
  }
  /// <summary>
  /// set_per_camera_type remembers the last chosen mode so InitCamera can restore it;
  /// per_camera_type is the mode currently applied.
  /// </summary>
  private PERF_CAMERA_TYPE set_per_camera_type = PERF_CAMERA_TYPE.DEMO;
  private PERF_CAMERA_TYPE per_camera_type = PERF_CAMERA_TYPE.DEMO;
  
  // 演出用カメラ
  private GameObject boss_camera;
  private bool isTouch = false;


  void Awake() {
    instance = this;

    main_camera = GameObject.Find("Main Camera");
    var cam = main_camera.GetComponent<Camera>();
    cam.fieldOfView = 34f;

    var ui_root_object = GameObject.Find("UI Root (2D)");
    ui_root = ui_root_object.GetComponent<UIRoot>();
  }

  // Use this for initialization
  void Start () {

  }
  
  // Update is called once per frame
  void Update () {
    // カメラ終了監視
    if (boss_camera != null) {
      // A touch only arms isTouch; the boss camera closes on the first frame with no touches after
      // that, when the finger is lifted.
      if (Input.touchCount > 0) {
        isTouch = true;
      } 
      
      // 終了監視
      else if (isTouch) {
        OnCamFin();
      }
    }
  }
  
  public Vector3 WorldToScreenPoint(Vector3 pos3d, bool is_limit = false) {
    var main_cam = main_camera.GetComponent<Camera>();
    Vector3 pos2d = main_cam.WorldToScreenPoint(pos3d);

    float s_w = Screen.width;
    float s_h = Screen.height;
    float w = ui_root.manualHeight;
    // w is the UI root's fixed height, and h is the matching UI width for the screen's aspect
    // ratio.
    float h = Screen.width / (float)(Screen.height) * w;

    if (is_limit) {
      if (pos2d.x < 0) {pos2d.x = 0;}
      if (pos2d.x > s_w) {pos2d.x = s_w;}
      if (pos2d.y < 0) {pos2d.y = 0;}
      if (pos2d.y > s_h) {pos2d.y = s_h;}
    }

    // サイズ計算  pos_2d(0～s_w)の値をUIに合わせて調整
    pos2d.x = (pos2d.x - s_w*0.5f) * (h / s_w);
    pos2d.y = (pos2d.y - s_h*0.5f) * (w / s_h);


    return pos2d;
  }
 
  public Vector3 WorldToViewPoint(Vector3 pos3d) {
    var main_cam = main_camera.GetComponent<Camera>();
    Vector3 pos2d = main_cam.WorldToViewportPoint(pos3d);

    return pos2d;
  }
 
 
#region カメラ演出関数
 
  public void InitCamera() {
    normalDemo = gameObject.GetComponent<PerformanceNormalDemo>();
    if (normalDemo == null) {
      normalDemo = gameObject.AddComponent<PerformanceNormalDemo>();
    }

    // DEBUGコマンドで変更されていたら、変更する
    if (set_per_camera_type != PERF_CAMERA_TYPE.DEMO) {
      normalDemo.Pause = true;

      ChangeMyCamera(true);
    }
  }

  public void ChangeMyCamera(bool is_setCamType = false) {
    if (normalDemo == null || GvGManager.instance.IsPerformance()) { 
      return; // 演出中は変更しない
    }

    if (!is_setCamType) {
      // Advances from DEMO to MY_SHIP to SIDE and wraps back to DEMO; passing is_setCamType true
      // reapplies the remembered mode instead.
      ++per_camera_type; // 次へ

      if (per_camera_type >= PERF_CAMERA_TYPE.MAX) {
        per_camera_type = PERF_CAMERA_TYPE.DEMO;
      }

      set_per_camera_type = per_camera_type;
    } else {
      per_camera_type = set_per_camera_type;
    }


    // 既存カメラがあれば破棄
    if (!my_ship_camera == false) {
      Destroy(my_ship_camera);
      my_ship_camera = null;
    }

    switch (per_camera_type) {
    case PERF_CAMERA_TYPE.DEMO:
      normalDemo.Pause = false;
      break;
    
    case PERF_CAMERA_TYPE.MY_SHIP:
    {
      GameObject my_ship;
      if(DebugConfig.GuildBattleSetting.is_valid_network) {
        my_ship =
          GvGManager.instance.guildShipManager
          .GetMyGuildShipObjectByUserID(GvGManager.instance.ownStatus.userID);
        if (my_ship == null) {
          // With no own ship found, recursing with false skips ahead to SIDE, since the previous
          // camera is already destroyed.
          ChangeMyCamera(false);
          return;
        }
      } else {
        my_ship = GuildShipManager.instance.my_guild_ship[0];
      }
      
      my_ship_camera = gameObject.AddComponent<PerformanceMyShipCamera>();
      ((PerformanceMyShipCamera)my_ship_camera).Init(my_ship);
      normalDemo.Pause = true;
      break;
    }

    case PERF_CAMERA_TYPE.SIDE:
      my_ship_camera = gameObject.AddComponent<PerformanceSideCamera>();
      ((PerformanceSideCamera)my_ship_camera).Init();
      normalDemo.Pause = true;
      normalDemo.is_attack_pause = false;
      break;

    default:
      if (!my_ship_camera == false) {
        Destroy(my_ship_camera);
        my_ship_camera = null;
        normalDemo.Pause = false;
      }

      break;
    }
  }

  // 演出用カメラ
  public void ExtractCamera(GameObject obj) {
    // A second call while a boss camera is active is refused, so the hidden cameras are restored
    // only once.
    if (boss_camera != null) {
      DebugUtils.LogError("ExtractCamera_called.");
      return;
    }

    if (obj == null) {
      DebugUtils.LogError("ExtractCamera_obj_null");
      return;
    }

    Object prefab = Resources.Load("Prefabs/GuildBattle/BossCamera");
    if (prefab == null) {
      DebugUtils.LogError("ExtractCamera_cam_obj_null");
      return;
    }

    boss_camera = Object.Instantiate(prefab) as GameObject;
    boss_camera.transform.SetParent(obj.transform);

    AnimFinDetection fin_state = boss_camera.GetComponent<AnimFinDetection>();
    // OnCamFin is registered so the camera also closes when its animation finishes.
    fin_state.SetCallback(OnCamFin);

    // メインカメラを非表示にしておく
    main_camera.SetActive(false);

    // また、UIカメラも非表示に…
    if (ui_camera == null) {
      // Looked up on first use and cached; OnCamFin relies on it having been set here.
      ui_camera = ui_root.transform.Find("Camera").GetComponent<UICamera>();
    }
    ui_camera.GetComponent<Camera>().enabled = false;
    ui_camera.enabled = false;
  }

  // カメラ終了時
  public void OnCamFin() {
    Destroy(boss_camera);
    boss_camera = null;

    // メインカメラを戻す
    main_camera.SetActive(true);
    ui_camera.GetComponent<Camera>().enabled = true;
    ui_camera.enabled = true;

    isTouch = false;
  }

  public void ClearCamera() {
    if (!my_ship_camera == false) {
      Destroy(my_ship_camera);
      my_ship_camera = null;
    }

    if (normalDemo != null) {
      normalDemo.Pause = false;
    }

    if (boss_camera != null) {
      OnCamFin();
    }
  }

#endregion 
}
