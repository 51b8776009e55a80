/*
 * Controls the main camera for the boss battle. Awake registers the static instance. Start sizes
 * and starts a BossNormalCamera that follows the own ship, records the pose of four named scene
 * cameras, deactivates them and moves the main camera to the normal pose. The bullet and missile
 * Start methods pause the normal camera and attach an effect camera component. Update polls that
 * component and, once it reports finished, destroys it and resumes the normal camera. Every frame
 * the main camera also turns toward the target set by SetLookAt.
 */
using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// カメラマネージャー.
	/// </summary>
	public class BossCameraManager : MonoBehaviour
	{
		/// <summary>
		/// カメラの種類.
		/// </summary>
		public enum TYPE
		{
			NORMAL_0,		// 通常 0番.
			NORMAL_1,		// 通常 1番.
			MISSILE,		// 突撃弾.
			MAGIC,			// 魔素弾.

			/// <summary>
			/// MAX is the number of camera types and sizes cam, camera_pos and camera_rot;
			/// camera_name must list the names in this order.
			/// </summary>
			MAX,
		};

		/// <summary>
		/// 行動.
		/// </summary>
		private enum STEP
		{
			INIT,					// 初期化.
			UPDATE,					// 更新.
			END,					// 終了.
		};

		/// <summary>
		/// インスタンス.
		/// </summary>
		private static BossCameraManager camera_manager;
		/// <summary>
		/// カメラーの種類.
		/// </summary>
		private TYPE now_type;

		/// <summary>
		/// メインカメラ.
		/// </summary>
		private GameObject main_camera;
		/// <summary>
		/// 各種カメラオブジェクト.
		/// </summary>
		private GameObject[] cam;
		/// <summary>
		/// 各種カメラの座標.
		/// </summary>
		private Vector3[] camera_pos;
		/// <summary>
		/// 各種カメラの回転.
		/// </summary>
		private Quaternion[] camera_rot;

		/// <summary>
		/// 演出用カメラ終了
		/// </summary>
		private bool is_finish_effect;

		/// <summary>
		/// 各種カメラ名.
		/// </summary>
		private string[] camera_name = {
			"CameraMain_0",
			"CameraMain_1",
			"MissileCamera",
			"MagicCamera",
		};

		/// <summary>
		/// カメラのベースオブジェクト
		/// </summary>
		private GameObject camera_base;

		/// <summary>
		/// エフェクトカメラ基底.
		/// </summary>
		private EffectCameraBase effect_camera_base;

		/// <summary>
		/// 通常カメラ.
		/// </summary>
		private BossNormalCamera normal_camera;

		/// <summary>
		/// 行動.
		/// </summary>
		private STEP step;

		/// <summary>
		/// カメラの方角.
		/// </summary>
		private Vector3 look_at;

		/// <summary>
		/// ターゲット座標スムーススロー用
		/// </summary>
		private Animator animator;

		/// <summary>
		/// 通常カメラのスケール
		/// </summary>
		private float normal_camera_scale_xz;

		private Vector3 look_pos;
		private float angle;
		private Vector3 start_pos;
		private float look_rate;
		private float effect_timer;

		/// <summary>
		/// メインカメラ取得.
		/// </summary>
		/// <value>The main camera.</value>
		public GameObject MainCamera
		{
			get
			{
				return this.main_camera;
			}
		}

		/// <summary>
		/// インスタンス取得.
		/// </summary>
		public static BossCameraManager Get()
		{
			return camera_manager;
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake ()
		{
			// Awake runs inside AddComponent, so Get works as soon as the component is added.
			camera_manager = this;
			this.now_type = TYPE.NORMAL_0;
			this.cam = new GameObject[(int)TYPE.MAX];
			this.camera_pos = new Vector3[(int)TYPE.MAX];
			this.camera_rot = new Quaternion[(int)TYPE.MAX];

			step = STEP.INIT;
		}

		/// <summary>
		/// カメラのスケール取得
		/// </summary>
		/// <param name="scale_xz">縦横方向のスケール</param>
		/// <param name="scale_y">高さ方向のスケール</param>
		private void CalcCameraScale(out float scale_xz, out float scale_y)
		{
			// Needs a CapsuleCollider on both ship control objects. scale_xz comes from the mean
			// height and scale_y from the mean radius: heights 20 and 30 with radii 4 and 6 give
			// scale_xz = 0.5 * 25 / 10 = 1.25 and scale_y = 0.5 * 5 / 5 = 0.5.
			BossShipControl[] ctrl = BossBattleSceneManager.Instance.ship_ctrl;
			//縦横方向のサイズ基準値.
			float base_xz = 10.0f;
			//高さ方向のサイズ基準値.
			float base_y  = 5.0f;

			CapsuleCollider clidar = ctrl[0].gameObject.GetComponent<UnityEngine.CapsuleCollider>();
			float size_height_1 = clidar.height; 
			float size_radius_1 = clidar.radius; 
			clidar = ctrl[1].gameObject.GetComponent<UnityEngine.CapsuleCollider>();
			float size_height_2 = clidar.height; 
			float size_radius_2 = clidar.radius; 

			//サイズは2体の平均.
			float size_height	= (size_height_1 + size_height_2) * 0.5f;
			float size_radius	= (size_radius_1 + size_radius_2) * 0.5f;

			//平均サイズからスケールを出します.
			scale_xz = (0.5f * size_height / base_xz);
			scale_y  = (0.5f * size_radius / base_y);
		}

		public void ShakeCamera()
		{
			iTween it = camera_base.GetComponent<iTween>();
			// The shake is skipped while an iTween is still on camera_base or an effect camera is
			// running, so a new shake does not start over a running one.
			if(it != null || effect_camera_base != null)
			{
				return;
			}

			iTween.ShakePosition(camera_base,iTween.Hash("x",0.3f,"y",0.5f,"delay",0.1f,"time",0.5f));
		}

		/// <summary>
		/// カメラのアニメーションの再生とスケールの変更
		/// </summary>
		private void SetCameraAnimScale()
		{
			GameObject cam = GameObject.Find("CameraBase/Main Camera");
			Animation ani  = cam.GetComponent<UnityEngine.Animation>();
			ani.enabled = true;

			// These starting values are overwritten by CalcCameraScale, and the result is applied
			// as (xz, xz, y), so the y scale lands on the z axis.
			float scale_xz = 0.5f;
			float scale_y = 0.5f;
			CalcCameraScale(out scale_xz, out scale_y);

			//CameraBase直下のアニメーションの大きさを計算したスケールに変更
			camera_base.gameObject.transform.localScale = new Vector3(scale_xz,scale_xz,scale_y);
		}
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start ()
		{
			camera_base = GameObject.Find("CameraBase");

			//通常カメラの縦横方向のスケール
			float base_xz;
			//通常カメラの高さ方向のスケール
			float base_y;

			//縦横、高さそれぞれのスケール値の取得
			CalcCameraScale(out base_xz, out base_y);

			//通常カメラのスケールは縦横スケールの値を採用
			normal_camera_scale_xz = base_xz * 1.2f;

			/// 通常カメラ生成
			normal_camera = this.gameObject.AddComponent<BossNormalCamera>();
			int index = BossBattleSceneManager.Instance.GetMyIndex();
			//IDが0以下なら0と設定.
			if(index < 0){index = 0;}
			normal_camera.Start(BossBattleSceneManager.Instance.ship[index], Vector3.zero, normal_camera_scale_xz);
			normal_camera.SetUpdate(true);

			// メインカメラを探す.
			main_camera = GameObject.Find ("Main Camera");
			main_camera.transform.LookAt(Vector3.zero);

			// FoVを設定する.
			Camera camera = main_camera.GetComponent<Camera>();
			camera.fieldOfView = 54.0f;

			// 全てのカメラに対して.
			for (int i = 0; i < (int)TYPE.MAX; ++i) {
				// カメラオブジェクトを取得する.
				cam [i] = GameObject.Find (camera_name [i]);
				// カメラの座標、回転を取得.
				camera_pos [i] = cam [i].transform.position;
				// GameObject.Find only sees active objects, so each named camera must be active
				// when Start runs. They are deactivated here, and from then on only their recorded
				// poses are used.
				camera_rot [i] = cam [i].transform.rotation;
				// ゲームカメラを不活性にする.
				cam [i].SetActive (false);
			}

			// 通常カメラA.
			ChangeCamera (TYPE.NORMAL_0);
		}

		/// <summary>
		/// メインカメラのlook_atを設定.
		/// </summary>
		void UpdateLookAt()
		{
			if (main_camera == null) {
				return;
			}

			float rot_speed = 6.0f;
			Quaternion q = Quaternion.LookRotation(look_at - main_camera.transform.position);
			// The turn rate scales with frame time. At 30 fps t is 0.2, so each frame covers a
			// fifth of the remaining angle; t is clamped to 1 so long frames snap instead of
			// overshooting.
			float t = Time.deltaTime * rot_speed;
			if (t > 1.0f) {
				t = 1.0f;
			}
			main_camera.transform.rotation = Quaternion.Slerp(main_camera.transform.rotation, q, t);
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update ()
		{
			UpdateLookAt();
			
			// 現在のステップ別に処理.
			switch (step) {
			// 初期化.
			case STEP.INIT:
				break;
			// 更新.
			case STEP.UPDATE:
				// In UPDATE, effect_camera_base must be set. When it finishes, is_finish_effect is
				// raised for IsFinishEffect callers and control returns to the normal camera.
				if (effect_camera_base.IsFinish ()) {
					is_finish_effect = true;
					Destroy(effect_camera_base);
					effect_camera_base = null;

					normal_camera.ResetCamera();
					normal_camera.SetUpdate(true);

					step = STEP.INIT;
				}
				break;
			// 終了.
			case STEP.END:
				is_finish_effect = false;
				break;
			}
		}

		public void ChangeCamera(TYPE type)
		{
			// NORMAL_0 asks for the own side's view; when the own index is not 0 it becomes
			// NORMAL_1.
			if (type == TYPE.NORMAL_0 && BossBattleSceneManager.Instance.GetMyIndex () != 0) {
				type = TYPE.NORMAL_1;
			}
			// カメラ位置/回転を切り替え.
			this.main_camera.transform.position = camera_pos [(int)type];
			this.main_camera.transform.rotation = camera_rot [(int)type];

			// 現在のタイプを切り替え.
			this.now_type = type;

			is_finish_effect = false;

			// Step goes back to INIT here, so the Start methods call ChangeCamera first and only
			// then set UPDATE.
			this.step = STEP.INIT;
		}

		/// <summary>
		/// 今のカメラのタイプを返す.
		/// </summary>
		/// <returns>カメラのタイプ.</returns>
		public TYPE GetCameraType()
		{
			return this.now_type;
		}

		/// <summary>
		/// 通常カメラの弾撃ち演出カメラ開始.
		/// </summary>
		/// <param name="ship_obj">撃ってる船.</param>
		/// <param name="target">撃たれてる船.</param>
		public BossNormalBulletCamera StartNormalBulletCamera(GameObject ship_obj, GameObject target)
		{
			// 通常カメラ.
			this.ChangeCamera(TYPE.NORMAL_0);
			this.normal_camera.SetUpdate(false);

			BossNormalBulletCamera bullet_cam = this.gameObject.AddComponent<BossNormalBulletCamera>();
			bullet_cam.Start(ship_obj, target);

			// Storing the component lets Update poll IsFinish and destroy it when it is done.
			this.effect_camera_base = bullet_cam;

			this.step = STEP.UPDATE;
			is_finish_effect = false;

			return bullet_cam;
		}
		
		public BossNormalBulletCamera2 StartNormalBulletCamera2(GameObject ship_obj, GameObject target)
		{
			// 通常カメラ.
			this.ChangeCamera(TYPE.NORMAL_0);
			this.normal_camera.SetUpdate(false);
			
			BossNormalBulletCamera2 bullet_cam = this.gameObject.AddComponent<BossNormalBulletCamera2>();
			bullet_cam.Start(ship_obj, target);

			this.effect_camera_base = bullet_cam;
			
			this.step = STEP.UPDATE;
			is_finish_effect = false;

			return bullet_cam;
		}

		/// <summary>
		/// ミサイル用のエフェクトカメラ開始.
		/// </summary>
		/// <param name="ship_obj">撃ってる船.</param>
		/// <param name="target">撃たれてる船.</param>
		public BossMissileCamera StartMissileCamera(GameObject ship_obj, GameObject target)
		{
			//ミサイルカメラ演出中なら何もしない.
			if(effect_camera_base != null){
				// Returns null while another effect camera is active, so callers must check the
				// result.
				return null;
			}
			// 通常カメラ.
			this.ChangeCamera(TYPE.NORMAL_0);
			this.normal_camera.SetUpdate(false);

			BossMissileCamera missile_cam = this.gameObject.AddComponent<BossMissileCamera>();
			missile_cam.Start(ship_obj, target);

			this.effect_camera_base = missile_cam;

			this.step = STEP.UPDATE;
			is_finish_effect = false;

			return missile_cam;
		}
		
		public BossMissileCamera2 StartMissileCamera2(GameObject ship_obj, GameObject target)
		{
			//ミサイルカメラ演出中なら何もしない.
			if(effect_camera_base != null){
				return null;
			}
			// 通常カメラ.
			this.ChangeCamera(TYPE.NORMAL_0);
			this.normal_camera.SetUpdate(false);
			
			BossMissileCamera2 missile_cam = this.gameObject.AddComponent<BossMissileCamera2>();
			missile_cam.Start(ship_obj, target);

			this.effect_camera_base = missile_cam;
			
			this.step = STEP.UPDATE;
			is_finish_effect = false;

			return missile_cam;
		}

		/// <summary>
		/// 通常カメラのスクリプト取得.
		/// 呼んだ先で通常カメラの設定を行いたい時用.
		/// </summary>
		public BossNormalCamera GetNormalCamera()
		{
			return this.normal_camera;
		}

		/// <summary>
		/// 演出用カメラの再生が終了したかどうか
		/// </summary>
		/// <returns>The finish effect.</returns>
		public bool IsFinishEffect()
		{
			return this.is_finish_effect;
		}

		/// <summary>
		/// カメラの視点座標を変更する.
		/// </summary>
		/// <param name="look_at">見る対象の座標.</param>
		/// <param name="is_smooth">滑らかに変更するかどうか.</param>
		public void SetLookAt(Vector3 look_at, bool is_smooth)
		{
			if (main_camera == null) {
				return;
			}

			this.look_at = look_at;
			// When smooth, only the target is stored and UpdateLookAt turns toward it over later
			// frames; otherwise the camera also snaps to it now.
			if(!is_smooth){
				main_camera.transform.LookAt(look_at);
			}
		}

		/// <summary>
		/// Ons the destroy.
		/// </summary>
		void OnDestroy()
		{
			// Clearing the static keeps Get from returning a destroyed manager.
			camera_manager = null;
		}
	}
}
