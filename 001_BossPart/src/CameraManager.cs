/*
 * Owns the battle's main camera. Start records the poses of the four named placement cameras,
 * hides them, and moves the main camera to the normal pose for the player's side. A NormalCamera
 * follows the player ship until a Start…Camera call pauses it and adds an effect camera component.
 * Update polls that component; when it reports finished, Update destroys it, resets and resumes
 * the normal camera, and raises the IsFinishEffect flag. The look direction eases toward the point
 * given to SetLookAt.
 */
using System.Security.Cryptography;
using UnityEngine;


public class CameraManager : MonoBehaviour
{
	#region VARIABLE
	static private CameraManager camera_manager;

	public enum TYPE
	{
		NORMAL_0 = 0,
		NORMAL_1,
		MISSILE,
		MAGIC,

		MAX,
	}
	/// <summary>
	/// Ordered to match TYPE, so cam, camera_pos and camera_rot are indexed by the enum value.
	/// </summary>
	private string[] camera_name = { "CameraMain_0", "CameraMain_1", "MissileCamera", "MagicCamera" };

	private enum STEP
	{
		INIT = 0,
		UPDATE,
		END,
	}

	private TYPE now_type;

	//メインカメラ(カメラシェイク用)
	private GameObject main_camera;

	//カメラの座標と回転
	private GameObject[] cam;
	private Vector3[] camera_pos;
	private Quaternion[] camera_rot;

	private bool is_finish_effect = false;

	//エフェクト用のカメラ
	private GameObject camera_base;
	private EffectCameraBase effect_camera_base;

	//通常カメラ
	private NormalCamera normal_camera;

	//ステップ
	private STEP step = STEP.INIT;



	//カメラの向く方向平時と爆発カメラ時の向く方向が違う
	private Vector3 look_at;
	private Animator animator;

	#endregion

	#region PROPERTY

	//カメラをシェイクさせる
	public void ShakeCamera()
	{
		iTween iTween = camera_base.GetComponent<iTween>();

		// Does nothing while a shake is already running on CameraBase or while an effect camera is
		// active.
		if (iTween != null || effect_camera_base != null)
		{
			return;
		}

		// Shakes by up to 0.3 on x and 0.5 on y for 0.5 seconds, starting after a 0.1 second
		// delay.
		iTween.ShakePosition(camera_base, iTween.Hash("x", 0.3f, "y", 0.5f, "delay", 0.1f, "time", 0.5f));
	}
    
    private float normal_camera_scale_xz;

    private Vector3 look_pos;
    private float angle;
    private Vector3 start_pos;
    private float look_rate;
    private float effect_timer;

    /// <summary>
    /// Both ships need a CapsuleCollider. With heights 4 and 6 and radii 1 and 3, the averages are
    /// 5 and 2. That gives scale_xz = 0.5 × 5 / 10 = 0.25 and scale_y = 0.5 × 2 / 5 = 0.2.
    /// </summary>
    private void CalcCameraScale(out float scale_xz,out float scale_y)
    {
        ShipControl[] ship_ctrl = BattleSceneManager.Instance.ship_ctrl;

        float show_width = 10f;
        float show_height = 5f;

        CapsuleCollider collider = ship_ctrl[0].gameObject.GetComponent<CapsuleCollider>();
        float height1 = collider.height;
        float radius1 = collider.radius;

        collider = ship_ctrl[1].gameObject.GetComponent<CapsuleCollider>();
        float height2 = collider.height;
        float radius2 = collider.radius;

        float max_height = (height1 + height2) * 0.5f;
        float max_radius = (radius1 + radius2) * 0.5f;

        scale_xz = 0.5f * max_height / show_width;
        scale_y = 0.5f * max_radius / show_height;
    }


	private void SetCameraAnimScale()
	{
		//カメラのアニメーションの調整
		GameObject camera_obj = GameObject.Find("CameraBase/Main Camera");

		Animation animation = camera_obj.GetComponent<Animation>();
		animation.enabled = true;

        float w, h;
        CalcCameraScale(out w, out h);

        // The first computed value goes to both x and y, and the second to z.
        camera_base.gameObject.transform.localScale = new Vector3(w,w,h);
    }

	#endregion

	#region DELEGATE


	#endregion

	#region EVENT
	private void Awake()
	{
		camera_manager = this;

		now_type = TYPE.NORMAL_0;
		// Each array gets TYPE.MAX slots, which is four, one per name in camera_name.
		cam = new GameObject[(int)TYPE.MAX];
		camera_pos = new Vector3[(int)TYPE.MAX];
		camera_rot = new Quaternion[(int)TYPE.MAX];

		step = STEP.INIT;
	}

	private void Start()
	{

		camera_base = GameObject.Find("CameraBase");

        float sw, sh;
        CalcCameraScale(out sw,out sh);
        // The normal camera uses the horizontal scale enlarged by 20%, so 0.25 becomes 0.3.
        normal_camera_scale_xz = sw * 1.2f;

        normal_camera = this.gameObject.AddComponent<NormalCamera>();
		int my_index = BattleSceneManager.Instance.GetMyIndex();
		if (my_index < 0)
		{
			my_index = 0;
		}
		normal_camera.Start(BattleSceneManager.Instance.ship[my_index], Vector3.zero, normal_camera_scale_xz);
		normal_camera.SetUpdate(true);

		main_camera = GameObject.Find("Main Camera");
		main_camera.transform.LookAt(Vector3.zero);

		Camera camera = main_camera.GetComponent<Camera>();
		camera.fieldOfView = 54f;

		for (int i = 0; i < (int)TYPE.MAX; i++)
		{
			cam[i] = GameObject.Find(camera_name[i]);
			camera_pos[i] = cam[i].transform.position;
			camera_rot[i] = cam[i].transform.rotation;
			// Placement cameras only supply poses, so each is disabled once its position and
			// rotation are copied.
			cam[i].SetActive(false);
		}

		//初期状態のカメラ
		ChangeCamera(TYPE.NORMAL_0);
	}



