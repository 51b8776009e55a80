/*
 * Launches a boss ship's upper launcher group in two phases: each missile first rises toward a
 * point near the ship, then curves onto the target ship. Init stores the shooter index, target,
 * missile type and arrival time. Start begins a missile camera when the shooter is the local
 * player, then builds the volley: each launch point gets a shuffled delay and a velocity that
 * reaches a nearby raised point in half the arrival time. Update spawns each missile when its
 * delay passes and tracks it in bullet_list. Once a tracked missile stops rising, it gets a new
 * constant force that brings it to the target after another half of the arrival time. The
 * component destroys itself when the volley ends or when a timeout expires.
 */
using UnityEngine;
using System.Collections.Generic;
using BossPart;

namespace BossPart
{
    public class BossShotNormalMissile2 : MonoBehaviour
    {
        /// <summary>
        /// Spacing between launch delays in seconds: 0, 0.1, 0.2, ... before shuffling.
        /// </summary>
        private const float SHOT_INTERVAL = 0.1f;
        private const float shoot_out_ratio = 0.5f; // 射出開始から総時間の内のいくつめで射出終了か (最後の射出から到達するまでの間 = 直進 = 空中戦の時間になる)
        /// <summary>
        /// Downward acceleration for the launch phase. CalcShotVel assumes it, and Update applies
        /// it as each missile's constant force.
        /// </summary>
        private const float GRAVITY = -98.0f;

        /// <summary>
        /// Update acts only in SHOOT_OUT, which Start enters after building the volley.
        /// </summary>
        private enum STEP
        {
            INIT = 0,
            SHOOT_OUT,	// 放出
            STRAIGHT,	// 直進
            END,
        }

        // Member
        private int index;
        private GameObject target;
        private AttackObject.TYPE missile_type;
        private int bullet_num;		// 最大弾数
        /// <summary>
        /// Total flight time in seconds, set by Init. Each of the two phases lasts arrival_time *
        /// shoot_out_ratio, and the component stops arrival_time + 1 seconds after the volley
        /// starts.
        /// </summary>
        private float arrival_time;
        private float timer;
        private STEP step;

        float[][] shot_lag = new float[2][];
        bool[][] is_shot = new bool[2][];
        Vector3[][] shot_vel = new Vector3[2][];
        GameObject[][] shotPoint = new GameObject[2][];
        /// <summary>
        /// Missiles still in their rising phase. Each is removed once it has been retargeted, so
        /// every missile is retargeted at most once.
        /// </summary>
        List<GameObject> bullet_list = new List<GameObject>();

        // Method
        void Awake ()
        {
            timer = 0.0f;
            step = STEP.INIT;
        }

        /// <summary>
        /// Must run before Start, which reads these fields. arrival_time must be nonzero, because
        /// CalcShotVel and Update divide by half of it.
        /// </summary>
        public void Init (int index, GameObject target, AttackObject.TYPE missile_type, float arrival_time)
        {
            this.index = index;
            this.target = target;
            this.missile_type = missile_type;
            this.arrival_time = arrival_time;
        }

        // Use this for initialization
        void Start ()
        {
            // カメラ演出開始
            if (index == BossBattleSceneManager.Instance.GetMyIndex())
            {
                BossCameraManager.Get ().StartMissileCamera2 (this.gameObject, target);
            }

            // Only the upper group is built, so group 1 of the jagged arrays stays null; Update
            // reads only group 0.
            ShotUpperMissile (index, target, missile_type);
            step = STEP.SHOOT_OUT;
        }

        /// <summary>
        /// Same ballistic solve as the single-phase volley, but the flight time is arrival_time *
        /// shoot_out_ratio and the stage velocity is added. Example: arrival_time 4 gives 2 s;
        /// horizontal distance 20 gives speed 10; a rise of 6 with gravity -98 gives vy = (6 + 196)
        /// / 2 = 101.
        /// </summary>
        Vector3 CalcShotVel (Vector3 shot_pos, Vector3 target_pos, float gravity)
        {
            // 水平方向の位置の差分を求める
            Vector3 distance = target_pos - shot_pos;
            distance.y = 0.0f;

            // 垂直方向の差分を求める
            float start_height = shot_pos.y;
            float target_height = target_pos.y;

            // 水平方向の距離を求める
            float distance_mag = distance.magnitude;

            // 指定時間後に到達する速度を求める
            float second = arrival_time * shoot_out_ratio;
            float vel_mag = distance_mag / second;
            Vector3 ret_vel = distance.normalized * vel_mag;
            // Adding stage_velocity carries the scene's motion into the launch. Its y part is
            // overwritten below, so only its horizontal part survives.
            ret_vel += BossBattleSceneManager.Instance.stage_velocity;

            /*
                高さの差分を求める
                heihgt = 1/2 * g * t^2 + vel * t
                heihgt - 1/2 * g * t^2 = vel * t
                vel[x, z] * t = distance・・・①
                heihgt * t - 1/2 * g * t^3 = vel[y] * t・・・②

                ②の式を整理する
                vel[y] = (height - 1/2 * g * t^2) / t
                tを代入するとvel[y]が求まる
            */
            float g = gravity;
            float vel_y = (target_height - start_height - 1.0f / 2.0f * g * second * second) / second;
            ret_vel.y = vel_y;
            return ret_vel;
        }

