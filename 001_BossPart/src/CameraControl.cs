/*
 * Turns its GameObject toward a stored look point, either at once through LookAt or gradually by
 * slerping part of the way on each frame.
 */
using UnityEngine;

/**
 * カメラの注視点制御
 */
public class CameraControl : MonoBehaviour
{
	//--------------------
	// 注視点
	//--------------------
	public Vector3 look_at;
	private bool is_update_smooth_lookat;

	//--------------------
	// 初期設定
	//--------------------
	void Awake ()
	{
		// Starting one unit ahead keeps the current facing if smoothing is enabled before any
		// SetLookAt call.
		look_at = gameObject.transform.position + gameObject.transform.forward;
		is_update_smooth_lookat = false;
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		// 滑らかに注視点を補完する
		if (is_update_smooth_lookat)
		{
			float speed = 6.0f;

			Quaternion look_rotation_target = Quaternion.LookRotation (look_at - gameObject.transform.position);
			// t = deltaTime × 6, capped at 1: at 60 fps that covers 0.1 of the remaining angle per
			// frame, so the turn eases out.
			float t = Time.deltaTime * speed;
			if (t > 1.0f)
			{
				t = 1.0f;
			}
			gameObject.transform.rotation = Quaternion.Slerp (gameObject.transform.rotation, look_rotation_target, t);
		}
	}

	public void SetSmoothLookAtEnable (bool flag)
	{
		is_update_smooth_lookat = flag;
	}

	/// <summary>
	/// カメラの向きを設定する
	/// </summary>
	/// <param name="look_at">注視点</param>
	/// <param name="is_smooth">true:滑らかに補完する</param>
	public void SetLookAt (Vector3 look_at, bool is_smooth)
	{
		this.look_at = look_at;
		// A non-smooth call snaps at once and also turns off any smoothing in progress.
		if (is_smooth == false)
		{
			gameObject.transform.LookAt(look_at);
		}
		is_update_smooth_lookat = is_smooth;
	}
}
