using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// エフェクトカメラ用.
	/// </summary>
	public class BossEffectCamera : EffectCameraBase
	{
		/// <summary>
		/// 行動.
		/// </summary>
		private enum STEP
		{
			INIT,		// 初期化.
			UPDATE,		// 更新.
			END,		// 終了.
		};

		/// <summary>
		/// カメラオブジェクト.
		/// </summary>
		private GameObject cameraObject;
		/// <summary>
		/// 経過時間.
		/// </summary>
		private float timer;
		/// <summary>
		/// カメラのスケール.
		/// </summary>
		private float scale;
		/// <summary>
		/// 視点座標.
		/// </summary>
		private Vector3 look_at;
		/// <summary>
		/// 行動.
		/// </summary>
		private STEP step = STEP.INIT;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		public override void Awake()
		{
			base.Awake();
			this.step = STEP.INIT;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start ()
		{
			base.Start();
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public override void Update ()
		{
			GameObject main_cam = BossCameraManager.Get().MainCamera;
			// 現在のステップ別に処理.
			switch (this.step) {
			// 初期化.
			case STEP.INIT:
				break;
			// 更新.
			case STEP.UPDATE:
				Animator animator = this.cameraObject.GetComponent<Animator>();
				AnimatorClipInfo[] info = animator.GetCurrentAnimatorClipInfo(0);
				// Reads the first clip on layer 0, so the prefab's animator must be playing a clip
				// here.
				AnimationClip clip = info[0].clip;

				float speed = 2.5f;
				// The effect ends after the clip length divided by 2.5; a 5-second clip ends after
				// 2 seconds.
				float player_time  = clip.length / speed;
				this.timer += Time.deltaTime;
				if (this.timer > player_time) {
					this.step = STEP.END;
					
					is_finish = true;
				}

				// The animated offset is scaled and added to the parent of the main camera, so the
				// path follows wherever that parent is.
				main_cam.transform.position				= this.cameraObject.transform.position * this.scale + main_cam.transform.parent.position;
				main_cam.transform.LookAt (this.look_at + main_cam.transform.parent.position);
				break;
			// 終了.
			case STEP.END:
				break;
			}
		}

		/// <summary>
		/// カメラ開始.
		/// </summary>
		/// <param name="prf_camera">カメラプレハブ.</param>
		/// <param name="look_at">視点.</param>
		/// <param name="scale">スケール.</param>
		public void Start(GameObject prf_camera, Vector3 look_at, float scale)
		{
			cameraObject   = Instantiate(prf_camera);
			this.timer		        = 0.0f;
			this.look_at	        = look_at;
			this.scale		        = scale;
			// Only this overload moves the camera into UPDATE; the base Start leaves it in INIT,
			// where nothing happens.
			this.step		        = STEP.UPDATE;
		}
	}
}
