/*
 * Runs one enemy ship in battle: it keeps HP clamped, starts smoke and explosion effects when HP
 * reaches zero, spawns bullets and missiles through helper components, plays dodge animations and
 * feeds hits into the score board. The owner adds it and calls Init at once, which sets the ship
 * record and HP gauge; Start then caches the manager singletons and builds the tap mark, and most
 * other methods use those cached references. Damage arrives through OnCollisionEnter, which writes
 * NowHP directly, or through ApplyDamage. Update keeps the mark and effects on the ship and runs
 * death handling once, and OnDestroy removes what was created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// 敵船制御クラス
/// </summary>
public class EnemyShipControl : ShipControlBase
{
    // タッチマネージャー用クラス参照.
    private TouchManager m_pTouchMng = null;
    // ターゲットマークマネージャー用クラス参照.
    private TargetMarkManager m_pTargetMarkMng = null;

    /// <summary>
    /// 船破壊演出表示中かどうか.
    /// </summary>
    private bool is_invincible = false;

    /// <summary>
    /// 検索マーク.
    /// </summary>
    private GameObject mark;
	/// <summary>
	/// Passed to every bullet this ship spawns, and compared in Update with
	/// TargetNormalBullet.ship_id to tell whether a lock-on belongs to this ship.
	/// </summary>
	public int ship_id;

	// 煙状態を保持するフラグ.
	private bool isSmokeStarted = false;
	/// <summary>
	/// Set by UpdateExplosiveLoop and UpdateExplosive; Update keeps refreshing the boss explosion
	/// loop only after it is set, and UpdateExplosive plays the crush sound only while it is still
	/// false.
	/// </summary>
	private bool isExplosiveStarted = false;

	/// <summary>
	/// 船のHPゲージUIプレファブ
	/// </summary>
	private GameObject hp_gauge_obj;
	/// <summary>
	/// 敵HPゲージバー
	/// </summary>
	private HpGaugeBarEnemy hp_gauge_bar;

	/// <summary>
	/// Source of IsBoss and of the exp, ship_exp, gold and cp that BreakPin adds to the phase
	/// reward.
	/// </summary>
	public EnemyShipInfo enemy_ship_info;

	// ボス時用爆発プレハブ.
	private GameObject bossExplosion;
	private GameObject goSmokeLoop;
	
    // 攻撃オブジェクトマネージャー.
    private AttackObjectManager m_pAtkObjMng = null;
    // バトルフェイズマネージャー.
    private BattlePhaseManager m_pBattlePhaseMng = null;
    // エネミーシップマネージャー.
    private EnemyShipManager2 m_pEnemyShipMng2 = null;
    // バトルシーンマネージャー.
    private BattleSceneManager m_pBattleSceneMng = null;
    // スコアボードマネージャー.
    private ScoreBoard m_pScoreBoard = null;
    // カメラマネージャー.
    private QuestCameraManager m_pCameraMng = null;
    // バトルマネージャー.
    private QuestBattleManager m_pBattleMng = null;
    // エフェクトマネージャー.
    private EffectManager m_pEffectMng = null;

    /// <summary>
    /// Makes the death handling in Update run on one frame only.
    /// </summary>
    private bool is_dead_already = false;

    /// <summary>
    /// Every AttackObject that has hit this ship; OnCollisionEnter ignores one it has already seen.
    /// Entries are never removed.
    /// </summary>
    private List<AttackObject> attack_obj_list = new List<AttackObject>();

    /// <summary>
    /// iTween shake used on a hit: up to 0.3 on each axis over 0.1 seconds.
    /// </summary>
    private Hashtable pos_table = new Hashtable() { { "x", 0.3f }, { "y", 0.3f }, { "z", 0.3f }, { "time", 0.1f } };
    /// <summary>
    /// Rotation shake with amount 5 on each axis over 0.2 seconds.
    /// </summary>
    private Hashtable angle_table = new Hashtable() { { "amount", new Vector3(5f, 5f, 5f) }, { "time", 0.2f } };

    /// <summary>
    /// Cycles 0, 1, 2 to stagger damage numbers from consecutive hits.
    /// </summary>
    private int cnt;


    /// <summary>
    /// 現在持っているHP.
    /// </summary>
    public override long NowHP
    {
        get
        {
            return base.NowHP;
        }

		// The stored HP is compared with the incoming value before assigning, so the block below
		// runs once per drop from positive to zero or below; later writes of zero see a stored 0
		// and skip it.
		set
		{
            // ダメージ.
            if (battle_ship_info.now_hp > 0 && value <= 0)
            {
                // Called with its default isBoss false, so the smoke gets the 0.8 scale here; it
                // uses the effect manager cached in Start.
                UpdateSmoke();
				// 対象の船が、ボスの場合はボスのエフェクトを発生させる.
				if(IsBoss == true){
					UpdateExplosiveLoop();
				}

                // ダメージを受けた隻に LUNCH / LINK マーカーがついてたら消す.
                if (m_pTouchMng == null)
                {
                    m_pTouchMng = TouchManager.Instance;
                }
                if (m_pTargetMarkMng == null)
                {
                    m_pTargetMarkMng = TargetMarkManager.Instance;
                }
                // Only the first marker on this ship whose group equals the current link group is
                // handled: HP is zeroed, the link is dropped and the loop stops.
                List<GameObject> mkr_list = this.m_pTargetMarkMng.GetTargetMarkerList();
                foreach (GameObject mkr in mkr_list)
                {
                    TargetMark tmk = mkr.GetComponent<TargetMark>();
                    if (tmk != null)
                    {
                        if (tmk.ship_obj == this.gameObject)
                        {
                            if (tmk.group == m_pTouchMng.LinkGroup)
                            {
                                // LinkGroupとマーカーのグループ番号が一致した時.
                                this.battle_ship_info.now_hp = 0;
                                m_pTouchMng.Unlink(null);
                                break;
                            }
                        }
                    }
                }
			}

            // 代入する.
			battle_ship_info.now_hp = value;
			// Clamps to 0..max_hp: with max_hp 1000, a write of 1200 stores 1000 and a write of
			// -30 stores 0.
			if(battle_ship_info.now_hp < 0) {
				battle_ship_info.now_hp = 0;
			}
			if(battle_ship_info.now_hp > battle_ship_info.max_hp) {
				battle_ship_info.now_hp = battle_ship_info.max_hp;
			}


            // These checks run after the value is stored, so a missing GameWork only logs and does
            // not undo the assignment.
            GameWork gw = GameWork.Instance;
            if (gw == null)
            {
                Debug.Log("EnemyShipControl NowHP gw is null.");
                return;
            }
            if (gw.quest_battle_work == null)
            {
                Debug.Log("EnemyShipControl NowHP quest_battle_work is null.");
                return;
            }
        }
    }

    /// <summary>
    /// 爆発起動かどうかを取得/設定する.
    /// </summary>
	public bool IsExplosion { get; set; }

    /// <summary>
    /// ボス船かどうかを取得/設定する.
    /// </summary>
    public bool IsBoss { get; set; }

    /// <summary>
    /// 演出用ダメージスプライトインスタンス.
    /// </summary>
    public FollowerDamageSprite enemy_damage_sprite { get; private set; }

    /// <summary>
    /// 破壊後の煙演出用のエフェクトタイマー.
    /// </summary>
    public float defeat_smoke_loop_effect_timer { get; set; }

    /// <summary>
    /// 破壊後の煙演出の爆発効果のタイマー.
    /// </summary>
    public float defeat_explosive_smoke_lost_effect_timer { get; set; }

    // 初期化.
	public void Init(int _index, BattleShipInfo _battle_ship_info, float _vector, int ship_id, EnemyShipInfo enemy_ship_info)
	{
        // The three-argument base Init is called with the passed vector.
        this.Init(_index, _battle_ship_info, _vector);
		this.ship_id = ship_id;

		this.enemy_ship_info = enemy_ship_info;

        //今までの設定.
        this.IsExplosion = false;
        // IsBoss comes from the ship record and picks the gauge prefab below.
        this.IsBoss      = enemy_ship_info.is_boss;


		EnemyShipManager2 esm = EnemyShipManager2.Instance;

		// HPゲージプレハブ取得.
		if (this.IsBoss)
		{
			this.hp_gauge_obj = Instantiate(esm.prf_hp_gauge_boss) as GameObject;
		}
		else
		{
			this.hp_gauge_obj = Instantiate(esm.prf_hp_gauge) as GameObject;
		}
		this.hp_gauge_bar = this.hp_gauge_obj.GetComponent<HpGaugeBarEnemy>();
		// The gauge gets a reference back to this control; SetAttackTurn, SetDispHpGauge and the
		// show and hide methods reach it through hp_gauge_bar and hp_gauge_obj.
		this.hp_gauge_bar.Init(this);

	}
	
	/// <summary>
	/// 引き剥がしの処理
	/// </summary>
	public override void BreakPin()
	{
		// EnemyShip.Init turns gravity off, so gravity still being off marks a ship not yet pulled
		// free; the reward is added on each call while that holds, and enabling gravity below is
		// what stops repeats.
		Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();

		if(rb.useGravity == false)
		{
			// 初めて引き剥がされた場合 撃破報酬を与える
			ShipReward reward = m_pBattlePhaseMng.ship_reward;
			reward.exp       += this.enemy_ship_info.exp;
			reward.ship_exp  += this.enemy_ship_info.ship_exp;
			reward.gold      += this.enemy_ship_info.gold;
			reward.cp        += this.enemy_ship_info.cp;

		}

        // Bossだった場合はシューティングフェイズ中に撃破しても破壊演出が起動しなくなる.
        // （シューティングフェイズ中にドラゴンはガンで撃破できるが、ボスバトル前の弱体することは 
        // 　できなくなるためバトルを常にしなければならない状態になってしまう、よって、その時は爆発演出をキャンセル）.
        // もしボスかつ、戦闘中であった場合は、シューティング中に撃破したと思われる為起動しないようにする.
		BattlePhase battle_phase = this.m_pBattlePhaseMng.CurrentBatlePhase;

		// For a boss, the condition holds only in a boss phase whose battle has not finished;
		// otherwise gravity stays off and the reward block above runs again on the next call.
		if(this.enemy_ship_info.is_boss == false || (battle_phase.is_boss == true && this.m_pEnemyShipMng2.IsBattleFinish == false))
		{
			//伸びてたアンカーを縮める
			rb.useGravity = true;
			rb.drag = 1.4f;
		}

	}



    /// <summary>
    /// エネミーバレット生成処理.
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="vel">Velocity.</param>
    /// <param name="type">TYPE.</param>
    /// <param name="ignore_object">Ignore_object.</param>
	public GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, bool is_upper, TargetBulletBase.TARGET_COLOR target_color, int ado_id, string effect_id)
    {
        // Each case instantiates a prefab and adds the bullet script for its type; the shared
        // steps after the switch set position and velocity and register the object with
        // AttackObjectManager.
        GameObject prefab_bullet = null;

        switch (type)
        {
            case AttackObject.TYPE.BULLET_NORMAL:
			// Normal bullets use the player prefab when index equals this client's own index, and
			// the enemy prefab otherwise.
			if(index == m_pBattleSceneMng.GetMyIndex())
			{
				prefab_bullet = GameObject.Instantiate(m_pAtkObjMng.prefab_normal_bullet_player) as GameObject;
			}
			else
			{
				prefab_bullet = GameObject.Instantiate(m_pAtkObjMng.prefab_normal_bullet_enemy) as GameObject;
			}
			prefab_bullet.transform.parent = m_pAtkObjMng.attack_object.transform;

			NormalBullet normal_bullet = prefab_bullet.AddComponent<NormalBullet>();
			normal_bullet.Init(index, ignore_object);
			break;

            case AttackObject.TYPE.BULLET_RED:
                // Red, blue and green share the magic prefab and differ only in the added script;
                // only blue also receives effect_id.
                prefab_bullet = GameObject.Instantiate(m_pAtkObjMng.prefab_bullet_magic) as GameObject;
                prefab_bullet.transform.parent = m_pAtkObjMng.attack_object.transform;
                RedBullet red_bullet = prefab_bullet.AddComponent<RedBullet>();
                red_bullet.Init(index, ignore_object, this.ship_id, target_color, ado_id);

                break;

            case AttackObject.TYPE.BULLET_BLUE:
                prefab_bullet = GameObject.Instantiate(m_pAtkObjMng.prefab_bullet_magic) as GameObject;
                prefab_bullet.transform.parent = m_pAtkObjMng.attack_object.transform;
                BlueBullet blue_bullet = prefab_bullet.AddComponent<BlueBullet>();
                blue_bullet.Init(index, ignore_object, this.ship_id, target_color, ado_id, effect_id);
                break;

            case AttackObject.TYPE.BULLET_GREEN:
                prefab_bullet = GameObject.Instantiate(m_pAtkObjMng.prefab_bullet_magic) as GameObject;
                prefab_bullet.transform.parent = m_pAtkObjMng.attack_object.transform;
                GreenBullet green_bullet = prefab_bullet.AddComponent<GreenBullet>();
                green_bullet.Init(index, ignore_object, this.ship_id, target_color, ado_id);
                break;

			case AttackObject.TYPE.MISSILE_NORMAL:
				// Unlike the other types, the missile is not parented under the attack object
				// root, and it carries an attack effect as a child at its origin.
				prefab_bullet = GameObject.Instantiate(m_pAtkObjMng.prefab_normal_bullet_white) as GameObject;
				prefab_bullet.name = "BulletEnemy(Clone)";

				GameObject attack_effect = GameObject.Instantiate(m_pAtkObjMng.prf_attack_effect_e02) as GameObject;
				attack_effect.transform.parent = prefab_bullet.transform;
				attack_effect.transform.localPosition = Vector3.zero;

				TargetNormalMissile ttm = prefab_bullet.AddComponent<TargetNormalMissile>();
				ttm.Init(index, ignore_object, is_upper, ship_id, target_color, ado_id);
				break;

            default:
                break;

        }

        prefab_bullet.transform.position = pos;

        Rigidbody rigidbody = prefab_bullet.GetComponent<Rigidbody>();
        if (rigidbody != null)
            rigidbody.velocity = vel;

        m_pAtkObjMng.Add(prefab_bullet);


        return prefab_bullet;

    }

    public ShotTargetBullet ShotTargetBullet(int index, GameObject target, AttackObject.TYPE bullet_type, TargetBulletBase.TARGET_COLOR target_color, int bullet_num, int ado_id, string effect_id, float attack_speed = 1.0f)
    {
        // Each call adds a new ShotTargetBullet component to this ship's object and returns it, so
        // several may exist at once; bullet_num and attack_speed go straight to its Init.
        ShotTargetBullet stb = this.gameObject.AddComponent<ShotTargetBullet>();
		
		stb.Init(index, target, bullet_type, this.ship_id, target_color, bullet_num, ado_id, effect_id, attack_speed);

        return stb;
    }

    public ShotFormation ShotFormationBullet(int index, GameObject target, AttackObject.TYPE bullet_type, TargetBulletBase.TARGET_COLOR target_color, ShotFormation.FORMATION_TYPE form_type)
    {
        ShotFormation sfb = this.gameObject.AddComponent<ShotFormation>();
        sfb.Init(index, target, bullet_type, this.ship_id, target_color, form_type);

        return sfb;
    }

    public ShotTargetNormalMissile ShotTargetMissile(int index, GameObject target, AttackObject.TYPE missile_type, TargetBulletBase.TARGET_COLOR target_color, bool is_upper, int ado_id)
    {
        ShotTargetNormalMissile stb = this.gameObject.AddComponent<ShotTargetNormalMissile>();
        stb.Init(index, target, missile_type, is_upper, target_color, ado_id, string.Empty);

        return stb;
    }

    public void ShotBullet(int index, GameObject target, AttackObject.TYPE bullet_type, int bullet_num = 3)
	{
        // Once MoveDef0 has set is_def0, this and ShotMissile return without firing.
        if (this.is_def0 == true) { return; }

		ShotNormalBullet snb = this.gameObject.AddComponent<ShotNormalBullet>();
		snb.Init(index, target, bullet_type, bullet_num);
	}

    public void ShotMissile(int index, GameObject target, AttackObject.TYPE missile_type, float arrival_time)
	{
        if (this.is_def0 == true) { return; }

		// Integer Random.Range(0, 10) yields 0 to 9, so 0 to 4 pick ShotNormalMissile and 5 to 9
		// pick ShotNormalMissile2, an even split; only the second gets arrival_time.
		if(Random.Range(0, 10) < 5)
		{
			ShotNormalMissile snm = this.gameObject.AddComponent<ShotNormalMissile>();
			snm.Init(index, target, missile_type, 0);
		}
		else
		{
			ShotNormalMissile2 snm = this.gameObject.AddComponent<ShotNormalMissile2>();
			snm.Init(index, target, missile_type, arrival_time);
		}
	}

    public void MoveDef0(GameObject target)
    {
        if (this.is_def0 == true) { return; }

        // Nothing in this class clears is_def0, so from here on ShotBullet and ShotMissile do
        // nothing.
        this.is_def0 = true;
    }

    public void MoveDef1(GameObject target, int no_collision_index)
    {
        // Runs only from NORMAL; it sets MOVE below, and CompleteHandler is what sets NORMAL
        // again.
        if (this.status != STATUS.NORMAL) { return; }

        Animation animation = this.gameObject.GetComponent<Animation>();
        this.anim_offset = this.gameObject.transform.localPosition;

        // A positive side from CheckSide plays kaihi; zero or negative plays kaihi_R. Both clip
        // names are registered in Start.
        int side = CheckSide(this.gameObject, target);
        if (side > 0)
        {
            animation.Play("kaihi");
        }
        else
        {
            animation.Play("kaihi_R");
        }

        this.status = STATUS.MOVE;
    }

    /// <summary>
    /// Caches the manager singletons that BreakPin, CreateBullet, the NowHP setter, Update and the
    /// effect methods read, so those need Start to have run.
    /// </summary>
    private void Start()
    {
        // マネージャー参照.
        this.m_pAtkObjMng = AttackObjectManager.Instance;
        this.m_pBattlePhaseMng = BattlePhaseManager.Instance;
        this.m_pEnemyShipMng2 = EnemyShipManager2.Instance;
        this.m_pBattleSceneMng = BattleSceneManager.Instance;
        this.m_pScoreBoard = ScoreBoard.Instance;
        this.m_pCameraMng = QuestCameraManager.Instance;
        this.m_pBattleMng = QuestBattleManager.Instance;
        this.m_pEffectMng = EffectManager.Instance;


        Animation animation = this.gameObject.GetComponent<Animation>();
        if(animation == null)
        {
            animation = this.gameObject.AddComponent<Animation>();
        }

        if (animation != null)
        {
            animation.playAutomatically = false;

            AnimationManager anm = AnimationManager.Instance;
            AnimationClip clip = anm.kaihi_l;
            // Registers the clips under the names MoveDef1 plays; playAutomatically is off so
            // nothing plays on spawn.
            animation.AddClip(clip, "kaihi");
            clip = anm.kaihi_r;
            animation.AddClip(clip, "kaihi_R");
        }

		this.mark = GameObject.Instantiate (m_pEnemyShipMng2.prf_target_tap) as GameObject;
		this.mark.transform.parent = HudManager.Instance.panel.transform;

		Vector3 center	  = this.GetCollisionCenter ();
		// The mark sits on the HUD panel at the screen position of the collision center, and
		// Update keeps it there each frame.
		Vector3 scrnCenter = m_pCameraMng.WorldToScreenPoint( center, false );
		this.mark.transform.localPosition = scrnCenter;

		Vector3 scale = new Vector3 (80f, 80f, 1f);
		this.mark.transform.localScale = scale;
		// Created hidden, and nothing in this class activates it.
		this.mark.SetActive(false);
		
		UIButtonMessage uibutton = this.mark.GetComponent<UIButtonMessage>();
		// Tapping the mark sends OnClick to this ship, which removes 50 HP.
		uibutton.target = this.gameObject;
		uibutton.functionName = "OnClick";

    }

    /// <summary>
    /// 攻撃回数をHPゲージバー上で変更する.
    /// </summary>
    /// <param name="attack_turn"></param>
    public void SetAttackTurn(int attack_turn)
    {
		string turnText = attack_turn.ToString();
		// The gauge exists only after Init; before that the turn count is logged and dropped.
		if(this.hp_gauge_bar == null)
        {
            Debug.Log("oh noooooooooooooooooooo!! hp_gauge_bar is null!!");
            return;
        }
		this.hp_gauge_bar.SetAttackTurn(turnText);
    }

    private void OnClick()
    {
        // At 30 HP this writes -20: the setter sees the drop to zero, starts the smoke and stores
        // 0, so the check below finds 0 and is not taken.
        NowHP -= 50;
        if (NowHP < 0)
        {
            NowHP = 0;
        }

    }

    private void StartHandler(string message)
    {
        DebugUtils.Log("StartHandler");
    }

    private void CompleteHandler(string message)
    {
        DebugUtils.Log("CompleteHandler");
        // Returning to NORMAL lets MoveDef1 start another dodge.
        this.status = STATUS.NORMAL;
    }

    public void SetDispHpGauge(bool flag)
    {
        this.hp_gauge_bar.activityFlag = flag;
    }

	/// <summary>
	/// HPゲージバーを表示
	/// </summary>
	public void HpGaugeEnable() {
		if(this.hp_gauge_obj != null) {
			this.hp_gauge_obj.SetActive(true);
		}
	}

	/// <summary>
	/// HPゲージバーを非表示
	/// </summary>
	public void HpGaugeDisable() {
		if(this.hp_gauge_obj != null) {
			this.hp_gauge_obj.SetActive(false);
		}
	}

	public override void Update() 
    {
        base.Update();

        Vector3 center = this.GetCollisionCenter();
        Vector3 sc_pos = this.m_pCameraMng.WorldToScreenPoint(center, false);
        mark.transform.localPosition = sc_pos;

        // 検索マークの切替え.
        GameObject stage = this.m_pBattleMng.stage;
        bool lock_now = false;
        // Scans every TargetNormalBullet under the stage each frame; one carrying this ship's id
        // means a lock-on exists, and the mark is hidden.
        TargetNormalBullet[] ttb_list = stage.GetComponentsInChildren<TargetNormalBullet>();
        foreach (TargetNormalBullet ttb in ttb_list)
        {
            // ロックログを見つける.
            if (ttb.ship_id == this.ship_id)
            {
                lock_now = true;
                break;
            }
        }

        if (lock_now == true)
        {
            mark.SetActive(false);
        }

        // The flag set below makes this block run on the first dead frame only.
        if (this.IsDead() == true && this.is_dead_already == false)
        {
            mark.SetActive(false);
            BreakPin();

            // 船が破壊された時にHPバーゲージを破壊する.
            GameObject.Destroy(this.hp_gauge_obj, 1.6f);
            this.is_dead_already = true;
        }

        // 煙表示切替のとこ.
        if (IsBoss == true && this.isExplosiveStarted == true){
			// For a boss whose loop has started, this recreates the loop if it was destroyed and
			// otherwise moves it to the ship.
			UpdateExplosiveLoop();
		}

		if(this.goSmokeLoop != null){
			// Smoke follows the ship once the NowHP setter has created it.
			UpdateSmoke();
		}

    }

    public void OnCollisionEnter(Collision collision)
    {
        AttackObject ao = collision.gameObject.GetComponent<AttackObject>();
        if (ao == null) { return; }                                         // AttackObject以外は無視します.

        // 危険なケース.
        // 敵のミサイルが当たった時「ダメージ計算とダメージスプライト表示エラー」が起きている.
        // そのケースを弾く処理を追加する.
        foreach (AttackObject aox in this.attack_obj_list)
        {
            // A repeat collision from an attack object already in attack_obj_list returns before
            // any damage.
            if (aox == ao) 
            { 
                return;
            }
        }

        this.attack_obj_list.Add(ao);

        // ★ダメージ算出.
        AttackDamageManager adm = AttackDamageManager.Instance;
        // With no damage record, damage stays 0, no shake plays and no damage sprite is shown, but
        // NowHP is still written below.
        AttackDamageObject ado = adm.SearchAttackDamageObject(ao.AdoID);
        long damage = 0;
        if (ado != null)
        {
            damage = ado.damage;
            // データ削除.
            adm.DeleteAttackDamageObject(ao.AdoID);
            // シェイクモーション.
            iTween.ShakePosition (this.gameObject, this.pos_table);
            iTween.ShakeRotation (this.gameObject, this.angle_table);
        }

        // ダメージ量を減少させる.
        this.NowHP -= damage;
        // NowHP is written directly, so unlike ApplyDamage this path does not check is_invincible.
        if (this.NowHP <= 0)
        {
            this.NowHP = 0;
        }

        // (★ボスへのダメージやスコア関連).
        // ダメージ・スコア・G・CPを渡す.
        if (damage > 0)
        {
            // ボスへのダメージ.
            MissionBattle.MissionScoreBoard.Instance.TotalBossDamage += damage;

            // スコア計算.
            long score = this.m_pScoreBoard.CalcScore(damage, this);
            // スコア加算.
            this.m_pScoreBoard.AddScore(score);

            // 得られるG計算.
            long pointG = this.m_pScoreBoard.CalcPointG(this);
            // G加算.
            this.m_pScoreBoard.AddPointG(pointG);

            // 得られるCP計算.
            long pointC = this.m_pScoreBoard.CalcPointCP(this);
            // CP加算.
            this.m_pScoreBoard.AddPointCP(pointC);
        }
        
        // 間違ったケースで「イジェクトのクリティカルヒット」が起きている為、それも除外する.
        // ダメージスプライト表示状態切り替え（0以上のダメージがあった場合）.
        if (damage >= 0 && ado != null)
        {
            // A new FollowerDamageSprite component is added for each hit.
            this.enemy_damage_sprite = this.gameObject.AddComponent<FollowerDamageSprite>();

            // ダメージ表示位置.
            Vector3 screen_pos = this.m_pCameraMng.WorldToScreenPoint(collision.gameObject.transform.position, false);
            // With cnt 0, 1 and 2 the number is shifted by (0, 0), (-20, 30) and (-40, 60) on
            // screen.
            screen_pos.x += -20 * this.cnt;
            screen_pos.y += 30 * this.cnt;
            // The increment happens before the modulo, so cnt steps 0, 1, 2, 0.
            this.cnt = ++this.cnt % 3;

            // 0.4秒タイマーで起動する設定しているが、それだとまだ当たり判定が終わってない時間の為、
            // 上記のようなダメージがされないケースが起きている可能性もあるので、起動タイミングを遅らせる.
            // ディレイ時間を追加しました：1.25f.
            this.enemy_damage_sprite.Init(screen_pos, damage, 1.25f);
        }
    }

    /// <summary>
    /// 船無敵フラグ用のセッター.
    /// </summary>
    /// <param name="flag"></param>
    public void SetInvincible(bool flag)
    {
        this.is_invincible = flag;
    }

    /// <summary>
    /// ダメージを適用する.
    /// </summary>
    /// <param name="damage"></param>
    public override void ApplyDamage(long damage)
    {
        // Invincibility, set through SetInvincible, skips both scoring and the base damage.
        if (this.is_invincible == true) { return; }

        // (★ボスへのダメージやスコア関連).
        // ダメージ・スコア・G・CPを渡す.
        if (damage > 0)
        {
            // ボスへのダメージ.
            MissionBattle.MissionScoreBoard.Instance.TotalBossDamage += damage;

            // スコア計算.
            long score = this.m_pScoreBoard.CalcScore(damage, this);
            // スコア加算.
            this.m_pScoreBoard.AddScore(score);

            // 得られるG計算.
            long pointG = this.m_pScoreBoard.CalcPointG(this);
            // G加算.
            this.m_pScoreBoard.AddPointG(pointG);

            // 得られるCP計算.
            long pointC = this.m_pScoreBoard.CalcPointCP(this);
            // CP加算.
            this.m_pScoreBoard.AddPointCP(pointC);
        }

        // 基底クラスに処理を渡す.
        base.ApplyDamage(damage);
    }

    /// <summary>
    /// 煙演出の更新関数.
    /// </summary>
    public void UpdateSmoke(bool isBoss = false)
    {
        // smokeスタートフラグでパーティクルをインスタンス化した後、煙を更新させ続ける.
        if (isSmokeStarted == false)
        {
			// The first call creates the smoke loop unparented at the ship's position and scales
			// it; later calls only move it to the ship, which is how Update keeps it attached.
			isSmokeStarted = true;
			
			GameObject prefab = m_pEffectMng.prefab_smoke_loop as GameObject;
			this.goSmokeLoop = Instantiate(prefab) as GameObject;
            this.goSmokeLoop.transform.parent = null;
            this.goSmokeLoop.transform.position = this.gameObject.transform.position;
			ScalingEffect(this.gameObject, goSmokeLoop, isBoss);
			prefab = null;
        }
        else
        {
            goSmokeLoop.transform.position = gameObject.transform.position;
		}

    }

    /// <summary>
    /// パーティクルスケーリング.
    /// </summary>
    /// <param name="inv_ship"></param>
    /// <param name="effect_obj"></param>
    /// <param name="base_size"></param>
    private void ScalingEffect (GameObject inv_ship, GameObject effect_obj, bool isBoss, float base_size = 100)
    {
        // モデルデータから参照.
        ShipControlBase ship_ctrl_base = inv_ship.GetComponent<ShipControlBase>();

        // 大きさ取得.
        ship_ctrl_base.battle_ship_info.CalcBounds();

        // パーティクルごとにスケール値が違う為渡す値も変更している.
        ParticleScaling ps = effect_obj.GetComponent<ParticleScaling>();
        // The scale depends only on isBoss.
        ps.scale = isBoss ? 2.2f: 0.8f;
    }


	/// <summary>
	/// パーティクル用関数. 船を破壊した時、船モデル完全消失タイマーをセットする.
	/// </summary>
	/// <param name="lifeTime"></param>
	public void ExplosiveSmokeLost(float lifeTime)
	{
		// Reads the running method's name and passes it to Invoke, which after lifeTime seconds
		// calls the method of that name with no arguments, so the parameterless overload below
		// runs.
		MethodBase th = System.Reflection.MethodBase.GetCurrentMethod();
		Invoke(th.Name, lifeTime);
	}

	/// <summary>
	/// 船を破壊した時の爆発エフェクトを生成.
	/// </summary>
	public void ExplosiveSmokeLost()
	{
		var explosiveSmokePrefab = null as GameObject;

		SoundManager.PlaySound("se_1040", true);

		GameObject prefab = m_pEffectMng.prefab_explosive_smoke_lost as GameObject;
		explosiveSmokePrefab = Instantiate(prefab) as GameObject;
        explosiveSmokePrefab.transform.parent = this.gameObject.transform;
        explosiveSmokePrefab.transform.localPosition = Vector3.zero;
        explosiveSmokePrefab.transform.localRotation = this.gameObject.transform.localRotation;
        explosiveSmokePrefab.transform.localScale = explosiveSmokePrefab.transform.localScale * 4.0F;

		TimerObjectDestroyer tod = explosiveSmokePrefab.AddComponent<TimerObjectDestroyer>();
		// The timer removes the effect after the particle lifetime read from the prefab; the
		// effect is a child of the ship at its origin, scaled four times.
		tod.Set(m_pEffectMng.GetParticleLifeTime(prefab));
		prefab = null;
	}

	/// <summary>
	/// 船を破壊した時の爆発エフェクトを生成.
	/// </summary>
	public void UpdateExplosiveLoop()
	{
		// A new loop is made on the first call or whenever the previous one was destroyed, and the
		// crush sound plays each time one is made; otherwise the loop is moved to the ship.
		if(this.isExplosiveStarted == false || this.bossExplosion == null)
		{
			SoundManager.PlaySound("se_crush", true);			
			this.isExplosiveStarted = true;
			
			GameObject prefab = m_pEffectMng.prefab_explosive_loop as GameObject;
			this.bossExplosion = Instantiate(prefab) as GameObject;
			this.bossExplosion.transform.parent = null;
			this.bossExplosion.transform.position = gameObject.transform.position;
			prefab = null;
		}
		else
		{
			bossExplosion.transform.position = gameObject.transform.position;
		}
	}
	
	/// <summary>
	/// 船を破壊した時の爆発エフェクトを生成.
	/// </summary>
	public void UpdateExplosive()
	{
		// The crush sound plays only on the first start, but every call spawns another big smoke
		// effect, destroyed after its particle lifetime.
		if(this.isExplosiveStarted == false)
		{
			SoundManager.PlaySound("se_crush", true);			
			this.isExplosiveStarted = true;
		}

		GameObject prefab = m_pEffectMng.prefab_explosive_smoke_big;
		GameObject explosiveSmokePrefab = GameObject.Instantiate(prefab) as GameObject;
		float lifeTime = m_pEffectMng.GetParticleLifeTime(explosiveSmokePrefab);
		Destroy(explosiveSmokePrefab, lifeTime);

		CapsuleCollider capsule = battle_ship_info.hit_obj.GetComponent<CapsuleCollider>();
		
		// Colliderの中心座標
		Vector3 capsulePos = GetCollisionCenter();

    	// 左右の円の中心で挟まれている領域は、円柱になっている
		float diffLength = capsule.height*0.5f - capsule.radius;
		
		// 船のZ軸方向の単位ベクトル（模型の頭の方向）
		Vector3 vecNorth = base.gameObject.transform.forward;
		
		// 模型の頭方向、上方向の単位ベクトルを算出する
		// 模型の[頭ｰｰｰお尻]を結ぶベクトル上では等間隔にしたいので、[x^2 + y^2 = 1]の円周上の点を乱数で決めてます
		float diffVec1 = Random.Range( -diffLength, diffLength );	// 中央線上から外にずらす半径方向のベクトルを決めます
		Vector3 resultVec1 = vecNorth * diffVec1 + capsulePos;		// 中央線上から8角形のカプセル表面へと外に補正します（エフェクトの発生箇所）
		
		// 円柱の半径
		float height = Random.Range( 0f, 1f );
		// height in 0..1 with width sqrt(1 - height²) lies on the upper half of a unit circle,
		// later scaled by the capsule radius in the plane of the ship's right and up axes.
		float width = Mathf.Sqrt( 1f - height * height );
		if( Random.Range( 0, 2 ) == 0 ){ width *= -1; }
		Vector3 upPos = base.gameObject.transform.right;
		// Example: capsule height 4 and radius 1 give diffLength 1, so the point lies up to 1 fore
		// or aft of the center; height 0.6 gives width 0.8, so it sits 0.8 to one side and 0.6 up.
		Vector3 vecUp = upPos * width * capsule.radius;
		Vector3 vecUp2 = base.gameObject.transform.up;
		vecUp2 = vecUp2 * height * capsule.radius;
		resultVec1 += vecUp;
		resultVec1 += vecUp2;
		
		// Parented first, then given a world position, so the effect keeps the computed point and
		// moves with the ship afterwards.
		explosiveSmokePrefab.transform.parent = base.gameObject.transform;
		explosiveSmokePrefab.transform.position = resultVec1;
	}

    void OnDestroy()
    {
        // The mark and the smoke and boss loops are not children of the ship, so they are
        // destroyed here explicitly.
        if (this.mark != null)
        {
            GameObject.Destroy(this.mark);
            this.mark = null;
        }
        if (this.hp_gauge_obj != null)
        {
            this.hp_gauge_obj.SetActive(true);
            GameObject.Destroy(hp_gauge_obj);
        }
        
        // 煙エフェクト削除.
		if(this.goSmokeLoop != null){
			GameObject.Destroy(goSmokeLoop);
		}
		
		// 爆発エフェクト削除.
		if(this.bossExplosion != null){
			GameObject.Destroy(bossExplosion);
		}
        
        // IsExplosion is false after Init; when set, a final smoke effect is spawned unparented at
        // the ship's position, three times its prefab scale for a boss and twice for others, and
        // removed after its particle lifetime.
        if (this.IsExplosion == true)
		{
			GameObject explosiveSmokePrefab = null as GameObject;
			
			SoundManager.PlaySound("se_1040", true);
			GameObject prefab = m_pEffectMng.prefab_explosive_smoke_lost;
			explosiveSmokePrefab = GameObject.Instantiate(prefab) as GameObject;
			explosiveSmokePrefab.transform.position = this.gameObject.transform.position;
			explosiveSmokePrefab.transform.localRotation = this.gameObject.transform.localRotation;
			explosiveSmokePrefab.transform.localScale = explosiveSmokePrefab.transform.localScale * ((this.IsBoss==true)?3.0f:2.0f);
			
			TimerObjectDestroyer tod = explosiveSmokePrefab.AddComponent<TimerObjectDestroyer>();
			tod.Set(m_pEffectMng.GetParticleLifeTime(explosiveSmokePrefab));
			prefab = null;
		}
    }
}
