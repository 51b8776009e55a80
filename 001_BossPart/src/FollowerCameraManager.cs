/*
 * Drives a main and a sub camera through a small step machine that Update polls every frame, with
 * LeanTween tweens doing most of the motion. The first Update moves from INIT to MISSION_START,
 * which starts one four-second move and then parks in WAIT; when that tween ends, IsMissionStart
 * turns true. Other code calls BattleCameraWork to cycle the main camera through four fixed poses,
 * and ChangeBossPartCameraWork to tween it near the player ship and then run a callback.
 * BeginPlayerDeadCameraWork switches to the sub camera, spawns explosion and smoke effects and
 * enters PLAYER_DEAD, after which each frame pushes the target and turns the sub camera toward it.
 */
using UnityEngine;
using MissionBattle.Follower;
using System;

public class FollowerCameraManager : BaseSingleton<FollowerCameraManager> {
    // 画面カメラなど
    [SerializeField]
    private GameObject mainCamera;
    [SerializeField]
    private GameObject  subCamera;

    /// <summary>
    /// Index into AnglePattern for BattleCameraWork, kept in 0..3: it only advances when a battle
    /// move tween completes, and wraps from 3 back to 0.
    /// </summary>
    private int cameraCount;
    private enum CameraStep
    {
        INIT,
        MISSION_START,
        BATTLE,
        PLAYER_DEAD,
        RUSH,           // THE FOLLOWER
        BURST,          // THE FOLLOWER
        MISSION_CLEAR,
        WAIT
    }

    public enum AnglePattern
    {
        Pattern1,
        Pattern2,
        Pattern3,
        Pattern4
    }

    // --------パブリック----------
    public bool IsMissionStart
    {
        get { return isMissionStart; }
    }

    // --------プライベート----------
    private GameObject target;

    private GameObject explosion_loop_obj;
    private GameObject smoke_loop_obj;

    /// <summary>
    /// Starts at INIT, the first enum member, so the first Update runs Init.
    /// </summary>
    private CameraStep cameraStep;
    private bool isMissionStart;

    void Start()
    {
        mainCamera.transform.position = new Vector3(10.9f, 11.0f, 17.0f);
        mainCamera.transform.rotation = Quaternion.Euler(13.5f, -21.0f, 6.2f);
    }

	/// <summary>
	/// BATTLE, MISSION_CLEAR and WAIT have empty cases, so in those steps only running tweens move
	/// the cameras.
	/// </summary>
	void Update ()
	{
        switch (cameraStep)
        {
            case CameraStep.INIT:
                Init();
                break;
            case CameraStep.MISSION_START:
                MissionStartCameraWork();
                break;
            case CameraStep.BATTLE:
                break;
            case CameraStep.PLAYER_DEAD:
                PlayerDeadCameraWork();
                break;
            case CameraStep.MISSION_CLEAR:
                break;
            case CameraStep.WAIT:
                break;
        }
    }
    
    private void OnStartMission()
    {
        isMissionStart = true;
    }

    private void Init()
    {
        cameraStep = CameraStep.MISSION_START;
    }

