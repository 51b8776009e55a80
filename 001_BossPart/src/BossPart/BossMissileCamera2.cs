/*
 * Drives the main camera through a short missile-launch shot for a ship firing at a target, one
 * state-machine step per frame. Start(ship_obj, target) must run before the first Update, because
 * Update reads components from both objects on every frame. INIT aims at the average of the ship's
 * first row of shot points. LOOKUP_MISSILE then follows the ship's nearby rising missiles until
 * they fall. UPDATE holds the view for about 0.2 s and sets is_finish. The camera position is
 * rebuilt every frame beside the target's collision centre, on a z side picked once at random in
 * Start.
 */
using System;
using UnityEngine;

namespace BossPart
{
    public class BossMissileCamera2 : EffectCameraBase
    {
        /// <summary>
        /// Update moves INIT to LOOKUP_MISSILE, then to UPDATE, then to END, taking at most one
        /// step per frame because the switch runs once per call.
        /// </summary>
        enum STEP
        {
            INIT,
            LOOKUP_MISSILE,
            LOOK_DOWN,
            UPDATE,
            END,
        }

        float timer;        
        float scale;
        GameObject ship_obj;
        GameObject target;
        Vector3 cam_pos;
        Vector3 look_at;        
        /// <summary>
        /// Number of non-null shot points found in INIT. LOOKUP_MISSILE only re-aims at the
        /// missiles once it counts at least this many of them.
        /// </summary>
        int shot_point_cnt;
        GameObject on_missile_camera;
        STEP step;
        /// <summary>
        /// Rolled once in Start in the range 0..9: values 0–4 put the camera on the +z side of the
        /// target and 5–9 on the -z side, so the side stays the same for the whole shot.
        /// </summary>
        int rand;
        #region MONO_BEHAVIOUR_METHODS

        public override void Awake()
        {
            base.Awake();
            step = STEP.INIT;            
        }

        public override void Start()
        {
            base.Start();
            rand = UnityEngine.Random.Range(0, 10);
        }