	private void UpdateLookAt()
	{
		if (main_camera == null)
		{
			return;
		}

		float quake_rota = 6f;
		Quaternion q = Quaternion.LookRotation(look_at - main_camera.transform.position);
		// Turns deltaTime × 6 of the remaining way each frame, capped at 1. At 30 fps that is 0.2
		// per frame, so the turn eases out over several frames.
		float time_ratio = Time.deltaTime * quake_rota;
		if (time_ratio > 1f)
		{
			time_ratio = 1f;
		}
		main_camera.transform.rotation = Quaternion.Slerp(main_camera.transform.rotation, q, time_ratio);
	}

	private void Update()
	{
		if (effect_camera_base == null || effect_camera_base.IsFinish())
		{
			if (now_type == TYPE.NORMAL_0)
			{

			}
			else if (now_type == TYPE.NORMAL_1)
			{

			}
		}

		UpdateLookAt();

		switch (step)
		{
			case STEP.INIT:
				break;

			case STEP.UPDATE:

				// After cleanup, step returns to INIT. is_finish_effect then stays true until the
				// next ChangeCamera or Start…Camera call clears it.
				if (effect_camera_base.IsFinish())
				{
					is_finish_effect = true;
					GameObject.Destroy(effect_camera_base);
					effect_camera_base = null;
					normal_camera.ResetCamera();
					normal_camera.SetUpdate(true);
					step = STEP.INIT;
				}

				break;
			case STEP.END:
				is_finish_effect = false;
				break;
		}

	}

	///カメラ変更(一人称、二人称、ズームなどMAX4種類)
	public void ChangeCamera(TYPE type)
	{
        // A player whose index is not 0 gets the opposite placement, NORMAL_1.
        if(type == TYPE.NORMAL_0 &&BattleSceneManager.Instance.GetMyIndex() != 0)
        {
            type = TYPE.NORMAL_1;
        }
		main_camera.transform.position = camera_pos[(int)type];
		main_camera.transform.rotation = camera_rot[(int)type];
		now_type = type;
		is_finish_effect = false;
		// Resetting step to INIT stops Update from polling the effect camera.
		step = STEP.INIT;
	}

	///現在のカメラの型を取得
	public TYPE GetCameraType()
	{
		return now_type;
	}

	///通常弾の演出カメラを再生
	////爆発にはダメージの種類や与えた側の情報を与えこれで焼く属性)ごとにかっこよく見せる
	public NormalBulletCamera StartNormalBulletCamera(GameObject ship_obj, GameObject target)
	{
		// Unlike the missile variants, this starts even while another effect camera is active,
		// replacing the one Update tracks.
		ChangeCamera(TYPE.NORMAL_0);
		normal_camera.SetUpdate(false);

		NormalBulletCamera camera = this.gameObject.AddComponent<NormalBulletCamera>();

		camera.Start(ship_obj, target);
		effect_camera_base = camera;
		step = STEP.UPDATE;
		is_finish_effect = false;
		return camera;
	}

    public NormalBulletCamera2 StartNormalBulletCamera2(GameObject ship_obj, GameObject target)
    {
        ChangeCamera(TYPE.NORMAL_0);
        normal_camera.SetUpdate(false);

        NormalBulletCamera2 camera = this.gameObject.AddComponent<NormalBulletCamera2>();

        camera.Start(ship_obj, target);
        effect_camera_base = camera;
        step = STEP.UPDATE;
        is_finish_effect = false;
        return camera;
    }
	///ミサイル演出カメラ再生
	public MissileCamera StartMissileCamera(GameObject ship_obj, GameObject target)
	{
		// Returns null while an effect camera is active, so callers must handle a refused request.
		if( effect_camera_base != null )
		{
			return null;
		}

		ChangeCamera(TYPE.NORMAL_0);
		normal_camera.SetUpdate(false);

		MissileCamera camera = this.gameObject.AddComponent<MissileCamera>();
		camera.Start(ship_obj, target);
		effect_camera_base = camera;
		step = STEP.UPDATE;
		is_finish_effect = false;
		return camera;
	}

    public MissileCamera2 StartMissileCamera2(GameObject ship_obj, GameObject target)
    {
        if (effect_camera_base != null)
        {
            return null;
        }

        ChangeCamera(TYPE.NORMAL_0);
        normal_camera.SetUpdate(false);

        MissileCamera2 camera = this.gameObject.AddComponent<MissileCamera2>();
        camera.Start(ship_obj, target);
        effect_camera_base = camera;
        step = STEP.UPDATE;
        is_finish_effect = false;
        return camera;
    }

    //通常のカメラを取得
    public NormalCamera GetNormalCamera()
	{
		return normal_camera;
	}

	//エフェクトカメラ終了のフラグを取る
	public bool IsFinishEffect()
	{
		return is_finish_effect;
	}

	///カメラの見る場所情報をセッティング
	public void SetLookAt(Vector3 look_at, bool is_smooth)
	{
		if (main_camera == null)
		{
			return;
		}

		this.look_at = look_at;

		// With smoothing, UpdateLookAt reaches the stored point gradually; without it, the camera
		// snaps to it now.
		if (is_smooth == false)
		{
			main_camera.transform.LookAt(look_at);
		}
	}
	#endregion

	#region PRIVATE_METHOD

	public static CameraManager Instance
	{
		get
		{
			return camera_manager;
		}
	}

	public GameObject MainCamera
	{
		get
		{
			return main_camera;
		}
	}

	#endregion
}