    private void MissionStartCameraWork()
    {
        // OnStartMission runs when this four-second move ends, which is what makes IsMissionStart
        // true.
        LeanTween.move(mainCamera, new Vector3(10.5f, 6.0f, -11.0f), 4.0f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(OnStartMission);

        // Leaving MISSION_START at once keeps Update from launching a new tween on every frame.
        cameraStep = CameraStep.WAIT;
    }

    private void PlayerDeadCameraWork()
    {
        // 自機をふっとばすように
        float rh_angle = target.transform.eulerAngles.z * Mathf.Deg2Rad;
        Vector3 vec = new Vector3(Mathf.Cos(rh_angle), Mathf.Sin(rh_angle), 0.0f);
        // Swapping x and z turns (cos, sin, 0) into (0, sin, cos): a z angle of 0° gives (0, 0,
        // 1), so the ship drifts along +z at 1.5 units per second; 90° gives (0, 1, 0), an upward
        // drift.
        var t = vec.x;
        vec.x = vec.z;
        vec.z = t;

        float Player_Speed = 1.5f;
        target.transform.position += vec * Player_Speed * Time.deltaTime;

        target.transform.position += new Vector3(0.0f, 0.0f, -0.0f) * Time.deltaTime;

        float ALL_CAMERA_LOOK_AT_SPEED = 6.0f;
        Vector3 tmp_next_ship_position = target.transform.position;
        Quaternion to = Quaternion.LookRotation(tmp_next_ship_position - subCamera.transform.position);
        // At 60 fps the factor is about 0.1, so the sub camera covers roughly a tenth of the
        // remaining turn each frame; the clamp at 1 stops a long frame from slerping past the look
        // rotation.
        float t2 = Time.deltaTime * ALL_CAMERA_LOOK_AT_SPEED;
        if (t2 > 1.0f) t2 = 1.0f;
        subCamera.transform.rotation = Quaternion.Slerp(subCamera.transform.rotation, to, t2);

        // The effects are re-placed on the target every frame, so they follow it as it is pushed.
        explosion_loop_obj.transform.position = target.transform.position;
        smoke_loop_obj.transform.position = target.transform.position;
    }

    public void ChangeBossPartCameraWork(FollowerPlayerShipControl playerControl, Action callback)
    {
        float time_offset = 0.0f;
        float t_time = 0.0f;

        var shipRenderer = playerControl.shipInfo.bounds;
        // Start point is the ship position offset by its bounds centre, then raised by the full
        // bounds height and pulled back by the full bounds depth.
        var from_center = playerControl.gameObject.transform.position + shipRenderer.center;

        var from = from_center;
        from.y += shipRenderer.size.y;
        from.z -= shipRenderer.size.z;

        // 中央
        var center = from_center;
        center.y += (shipRenderer.size.y) * 0.5f;

        // 終点位置
        var to = from_center;
        to.y += (shipRenderer.size.y) * 0.5f;
        to.z += (shipRenderer.size.z);

        float time = 1.0f;

        t_time += Time.deltaTime;

        time_offset += Time.deltaTime;

        if (time_offset >= time)
        {
            time_offset = time;
        }
        // time_offset starts at 0 on every call, so t equals this frame's deltaTime capped at 1;
        // at 60 fps t is about 0.017, putting the goal just past from on the way to center.
        float t = time_offset / time;

        Vector3 tmp_mainCameraPos = Vector3.Lerp(from, center, t);
        LeanTween.rotate(mainCamera, Vector3.zero, 1.5f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.move(mainCamera, tmp_mainCameraPos, 1.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
        {
            // Called directly when the move finishes, so callback must not be null.
            callback();
        });
    }

    public void BattleCameraWork()
    {
        // バトルのときはこのカメラ動かします（自機が動いてる時なので）
        AnglePattern pattern = ((AnglePattern)cameraCount);
        LeanTween.rotate(mainCamera, GetCameraAnglePattern(pattern), 2.0f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.move(mainCamera, GetCameraPositionPattern(pattern), 2.0f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(()=>
        {
            cameraCount ++;
            if (cameraCount > 3)
            {
                cameraCount = 0;
            }
        });
    }

    /// <summary>
    /// Copies the main camera's pose onto the sub camera before showing it, so the view does not
    /// jump when the cameras swap.
    /// </summary>
    public void BeginPlayerDeadCameraWork(GameObject targetObj)
    {
        Debug.Log("PlayerDeadCameraWork");

        mainCamera.GetComponent<Camera>().enabled = false;
        subCamera.GetComponent<Camera>().enabled = true;

        target = targetObj;

        float x_rand = UnityEngine.Random.Range(-13.0f, 13.0f);
        float z_rand = UnityEngine.Random.Range(-13.0f, 13.0f);

        Debug.Log("x_rand:" + x_rand);
        Debug.Log("z_rand:" + z_rand);

        subCamera.transform.position = mainCamera.transform.position;
        subCamera.transform.rotation = mainCamera.transform.rotation;

        explosion_loop_obj = GameObject.Instantiate<GameObject>(BaseSingleton<FollowerEffectManager>.Instance.prefabExplosionLoop);
        explosion_loop_obj.transform.parent = null;
        explosion_loop_obj.transform.position = target.transform.position;

        smoke_loop_obj = GameObject.Instantiate<GameObject>(BaseSingleton<FollowerEffectManager>.Instance.prefabExplosiveSmokeBig);
        smoke_loop_obj.transform.parent = null;
        smoke_loop_obj.transform.position = target.transform.position;

        // Set last, so PlayerDeadCameraWork only runs once target and both effect objects are
        // assigned.
        cameraStep = CameraStep.PLAYER_DEAD;
    }

    /// <summary>
    /// Shares its index with GetCameraAnglePattern, so each pattern pairs one position with one
    /// rotation; values outside the four patterns give the origin.
    /// </summary>
    private Vector3 GetCameraPositionPattern(AnglePattern pattern)
    {
        switch (pattern)
        {
            case AnglePattern.Pattern1:
                return new Vector3(5.5f, 6.6f, -8.7f);
            case AnglePattern.Pattern2:
                return new Vector3(-11.5f, -4.0f, -8.1f);
            case AnglePattern.Pattern3:
                return new Vector3(-11.2f, 12.0f, -8.1f);
            case AnglePattern.Pattern4:
                return new Vector3(24.0f, 12.0f, -11f);
            default:
                return Vector3.zero;
        }
    }

    private Vector3 GetCameraAnglePattern(AnglePattern pattern)
    {
        switch (pattern)
        {
            case AnglePattern.Pattern1:
                return new Vector3(13.0f, 0.5f, 5.0f);
            case AnglePattern.Pattern2:
                return new Vector3(1.8f, 22.0f, 17.0f);
            case AnglePattern.Pattern3:
                return new Vector3(23.0f, 13.0f, -13.0f);
            case AnglePattern.Pattern4:
                return new Vector3(16.5f, -36.0f, 4.0f);
            default:
                return Vector3.zero;
        }
    }

    void OnDestroy()
    {
        // Clears the shared static field so it no longer refers to this destroyed manager.
        BaseSingleton<FollowerCameraManager>.instance = null;
    }
}