        public override void Update()
        {
            // The components are fetched again on every frame rather than cached, so ship_obj and
            // target must still exist for as long as this effect runs.
            var main_camera = BossCameraManager.Get().MainCamera;
            float length = 0f;

            var ball_coll = ship_obj.GetComponent<CapsuleCollider>();
            var ship_control = ship_obj.GetComponent<BossShipControl>();
            var target_coll = target.GetComponent<CapsuleCollider>();
            var enemy_control = target.GetComponent<BossShipControl>();

            // Camera offset from the target: plus radius in x and y, and plus or minus (target
            // height − ship diameter) in z. Example: centre (0,0,0), radius 2, height 10, ship
            // radius 1 gives (2, 2, ±8).
            var center = enemy_control.GetCollisionCenter();
            cam_pos = center;
            cam_pos.x += target_coll.radius;
            cam_pos.y += target_coll.radius;
            if(rand < 5){
                cam_pos.z += (target_coll.height - ball_coll.radius * 2f);    
            }
            else{
                cam_pos.z -= (target_coll.height - ball_coll.radius * 2f);    
            }

            switch (step)
            {
                // 初期化
                case STEP.INIT:
                    Vector3 total_point = Vector3.zero;
                    var info = ship_control.battle_ship_info;

                    // 発射口の平均位置を注視点に設定
                    shot_point_cnt = 0;
                    // Only row 0 of ShotPoint is averaged, and null entries are neither summed nor
                    // counted. Example: points at x=0 and x=4 give look_at.x = 2.
                    for (int j = 0; j < info.ShotPoint[0].Length; ++j)
                    {
                        if (info.ShotPoint[0][j] != null)
                        {
                            total_point += info.ShotPoint[0][j].transform.position;
                            ++shot_point_cnt;
                        }
                    }
                    look_at = total_point / shot_point_cnt;

                    // The up vector is reset before placing the camera, so the first aim starts
                    // level whatever orientation was left from before.
                    main_camera.transform.up = Vector3.up;
                    main_camera.transform.position = cam_pos;

                    BossCameraManager.Get().SetLookAt(look_at, false);
                    step = STEP.LOOKUP_MISSILE;
                    break;

                // ミサイルを見る
                case STEP.LOOKUP_MISSILE:

                    // Gathers this player's MISSILE_NORMAL objects. The later cast to
                    // BossNormalMissile expects every result to be that type.
                    var list = BossAttackObjectManager.Instance.SearchObject(BossBattleSceneManager.Instance.GetMyIndex(), AttackObject.TYPE.MISSILE_NORMAL);
                    int c = 0;
                    total_point = Vector3.zero;

                    on_missile_camera = null;
                    bool is_down = true;

                    for (int i = 0; i < list.Length; ++i)
                    {
                        // A missile counts only if it is within 20 units of the firing ship and
                        // IsUpper is true.
                        length = (list[i].transform.position - ship_obj.transform.position).magnitude;                        
                        if (length > 20f)
                        {
                            continue;            
                        }
                        var missile = (BossNormalMissile)list[i];
                        if (missile.IsUpper == false)
                        {
                            continue;
                        }

                        total_point += missile.transform.position;
                        ++c;
                        // After the loop this holds the last qualifying missile in list order, or
                        // null if none qualified.
                        on_missile_camera = missile.gameObject;
                        var rigid = missile.GetComponent<Rigidbody>();

                        // is_down stays true only when every counted missile has a negative y
                        // velocity. It is also true when no missile was counted.
                        if (rigid.velocity.y >= 0f)
                        {
                            is_down = false;            
                        }
                    }
                    // Example: with 3 shot points and only 2 missiles counted, look_at keeps its
                    // previous value instead of jumping to a partial average.
                    if (c >= shot_point_cnt)
                    {
                        look_at = total_point / c;
                    }

                    main_camera.transform.position = cam_pos;
                    BossCameraManager.Get().SetLookAt(look_at, true);

                    // The shot moves on once the missiles are falling and either none is being
                    // tracked, or the tracked missile's x lies within one target diameter (2 ×
                    // radius) of the target centre.
                    if (is_down)
                    {
                        bool is_attack = false;
                        if( on_missile_camera == null){
                            is_attack = true;                            
                        }
                        else{
                            length = Mathf.Abs( on_missile_camera.transform.position.x - enemy_control.GetCollisionCenter().x);

                            if( length < (target_coll.radius + target_coll.radius)){
                                is_attack = true;
                            }
                        }
                        
                        if(is_attack){
                            timer = 0f;
                            step = STEP.UPDATE;
                        }
                    }
                    
                    break;
                // ミサイルを見下ろし
                case STEP.LOOK_DOWN:
                    var enemy = target.gameObject.GetComponent<BossShipControl>();
                    var coll = target.gameObject.GetComponent<CapsuleCollider>();
                    length = on_missile_camera.transform.position.y - enemy.GetCollisionCenter().y;
                    cam_pos = on_missile_camera.transform.position;
                    cam_pos.y += coll.height;
                    look_at = enemy.GetCollisionCenter();

                    main_camera.transform.position = cam_pos;
                    BossCameraManager.Get().SetLookAt(look_at, true);

                    if (length < (coll.radius + coll.radius) )
                    {
                        timer = 0f;
                        step = STEP.UPDATE;
                    }                    
                    break;
                // アップデート
                case STEP.UPDATE:
                    main_camera.transform.position = cam_pos;
                    BossCameraManager.Get().SetLookAt(look_at, true);

                    // The final view is held for just over 0.2 s of frame time, then is_finish
                    // signals the end and END does nothing more.
                    timer += Time.deltaTime;
                    if (timer > 0.2f)
                    {
                        step = STEP.END;
                        is_finish = true;
                    }
                    break;
                // エンド
                case STEP.END:
                    break;
                default:
                    break;
            }
        }
        #endregion

        // スタート
        public void Start(GameObject ship_obj, GameObject target)
        {
            // Resets the effect to INIT for a new ship and target pair. The Awake-time step is
            // overwritten here, and rand keeps the value rolled in Start.
            this.ship_obj = ship_obj;
            this.target = target;
            timer = 0f;            
            step = STEP.INIT;            
        }
    }
}
