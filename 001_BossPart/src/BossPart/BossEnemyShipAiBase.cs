/*
 * Drives one enemy ship in a boss battle, moving it between slots of a small screen grid while
 * running target markers, jammer shots and rifle shots. In the MOVE step, Update picks a random
 * slot every three seconds and moves the ship toward it. The slot is a free one, not taken or cut
 * off by other ships' move_target values. CalcMoveTargetPosition turns the slot into a world point
 * through the main camera's viewport, at a depth from CalcBaseZ. Move steers the ship's collision
 * center there axis by axis, with its own speed and brake rules, plus a roll and a sine bob. Awake
 * sets defaults, the owner's Init must follow it to create the BossAlert that the shot methods
 * read, and Start caches the managers and components that Update, Move and the Z calculations
 * need.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MissionBattle.UI;

namespace BossPart
{
    /// <summary>
    ///     (内部)艦艇移動AI
    /// </summary>
    public class BossEnemyShipAiBase : MonoBehaviour
    {
        /// <summary>
        ///     状態定義
        /// </summary>
        enum STEP
        {
            /// <summary>
            /// Value base_step starts with, since an unassigned enum field is zero; Update leaves
            /// it for MOVE on the first permitted frame.
            /// </summary>
            INIT,
            /// <summary>
            /// In this step Update retargets every three seconds and moves toward the current slot
            /// on every frame.
            /// </summary>
            MOVE,
            /// <summary>
            /// Update does nothing at all while in this step.
            /// </summary>
            END,
        }

        /// <summary>
        ///		列車の攻撃回避対象登録定数
        /// </summary>
        public enum TARGET_X
        {
            /// <summary>
            /// The underlying values 0, 1 and 2 are used as loop indices when the candidate grid is
            /// built, and MAX is the loop bound.
            /// </summary>
            LEFT,
            CENTER,
            RIGHT,
            MAX,
        }
        /// <summary>
        /// UP maps to the viewport row at 0.6666, CENTER to 0.5 and DOWN to 0.3333, in both depth
        /// layers.
        /// </summary>
        public enum TARGET_Y
        {
            UP,
            CENTER,
            DOWN,
            MAX,
        }
        /// <summary>
        /// NEAR places the ship at near_z with only two columns, 0.25 and 0.75; FAR uses far_z with
        /// three columns at 1/6, 1/2 and 5/6.
        /// </summary>
        public enum TARGET_Z
        {
            NEAR,
            FAR,
            MAX,
        }
        /// <summary>
        /// 攻撃ターン情報
        /// </summary>
        public class AttackTurnInfo
        {
            /// <summary>
            /// Only the setter caps this field, at 100; negative values are stored unchanged.
            /// </summary>
            float now_attack_time;                  // 攻撃までのターン残り時間
            /// <summary>
            /// Holds one more than the value last given to the setter, except for the constructor
            /// default, which is written directly.
            /// </summary>
            float def_attack_time;                  // 攻撃ターンレート

            public int max_alert_lv;                 // 同時に出てよいマーカーレベル[1〜10]
            public int now_alert_lv;                 // 現在のマーカーレベル

            /// <summary>
            /// The constructor never sets it, so it stays 0 until something assigns it.
            /// </summary>
            public int special_type;                 // 攻撃パターンで特殊行動を起こした時に立てるフラグ

            /// <summary>
            /// Writes the fields directly and bypasses both setters, so the default turn rate is
            /// exactly 15 without the +1 that Def_attack_time's setter adds.
            /// </summary>
            public AttackTurnInfo()
            {
                def_attack_time = 15.0f;
                now_attack_time = 15.0f;
                max_alert_lv = 10;
                now_alert_lv = 0;
            }

            public float Now_attack_time
            {
                get
                {
                    return now_attack_time;
                }
                set
                {
                    // Only the upper bound is enforced: setting 250 stores 100, while setting -5
                    // stores -5.
                    if (value > 100.0f)
                    {
                        value = 100.0f;
                    }
                    now_attack_time = value;
                }
            }
            public float Def_attack_time
            {
                get
                {
                    return def_attack_time;
                }
                set
                {
                    if (value > 100.0f)
                    {
                        value = 100.0f;
                    }

                    // The cap comes first and the +1 after it, so values run up to 101. For
                    // example, setting 20 stores 21, and setting 150 stores 101. When
                    // InitContinueStatus copies 101 into Now_attack_time, that setter trims it
                    // back to 100.
                    def_attack_time = value + 1.0f;
                }
            }
        }

        /// <summary>
        /// A grid slot made of the three axis enums. The == and != operators compare the fields,
        /// but Equals and GetHashCode keep reference identity. So List.Contains, IndexOf or a
        /// dictionary key would treat two slots with the same fields as different.
        /// </summary>
        public class MoveTarget
        {
            public BossEnemyShipAiBase.TARGET_X tx;
            public BossEnemyShipAiBase.TARGET_Y ty;
            public BossEnemyShipAiBase.TARGET_Z tz;

            public MoveTarget()
            {
            }

            /// <summary>
            /// Stores all three axes even when it logs the NEAR+CENTER error.
            /// CalcMoveTargetPosition has no NEAR column for CENTER, so such a slot would keep
            /// viewport x at 0.
            /// </summary>
            public void Set(BossEnemyShipAiBase.TARGET_X tx, BossEnemyShipAiBase.TARGET_Y ty, BossEnemyShipAiBase.TARGET_Z tz)
            {
                this.tx = tx;
                this.ty = ty;
                this.tz = tz;

                if (tz == BossEnemyShipAiBase.TARGET_Z.NEAR && tx == BossEnemyShipAiBase.TARGET_X.CENTER)
                {
                    DebugUtils.LogError("setting error");
                }
            }

            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public static bool operator == (BossEnemyShipAiBase.MoveTarget a, BossEnemyShipAiBase.MoveTarget b)
            {
                // Both operands are dereferenced right away, so comparing with null throws
                // NullReferenceException rather than returning a result.
                if (a.tx == b.tx && a.ty == b.ty && a.tz == b.tz)
                {
                    return true;
                }
                return false;
            }

            public static bool operator != (BossEnemyShipAiBase.MoveTarget a, BossEnemyShipAiBase.MoveTarget b)
            {
                // The exact negation of ==, and it has the same null behavior.
                if (a.tx == b.tx && a.ty == b.ty && a.tz == b.tz)
                {
                    return false;
                }
                return true;
            }
        }

        // 定数
        protected const float GAUGE_ENABLE_MAG = 0.2f;
        // メンバ変数
        protected int escapeTurn = 5;
        protected readonly float TARGET_APPEAR_NORMAL_TIME = 0.5f;
        protected readonly float TARGET_APPEAR_RUSH_TIME = 0.2f;
        /// <summary>
        /// Per-axis speed cap in units per second. Each axis is integrated on its own, so a
        /// diagonal move can run faster than any single component.
        /// </summary>
        Vector3 max_velocity = new Vector3(25.0f, 25.0f, 25.0f);
        protected Vector3 MaxVelocity
        {
            get
            {
                return max_velocity;
            }
            set
            {
                max_velocity = value;
            }
        }
        /// <summary>
        /// Used both to speed up and to brake. Sideways (x) is half the rate of y and z, so
        /// horizontal moves take longer to start and to stop.
        /// </summary>
        Vector3 max_accel = new Vector3(15.0f, 30.0f, 30.0f);
        protected Vector3 MaxAccel
        {
            get
            {
                return max_accel;
            }
            set
            {
                max_accel = value;
            }
        }
        BossEnemyShipAiBase.STEP base_step;                  // 動作ステップ
        /// <summary>
        /// Seconds since the last retarget in the MOVE step. Because it starts at 0, the Awake
        /// default slot is kept for the first three seconds.
        /// </summary>
        float wait_timer;                           // 動作待ちタイマー
        /// <summary>
        /// Carried between frames; each component is passed by ref into the scalar Move and updated
        /// there.
        /// </summary>
        Vector3 now_velocity;                       // 現在速度
        /// <summary>
        /// Kept in 0..10 by UpdateMarkerRank. Only 0 to 3 pick their own pattern table, and every
        /// higher rank shares the rank_09 table.
        /// </summary>
        protected int marker_rank;                          // ターゲットパターンランク（最初のうちはなるべくアラートが出ている数を少なくしたい...）
        /// <summary>
        /// Counts link results of 3 or more; one such result is enough to raise the rank.
        /// </summary>
        int rank_up_cond;                           // ランクアップの条件
        /// <summary>
        /// Counts link results of 1 or less; three are needed to lower the rank.
        /// </summary>
        int rank_down_cond;                         // ランクダウンの条件

        /// <summary>
        /// Rebuilt on every list-up call. It holds references to the other ships' live move_target
        /// objects, so later changes to those objects show through.
        /// </summary>
        private System.Collections.Generic.List<BossEnemyShipAiBase.MoveTarget> other_ship_target = new List<BossEnemyShipAiBase.MoveTarget>();
        /// <summary>
        /// Slots blocked for this pass by the directional sweeps. CheckMoveTarget treats them like
        /// occupied slots.
        /// </summary>
        private System.Collections.Generic.List<BossEnemyShipAiBase.MoveTarget> cant_select_target = new List<BossEnemyShipAiBase.MoveTarget>();

        /// <summary>
        /// Null means no marker is shown. AppearTarget adds a new one only while this is null.
        /// </summary>
        public BossShipMarker ship_marker;               // ターゲット
        /// <summary>
        /// Handed to each new BossShipMarker at creation; DecreaseSwipeCount changes the live
        /// marker's copy, not this field.
        /// </summary>
        protected int swipe_count;                          // ターゲットを外すのに必要なスワイプ数
        protected int[][] amu;                              // オウンシップ攻撃パターン
        protected float amv;                                // オウンシップ攻撃パターン発動時間
        protected float amw;                                // オウンシップ攻撃パターン発動率
        /// <summary>
        /// Loaded from alert.Chain_cut_interval by ResetShotObstTime.
        /// </summary>
        protected float shot_obst_time;                     // 妨害弾発射にかける時間
        /// <summary>
        /// Set to zero by ResetShotObstTime.
        /// </summary>
        protected float shot_obst_timer;                    // 妨害弾発射用タイマー
        /// <summary>
        /// Refers only to the most recent jammer bullet; each shot overwrites it, while the
        /// manager's shot_bulletList keeps all of them.
        /// </summary>
        public BossShotTargetBullet shot_obstacle_bullet { get; private set; }       // 妨害弾
        /// <summary>
        /// IsComingInStage returns this, and InitContinueStatus sets it to true.
        /// </summary>
        protected bool is_coming_in;
        protected bool is_continue_reset;
        /// <summary>
        /// Created in Init. The chain-cut rate, speed and interval read by the jammer code come
        /// from it, so those paths need Init to have run.
        /// </summary>
        protected BossAlert alert;
        
        /// <summary>
        /// Awake sets a default, and Init replaces it with the caller's object, which the caller
        /// then shares with this ship.
        /// </summary>
        public AttackTurnInfo attack_turn_info { get; private set; }              // 攻撃ターン情報
        /// <summary>
        /// Public because other ships read it in their own list-up pass to avoid this slot.
        /// </summary>
        public BossEnemyShipAiBase.MoveTarget move_target;

        /// <summary>
        /// The table AppearTarget() draws a random pattern from; SwitchPatternRank swaps it
        /// whenever the rank is updated.
        /// </summary>
        int[][][] pattern_rank;

        protected BossCameraWorkManager m_pCameraWorkMng;         // カメラワーク
        protected BossQuestCameraManager m_pQuestCameraMng;
        protected BossEnemyShipControl m_pEnemyShipCtrl;
        protected BossEnemyShipManager2 m_pEnemyShipMng2;         // 艦艇管理
        protected GameWork m_pGameWork;                           // ゲーム管理
        protected MissionBattleWork m_pBattleWork;                // 作戦情報管理
        /// <summary>
        /// Taken from BossQuestCameraManager.cam_main in Start. Viewport mapping and the depth
        /// calculations read it without a null check.
        /// </summary>
        protected Camera m_pMainCamera;                           // メインカメラ
        protected BossShipControlBase m_pShipCtrlBase;
        /// <summary>
        /// Read from MissionBattleWork in Awake; RaidBossNextTurn counts down its turn_limit.
        /// </summary>
        protected MissionInfo mi;
        /// <summary>
        /// Set by FindObjectOfType in Awake, which yields null when the scene has no such
        /// controller.
        /// </summary>
        protected MissionBattleFrameViewController frameView;
        protected BossQuestBattleManager m_pBattleMng;

        /// <summary>
        ///		初期化
        /// </summary>
        public virtual void Awake()
        {
            // The fields are set directly, so Set's NEAR+CENTER check is skipped. LEFT/CENTER/NEAR
            // is a valid slot and stays the goal until the first retarget.
            move_target = new MoveTarget();
            move_target.tx = BossEnemyShipAiBase.TARGET_X.LEFT;
            move_target.ty = BossEnemyShipAiBase.TARGET_Y.CENTER;
            move_target.tz = BossEnemyShipAiBase.TARGET_Z.NEAR;

            marker_rank = 0;

            attack_turn_info = new AttackTurnInfo();

            mi = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
            frameView = UnityEngine.Object.FindObjectOfType<MissionBattleFrameViewController>();

            // Always starts on the ordinary rank-0 table. The tutorial variant is only chosen once
            // SwitchPatternRank runs.
            pattern_rank = TargetPattern.pattern_rank_03;
        }
        /// <summary>
        /// Meant to be called by the owner after Awake. Every call adds a new BossAlert component,
        /// so two calls leave two on the object. ResetShotObstTime reads alert, so it has to come
        /// after SetData.
        /// </summary>
        public virtual void Init(AttackTurnInfo attack_turn_info, int swipe_count, List<BossAlertInfo> alertInfo)
        {
            this.attack_turn_info = attack_turn_info;
            this.swipe_count = swipe_count;

            alert = gameObject.AddComponent<BossAlert>();
            alert.SetData(alertInfo);

            ResetShotObstTime();
        }

        /// <summary>
        /// Move, the list-up methods, CalcBaseZ and the shot methods all use these cached
        /// references, so they need Start to have run first. Unity does call Start before the first
        /// Update.
        /// </summary>
        public virtual void Start()
        {
            m_pQuestCameraMng = BossQuestCameraManager.Instance;
            m_pBattleMng = BossQuestBattleManager.Instance;

            m_pCameraWorkMng = BaseSingleton<BossCameraWorkManager>.Instance;
            m_pEnemyShipMng2 = BaseSingleton<BossEnemyShipManager2>.Instance;
            m_pGameWork = BaseSingleton<GameWork>.Instance;
            m_pBattleWork = BaseSingleton<MissionBattleWork>.Instance;
            m_pMainCamera = BossQuestCameraManager.Instance.cam_main;
            m_pEnemyShipCtrl = gameObject.GetComponent<BossEnemyShipControl>();
            m_pShipCtrlBase = gameObject.GetComponent<BossShipControlBase>();
        }

        /// <summary>
        /// A point straight ahead of the main camera: 18 units away for side entrances and 50 for
        /// front or back. Other directions assert and return Vector3.zero.
        /// </summary>
        private Vector3 DecideArrivalPoint()
        {
            Camera main_cam = m_pMainCamera;
            Vector3 res = Vector3.zero;
            var dir = m_pCameraWorkMng.AppearDirection;

            switch (dir)
            {
                case BossQuestCameraManager.DIRECTION.RIGHT:
                case BossQuestCameraManager.DIRECTION.LEFT:
                    {
                        res = main_cam.transform.forward * 18f + main_cam.transform.position;
                        break;
                    }
                case BossQuestCameraManager.DIRECTION.FRONT:
                case BossQuestCameraManager.DIRECTION.BACK:
                    {
                        res = main_cam.transform.forward * 50f + main_cam.transform.position;
                        break;
                    }
                default:
                    {
                        DebugUtils.Assert(false);
                        break;
                    }
            }
            return res;
        }
        /// <summary>
        /// Banks the ship around its forward axis, up to 50 degrees. vel_x only decides whether to
        /// bank at all; the angle comes from now_velocity.x relative to max_vx, eased as 1-(1-r)².
        /// For example, with max 25 and vx 12.5, r is 0.5, the ratio is 0.75 and the angle is -37.5
        /// degrees, since positive x gives a negative angle.
        /// </summary>
        void SetRoll(float vel_x, float max_vx, bool is_smooth)
        {
            float epsilon = 0.001f;
            Vector3 up = gameObject.transform.forward;
            float my_angle_z = 0.0f;
            // ロール目標角度セット
            if (Mathf.Abs(vel_x) > epsilon)
            {
                float max_angle_z = 50.0f;
                // If now_velocity.x could go above max_vx, zero_vel would turn negative and
                // speed_ratio would fall. Move's clamp keeps |vx| at or below the cap.
                float zero_vel = 1.0f - Mathf.Abs(this.now_velocity.x) / max_vx;
                float speed_ratio = 1.0f - zero_vel * zero_vel;
                if (this.now_velocity.x > 0.0f)
                {
                    my_angle_z = -max_angle_z * speed_ratio;
                }
                else
                {
                    my_angle_z = max_angle_z * speed_ratio;
                }

                if (Mathf.Abs(this.now_velocity.x) < epsilon)
                {
                    my_angle_z = 0.0f;
                }
            }

            Quaternion target_rot = gameObject.transform.rotation;

            // AngleAxis builds an absolute rotation from identity. Assigning it, or slerping
            // toward it, sets the whole orientation to this roll rather than adding the roll to
            // the current rotation.
            Quaternion my_rot = Quaternion.AngleAxis(my_angle_z, up);

            float roll_speed = 6.0f;
            // The lerp fraction scales with frame time. At 60 fps it is 0.1, so each frame closes
            // about 10% of the remaining angle, and at 6 fps or lower it snaps at once.
            float roll_anim_time = Time.deltaTime * roll_speed;

            if (roll_anim_time > 1.0f)
            {
                roll_anim_time = 1.0f;
            }

            //回転スピードを遅らせたいので、アニメして回転、Update時間調整する
            if (is_smooth == true)
            {
                gameObject.transform.rotation = Quaternion.Slerp(target_rot, my_rot, roll_anim_time);
            }
            else
            {
                gameObject.transform.rotation = my_rot;
            }
        }

        /// <summary>
        /// Moves one axis with a trapezoid-like profile. It speeds up toward the target until the
        /// remaining distance falls inside the braking zone, then slows toward zero, and snaps onto
        /// the target on arrival or overshoot. my_pos and now_velocity are updated in place.
        /// </summary>
        void Move(ref float my_pos, ref float now_velocity, float arrival_point, float max_velocity, float max_accel, float epsilon)
        {
            float direct = arrival_point - my_pos;
            // 移動完了していたら動かない
            if (Mathf.Abs(direct) < epsilon)
            {
                my_pos = arrival_point;
                now_velocity = 0.0f;
                return;
            }

            //とりあえず進んでいる方向にフリック加速する
            float sign = 1.0f;
            if (direct < 0.0f)
            {
                sign = -1.0f;
            }

            // period is the time needed to stop at max_accel. break_area works out to 1.5·v²/a,
            // three times the exact constant-deceleration stopping distance, so braking starts
            // early. For example, v=10 and a=15 give period 0.667 and a zone of 10 units.
            float period = Mathf.Abs(now_velocity) / max_accel;
            float break_area = (Mathf.Abs(now_velocity) + max_accel * 0.5f * period) * period;

            // ブレーキ開始地点を超えたら加速する
            if (Mathf.Abs(direct) > Mathf.Abs(break_area))
            {
                // sign follows the target, not the current velocity, so a ship moving away first
                // slows through zero and then speeds up toward the goal.
                now_velocity += sign * max_accel * Time.deltaTime;
                // 最大速度でスピードを制限
                if (Mathf.Abs(now_velocity) > max_velocity)
                {
                    now_velocity = sign * max_velocity;
                }
            }
            else
            {
                // 減速する
                if (now_velocity >= 0.0f)
                {
                    now_velocity = now_velocity - max_accel * Time.deltaTime;
                    if (now_velocity < 0.0f)
                    {
                        now_velocity = 0.0f;
                    }
                }
                else
                {
                    now_velocity = now_velocity + max_accel * Time.deltaTime;
                    if (now_velocity > 0.0f)
                    {
                        now_velocity = 0.0f;
                    }
                }
            }

            my_pos = my_pos + (now_velocity + max_accel * 0.5f * Time.deltaTime) * Time.deltaTime;

            float next_direct = arrival_point - my_pos;

            // 移動完了していたら（通り過ぎていたら）動かない
            if ((((next_direct * direct) <= 0.0f) || (Mathf.Abs(next_direct) <= epsilon)) == true)
            {
                my_pos = arrival_point;
                now_velocity = 0.0f;
            }
        }

        /// <summary>
        /// Moves the ship so that its collision center, not its transform pivot, reaches
        /// arrival_point. The pivot-to-center offset dist is measured before the move and added
        /// back after it. is_direct teleports without touching the velocity or the roll.
        /// </summary>
        protected void Move(Vector3 arrival_point, bool is_direct = false)
        {
            // Vector3 is a struct, so position is a local copy. The three scalar Move calls change
            // its components by ref before they are written back to the transform.
            Vector3 position = m_pEnemyShipCtrl.GetCollisionCenter();
            Vector3 dist = position - gameObject.transform.position;

            if (is_direct == true)
            {
                gameObject.transform.position = arrival_point - dist;
                return;
            }

            Move(ref position.x, ref this.now_velocity.x, arrival_point.x, this.max_velocity.x, this.max_accel.x, 0.005f);
            Move(ref position.y, ref this.now_velocity.y, arrival_point.y, this.max_velocity.y, this.max_accel.y, 0.005f);
            Move(ref position.z, ref this.now_velocity.z, arrival_point.z, this.max_velocity.z, this.max_accel.z, 0.005f);

            // 完全停止だったら水平にする
            if (Mathf.Abs(position.x - arrival_point.x) < 0.01f)
            {
                SetRoll(0.0f, this.max_velocity.x, true);
            }
            else
            {
                SetRoll(this.now_velocity.x, this.max_velocity.x, true);
            }

            gameObject.transform.position = position - dist;
        }

        /// <summary>
        /// Gives a separate instance, so the sweeps in ListUpMoveTarget can change one axis without
        /// changing this ship's move_target, which other ships read.
        /// </summary>
        private MoveTarget CopyMoveTarget(MoveTarget src)
        {
            MoveTarget dst = new MoveTarget();
            dst.tx = src.tx;
            dst.ty = src.ty;
            dst.tz = src.tz;
            return dst;
        }

        /// <summary>
        /// True when mt equals, field by field, any slot another ship has claimed or any slot the
        /// sweeps blocked. With both lists empty it is always false. It also serves as the
        /// RemoveAll predicate.
        /// </summary>
        bool CheckMoveTarget(MoveTarget mt)
        {
            for (int i = 0; i < other_ship_target.Count; ++i)
            {
                if (mt == other_ship_target[i])
                {
                    return true;
                }
            }

            for (int i = 0; i < cant_select_target.Count; ++i)
            {
                if (mt == cant_select_target[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the slots this ship may move to. First it collects the other ships' goals. Then
        /// it sweeps from the current slot in four directions and blocks everything from the first
        /// occupied slot onward. Last, it lists the 15 valid grid slots (18 minus the three
        /// NEAR-center ones) and drops those that are occupied or blocked.
        /// </summary>
        protected List<BossEnemyShipAiBase.MoveTarget> ListUpMoveTarget()
        {
            List<BossEnemyShipAiBase.MoveTarget> move_target_list = new List<BossEnemyShipAiBase.MoveTarget>();

            int my_ship_id = m_pEnemyShipCtrl.ship_id;
            List<BossEnemyShip> lst = m_pEnemyShipMng2.EnemyShipList;

            // 他の列車のターゲットをリストに加える
            other_ship_target.Clear();
            cant_select_target.Clear();

            // With one ship or none in the manager's list, no slots are occupied, and only the
            // grid rule limits the choice.
            if (lst.Count >= 2)
            {
                foreach (var s in lst)
                {
                    if (s.ship_id == my_ship_id)
                    {
                        continue;
                    }

                    BossEnemyShipAiBase att_ai = s.ship.GetComponent<BossEnemyShipAiBase>();
                    other_ship_target.Add(att_ai.move_target);
                }
            }

            MoveTarget now_target = this.move_target;
            MoveTarget set_target = now_target;

            bool select = true;

            // 右
            select = true;
            set_target = now_target;
            // Once select turns false it stays false, so the occupied slot and every slot past it
            // are blocked. For example, from LEFT with another ship at CENTER on the same row and
            // depth, CENTER and RIGHT are both blocked, so the ship cannot pass through it.
            for (int x = (int)now_target.tx; x < (int)BossEnemyShipAiBase.TARGET_X.MAX; ++x)
            {
                set_target = CopyMoveTarget(now_target);
                set_target.tx = (BossEnemyShipAiBase.TARGET_X)x;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }

            // 左
            select = true;
            set_target = now_target;
            for (int x = (int)now_target.tx; x >= 0; --x)
            {
                set_target = CopyMoveTarget(now_target);
                set_target.tx = (BossEnemyShipAiBase.TARGET_X)x;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }
            // 上
            select = true;
            set_target = now_target;
            for (int y = (int)now_target.ty; y < (int)BossEnemyShipAiBase.TARGET_Y.MAX; ++y)
            {
                set_target = CopyMoveTarget(now_target);
                set_target.ty = (BossEnemyShipAiBase.TARGET_Y)y;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }
            // 下
            select = true;
            set_target = now_target;
            // The sweeps only change x or y on the current depth layer. Slots on the other depth,
            // or on other rows and columns, are removed only when another ship holds them exactly.
            for (int y = (int)now_target.ty; y >= 0; --y)
            {
                set_target = CopyMoveTarget(now_target);
                set_target.ty = (BossEnemyShipAiBase.TARGET_Y)y;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }

            // 動ける事が確定したターゲットをリストに加える
            for (int z = 0; z < (int)BossEnemyShipAiBase.TARGET_Z.MAX; ++z)
            {
                for (int y = 0; y < (int)BossEnemyShipAiBase.TARGET_Y.MAX; ++y)
                {
                    for (int x = 0; x < (int)BossEnemyShipAiBase.TARGET_X.MAX; ++x)
                    {
                        MoveTarget mt = new MoveTarget();


                        // 近くの時の真ん中はダメ
                        if (z == 0 && x == 1)
                        {
                            continue;
                        }

                        mt.Set((BossEnemyShipAiBase.TARGET_X)x, (BossEnemyShipAiBase.TARGET_Y)y, (BossEnemyShipAiBase.TARGET_Z)z);
                        move_target_list.Add(mt);
                    }
                }
            }

            move_target_list.RemoveAll(CheckMoveTarget);

            return move_target_list;
        }

        /// <summary>
        /// Builds candidates from a reduced grid of seven slots: NEAR keeps only the four corners
        /// (LEFT/RIGHT × UP/DOWN) and FAR keeps only the CENTER row across three columns. Before
        /// returning, it drops any slot that matches another ship's goal or an entry in
        /// cant_select_target.
        /// </summary>
        protected List<BossEnemyShipAiBase.MoveTarget> ListUpMoveLimitedTarget()
        {
            List<BossEnemyShipAiBase.MoveTarget> move_target_list = new List<BossEnemyShipAiBase.MoveTarget>();

            int my_ship_id = m_pEnemyShipCtrl.ship_id;
            List<BossEnemyShip> lst = m_pEnemyShipMng2.EnemyShipList;

            // 他の列車のターゲットをリストに加える
            other_ship_target.Clear();

            if (lst.Count >= 2)
            {
                foreach (var s in lst)
                {
                    if (s.ship_id == my_ship_id)
                    {
                        continue;
                    }

                    BossEnemyShipAiBase att_ai = s.ship.GetComponent<BossEnemyShipAiBase>();
                    other_ship_target.Add(att_ai.move_target);
                }
            }

            MoveTarget now_target = this.move_target;
            MoveTarget set_target = now_target;

            bool select = true;

            // 右
            select = true;
            set_target = now_target;
            for (int x = (int)now_target.tx; x < (int)BossEnemyShipAiBase.TARGET_X.MAX; ++x)
            {
                set_target.tx = (BossEnemyShipAiBase.TARGET_X)x;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }

            // 左
            select = true;
            set_target = now_target;
            for (int x = (int)now_target.tx; x >= 0; --x)
            {
                set_target.tx = (BossEnemyShipAiBase.TARGET_X)x;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }
            // 上
            select = true;
            set_target = now_target;
            for (int y = (int)now_target.ty; y < (int)BossEnemyShipAiBase.TARGET_Y.MAX; ++y)
            {
                set_target.ty = (BossEnemyShipAiBase.TARGET_Y)y;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }
            // 下
            select = true;
            set_target = now_target;
            for (int y = (int)now_target.ty; y >= 0; --y)
            {
                set_target.ty = (BossEnemyShipAiBase.TARGET_Y)y;
                if (CheckMoveTarget(set_target) == true)
                {
                    select = false;
                }
                if (select == false)
                {
                    this.cant_select_target.Add(set_target);
                }
            }

            // 動ける事が確定したターゲットをリストに加える
            for (int z = 0; z < (int)BossEnemyShipAiBase.TARGET_Z.MAX; ++z)
            {
                for (int y = 0; y < (int)BossEnemyShipAiBase.TARGET_Y.MAX; ++y)
                {
                    for (int x = 0; x < (int)BossEnemyShipAiBase.TARGET_X.MAX; ++x)
                    {
                        MoveTarget mt = new MoveTarget();


                        // 近くの時の真ん中はダメ
                        if (z == 0 && x == 1)
                        {
                            continue;
                        }
                        // Together with the x==1 check above, this leaves NEAR with only the
                        // corner slots.
                        if (z == 0 && y == 1)
                        {
                            continue;
                        }
                        // FAR keeps only the middle row, for three FAR slots in total.
                        if (z == 1 && (y == 0 || y == 2))
                        {
                            continue;
                        }

                        mt.Set((BossEnemyShipAiBase.TARGET_X)x, (BossEnemyShipAiBase.TARGET_Y)y, (BossEnemyShipAiBase.TARGET_Z)z);
                        move_target_list.Add(mt);
                    }
                }
            }

            move_target_list.RemoveAll(CheckMoveTarget);

            return move_target_list;
        }

        /// <summary>
        /// Phase of the vertical bob in degrees, kept in the range (-180, 180] by
        /// MoveUpDownOffsetY.
        /// </summary>
        private float angle;
        /// <summary>
        /// When the last phase's first enemy has a positive z_away, both depths become z_away/100,
        /// so 1500 gives 15 for near and far alike. Otherwise only side entrances compute depths,
        /// 0.75·depth·m00 and depth·m00, and other directions assert and leave the ref values
        /// unchanged. An empty phase list or enemy list would throw on indexing.
        /// </summary>
        protected void CalcBossBaseZ(BossQuestCameraManager.DIRECTION dir, ref float near_z, ref float far_z)
        {
            // 座標計算
            // 規定のワールド座標にしたいので、フrustum内下部とフrustumが交わる地点のＭＡＸＺを求める

            var work = m_pBattleWork.boss_battle_phase_list;
            int phase_idx = work.Count - 1;                     // 1フェーズのみ確認
            float firstZ = work[phase_idx].enemy_ship_info[0].z_away;

            if (firstZ > 0f)
            {
                near_z = firstZ / 100.0f;
                far_z = firstZ / 100.0f;
                return;
            }

            // 戦闘したい座標をビューポートに入れて固定する
            Camera main_cam = m_pMainCamera;
            BossShipControlBase ship_ctrl = m_pShipCtrlBase;
            ship_ctrl.battle_ship_info.CalcBounds();
            float ship_depth = ship_ctrl.battle_ship_info.bounds.size.z;
            // For a perspective camera m00 is 1/(aspect·tan(fov/2)), so a narrower horizontal view
            // pushes the ship farther away, keeping it about the same size on screen.
            float half_view_len = main_cam.projectionMatrix.m00;
            switch (dir)
            {
                case BossQuestCameraManager.DIRECTION.RIGHT:
                case BossQuestCameraManager.DIRECTION.LEFT:
                    {
                        near_z = 1.5f * ship_depth * 0.5f * half_view_len;
                        far_z = 1.0f * ship_depth * half_view_len;
                        break;
                    }
                default:
                    {
                        DebugUtils.Assert(false);
                        break;
                    }
            }
        }
        /// <summary>
        /// Only the camera work manager is fetched lazily here; the main camera and ship control
        /// still have to come from Start.
        /// </summary>
        protected void CalcBaseZ(ref float near_z, ref float far_z)
        {
            if (m_pCameraWorkMng == null)
            {
                m_pCameraWorkMng = BaseSingleton<BossCameraWorkManager>.Instance;
            }
            BossQuestCameraManager.DIRECTION dir = m_pCameraWorkMng.AppearDirection;
            CalcBaseZ(dir, ref near_z, ref far_z);
        }
        /// <summary>
        /// Depth is proportional to the ship's bounds depth times m00. With a depth of 10 and m00
        /// of 1, sides give 10/15, front and back give 20/30, and all four diagonal up/down
        /// variants give 15/25. An unknown direction asserts and leaves the values the caller
        /// passed in.
        /// </summary>
        protected void CalcBaseZ(BossQuestCameraManager.DIRECTION dir, ref float near_z, ref float far_z)
        {
            // 座標計算
            // 規定のワールド座標にしたいので、フrustum内下部とフrustumが交わる地点のＭＡＸＺを求める

            // 戦闘したい座標をビューポートに入れて固定する
            Camera main_cam = m_pMainCamera;
            BossShipControlBase ship_ctrl = m_pShipCtrlBase;
            ship_ctrl.battle_ship_info.CalcBounds();
            float ship_depth = ship_ctrl.battle_ship_info.bounds.size.z;
            float half_view_len = main_cam.projectionMatrix.m00;
            switch (dir)
            {
                case BossQuestCameraManager.DIRECTION.RIGHT:
                case BossQuestCameraManager.DIRECTION.LEFT:
                    {
                        near_z = 1.0f * ship_depth * half_view_len;
                        far_z = 1.5f * ship_depth * half_view_len;
                        break;
                    }
                case BossQuestCameraManager.DIRECTION.FRONT:
                case BossQuestCameraManager.DIRECTION.BACK:
                    {
                        near_z = 2f * ship_depth * half_view_len;
                        far_z = 3f * ship_depth * half_view_len;
                        break;
                    }
                case BossQuestCameraManager.DIRECTION.FRONT_UP:
                case BossQuestCameraManager.DIRECTION.FRONT_DOWN:
                    {
                        near_z = 1.5f * ship_depth * half_view_len;
                        far_z = 2.5f * ship_depth * half_view_len;
                        break;
                    }
                case BossQuestCameraManager.DIRECTION.BACK_UP:
                case BossQuestCameraManager.DIRECTION.BACK_DOWN:
                    {
                        near_z = 1.5f * ship_depth * half_view_len;
                        far_z = 2.5f * ship_depth * half_view_len;
                        break;
                    }
                default:
                    {
                        DebugUtils.Assert(false);
                        break;
                    }
            }
        }
        protected float MoveUpDownOffsetY()
        {
            float amp = 0.3f;
            float period = 13.0f;    //5~30
            // Each call advances the phase by 360/13 ≈ 27.7 degrees per second of frame time, for
            // a 13 s cycle and a peak offset of ±0.3. It advances per call, so two calls in one
            // frame move it twice.
            angle += 360.0f / period * Time.deltaTime;
            if (angle > 180.0f)
            {
                angle -= 360.0f;
            }

            float my_offset_y = Mathf.Sin(angle * Mathf.Deg2Rad) * amp;
            return my_offset_y;
        }
        /// <summary>
        /// Turns a slot into a world point. It chooses viewport x and y from the depth layer, sets
        /// viewport z to the layer's depth, projects through the main camera and adds the bob. For
        /// example, FAR, RIGHT, UP gives (0.8333, 0.6666, far_z).
        /// </summary>
        protected Vector3 CalcMoveTargetPosition(BossEnemyShipAiBase.MoveTarget mt)
        {
            Vector3 my_pos = Vector3.zero;

            // 座標計算
            Camera main_cam = m_pMainCamera;
            float near_z = 0.0f;
            float far_z = 0.0f;
            // Both start at 0. If CalcBaseZ hits its assert branch they stay 0, and the point
            // lands on the camera's own position plane.
            CalcBaseZ(ref near_z, ref far_z);

            // 0.0~1.0 0~100%
            Vector3 viewpos = Vector3.zero;

            const float VL = 0.25f;
            const float VR = 0.75f;
            const float VU = 0.6666f;
            const float VC = 0.5000f;
            const float VD = 0.3333f;

            const float HL = 0.1666f;
            const float HC = 0.5000f;
            const float HR = 0.8333f;
            const float HU = 0.6666f;
            const float HM = 0.5000f;
            const float HD = 0.3333f;

            if (mt.tz == BossEnemyShipAiBase.TARGET_Z.NEAR)
            {
                switch (mt.tx)
                {
                    case BossEnemyShipAiBase.TARGET_X.LEFT: viewpos.x = VL; break;
                    case BossEnemyShipAiBase.TARGET_X.RIGHT: viewpos.x = VR; break;
                }
                switch (mt.ty)
                {
                    case BossEnemyShipAiBase.TARGET_Y.UP: viewpos.y = VU; break;
                    case BossEnemyShipAiBase.TARGET_Y.CENTER: viewpos.y = VC; break;
                    case BossEnemyShipAiBase.TARGET_Y.DOWN: viewpos.y = VD; break;
                }

                viewpos.z = near_z;
            }
            else
            {
                switch (mt.tx)
                {
                    case BossEnemyShipAiBase.TARGET_X.LEFT: viewpos.x = HL; break;
                    case BossEnemyShipAiBase.TARGET_X.CENTER: viewpos.x = HC; break;
                    case BossEnemyShipAiBase.TARGET_X.RIGHT: viewpos.x = HR; break;
                }
                switch (mt.ty)
                {
                    case BossEnemyShipAiBase.TARGET_Y.UP: viewpos.y = HU; break;
                    case BossEnemyShipAiBase.TARGET_Y.CENTER: viewpos.y = HM; break;
                    case BossEnemyShipAiBase.TARGET_Y.DOWN: viewpos.y = HD; break;
                }

                viewpos.z = far_z;
            }
            // The viewport z given here is the distance from the camera in world units, so the
            // same slot follows the camera as it moves.
            my_pos = main_cam.ViewportToWorldPoint(viewpos);
            my_pos.y += MoveUpDownOffsetY();
            
            return my_pos;
        }

        /// <summary>
        ///		更新処理
        /// </summary>
        void Update()
        {
            // ゲーム実行可能状態でない場合は処理しない
            if (!(BaseSingleton<BossEnemyShipManager2>.Instance.isUpdatePermit))
            {
                return;
            }

            // 撃破されている時は照準をの妨害弾消す
            if (m_pEnemyShipCtrl.IsDead() == true)
            {
                // The destroy is issued on each frame while dead, and the step logic below still
                // runs afterwards.
                Destroy(shot_obstacle_bullet);
            }

            switch (base_step)
            {
                case STEP.INIT:
                    {
                        base_step = STEP.MOVE;
                        break;
                    }
                case STEP.MOVE:
                    {
                        this.wait_timer += Time.deltaTime;

                        if (this.wait_timer > 3.0f)
                        {
                            // The list is rebuilt at each retarget from the other ships' current
                            // goals, and then one entry is picked uniformly at random.
                            List<BossEnemyShipAiBase.MoveTarget> mtl = this.ListUpMoveTarget();

                            // Integer Random.Range excludes the upper bound, so r falls in
                            // 0..Count-1. An empty list gives r=0 and the index below throws.
                            int r = UnityEngine.Random.Range(0, mtl.Count);
                            BossEnemyShipAiBase.MoveTarget mt = mtl[r];

                            this.move_target = mt;

                            DebugUtils.Log(this.move_target);

                            this.wait_timer = 0.0f;
                        }
                        // The goal position is recomputed on every frame, so camera movement and
                        // the bob are tracked even between retargets.
                        this.Move(CalcMoveTargetPosition(this.move_target));
                        break;
                    }
                case STEP.END:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// The base version always reports not finished.
        /// </summary>
        public virtual bool IsFinish()
        {
            return false;
        }
        /// <summary>
        /// The base version always reports that the shot is not finished.
        /// </summary>
        public virtual bool IsFinishShot()
        {
            return false;
        }

        /// <summary>
        ///		指定した艦艇にターゲットを表示する
        /// </summary>
        /// <param name="pattern"></param>
        protected void AppearTarget(int[][] pattern)
        {
            // No marker is shown on a destroyed ship.
            if (m_pEnemyShipCtrl.IsDead() == true)
            {
                return;
            }

            // Only one marker at a time. A new one can appear only after this reference becomes
            // null, which includes Unity's null result for a destroyed component.
            if (ship_marker != null)
            {
                return;
            }

            // The marker is added as a component on this ship, with the chosen pattern and the
            // current swipe_count.
            this.ship_marker = gameObject.AddComponent<BossShipMarker>();
            this.ship_marker.Init(gameObject, pattern, this.swipe_count);
            SoundManager.PlaySound("se_target_appeard", true);
        }

        protected void AppearTarget()
        {
            int[][] rankpattern = null;
            int len = 0;

            len = pattern_rank.Length;
            // Picks one pattern at random from the current rank table; an empty table would make
            // this index throw.
            rankpattern = pattern_rank[UnityEngine.Random.Range(0, len)];

            AppearTarget(rankpattern);
        }

        /// <summary>
        /// Rank 0 uses the tutorial table only in tutorial scene 1. Ranks 1 to 3 use rank_05,
        /// rank_06 and rank_07, and every rank from 4 up uses rank_09.
        /// </summary>
        private void SwitchPatternRank()
        {
            switch (this.marker_rank)
            {
                case 0:
                    //チュートリアル戦闘の時のみ攻撃回数が違うのでその処理
                    if (m_pBattleWork.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.SCENE_1)
                        pattern_rank = TargetPattern.pattern_tutorial_rank_03;
                    else
                        pattern_rank = TargetPattern.pattern_rank_03;
                    break;
                case 1:
                    pattern_rank = TargetPattern.pattern_rank_05;
                    break;
                case 2:
                    pattern_rank = TargetPattern.pattern_rank_06;
                    break;
                case 3:
                    pattern_rank = TargetPattern.pattern_rank_07;
                    break;
                default:
                    pattern_rank = TargetPattern.pattern_rank_09;
                    break;
            }
        }
        /// <summary>
        /// ターゲットの消去数を減らす
        /// </summary> 
        public void DecreaseSwipeCount(int count)
        {
            // A no-op when no marker is shown, so the count is not saved for a later marker.
            if (ship_marker == null)
            {
                return;
            }

            // Clamped at zero. A negative count raises the requirement instead, with no upper
            // limit.
            ship_marker.swipe_count -= count;
            if (ship_marker.swipe_count < 0)
            {
                ship_marker.swipe_count = 0;
            }
        }

        /// <summary>
        /// ターゲット難易度の上下を更新
        /// </summary>
        /// <param name="link_cnt"></param>
        public void UpdateMarkerRank(int link_cnt)
        {
            //リンク数が少ない場合はランクダウンの条件
            if (link_cnt <= 1)
            {
                // A link count of exactly 2 changes neither counter but still goes through the
                // checks below and SwitchPatternRank.
                rank_down_cond++;
            }
            //リンク数が多い場合はランクアップの条件
            else if (link_cnt >= 3)
            {
                rank_up_cond++;
            }

            // Three low results lower the rank by one, never below 0. For example, links 1, 0, 1
            // take rank 2 to rank 1 and clear both counters.
            if (rank_down_cond >= 3)
            {
                this.marker_rank--;
                if (this.marker_rank < 0)
                {
                    this.marker_rank = 0;
                }
                rank_down_cond = 0;
                rank_up_cond = 0;
            }

            // One result of 3 or more raises the rank at once, up to 10, and clears the down
            // counter too. So a single strong chain wipes out progress toward a rank-down.
            if (rank_up_cond >= 1)
            {
                this.marker_rank++;
                if (this.marker_rank > 10)
                {
                    this.marker_rank = 10;
                }
                rank_down_cond = 0;
                rank_up_cond = 0;
            }
            // Runs on every call, so the pattern table always matches the current rank, even when
            // the rank did not change.
            SwitchPatternRank();
        }

        /// <summary>
        /// ターゲット妨害射撃
        /// </summary>
        protected void ShotObstacleBullet()
        {
            // 撃破されている時は射撃しない
            if (m_pEnemyShipCtrl.IsDead() == true)
            {
                return;
            }
            // 妨害条件を満たしているかチェック
            if (IsShotObstCondition() == false)
            {
                // A random roll against the alert's chain-cut rate; when it fails, no bullet is
                // made and nothing is registered.
                return;
            }

            GameObject target = m_pBattleMng.player_ship;

            // AttackDamageObject を新規作成（enemyIDは0とする）
            AttackDamageObject ado = new AttackDamageObject(0, this.gameObject, target);

            // 射撃 id 生成
            int id = AttackDamageManager.Instance.AddAttackDamageObject(ado);

            // Boss ships pass 3 here and other ships pass 1.
            int tate = m_pEnemyShipCtrl.IsBoss ? 3 : 1;
            // バレット生成
            shot_obstacle_bullet = m_pEnemyShipCtrl.ShotTargetBullet(2, target, AttackObject.TYPE.BULLET_NORMAL, Element.ELEMENT.BLACK, tate, id, "jammer_loop", alert.Chain_cut_speed);
            // Every bullet goes into the manager's shared list, while the field above keeps only
            // the latest one.
            BaseSingleton<BossEnemyShipManager2>.Instance.shot_bulletList.Add(shot_obstacle_bullet);
        }

        /// <summary>
        /// チュートリアルで使うターゲット妨害射撃
        /// </summary>
        public void TutorialShotObstacleBullet()
        {
            // Unlike ShotObstacleBullet, this skips both the death check and the random roll, so
            // it always fires.
            GameObject target = m_pBattleMng.player_ship;

            // AttackDamageObject を新規作成（enemyIDは0とする）
            AttackDamageObject ado = new AttackDamageObject(0, this.gameObject, target);

            // 射撃 id 生成
            int id = AttackDamageManager.Instance.AddAttackDamageObject(ado);

            int tate = m_pEnemyShipCtrl.IsBoss ? 3 : 1;
            // バレット生成
            shot_obstacle_bullet = m_pEnemyShipCtrl.ShotTargetBullet(2, target, AttackObject.TYPE.BULLET_NORMAL, Element.ELEMENT.BLACK, tate, id, "jammer_loop", alert.Chain_cut_speed);
            BaseSingleton<BossEnemyShipManager2>.Instance.shot_bulletList.Add(shot_obstacle_bullet);
        }


        /// <summary>
        /// ターゲット妨害射撃条件（0~100値）
        /// </summary>
        protected bool IsShotObstCondition()
        {
            // Integer Range gives 0..99, so a rate of 30 fires 30% of the time. A rate of 0 or
            // less never fires, and 100 or more always fires.
            int rate_index = UnityEngine.Random.Range(0, 100);
            if (rate_index < alert.Chain_cut_rate)
            {
                return true;
            }
            return false;
        }

        protected bool ShotRifleBullet()
        {
            if (m_pEnemyShipCtrl.IsDead() == true)
            {
                return false;
            }

            GameObject gun_point;

            // A positive side result uses gun group 3; anything else, zero included, uses group 2.
            // ShotPoint must contain both groups, and each needs an entry 0.
            int dir = BossShipControlBase.CheckSide(this.gameObject, BossQuestBattleManager.Instance.player_ship);

            const int HIGH_GUN = 3;
            const int LOW_GUN = 2;
            const int GUN_POINT_POS = 0;

            if (dir > 0)
            {
                gun_point = m_pEnemyShipCtrl.battle_ship_info.ShotPoint[HIGH_GUN][GUN_POINT_POS];
            }
            else
            {
                gun_point = m_pEnemyShipCtrl.battle_ship_info.ShotPoint[LOW_GUN][GUN_POINT_POS];
            }

            GameObject rifleObj = UnityEngine.Object.Instantiate(ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/rifle_effect", true, false)) as GameObject;
            // The local angles are saved before parenting, because setting Transform.parent keeps
            // the world pose and rewrites the local values. Restoring them gives the prefab's own
            // rotation relative to the gun point.
            Vector3 def_angle = rifleObj.transform.localEulerAngles;
            rifleObj.transform.parent = gun_point.transform;
            rifleObj.transform.localPosition = Vector3.zero;
            rifleObj.transform.localScale = Vector3.one;
            rifleObj.transform.localEulerAngles = def_angle;

            ParticleScaling particlescaling = rifleObj.AddComponent<ParticleScaling>();
            particlescaling.scale = 2.5f;

            const float PARTICLE_DESTROY_TIME = 1.5f;
            // Removes the effect after 1.5 s. The coroutine below checks for that removal, and its
            // action turns the effect by 30 degrees per second around local z.
            Destroy(rifleObj, PARTICLE_DESTROY_TIME);

            SoundManager.PlaySound("se_1030", true);

            StartCoroutine(BossQuestSkillBase.DoCallbackRoutine(() => rifleObj == null, () =>
                {
                    Vector3 angle = rifleObj.transform.localEulerAngles;
                    angle.z += Time.deltaTime * 30.0f;
                    rifleObj.transform.localEulerAngles = angle;
                }, null));

            // The first hit lands 0.2 s after firing, followed by hits at 0.5 s and 0.8 s.
            float BOSS_PARTICLE_TIME = GAUGE_ENABLE_MAG;
            GameObject target = m_pBattleMng.player_ship;

            // AttackDamageObject を新規作成
            AttackDamageObject ado = new AttackDamageObject(m_pEnemyShipCtrl.enemy_ship_info.attack, this.gameObject, target);

            const int DAMAGE_COUNT = 3;
            // Splits the attack into three hits. For a damage of 100 this gives 33 per hit and a
            // remainder of 1, which only the last hit adds, for totals of 33, 33 and 34.
            long dividedDamage = (long)(ado.damage / (float)DAMAGE_COUNT);

            this.WaitThenCallbackRoutine(BOSS_PARTICLE_TIME, () =>
            {
                if (ado != null)
                {
                    BossEnemyShipControl control = ado.src.GetComponent<BossEnemyShipControl>();
                    int shot_type = 1;

                    // Each hit checks burst on its own when it lands. A hit that lands during
                    // burst is dropped, not delayed, so the total damage can be lower than the
                    // attack value.
                    if (BossFeverGauge.Instance.IsBurst())
                    {
                        return;
                    }

                    SoundManager.PlaySound("se_1046", true);
                    m_pBattleMng.ApplyDamage(shot_type, control.enemy_ship_info.element, dividedDamage);
                }
            });

            const float BOSS_SUB_PARTICLE_TIME = 0.5f;

            this.WaitThenCallbackRoutine(BOSS_SUB_PARTICLE_TIME, () =>
            {
                if (ado != null)
                {
                    BossEnemyShipControl control = ado.src.GetComponent<BossEnemyShipControl>();
                    int shot_type = 1;

                    if (BossFeverGauge.Instance.IsBurst())
                    {
                        return;
                    }

                    SoundManager.PlaySound("se_1046", true);
                    m_pBattleMng.ApplyDamage(shot_type, control.enemy_ship_info.element, dividedDamage);
                }
            });

            // The remainder of division by three, 0 to 2, goes only to the final hit.
            long overDamage = ado.damage % DAMAGE_COUNT;
            const float BOSS_OVER_PARTICLE_TIME = 0.8f;

            this.WaitThenCallbackRoutine(BOSS_OVER_PARTICLE_TIME, () =>
            {
                if (ado != null)
                {
                    BossEnemyShipControl control = ado.src.GetComponent<BossEnemyShipControl>();
                    int shot_type = 1;

                    if (BossFeverGauge.Instance.IsBurst())
                    {
                        return;
                    }

                    SoundManager.PlaySound("se_1046", true);
                    m_pBattleMng.ApplyDamage(shot_type, control.enemy_ship_info.element, (dividedDamage + overDamage));
                }
            });

            // Returns true whenever the ship was alive at the time of the call, even if later hits
            // are dropped.
            return true;
        }
        /// <summary>
        /// True from the moment the tutorial rifle effect is spawned until the coroutine's
        /// completion callback clears it.
        /// </summary>
        public bool isWaitRifleEffect;
        /// <summary>
        /// The same three-hit rifle shot as ShotRifleBullet, but with no death check and no sounds.
        /// It also raises isWaitRifleEffect for the lifetime of the effect.
        /// </summary>
        public bool TutorialShotRifleBullet()
        {
            GameObject gun_point;

            int dir = BossShipControlBase.CheckSide(this.gameObject, BossQuestBattleManager.Instance.player_ship);

            const int HIGH_GUN = 3;
            const int LOW_GUN = 2;
            const int GUN_POINT_POS = 0;

            if (dir > 0)
            {
                gun_point = m_pEnemyShipCtrl.battle_ship_info.ShotPoint[HIGH_GUN][GUN_POINT_POS];
            }
            else
            {
                gun_point = m_pEnemyShipCtrl.battle_ship_info.ShotPoint[LOW_GUN][GUN_POINT_POS];
            }

            GameObject rifleObj = UnityEngine.Object.Instantiate(ResourceLoader.Load<GameObject>("Effects/skill_effect/Prefabs/rifle_effect", true, false)) as GameObject;
            Vector3 def_angle = rifleObj.transform.localEulerAngles;
            rifleObj.transform.parent = gun_point.transform;
            rifleObj.transform.localPosition = Vector3.zero;
            rifleObj.transform.localScale = Vector3.one;
            rifleObj.transform.localEulerAngles = def_angle;

            ParticleScaling particlescaling = rifleObj.AddComponent<ParticleScaling>();
            particlescaling.scale = 2.5f;

            isWaitRifleEffect = true;

            const float PARTICLE_DESTROY_TIME = 1.5f;
            Destroy(rifleObj, PARTICLE_DESTROY_TIME);

            StartCoroutine(BossQuestSkillBase.DoCallbackRoutine(() => rifleObj == null, () =>
            {
                Vector3 angle = rifleObj.transform.localEulerAngles;
                angle.z += Time.deltaTime * 30.0f;
                rifleObj.transform.localEulerAngles = angle;
            },
            () =>
            {
                // The completion callback, the only place that clears the wait flag.
                isWaitRifleEffect = false;
            }
            ));

            float BOSS_PARTICLE_TIME = GAUGE_ENABLE_MAG;
            GameObject target = m_pBattleMng.player_ship;

            // AttackDamageObject を新規作成
            AttackDamageObject ado = new AttackDamageObject(m_pEnemyShipCtrl.enemy_ship_info.attack, this.gameObject, target);

            const int DAMAGE_COUNT = 3;
            long dividedDamage = (long)(ado.damage / (float)DAMAGE_COUNT);

            this.WaitThenCallbackRoutine(BOSS_PARTICLE_TIME, () =>
            {
                if (ado != null)
                {
                    BossEnemyShipControl control = ado.src.GetComponent<BossEnemyShipControl>();
                    int shot_type = 1;

                    if (BossFeverGauge.Instance.IsBurst())
                    {
                        return;
                    }

                    m_pBattleMng.ApplyDamage(shot_type, control.enemy_ship_info.element, dividedDamage);
                }
            });

            const float BOSS_SUB_PARTICLE_TIME = 0.5f;

            this.WaitThenCallbackRoutine(BOSS_SUB_PARTICLE_TIME, () =>
            {
                if (ado != null)
                {
                    BossEnemyShipControl control = ado.src.GetComponent<BossEnemyShipControl>();
                    int shot_type = 1;

                    if (BossFeverGauge.Instance.IsBurst())
                    {
                        return;
                    }

                    m_pBattleMng.ApplyDamage(shot_type, control.enemy_ship_info.element, dividedDamage);
                }
            });

            long overDamage = ado.damage % DAMAGE_COUNT;
            const float BOSS_OVER_PARTICLE_TIME = 0.8f;

            this.WaitThenCallbackRoutine(BOSS_OVER_PARTICLE_TIME, () =>
            {
                if (ado != null)
                {
                    BossEnemyShipControl control = ado.src.GetComponent<BossEnemyShipControl>();
                    int shot_type = 1;

                    if (BossFeverGauge.Instance.IsBurst())
                    {
                        return;
                    }

                    m_pBattleMng.ApplyDamage(shot_type, control.enemy_ship_info.element, (dividedDamage + overDamage));
                }
            });

            return true;
        }

        /// <summary>
        /// ターゲット妨害弾のリセットタイム設定
        /// </summary>
        protected void ResetShotObstTime()
        {
            // Reads alert, so it needs Init to have created and filled it first.
            shot_obst_time = alert.Chain_cut_interval;
            shot_obst_timer = 0.0f;
        }

        public virtual bool IsComingInStage()
        {
            return this.is_coming_in;
        }

        /// <summary>
        /// The base version does nothing with the screen positions it is given.
        /// </summary>
        public virtual void Escape(UnityEngine.Vector3[] arrivalScreenPos)
        {

        }

        /// <summary>
        /// Stores the pattern in amu by reference, not as a copy.
        /// </summary>
        public void SetTargetPattern(int[][] target_pattern)
        {
            this.amu = target_pattern;
        }

        public virtual void InitContinueStatus()
        {
            // Both flags are set together with the turn timer reset.
            this.is_coming_in = true;
            this.is_continue_reset = true;
            // Copies the turn rate into the countdown. A rate set through the setter to 20 is
            // stored as 21, so the countdown restarts at 21, while the constructor default gives
            // 15.
            attack_turn_info.Now_attack_time = attack_turn_info.Def_attack_time;
            m_pEnemyShipCtrl.SetResetTimeColor();
        }
        
        //
        // レイドボス固有のイベント
        //
        // 逃げるまでの選択肢の回数を減らす
        protected void RaidBossNextTurn()
        {
            // Counts down only in raid events. The UI shows the value cast to int, and frameView
            // comes from FindObjectOfType in Awake.
            if (mi.is_raid_event)
            {
                mi.turn_limit -= 1;
                frameView.SetRaidBossEscapeTurn((int)mi.turn_limit);
                DebugUtils.Log("turn_limit = " + mi.turn_limit);
            }
        }



        //
        // ボスフェーズ移行時に、モデルのアニメーションを変更
        //
        protected bool ChangeAnimation()
        {
            // Uses the last phase's first enemy entry, so an empty phase list or empty enemy list
            // would throw on indexing.
            var work = m_pBattleWork.boss_battle_phase_list;
            int phase_idx = work.Count - 1;                     // 1フェーズのみ確認

            string animName = work[phase_idx].enemy_ship_info[0].animationName;

            // Returns false when no animation name is set or no Animator is on this object; only
            // an actual Play call returns true.
            if (animName != null)
            {
                Animator animator = gameObject.GetComponent<Animator>();

                if (animator != null)
                {
                    DebugUtils.Log("BossShipAnimation = " + animName);

                    animator.Play(animName);

                    return true;
                }
            }

            return false;
        }

    }
}