        void ShotUpperMissile (int index, GameObject target, AttackObject.TYPE missile_type)
        {
            BossShipControl my_battle_ship_ctrl = this.gameObject.GetComponent<BossShipControl> ();
            BossShipControl target_ctrl = target.GetComponent<BossShipControl> ();

            // Here the target must carry BossShipControl, because its center and collider are read
            // directly.
            Vector3 enemy_center_pos = target_ctrl.GetCollisionCenter ();
            CapsuleCollider col = target_ctrl.GetComponent<CapsuleCollider> ();
            // This ship's own capsule radius sets the height of the intermediate aim point.
            CapsuleCollider my_col = this.gameObject.GetComponent<CapsuleCollider> ();

            // 上部発射リストを作る
            GameObject[] shot_point = my_battle_ship_ctrl.battle_ship_info.ShotPoint [1];
            shotPoint [0] = shot_point;

            shot_lag [0] = new float[shot_point.Length];
            is_shot [0] = new bool[shot_point.Length];

            // 発射口の数を算出
            int shotNum = 0;
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (shot_point [i] != null)
                {
                    shotNum++;
                }
            }

            // 発射タイミングをずらす
            float[] rand_lag = new float[shotNum];
            shot_vel [0] = new Vector3[shot_point.Length];

            for (int i = 0; i < shot_point.Length; i++)
            {
                if (i < shotNum)
                {
                    rand_lag [i] = SHOT_INTERVAL * i;
                }
                if (shot_point [i] != null)
                {
                    // 敵ターゲッティングポイントを決める
                    Vector3 target_pos = enemy_center_pos;
                    // The offset lies within the straight section of the target's capsule and is
                    // applied along world z.
                    float rand_range = col.height * 0.5f - col.radius;
                    float y_offset = Random.Range (-rand_range, rand_range);
                    target_pos.z += y_offset;

                    // 自身を基準に少しアスペクト比を歪める
                    target_pos -= shot_point [i].transform.position;
                    target_pos *= 0.2f;		// 座標変換
                    target_pos += shot_point [i].transform.position;

                    // 船の高さ分のオフセットを加える
                    target_pos.y += my_col.radius * 3.0f;

                    shot_vel [0] [i] = this.CalcShotVel (shot_point [i].transform.position, target_pos, GRAVITY);
                }
                is_shot [0] [i] = false;
            }

            rand_lag = ArrayUtil.ShuffleArray (rand_lag);
            // CopyTo writes the shuffled delays into the first shotNum entries by position, not by
            // non-null slot. Any later entries keep a delay of 0.
            rand_lag.CopyTo (shot_lag [0], 0);
        }

        void ShotDownerMissile (int index, GameObject target, AttackObject.TYPE missile_type)
        {
            BossShipControl my_battle_ship_ctrl = this.gameObject.GetComponent<BossShipControl> ();
            BossShipControl target_ctrl = target.GetComponent<BossShipControl> ();

            Vector3 enemy_center_pos = target_ctrl.GetCollisionCenter ();
            CapsuleCollider col = target_ctrl.GetComponent<CapsuleCollider> ();

            // 下部発射リストを作る
            GameObject[] shot_point = my_battle_ship_ctrl.battle_ship_info.ShotPoint [ 1];
            shotPoint [ 1] = shot_point;

            shot_lag [ 1] = new float[shot_point.Length];
            is_shot [ 1] = new bool[shot_point.Length];

            // 発射口の数を算出
            int shotNum = 0;
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (shot_point [i] != null)
                {
                    shotNum++;
                }
            }

