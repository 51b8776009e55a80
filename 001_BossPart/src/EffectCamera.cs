/*
 * Effect camera that plays an animated camera prefab. Start(prefab, look_at, scale) instantiates
 * the prefab. Each Update then copies its position, scaled and offset by the main camera's parent,
 * onto the main camera, aiming at look_at in the same offset frame. It finishes once the playing
 * clip's time has elapsed at the assumed speed.
 */
using System.Security.Cryptography;
using UnityEngine;


public class EffectCamera : EffectCameraBase
{
	#region VARIABLE
	private GameObject cameraObject;
	private float timer;
	private float scale;

	Vector3 look_at;

	private enum STEP
	{
		INIT = 0,
		UPDATE,
		END,
	}

	private STEP step;

	#endregion

	#region PROPERTY


	#endregion

	#region DELEGATE


	#endregion

	#region EVENT
	public override void Awake()
	{
		base.Awake();
		step = STEP.INIT;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
        GameObject camera_base = CameraManager.Instance.MainCamera;

		//演出の後始末
		switch (step)
		{
			case STEP.INIT:
				break;

			case STEP.UPDATE:
				//animatorの終了判定
				Animator animator = cameraObject.GetComponent<Animator>();
				AnimatorClipInfo[] anim_clip_info = animator.GetCurrentAnimatorClipInfo(0);
				AnimationClip clip = anim_clip_info[0].clip;

				float ani_speed = 2.5f;
				// Duration is the clip length divided by 2.5, so a 5 second clip finishes after 2
				// seconds. The clip is read from Animator layer 0 every frame.
				float anim_len = clip.length / ani_speed;
				timer += Time.deltaTime;
				if (timer > anim_len)
				{
					step = STEP.END;
					is_finish = true;
				}

				camera_base.transform.position = cameraObject.transform.position * scale + camera_base.transform.parent.position;
				camera_base.transform.LookAt(look_at + camera_base.transform.parent.position);
				break;
			case STEP.END:
				break;
		}
	}

	public void Start(GameObject prf_camera, Vector3 look_at, float scale)
	{
		cameraObject = Instantiate(prf_camera);
		timer = 0f;
		this.look_at = look_at;
		this.scale = scale;
		step = STEP.UPDATE;
	}
	#endregion

	#region PRIVATE_METHOD


	#endregion
}
