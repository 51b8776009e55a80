/*
 * Controls one enemy ship in the boss battle: it builds the ship's HP gauge, fires projectiles,
 * dodges, and turns damage into HP loss, score, gold, CP and boss item drops. Damage comes in two
 * ways: OnCollisionEnter looks up the hit's damage record, and ApplyDamage is called from outside.
 * Both write HP through the NowHP setter, which applies the kill rules, and both then call
 * SetDrop. Start caches the manager singletons that CreateBullet, BreakPin, SetDrop and Update
 * read, so those methods rely on Start having run. Update handles death once and keeps the
 * detached smoke and explosion effects on the ship, and OnDestroy removes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BossPart;

// ボスの敵制御
namespace BossPart
{
    /// <summary>
    /// Inherits battle_ship_info, status, is_def0, anim_offset and the base HP handling from
    /// BossShipControlBase. This class overrides NowHP, BreakPin, ApplyDamage and Update.
    /// </summary>
    public class BossEnemyShipControl : BossShipControlBase
    {				
        //--------------------------------------------------------------------------
        // メンバ変数
        //--------------------------------------------------------------------------
        private Vector3 arrival_point;	//< 到着地点
        /// <summary>
        /// Fetched lazily in the NowHP setter, only when a live ship is brought down.
        /// </summary>
        private BossTouchManager m_pTouchMng = null;
        /// <summary>
        /// Fetched lazily alongside m_pTouchMng, only when a live ship is brought down.
        /// </summary>
        private BossTargetMarkManager m_pTargetMarkMng = null;
        /// <summary>
        /// Set by SetInvincible. While true, ApplyDamage ignores every hit; OnCollisionEnter does
        /// not read this flag.
        /// </summary>
        private bool is_invincible = false;
        /// <summary>
        /// Passed into every bullet and shot component this ship creates, so each projectile
        /// carries the id of the ship that fired it.
        /// </summary>
        public int ship_id;
        /// <summary>
        /// Latched by the first UpdateSmoke call, so the smoke prefab is instantiated only once per
        /// ship.
        /// </summary>
        private bool isSmokeStarted = false;
        /// <summary>
        /// Set by UpdateExplosiveLoop and UpdateExplosive. Once it is true on a boss, Update calls
        /// UpdateExplosiveLoop every frame.
        /// </summary>
        private bool isExplosiveStarted = false;
        /// <summary>
        /// When true, OnCollisionEnter holds HP at 1 instead of 0, and the NowHP setter skips its
        /// kill handling.
        /// </summary>
        public bool isNotDestroy = false;     // 不撃墜
        /// <summary>
        /// Set by Init for non-boss ships only; it stays null on a boss.
        /// </summary>
        private MissionBattle.HealthBar hp_gauge_bar = null;
        /// <summary>
        /// Set by Init for boss ships only; the wrapper methods below log a message and return when
        /// it is null.
        /// </summary>
        private BossHpGaugeBarEnemy2 boss_hp_gauge_bar = null;  // ボス敵のHpゲージバー
        public System.Action SpecialAttackAfterAction = null;
        public EnemyShipInfo enemy_ship_info;

        /// <summary>
        /// This field and the manager fields below are filled in Start.
        /// </summary>
        private BossAttackObjectManager m_pAtkObjMng;
        private BossBattlePhaseManager m_pBattlePhaseMng;
        private BossEnemyShipManager2 m_pEnemyShipMng2;
        private BossBattleSceneManager m_pBattleSceneMng;
        private MissionBattle.MissionScoreBoard m_pScoreBoard;
        private BossQuestCameraManager m_pCameraMng;
        private BossQuestBattleManager m_pBattleMng;
        private BossEffectManager m_pEffectMng;
        private SoundManager m_pSoundMng;
        /// <summary>
        /// Latch so Update's death handling (BreakPin and the delayed gauge destroy) runs only
        /// once.
        /// </summary>
        private bool is_dead_already;
        /// <summary>
        /// HP before the latest damage, which SetDrop uses to detect when HP crosses a drop
        /// threshold. A value of 0 means not yet captured, so the damage paths fill it from NowHP
        /// before applying a hit.
        /// </summary>
        private long oldHP;
        /// <summary>
        /// Cycles 0, 1, 2 to stagger the screen position of successive damage numbers.
        /// </summary>
        private int cnt;
        /// <summary>
        /// Counts the drop slots passed that had no item; it is added to the drop table index in
        /// SetDrop.
        /// </summary>
        private int notDropCnt;
        /// <summary>
        /// Latch so the kill rewards (gold, CP and the dead count) are granted once per ship.
        /// </summary>
        private bool isPointEnd;

        //--------------------------------------------------------------------------
        // プロパティ
        //--------------------------------------------------------------------------
        public Vector3 Arrival_point
        {
            get { return arrival_point; }
            set { arrival_point = value; }
        }

        public override long NowHP
        {
            get
            {
                return base.NowHP;
            }
            // Every HP write goes through here and in this order: a revive guard, a guard against
            // damage after the player is down, kill handling, clamping to the range 0 to max_hp,
            // the raid damage total, and the gauge update.
            set
            {
                // 既に撃墜されているのならば、
                if( this.NowHP <= 0)
                {
                    // 生存状態にはなりえない
                    if( value > 0) return;
                }
                // ダメージの場合、プレイヤーが撃墜されていれば無効
                if( this.NowHP > value)
                {
                    if( BossQuestBattleManager.Instance.PlayerShip.NowHP <= 0) return;
                }

				// Runs only on the transition from alive to 0 or below, and never for a ship
				// marked isNotDestroy.
				if (battle_ship_info.now_hp > 0 && value <= 0 && !isNotDestroy) {
                    // スモーク停止予約
                    UpdateSmoke(false);
                    // スモーク開始
                    if( IsBoss) UpdateExplosiveLoop();

                    // タッチマネージャー取得
                    if (m_pTouchMng == null) m_pTouchMng = BossTouchManager.Instance;
                    // ターゲットマークマネージャー取得
                    if (m_pTargetMarkMng == null) m_pTargetMarkMng = BaseSingleton<BossTargetMarkManager>.Instance;
                    // ターゲットマークリスト取得
                    List<GameObject> targetMarkList = m_pTargetMarkMng.GetTargetMarkerList();
                    // リスト内から検索
                    foreach (GameObject Obj in targetMarkList)
                    {
                        BossTargetMark missonTarget = Obj.GetComponent<BossTargetMark>();
                        if (missonTarget != null)
                        {
                            // Matches the marker that belongs to this ship and to the group
                            // currently linked by touch, then releases that link so it does not
                            // stay on a downed ship.
                            if (missonTarget.ship_obj == gameObject && missonTarget.group == m_pTouchMng.LinkGroup)
                            {
                                // 強制的に0にする
                                battle_ship_info.now_hp = 0;
                                m_pTouchMng.Unlink();
                                break;
                            }
                        }
                    }
				}
				// Clamped to 0..max_hp. For example, with max_hp 1000, writing -30 stores 0 and
				// writing 1200 stores 1000.
				battle_ship_info.now_hp = value;
                if (battle_ship_info.now_hp < 0)
                {
                    battle_ship_info.now_hp = 0;
                }
                if (battle_ship_info.now_hp > battle_ship_info.max_hp)
                {
                    battle_ship_info.now_hp = battle_ship_info.max_hp;
                }

                MissionInfo missionInfo = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
                // For a raid boss, add_damage is recomputed as boss_hp minus current HP. For
                // example, boss_hp 5000 and now_hp 3200 give 1800.
                if( missionInfo.is_raid_event && IsBoss)
                {
                    missionInfo.add_damage = (int)( missionInfo.boss_hp - battle_ship_info.now_hp);
                }

                // Boss ships have no HealthBar, so this update is skipped for them.
                if(hp_gauge_bar != null)
                {
                    this.hp_gauge_bar.SetHp( NowHP);
                }
            }
        }

        /// <summary>
        /// When true, OnDestroy spawns the lost-smoke effect where the ship was.
        /// </summary>
        public bool IsExplosion { get; set; }

        /// <summary>
        /// Set from enemy_ship_info in Init. It selects the gauge type, drop handling, effect scale
        /// and invincibility rules.
        /// </summary>
        public bool IsBoss { get; set; }  //このシップがBossかどうか

        public GameObject hp_gauge_obj { get; private set; }  // HPゲージOBJ

        public FollowerDamageSprite enemy_damage_sprite{ get; private set; }

        public float defeat_smoke_loop_effect_timer{ get; set; }
        public float defeat_explosive_smoke_lost_effect_timer{ get; set; }

        //--------------------------------------------------------------------------
        // メンバ関数
        //--------------------------------------------------------------------------
        // 初期化
        public void Init(int _index, 
                             BossBattleShipInfo _battle_ship_info, 
                             float _vector,
                             int ship_id,
                             EnemyShipInfo enemy_ship_info)
        {
            // 共通部分初期化
            base.Init( _index, _battle_ship_info, _vector, false);
            
            // ship_id tags every projectile fired by the shot helpers below.
            this.ship_id = ship_id;
            this.enemy_ship_info = enemy_ship_info;

            IsExplosion = false;
            IsBoss = enemy_ship_info.is_boss;

            BossEnemyShipManager2 enemyShipManager2 = BaseSingleton<BossEnemyShipManager2>.Instance;
            // A boss gets the boss gauge prefab, initialised with this control and left where it
            // spawns. Other ships get a HealthBar under the HUD anchor.
            if( IsBoss)
            {
                hp_gauge_obj = Object.Instantiate( enemyShipManager2.prf_hp_gauge_boss) as GameObject;
                this.boss_hp_gauge_bar = this.hp_gauge_obj.GetComponent< BossHpGaugeBarEnemy2>();
                this.boss_hp_gauge_bar.Init( this);
            }
            else
            {
                // Only non-boss ships get a HealthBar, started from the ship info's current HP,
                // max HP and element.
                hp_gauge_obj = Object.Instantiate( enemyShipManager2.prf_hp_gauge) as GameObject;
                this.hp_gauge_bar = this.hp_gauge_obj.GetComponent< MissionBattle.HealthBar>();
                this.hp_gauge_bar.Init( enemy_ship_info.now_hp, enemy_ship_info.max_hp, enemy_ship_info.element);
                // HPゲージの親を設定
                hp_gauge_bar.transform.parent = BossHudManager.Instance.anchor_top.transform;
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one under the HUD anchor.
                hp_gauge_bar.transform.localScale = Vector3.one;
            }
        }

        // ピンを破壊
        public override void BreakPin()
        {
            // Assumes a Rigidbody on this object. Gravity and drag let the ship fall once it is
            // released.
            Rigidbody rigidbody = this.gameObject.GetComponent<Rigidbody>();
            
            BattlePhase battlePhase = this.m_pBattlePhaseMng.CurrentBatlePhase;
            // Non-boss ships always fall. A boss falls only during a boss phase while the enemy
            // manager reports that the battle has not finished; otherwise it stays in place.
            if( this.enemy_ship_info.is_boss == false ||
                ( battlePhase.is_boss == true &&
                  this.m_pEnemyShipMng2.IsBattleFinish == false))
            {
                rigidbody.useGravity = true;
                rigidbody.drag = 1.4f;
            }                
        }

        // 弾生成
        public GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, bool is_upper, Element.ELEMENT target_color,int ado_id, string effect_id )
        {
            // Builds the prefab and component that match type, then sets position and velocity and
            // registers the object with the attack manager. Only the five types below are handled.
            GameObject bullet_obj = null;
            BossRedBullet red = null;
            BossBlueBullet blue = null;
            BossGreenBullet green = null;
            BossNormalBullet normal = null;
            BossTargetNormalMissile normal_missile = null;

            switch( type)
            {
            case AttackObject.TYPE.BULLET_NORMAL:
                // 弾生成
                if( index == m_pBattleSceneMng.GetMyIndex())
                {
                   bullet_obj = Object.Instantiate( m_pAtkObjMng.prefab_normal_bullet_player) as GameObject;
                }
                else
                {
                    bullet_obj = Object.Instantiate( m_pAtkObjMng.prefab_normal_bullet_enemy) as GameObject;
                }
                bullet_obj.transform.parent = m_pAtkObjMng.attack_object.transform;
                normal = bullet_obj.AddComponent<BossNormalBullet>();
                normal.Init( index, ignore_object);
                break;

            // Red, blue and green bullets share the magic prefab and differ only in the component
            // added; each also gets ship_id, target colour, damage id and effect id.
            case AttackObject.TYPE.BULLET_RED:
                bullet_obj = Object.Instantiate( m_pAtkObjMng.prefab_bullet_magic) as GameObject;
                bullet_obj.transform.parent = m_pAtkObjMng.attack_object.transform;
                red = bullet_obj.AddComponent<BossRedBullet>();
                red.Init( index, ignore_object, this.ship_id, target_color, ado_id, effect_id );
                break;
            case AttackObject.TYPE.BULLET_BLUE:
                bullet_obj = Object.Instantiate( m_pAtkObjMng.prefab_bullet_magic) as GameObject;
                bullet_obj.transform.parent = m_pAtkObjMng.attack_object.transform;
                blue = bullet_obj.AddComponent<BossBlueBullet>();
                blue.Init ( index, ignore_object, this.ship_id, target_color, ado_id, effect_id );
                break;
            case AttackObject.TYPE.BULLET_GREEN:
                bullet_obj = Object.Instantiate( m_pAtkObjMng.prefab_bullet_magic) as GameObject;
                bullet_obj.transform.parent = m_pAtkObjMng.attack_object.transform;
                green = bullet_obj.AddComponent<BossGreenBullet>();
                green.Init( index, ignore_object, this.ship_id, target_color, ado_id, effect_id );
                break;
            case AttackObject.TYPE.MISSILE_NORMAL:
                // 弾生成
                bullet_obj = Object.Instantiate( m_pAtkObjMng.prefab_normal_bullet_white) as GameObject;
                // The missile is renamed and gets an effect child at its origin, so the effect
                // moves with it.
                bullet_obj.name = "BulletEnemy(Clone)";
                
                GameObject missile_effect_obj = Object.Instantiate( m_pAtkObjMng.prf_attack_effect_e02) as GameObject; 
                missile_effect_obj.transform.parent = bullet_obj.transform;
                missile_effect_obj.transform.localPosition = Vector3.zero;
                
                normal_missile = bullet_obj.AddComponent<BossTargetNormalMissile>();
                normal_missile.Init( index, ignore_object, is_upper, this.ship_id, target_color, ado_id ); // 上からか
                break;
            }
            // Position and velocity are set after the component's Init. Velocity is applied only
            // if the prefab has a Rigidbody.
            bullet_obj.transform.position = pos;
            Rigidbody rigid = bullet_obj.GetComponent<Rigidbody>();
            if( rigid != null)
            {
                rigid.velocity = vel;
            }

            // Registered with the attack object manager before it is returned to the caller.
            m_pAtkObjMng.Add( bullet_obj);
            return bullet_obj;
        }

        // ターゲットバレット発射
        public BossShotTargetBullet ShotTargetBullet( int index, GameObject target, AttackObject.TYPE bullet_type, Element.ELEMENT target_color, int bullet_num, int ado_id = 0, string effect_id = null, float attack_speed = 1.0f)
        {
            // Adds a firing component to this ship's own object, and that component drives the
            // shots. Each call adds another component, so calls can overlap.
            BossShotTargetBullet bullet = this.gameObject.AddComponent<BossShotTargetBullet>();
            bullet.Init( index, target, bullet_type,this.ship_id, target_color, bullet_num, ado_id, effect_id, attack_speed);

            return bullet;
        }
        // 隊列バレット発射
        public BossShotFormation ShotFormationBullet( int index, GameObject target, AttackObject.TYPE bullet_type, Element.ELEMENT target_color, BossShotFormation.FORMATION_TYPE form_type)
        {
            // Each call adds another formation component to this ship's object, so formations can
            // overlap.
            BossShotFormation formation = this.gameObject.AddComponent<BossShotFormation>();
            formation.Init( index, target, bullet_type, this.ship_id, target_color, form_type);

            return formation;            
        }

        public BossShotTargetNormalMissile ShotTargetMissile( int index, GameObject target, AttackObject.TYPE missile_type, Element.ELEMENT target_color, bool is_upper ,int ado_id)
        {
            BossShotTargetNormalMissile missile = this.gameObject.AddComponent<BossShotTargetNormalMissile>();
            // Missiles get an empty effect id and this ship's id.
            missile.Init( index, target, missile_type, is_upper, target_color,ado_id, string.Empty);
            
            return missile;            
        }

        // ボス用の敵個別攻撃アクション //////////////////////////////////////////////////////////////////////
        #region BossEnemy_Actions
        // バレット移動
        public void ShotBullet( int index, GameObject target, AttackObject.TYPE bullet_type, int bullet_num = 3)
        {
            // 避けていたら先に進めない
            if( is_def0 == true)
            {
                return;
            }

            BossShotNormalBullet bullet = this.gameObject.AddComponent<BossShotNormalBullet>();
            bullet.Init( index, target, bullet_type, bullet_num);
        }

        // ミサイル発射
        public void ShotMissile( int index, GameObject target, AttackObject.TYPE missile_type, float arrival_time)
        {
            // 避けていたら先に進めない
            if( is_def0 == true)
            {
                return;
            }

            // Random.Range with ints excludes the upper bound, so the roll is 0..9. Values 0 to 4
            // choose the first missile type, a 50% chance. That type gets 0 where the second gets
            // arrival_time.
            if( Random.Range( 0, 10) < 5)
            {
                BossShotNormalMissile missile = this.gameObject.AddComponent<BossShotNormalMissile>();
                missile.Init( index, target, missile_type, 0);
            }
            else
            {
                BossShotNormalMissile2 missile = this.gameObject.AddComponent<BossShotNormalMissile2>();
                missile.Init( index, target, missile_type, arrival_time);
            }
        }
        #endregion

        // 攻撃をかわす //////////////////////////////////////////////////////////////////////
        // 前に移動
        public void MoveDef0( GameObject target)
        {
            // 避けていたら先に進めない
            if( is_def0 == true)
            {
                return;
            }

            // While is_def0 stays true, ShotBullet, ShotMissile and later MoveDef0 calls return
            // early.
            is_def0 = true;
        }

        // 左右回避
        public void MoveDef1( GameObject target, int no_collision_index)
        {
            // 既にステータスが設定されていたら変更できない
            if( this.status != STATUS.NORMAL)
            {
                return;
            }

            Animation anime = this.gameObject.GetComponent<Animation>();

            // Records the local position before the dodge animation moves the ship.
            anim_offset = this.gameObject.transform.localPosition;

            // A positive CheckSide result plays "kaihi"; zero or negative plays "kaihi_R". Both
            // clips are registered in Start.
            int side = CheckSide( this.gameObject, target);
            if( side > 0)
            {
                anime.Play( "kaihi");
            }
            else
            {
                anime.Play( "kaihi_R");
            }
            this.status = STATUS.MOVE;
        }

        // Use this for initialization
        void Start ()
        {
            // Caches the singletons that CreateBullet, BreakPin, SetDrop and Update read.
            this.m_pAtkObjMng = BossAttackObjectManager.Instance;
            this.m_pBattlePhaseMng = BaseSingleton<BossBattlePhaseManager>.Instance;
            this.m_pEnemyShipMng2 = BaseSingleton<BossEnemyShipManager2>.Instance;
            this.m_pBattleSceneMng = BossBattleSceneManager.Instance;
            this.m_pScoreBoard = BaseSingleton<MissionBattle.MissionScoreBoard>.Instance;
            this.m_pCameraMng = BossQuestCameraManager.Instance;
            this.m_pBattleMng = BossQuestBattleManager.Instance;
            this.m_pEffectMng = BossEffectManager.Instance;

            isPointEnd = false;

            // Makes sure an Animation exists, turns off autoplay, and registers the two dodge
            // clips under the names that MoveDef1 plays.
            Animation anim = this.gameObject.GetComponent<Animation>();
            if( anim == null)
            {
                anim = this.gameObject.AddComponent<Animation>();
            }
            if( anim != null)
            {
                anim.playAutomatically = false;
                
                AnimationManager animManager = AnimationManager.Instance;
                
                AnimationClip clip = animManager.kaihi_l;
                anim.AddClip( clip, "kaihi");
                
                clip = animManager.kaihi_r;
                anim.AddClip( clip, "kaihi_R");
            }
        }
        // 攻撃時間の残り時間を表示
        // now_attack_time : 現在の敵の攻撃までにかかる時間
        // def_attack_time : 敵の攻撃までにかかる初期時間
        public void SetAttackTime(float now_attack_time, float def_attack_time)
        {
            // Only bosses have an attack timer on their gauge.
            if( this.IsBoss == false)
            {
                return;
            }
            
            if( boss_hp_gauge_bar == null)
            {
                Debug.Log("oh noooooooooooooooooooo!! hp_gauge_bar is null!!");
                return;
            }
            // Seconds are truncated for display, and the ratio is the share of time left. For
            // example, 7.6 of 10 shows 7 with a ratio of 0.76.
            this.boss_hp_gauge_bar.SetAttackTime( (int)now_attack_time, now_attack_time / def_attack_time);
        }
        
        // 警報時にボスゲージを点滅させる
        public void SetAlertLevel( int alert_lv)
        {
            // Like the gauge wrappers after it, this logs a message and returns when the ship has
            // no boss gauge, which is the case for non-boss ships.
            if( boss_hp_gauge_bar == null)
            {
                Debug.Log("oh noooooooooooooooooooo!! hp_gauge_bar is null!!");
                return;
            }
            boss_hp_gauge_bar.SetAlertLevel( alert_lv);
        }
        
        public void PlayCoutionAnim(float time ) 
        {
            if( boss_hp_gauge_bar == null)
            {
                Debug.Log("oh noooooooooooooooooooo!! hp_gauge_bar is null!!");
                return;
            }
            boss_hp_gauge_bar.PlayCautionAnim( time);
        }
        public void SetResetTimeColor()
        {
            if( boss_hp_gauge_bar == null)
            {
                Debug.Log("oh noooooooooooooooooooo!! hp_gauge_bar is null!!");
                return;
            }
            boss_hp_gauge_bar.SetResetTimeColor();
        }
        
        public void PlayTimeAnimation()
        {
            if( boss_hp_gauge_bar == null)
            {
                Debug.Log("oh noooooooooooooooooooo!! hp_gauge_bar is null!!");
                return;
            }
            boss_hp_gauge_bar.PlayTimerAnimation();
        }
        

        // クリックでHPを減らす
        void OnClick()
        {
            // Each click takes 50 HP through the NowHP setter, so the setter's revive and
            // player-down guards apply.
            this.NowHP -= 50;
            if( NowHP < 0)
            {
                NowHP = 0;
            }
            DebugUtils.Log( "now hp:" + NowHP);
        }

        // 開始時
        void StartHandler(string message)
        {
            DebugUtils.Log( "StartHandler");
        }

        // 完了時
        void CompleteHandler(string message)
        {
            DebugUtils.Log( "CompleteHandler");
    
            // Returns the ship to NORMAL so MoveDef1 can start another dodge.
            status = STATUS.NORMAL;
        }

        public void SetDispHpGauge(bool is_disp)
        {
            // The boss gauge is shown or hidden through its activity flag. A non-boss bar is moved
            // under the arrival x at y -154 before it is shown or hidden.
            if( this.boss_hp_gauge_bar != null)
            {
                this.boss_hp_gauge_bar.activityFlag = is_disp;
            }
            
            if( hp_gauge_bar != null)
            {
                hp_gauge_bar.transform.localPosition = new Vector3( arrival_point.x, -154, 0);
                hp_gauge_bar.gameObject.SetActive( is_disp);
            }
        }

        // ボスが登場する
        public void SetBossCommingIn()
        {
            // このタイミングで、ボスフェーズを「ボス」に変える
            BaseSingleton<BossBattlePhaseManager>.Instance.SetBossCommingIn();

            // ゲージ有効化
            this.HpGaugeEnable();
        }

        // ボスゲージ有効化
        public void HpGaugeEnable()
        {
            // Shows the gauge object for either ship type. A non-boss bar is first placed under
            // arrival_point.x.
            if( this.hp_gauge_obj != null)
            {
                if( hp_gauge_bar != null)
                {
                    hp_gauge_bar.transform.localPosition = new Vector3( arrival_point.x, -154, 0);
                }
                hp_gauge_obj.SetActive( true);
            }
        }

        // ボスゲージ無効化
        public void HpGaugeDisable()
        {
            // Hides the gauge object; it does nothing once the gauge has been destroyed.
            if( this.hp_gauge_obj != null)
            {
                hp_gauge_obj.SetActive( false);
            }
        }

        // フレーム毎処理
        public override void Update()
        {
            // Base update runs first, so the death check below sees this frame's state.
            base.Update();

            GameObject stage = this.m_pBattleMng.stage;
            BossTargetNormalBullet[] bullets = stage.GetComponentsInChildren<BossTargetNormalBullet>();
            foreach( BossTargetNormalBullet normalBullet in bullets)
            {
                if( normalBullet.ship_id == this.ship_id)
                {
                    break;                    
                }
            }

            // 生存していたら起動しない
            if( IsDead() && this.is_dead_already == false)
            {
                // ピン放し、ゲージ消去
                this.BreakPin();
                // The gauge is destroyed 1.6 seconds after death, not at once.
                Object.Destroy( this.hp_gauge_obj, 1.6f);
                this.is_dead_already = true;
            }

            // Keeps the boss explosion loop on the ship, and rebuilds it if the instance is gone.
            if( this.IsBoss && this.isExplosiveStarted == true)
            {
                UpdateExplosiveLoop();
            }
            
            // 煙音ストールエフェクトターゲット追尾
            if (goSmokeLoop != null) {
                // Moves the detached smoke to follow the ship.
                UpdateSmoke();
            }
        }

        /// <summary>
        /// Records each AttackObject already handled, so one projectile cannot damage this ship
        /// twice.
        /// </summary>
        private List< AttackObject> attack_obj_list = new List<AttackObject>();

        /// <summary>
        /// iTween shake settings: 0.3 units on each axis for 0.1 seconds.
        /// </summary>
        private Hashtable pos_table = new Hashtable()
        {
            { "x", 0.3f},
            { "y", 0.3f},
            { "z", 0.3f},
            { "time", 0.1f}
        };
        /// <summary>
        /// iTween shake settings: rotation amount 5 on each axis for 0.2 seconds.
        /// </summary>
        private Hashtable angle_table = new Hashtable()
        {
            { "amount", new Vector3( 5, 5, 5)},
            { "time", 0.2f}            
        };

        // シールド検知
        public void OnCollisionEnter( Collision collision)
        {
            // Collisions with anything that lacks an AttackObject are ignored.
            AttackObject attackObj = collision.gameObject.GetComponent< AttackObject>();
            if( attackObj == null)
            {
                return;
            }

            // 一度接触したオブジェクトはスルー
            foreach( AttackObject obj in attack_obj_list)
            {
                if( obj == attackObj)
                {
                    return;
                }
            }
            // 接触物の追加
            attack_obj_list.Add( attackObj);

            AttackDamageManager adMgr = AttackDamageManager.Instance;
            // Damage comes from the record found by the projectile's id. With no record, damage
            // stays 0, but the HP and score steps still run.
            AttackDamageObject attack_dmg_obj = adMgr.SearchAttackDamageObject( attackObj.AdoID);

            long damage = 0;
            if( attack_dmg_obj != null)
            {
                damage = attack_dmg_obj.damage;
                // Hits that land after the player ship is down deal 0 damage.
                if( BossQuestBattleManager.Instance.PlayerShip.NowHP <= 0)
                {
                    damage = 0;
                }
                // The record is deleted once read, so the same id cannot apply damage again.
                adMgr.DeleteAttackDamageObject( attackObj.AdoID);

                iTween.ShakePosition( this.gameObject, pos_table);
                
                iTween.ShakeRotation( this.gameObject, angle_table);
            }

            // oldHP is captured before the first damage so SetDrop has a starting point.
            if(oldHP == 0)
                oldHP = NowHP;

            // A ship marked isNotDestroy never drops below 1. For example, HP 30 and damage 50
            // leave 1.
            if( isNotDestroy && this.NowHP - damage <= 0)
            {
                this.NowHP = 1;
            }
            else
            {
                this.NowHP -= damage;
            }
            if( this.NowHP <= 0)
            {
                if( isNotDestroy)
                {
                    this.NowHP = 1;
                }
                else
                {
                    this.NowHP = 0;
                }
            }
            
            // For damage of 0 or more, this runs only while the player ship is alive. It adds to
            // the boss damage total and calls SetDrop.
            if( damage >= 0 && BossQuestBattleManager.Instance.PlayerShip.NowHP > 0)
            {
                BaseSingleton<MissionBattle.MissionScoreBoard>.Instance.TotalBossDamage += damage;

                SetDrop( damage);

                if( attack_dmg_obj != null)
                {
                    // 表示個数制限
                    if( this.gameObject.GetComponents<FollowerDamageSprite>().Length < 10)
                    {
                        this.enemy_damage_sprite = this.gameObject.AddComponent<FollowerDamageSprite>();
                        Vector3 vec = this.m_pCameraMng.WorldToScreenPoint( collision.gameObject.transform.position, false);
                        // The offset uses cnt before it advances: 0 gives no offset, 1 gives (-20,
                        // +30), 2 gives (-40, +60), and then it wraps to 0.
                        vec.x += -20 * cnt;
                        vec.y +=  30 * cnt;
                        this.cnt = ( ++this.cnt % 3);
                        this.enemy_damage_sprite.Init( vec, damage, 1.25f);
                    }
                }
            }
        }



        private void SetDrop(long damage)
        {
            // Adds the score for this damage and shows it on the HUD. It grants kill rewards once,
            // and for bosses it releases item drops as HP crosses thresholds.
            long pointScore = MissionBattle.MissionScoreBoard.BossCalcDropScore(damage, this);
            long oldScore   = this.m_pScoreBoard.Score;
            this.m_pScoreBoard.AddScore( pointScore);
            
            // Category302 fires only when the score board's score actually rose after adding
            // pointScore.
            if( oldScore < this.m_pScoreBoard.Score)
            {
				BossPartsSkillManager.Instance.Category302();
            }
            BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_si_hl.addScore(pointScore);
            
            // 倒した時のポイント        
            if( this.IsDead() && this.isPointEnd == false)
            {
                // Only non-boss kills add to EnemyDeadCount.
                if( this.IsBoss == false)
                {
                    // ボス雑魚対象ならカウント対象
                    BaseSingleton<BossEnemyShipManager2>.Instance.EnemyDeadCount++;
                }
                
                this.isPointEnd = true;
                
                long pointG = MissionBattle.MissionScoreBoard.BossCalcDropGold(this);
                DebugUtils.Log("pointG = " + pointG);
                this.m_pScoreBoard.AddBossPointG( pointG);
                BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_mb_g_hl.addCountG(pointG);
                
                long pointCP = MissionBattle.MissionScoreBoard.BossCalcDropCP( this);
                DebugUtils.Log("pointCP = " + pointCP);
                this.m_pScoreBoard.AddBossPointCP( pointCP);
                BaseSingleton<MissionBattle.MissionBattleManager>.Instance.mission_battle_frame_view_controller.b_mb_cpi_hl.addCountCP(pointCP);
            }
            
            BattlePhase battlePhase = this.m_pBattlePhaseMng.CurrentBatlePhase;
            // Item drops below apply only to bosses.
            if( this.IsBoss == false)
            {
                return;
            }
            // ドロップ数を超えた場合は出なくする
            if( battlePhase.MaxDropCount <= 0)
            {
                return;
            }
            int maxDrop = battlePhase.MaxDropCount;
            // HP per drop slot. For example, MaxHP 10000 with 4 drops gives 2500.
            long hpDropInterval = this.MaxHP / maxDrop;
            
            // Loops while this hit carried HP from above the threshold to at or below it. The
            // threshold is interval × (wood_box + gold_box − 1). For example, with interval 2500,
            // wood 2 and gold 1, the threshold is 5000. Going from oldHP 5600 to NowHP 4800 enters
            // the loop once; a rank-1 drop lowers the threshold to 2500, and the loop ends.
            while( this.oldHP    > hpDropInterval * ( battlePhase.wood_box + battlePhase.gold_box - 1) && 
                   this.NowHP <= hpDropInterval * ( battlePhase.wood_box + battlePhase.gold_box - 1))
            {
                // 残り個数(不可視含む)の添え字 = レアリティ順番 + 倒した数
                int itemTableIndex = maxDrop - battlePhase.NowDropCount + this.notDropCnt;
                int phaseNumber    = this.m_pBattlePhaseMng.CurrentPhaseNumber;
                if( BaseSingleton<MissionBattleWork>.Instance.Model.boss_phase_list[ phaseNumber].HasDropList[ itemTableIndex] == false)
                {
                    // ドロップしない数にプラス
                    this.notDropCnt++;
                }
                else
                {
                    // ドロップ取得リストを進める
                    this.m_pScoreBoard.UpdateDropItemGetFlagTbl( itemTableIndex);
                    bool isSilver = true;
                    // Rank 1 lowers wood_box, rank 2 lowers silver_box, and rank 3 lowers gold_box
                    // and shows the non-silver effect. Other ranks change no counter.
                    switch( BaseSingleton<MissionBattleWork>.Instance.Model.boss_phase_list[ phaseNumber].drop_list[ itemTableIndex].rank)
                    {
                    case 1:
                        battlePhase.wood_box--;
                        break;
                        
                    case 2:
                        battlePhase.silver_box--;
                        break;
                        
                    case 3:
                        battlePhase.gold_box--;
                        isSilver = false;
                        break;
                    }
                    
                    BaseSingleton<BossBattlePhaseManager>.Instance.CreateOneItemGetEffect( isSilver, this.gameObject.transform.position) ;
                }
            }
            // The next call measures threshold crossings from the current HP.
            this.oldHP = this.NowHP;
        }

        // インビンシブル設定
        public void SetInvincible(bool invincible)
        {
            this.is_invincible = invincible;
        }

        /// <summary>
        /// Damage from outside the collision path. It checks invincibility, may make the player
        /// invincible on a lethal boss hit, and then applies base damage, score, raid damage and
        /// drops.
        /// </summary>
        public override void ApplyDamage(long damage)
        {
            // 無敵だったら攻撃を食らわない
            if( is_invincible == true)
            {
                return;
            }
            // A boss takes no damage once the player ship is dead.
            if( this.IsBoss && BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().IsDead())
            {
                return;
            }

            // On a lethal boss hit, the player ship is made invincible when this is the only enemy
            // left alive. With other enemies alive, this happens only in a boss phase whose
            // battle_end_condition is 2.
            if( this.IsBoss && this.NowHP <= damage)
            {
                if( BaseSingleton<BossEnemyShipManager2>.Instance.AlivalEnemyCount > 1)
                {
                    if( BaseSingleton<BossBattlePhaseManager>.Instance.IsBossPhase &&
                        BaseSingleton<BossBattlePhaseManager>.Instance.CurrentBatlePhase.battle_end_condition == 2)
                    {
                        BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().SetInvincible( this);
                    }
                }
                else
                {
                    BossQuestBattleManager.Instance.player_ship.GetComponent<BossShipControl>().SetInvincible( this);
                }
            }

            // oldHP is captured before the first damage so SetDrop has a starting point.
            if(oldHP == 0)
                oldHP = NowHP;
            
            base.ApplyDamage( damage);
            
            // Score, raid total and drops are updated only for positive damage.
            if( damage > 0)
            {
                BaseSingleton<MissionBattle.MissionScoreBoard>.Instance.TotalBossDamage += damage;
                // The raid boss's damage of this battle, which the end sends and compares with its HP.
                MissionInfo mi = BaseSingleton<MissionBattleWork>.Instance.Model.mission_info;
                if( this.IsBoss && mi.is_raid_event ) mi.add_damage += (int)damage;

                SetDrop( damage);
            }
        }

	        //--------------------------------------------------------------------------
			// 汎用エフェクト ここから

		GameObject goSmokeLoop = null;

		/// <summary>
		/// 煙系スモークエフェクト
		/// </summary>
		public void UpdateSmoke(bool isBoss = false) {

			// The first call spawns the smoke detached from the ship, at the ship's position, and
			// scales it. Later calls only move it, so isBoss matters only on that first call.
			if (this.isSmokeStarted == false) {
				this.isSmokeStarted = true;

				GameObject prefab = this.m_pEffectMng.prefab_smoke_loop;
				goSmokeLoop = GameObject.Instantiate(prefab) as GameObject;
				goSmokeLoop.transform.parent = null;	// 敵から切り離して、単独にする
				goSmokeLoop.transform.position = this.gameObject.transform.position;// 上方向に出す
				ScalingEffect(this.gameObject,goSmokeLoop,isBoss);
				prefab = null;
			} else {
				goSmokeLoop.transform.position = this.gameObject.transform.position;// 上方向に出す
			}
		}

		private void ScalingEffect(GameObject inv_ship, GameObject effect_obj, bool isBoss, float base_size = 100.0f) {

			// Invincible_shipにパーティクルを合わせる
			BossShipControlBase inv_shipControl = inv_ship.GetComponent< BossShipControlBase>();
			// Recomputes the ship's bounds before the effect is scaled.
			inv_shipControl.battle_ship_info.CalcBounds();
			
			ParticleScaling particleScale = effect_obj.GetComponent< ParticleScaling>();
			// Particle scale is 2.2 when isBoss is true and 0.8 otherwise.
			particleScale.scale = isBoss == true ? 2.2f : 0.8f;
		}

		public void ExplosiveSmokeLost(float lifeTime){

			// Reflection gives this method's name, and MonoBehaviour.Invoke can only call
			// parameterless methods. So after lifeTime seconds the parameterless overload below
			// runs.
			MethodBase method = MethodInfo.GetCurrentMethod();
			Invoke(method.Name, lifeTime);

		}

		/// <summary>
		/// Plays a sound and attaches a smoke effect at the ship's origin, four times its prefab
		/// scale. The timer destroys it after the prefab's particle lifetime.
		/// </summary>
		public void ExplosiveSmokeLost() {
			GameObject smoke = null;

			SoundManager.PlaySound("se_1040", true);

			GameObject prefab = this.m_pEffectMng.prefab_explosive_smoke_lost;
			smoke = GameObject.Instantiate(prefab) as GameObject;
			smoke.transform.parent = this.gameObject.transform;
			smoke.transform.localPosition = Vector3.zero;
			smoke.transform.localRotation = this.gameObject.transform.localRotation;
			smoke.transform.localScale = smoke.transform.localScale * 4.0f;

			TimerObjectDestroyer timerDestroyer = smoke.AddComponent< TimerObjectDestroyer>();
			timerDestroyer.Set( this.m_pEffectMng.GetParticleLifeTime( prefab));
			
			prefab = null;	
		}

		GameObject bossExplosion;

		/// <summary>
		/// 爆発ループ
		/// </summary>
		public void UpdateExplosiveLoop() {

			// Spawns the loop when it has not started or when the previous instance no longer
			// exists. The sound plays each time a new instance is made.
			if (this.isExplosiveStarted == false || bossExplosion == null) {
				SoundManager.PlaySound("se_crush", true);
				this.isExplosiveStarted = true;

				GameObject prefab = this.m_pEffectMng.prefab_explosive_loop;
				bossExplosion = GameObject.Instantiate(prefab) as GameObject;
				bossExplosion.transform.parent = null;	// 敵から切り離して、単独にする
				bossExplosion.transform.position = this.gameObject.transform.position;// 上方向に出す
				prefab = null;

			} else {
				bossExplosion.transform.position = this.gameObject.transform.position;// 上方向に出す
			}
		}

		/// <summary>
		/// 爆発
		/// </summary>
		public void UpdateExplosive(){
			// The crash sound plays only on the first call, but every call spawns another big
			// smoke, destroyed after its particle lifetime.
			if( this.isExplosiveStarted == false)
			{
				SoundManager.PlaySound("se_crush", true);
				this.isExplosiveStarted = true;
			}
			
			
			GameObject smoke;
			smoke = GameObject.Instantiate( this.m_pEffectMng.prefab_explosive_smoke_big) as GameObject;
			
			float life = this.m_pEffectMng.GetParticleLifeTime( smoke);            	
			GameObject.Destroy(smoke, life);
			
			// オフセット点を求める
			Vector3 inCenter = this.GetCollisionCenter();
			Vector3 normal = this.gameObject.transform.forward;
			
			CapsuleCollider capsule = battle_ship_info.hit_obj.GetComponent<CapsuleCollider>();
			
			// The point along the axis stays between the end caps: within ±(height/2 − radius) of
			// the centre.
			float height = Random.Range( -capsule.height * 0.5f + capsule.radius,  capsule.height * 0.5f - capsule.radius);
			Vector3 offset  = normal * height;
			
			// オフセットずらす
			offset += inCenter;
			
			// ランダムに半面を求める
			float a = Random.Range( 0.0f, 1.0f);
			// With a in 0..1 and b = ±sqrt(1 − a²), (b, a) lies on the unit upper half circle. For
			// example, a 0.6 gives b ±0.8; with radius 2, that is 1.2 up and ±1.6 to the right.
			float b = Mathf.Sqrt( 1 - a * a);	// aとbの円半径 = 1
			if( Random.Range(0,2) == 0)
			{
				b *= -1;
			}
			Vector3 offDir = this.gameObject.transform.right;
			offDir *= b;
			offDir *= capsule.radius;
			
			Vector3 offUp = this.gameObject.transform.up;
			offUp *= a;
			offUp *= capsule.radius;
			
			offset += offDir + offUp;
			
			// Parented first, then the world position is set, so the smoke stays at the computed
			// point on the ship.
			smoke.transform.parent   = this.gameObject.transform;
			smoke.transform.position = offset;
		}

		void OnDestroy(){
			
			// The gauge is activated and then destroyed with the ship.
			if( this.hp_gauge_obj != null)
			{
                hp_gauge_obj.SetActive( true);
				GameObject.Destroy( hp_gauge_obj);
                hp_gauge_obj = null;
			}
			
			// Smoke and explosion loops are not children of the ship, so they are destroyed here.
			if(goSmokeLoop != null){
				GameObject.Destroy( goSmokeLoop);
				goSmokeLoop = null;
			}
			if(bossExplosion != null){
				GameObject.Destroy( bossExplosion);
				bossExplosion = null;
			}
			// The lost smoke is not parented, so it outlives the ship. It is scaled 3× for a boss
			// and 2× for other ships, and removed by its timer.
			if (this.IsExplosion == true) {
				GameObject smoke = null;
				
				SoundManager.PlaySound("se_1040", true);
				
				GameObject prefab = this.m_pEffectMng.prefab_explosive_smoke_lost;
				smoke = GameObject.Instantiate(prefab) as GameObject;
				smoke.transform.position = this.gameObject.transform.position;
				smoke.transform.localRotation = this.gameObject.transform.localRotation;
				smoke.transform.localScale = smoke.transform.localScale * (this.IsBoss ? 3.0f : 2.0f);
				
				TimerObjectDestroyer timerDestroyer = smoke.AddComponent< TimerObjectDestroyer>();
				timerDestroyer.Set( this.m_pEffectMng.GetParticleLifeTime( smoke));
				
				prefab = null;
			}
		}

		// 汎用エフェクト ここまで

    }
}