            // 発射タイミングをずらす
            float[] rand_lag = new float[shotNum];
            shot_vel [ 1] = new Vector3[shot_point.Length];
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (i < shotNum)
                {
                    rand_lag [i] = SHOT_INTERVAL * i;
                }
                if (shot_point [i] != null)
                {
                    // 敵ターゲッティングポイントを決める
                    Vector3 target_pos = enemy_center_pos;
                    float rand_range = col.height * 0.5f - col.radius;
                    float y_offset = Random.Range (-rand_range, rand_range);
                    target_pos.z += y_offset;

                    shot_vel [ 1] [i] = this.CalcShotVel (shot_point [i].transform.position, target_pos, -GRAVITY);
                }
                is_shot [ 1] [i] = false;
            }
            rand_lag = ArrayUtil.ShuffleArray (rand_lag);

            rand_lag.CopyTo (shot_lag [1], 0);
        }

        // Update is called once per frame
        void Update ()
        {
            var myShipCtrl = this.gameObject.GetComponent<BossShipControl> ();
            switch (step)
            {
                case STEP.INIT:
                    break;
                case STEP.SHOOT_OUT:
                    // The timer measures time since the volley started and is used for both the
                    // launch delays and the timeout.
                    timer += Time.deltaTime;

                    // 終了判定
                    bool isEnd = true;

                    // 上部発射
                    Vector3 gravity = new Vector3 (0.0f, 0.0f, 0.0f);
                    for (int i = 0; i < is_shot [0].Length; i++)
                    {
                        if (!is_shot [0] [i] && timer >= shot_lag [0] [i])
                        {
                            if (shotPoint [0] [i] != null)
                            {
                                // 敵船から発射なので, 無視する対象に自機の情報を加える
                                List<GameObject> ignore_list = new List<GameObject> ();

                                ignore_list.Add (this.gameObject);

                                // Every missile in this volley is created with damage 0.
                                GameObject missile = myShipCtrl.CreateBullet (index, shotPoint [0] [i].transform.position, shot_vel [0] [i], 
                                                                              missile_type, ignore_list.ToArray (), true, 0);
                                // Tracked so that it can be retargeted when its rise ends.
                                bullet_list.Add (missile);

                                // 高低差
                                var rigidbody = missile.GetComponent<Rigidbody> ();
                                var constantForce = missile.GetComponent<ConstantForce> ();
                                // Setting the force to mass times GRAVITY gives exactly GRAVITY as
                                // acceleration, matching the launch solve.
                                gravity.y = rigidbody.mass * GRAVITY;
                                constantForce.force = gravity;
                            }
                            is_shot [0] [i] = true;
                        }

                        // 終わってはいない
                        if (!is_shot [0] [i])
                        {
                            isEnd = false;
                        }
                    }

                    // 弾がまだ無い場合は終了しない
                    if (bullet_list.Count == 0)
                    {
                        isEnd = false;
                    }

                    for (int i = 0; i < bullet_list.Count; ++i)
                    {
                        var bullet = bullet_list [i];
                        var rigidbody = bullet.GetComponent<Rigidbody> ();

                        // 再度高低差を計算する
                        if (rigidbody.velocity.y <= 0.0f)
                        {
                            BossShipControl target_ctrl = target.GetComponent<BossShipControl> ();

                            Vector3 enemy_center_pos = target_ctrl.GetCollisionCenter ();
                            CapsuleCollider col = target_ctrl.GetComponent<CapsuleCollider> ();


                            Vector3 target_pos = enemy_center_pos;
                            float rand_range = col.height * 0.5f - col.radius;
                            float y_offset = Random.Range (-rand_range, rand_range);
                            target_pos.z += y_offset;

                            // The second phase lasts as long as the first.
                            float second = arrival_time * shoot_out_ratio;

                            // Solves p + v*t + a*t^2/2 = target for a constant acceleration a over a
                            // further second seconds.
                            Vector3 target_vel = 2.0f * (target_pos - bullet.transform.position - rigidbody.velocity * second) / (second * second);

                            // 高低差
                            var constantForce = bullet.GetComponent<ConstantForce> ();
                            // Multiplying by mass turns the required acceleration into a force,
                            // which replaces the launch-phase gravity.
                            constantForce.force = rigidbody.mass * target_vel;

                            bullet_list.RemoveAt (i);
                        }
                    }

                    // The timeout ends the volley arrival_time + 1 seconds after it starts, even
                    // if missiles are still tracked. Destroy(this) removes only this component,
                    // not the missiles.
                    if ((isEnd && (bullet_list.Count == 0)) || timer > arrival_time + 1.0f)
                    {
                        Destroy (this);
                        step = STEP.END;
                    }
                    break;
                case STEP.STRAIGHT:
                    break;
                case STEP.END:
                    break;
            }
        }
    }
}
