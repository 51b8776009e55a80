/*
 * Fires a timed volley of arcing missiles from a boss ship's two launcher groups at a target ship,
 * then removes itself. Init stores the shooter index, target, missile type and damage. Start calls
 * both setup methods. Each one reads launch points from the ship's BossShipControl, picks a random
 * aim point along the target's capsule, solves a one-second ballistic launch velocity in
 * CalcShotVel and gives each launch point a shuffled delay. Update then advances a shared timer;
 * as each delay passes it spawns that missile through CreateBullet and sets a constant force as
 * its gravity. When every slot in both groups is marked fired, the component destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BossPart
{
    public class BossShotNormalMissile : MonoBehaviour
    {
        /// <summary>
        /// Spacing between launch delays in seconds. With n non-null launch points the delays are
        /// 0, 0.1, ..., 0.1*(n-1) before shuffling.
        /// </summary>
        private const float SHOT_INTERVAL = 0.1f;
        /// <summary>
        /// Acceleration that CalcShotVel assumes and that Update applies as the missile's constant
        /// force. The upper group uses it as given (downward); the lower group uses its negation
        /// (upward).
        /// </summary>
        private const float GRAVITY = -98.0f;

        /// <summary>
        /// Update acts only in UPDATE. Start moves the step from INIT to UPDATE, and END is set
        /// once every launch is done.
        /// </summary>
        private enum STEP
        {
            INIT = 0,
            UPDATE,
            END,
        }

        // Member
        private int index;
        private GameObject target;
        private AttackObject.TYPE missile_type;
        private float timer;
        private BossMissileCamera mc;
        private STEP step;
        private int damage;

        /// <summary>
        /// Jagged arrays indexed [group][slot]. Group 0 holds the upper launchers and group 1 the
        /// lower ones. Each inner array has the length of that group's launch-point array, null
        /// slots included.
        /// </summary>
        float[][] shot_lag = new float[2][];
        bool[][] is_shot = new bool[2][];
        Vector3[][] shot_vel = new Vector3[2][];
        GameObject[][] shotPoint = new GameObject[2][];

        // Method
        void Awake()
        {
            timer = 0.0f;
            step = STEP.INIT;
        }

        /// <summary>
        /// Must be called before the component's Start runs, because Start reads these fields to
        /// build both volleys. damage is passed unchanged to every missile created.
        /// </summary>
        public void Init(int index, GameObject target, AttackObject.TYPE missile_type, int damage)
        {
            this.index = index;
            this.target = target;
            this.missile_type = missile_type;
            this.damage = damage;
        }

        // Use this for initialization
        void Start()
        {
            // Both groups must be built before step becomes UPDATE, since Update indexes all four
            // jagged arrays for both groups.
            ShotUpperMissile(index, target, missile_type);
            ShotDownerMissile(index, target, missile_type);
            step = STEP.UPDATE;
        }

        /// <summary>
        /// Returns a launch velocity that reaches target_pos after a fixed flight time of 1 second
        /// under constant vertical acceleration gravity. The horizontal speed is horizontal
        /// distance divided by time; the vertical speed solves dy = vy*t + g*t*t/2. Example: start
        /// y 10, target y 0, horizontal distance 50, gravity -98 gives horizontal speed 50 and vy =
        /// (0 - 10 + 49) / 1 = 39.
        /// </summary>
        Vector3 CalcShotVel(Vector3 shot_pos, Vector3 target_pos, float gravity)
        {
            // 水平方向の位置の差分を求める
            Vector3 distance = target_pos - shot_pos;
            // Zeroing y leaves only the horizontal offset, so normalizing it gives the horizontal
            // heading.
            distance.y = 0.0f;

            // 垂直方向の差分を求める
            float start_height = shot_pos.y;
            float target_height = target_pos.y;

            // 水平方向の距離を求める
            float distance_mag = distance.magnitude;

            // 1秒後到達する速度を求める
            float bairitu = 1.0f;
            // bairitu is the flight time in seconds; dividing by it gives the speed that covers
            // the distance in that time.
            float vel_mag = distance_mag / bairitu;
            Vector3 ret_vel = distance.normalized * vel_mag;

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
            // The gravity term uses the same flight time. The force applied in Update must
            // therefore produce this same acceleration, or the missile passes away from the aim
            // point.
            float vel_y = (target_height - start_height - 1.0f / 2.0f * g * bairitu * bairitu) / bairitu;
            ret_vel.y = vel_y;
            return ret_vel;
        }

        void ShotUpperMissile(int index, GameObject target, AttackObject.TYPE missile_type)
        {
            // The launch points come from the BossShipControl on this same object, so the
            // component must sit on a ship that has one.
            BossShipControl my_battle_ship_ctrl = this.gameObject.GetComponent<BossShipControl>();

            Vector3 enemy_center_pos = new Vector3();
            CapsuleCollider col = null;

            // If the target carries both controllers, the BossEnemyShipControl center and collider
            // below take precedence over these.
            BossShipControl target_ctrl = target.GetComponent<BossShipControl>();
            if (target_ctrl != null)
            {
                enemy_center_pos = target_ctrl.GetCollisionCenter();
                col = target_ctrl.GetComponent<CapsuleCollider>();
            }

            BossEnemyShipControl target_enemy_ctrl = target.GetComponent<BossEnemyShipControl>();
            if (target_enemy_ctrl != null)
            {
                enemy_center_pos = target_enemy_ctrl.GetCollisionCenter();
                col = target_enemy_ctrl.GetComponent<CapsuleCollider>();
            }

            // 上部発射リストを作る
            GameObject[] shot_point = my_battle_ship_ctrl.battle_ship_info.ShotPoint[1];
            // The upper group stores ShotPoint[1] in slot 0 of the jagged arrays, while the lower
            // group stores ShotPoint[0] in slot 1.
            shotPoint[0] = shot_point;

            shot_lag[0] = new float[shot_point.Length];
            is_shot[0] = new bool[shot_point.Length];

            // 発射口の数を算出
            int shotNum = 0;
            // Only non-null slots are counted; lag and velocity are computed for the non-null
            // slots.
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (shot_point[i] != null)
                {
                    shotNum++;
                }
            }

            // 発射タイミングをずらす
            float[] rand_lag = new float[shotNum];
            shot_vel[0] = new Vector3[shot_point.Length];
            for (int i = 0; i < shot_point.Length; i++)
            {
                // rand_lag has shotNum entries, so only the first shotNum loop indices fill it.
                // This gives the evenly spaced set 0, 0.1, 0.2, ... whichever slots are null.
                if (i < shotNum)
                {
                    rand_lag[i] = SHOT_INTERVAL * i;
                }
                if (shot_point[i] != null)
                {

                    // 敵ターゲッティングポイントを決める
                    Vector3 target_pos = enemy_center_pos;
                    // Half the capsule height minus its radius is the half-length of the capsule's
                    // straight section, so the aim point varies only along that section. Example:
                    // height 10 and radius 2 give an offset in [-3, 3].
                    float rand_range = col.height * 0.5f - col.radius;
                    float y_offset = Random.Range(-rand_range, rand_range);
                    // The random offset shifts the aim point along world z.
                    target_pos.z += y_offset;

                    shot_vel[0][i] = this.CalcShotVel(shot_point[i].transform.position, target_pos, GRAVITY);
                }
                is_shot[0][i] = false;
            }
            // Shuffling keeps the same set of delays but randomizes which launcher fires first.
            // Example with three points: {0, 0.1, 0.2} may become {0.2, 0, 0.1}.
            rand_lag = ArrayUtil.ShuffleArray(rand_lag);

            // Empty slots keep a lag of 0 and are marked fired on the first update.
            int lag_index = 0;
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (shot_point[i] != null)
                {
                    // Delays go to the non-null slots in slot order, so lag_index ends exactly at
                    // shotNum.
                    shot_lag[0][i] = rand_lag[lag_index++];
                }
            }
        }

        /// <summary>
        /// Builds the lower group the same way as the upper one, except that the ballistic solve
        /// uses upward acceleration. Example for equal heights: vy = (0 - 49) / 1 = -49, so the
        /// missile leaves heading down and curves back up to the aim point.
        /// </summary>
        void ShotDownerMissile(int index, GameObject target, AttackObject.TYPE missile_type)
        {
            BossShipControl my_battle_ship_ctrl = this.gameObject.GetComponent<BossShipControl>();
            Vector3 enemy_center_pos = new Vector3();
            CapsuleCollider col = null;

            BossShipControl target_ctrl = target.GetComponent<BossShipControl>();
            if (target_ctrl != null)
            {
                enemy_center_pos = target_ctrl.GetCollisionCenter();
                col = target_ctrl.GetComponent<CapsuleCollider>();
            }

            BossEnemyShipControl target_enemy_ctrl = target.GetComponent<BossEnemyShipControl>();
            if (target_enemy_ctrl != null)
            {
                enemy_center_pos = target_enemy_ctrl.GetCollisionCenter();
                col = target_enemy_ctrl.GetComponent<CapsuleCollider>();
            }

            // 下部発射リストを作る
            GameObject[] shot_point = my_battle_ship_ctrl.battle_ship_info.ShotPoint[0];
            shotPoint[1] = shot_point;

            shot_lag[1] = new float[shot_point.Length];
            is_shot[1] = new bool[shot_point.Length];

            // 発射口の数を算出
            int shotNum = 0;
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (shot_point[i] != null)
                {
                    shotNum++;
                }
            }

            // 発射タイミングをずらす
            float[] rand_lag = new float[shotNum];
            shot_vel[1] = new Vector3[shot_point.Length];
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (i < shotNum)
                {
                    rand_lag[i] = SHOT_INTERVAL * i;
                }
                if (shot_point[i] != null)
                {

                    // 敵ターゲッティングポイントを決める
                    Vector3 target_pos = enemy_center_pos;
                    float rand_range = col.height * 0.5f - col.radius;
                    float y_offset = Random.Range(-rand_range, rand_range);
                    target_pos.z += y_offset;

                    // Passing -GRAVITY here matches the upward force that Update applies to this
                    // group's missiles.
                    shot_vel[1][i] = this.CalcShotVel(shot_point[i].transform.position, target_pos, -GRAVITY);
                }
                is_shot[1][i] = false;
            }
            rand_lag = ArrayUtil.ShuffleArray(rand_lag);

            int lag_index = 0;
            for (int i = 0; i < shot_point.Length; i++)
            {
                if (shot_point[i] != null)
                {
                    shot_lag[1][i] = rand_lag[lag_index++];
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // CreateBullet on this ship's own controller spawns each missile.
            BossShipControl myShipCtrl = this.gameObject.GetComponent<BossShipControl>();
            switch (step)
            {
                case STEP.INIT:
                    break;
                case STEP.UPDATE:
                    // One timer serves both groups. A slot fires on the first frame in which the
                    // timer reaches its lag, so several slots can fire in the same frame.
                    timer += Time.deltaTime;

                    // 終了判定
                    bool isEnd = true;

                    // 上部発射
                    Vector3 gravity = new Vector3(0.0f, 0.0f, 0.0f);
                    for (int i = 0; i < is_shot[0].Length; i++)
                    {
                        // is_shot keeps a slot from firing twice.
                        if (!is_shot[0][i] && timer >= shot_lag[0][i])
                        {
                            if (shotPoint[0][i] != null)
                            {
                                // 敵船から発射なので, 無視する対象に自機の情報を加える
                                List<GameObject> ignore_list = new List<GameObject> ();

                                ignore_list.Add(this.gameObject);

                                // The true flag marks the upper group; the lower group passes
                                // false. The missile starts with the velocity solved in Start.
                                GameObject missile = myShipCtrl.CreateBullet(index, shotPoint[0][i].transform.position, shot_vel[0][i], missile_type, ignore_list.ToArray(), true, damage);

                                // 高低差
                                var rigidbody = missile.GetComponent<Rigidbody>();
                                var constantForce = missile.GetComponent<ConstantForce>();
                                // ConstantForce yields an acceleration of force divided by mass,
                                // so multiplying by mass gives exactly GRAVITY, as CalcShotVel
                                // assumed.
                                gravity.y = rigidbody.mass * GRAVITY;
                                constantForce.force = gravity;

                                // 敵ミサイルカメラに登録する
                                if (mc != null)
                                {
                                    mc.RegistUpperMissile(missile);
                                }
                            }
                            is_shot[0][i] = true;
                        }

                        // 終わってはいない
                        if (!is_shot[0][i])
                        {
                            isEnd = false;
                        }
                    }

                    // 下部発射
                    for (int i = 0; i < is_shot[1].Length; i++)
                    {
                        if (!is_shot[1][i] && timer >= shot_lag[1][i])
                        {
                            if (shotPoint[1][i] != null)
                            {
                                // 敵船から発射なので, 無視する対象に自機の情報を加える
                                List<GameObject> ignore_list = new List<GameObject> ();

                                ignore_list.Add(this.gameObject);

                                GameObject missile = myShipCtrl.CreateBullet(index, shotPoint[1][i].transform.position, shot_vel[1][i], missile_type, ignore_list.ToArray(), false, damage);

                                // 高低差
                                var rigidbody = missile.GetComponent<Rigidbody>();
                                var constantForce = missile.GetComponent<ConstantForce>();
                                // Lower missiles get the upward acceleration, matching the
                                // -GRAVITY that CalcShotVel used for this group.
                                gravity.y = rigidbody.mass * -GRAVITY;
                                constantForce.force = gravity;
                            }
                            is_shot[1][i] = true;
                        }

                        // 終わってはいない
                        if (!is_shot[1][i])
                        {
                            isEnd = false;
                        }
                    }

                    if (isEnd)
                    {
                        // Destroy(this) removes only this component; the ship and the missiles
                        // already launched remain. Destruction waits until the end of the frame,
                        // so step is also set to END.
                        Destroy(this);
                        step = STEP.END;
                    }
                    break;
                case STEP.END:
                    break;
            }
        }
    }
}
