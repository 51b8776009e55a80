/*
 * Creates, tracks and retires the enemy ships of a quest battle, and runs the enemy attack phase.
 * Start makes one inactive holder object per ship in the battle work and parks each ship instance
 * high above the scene without gravity. GenerateEnemyShips (one ship per interval), CreateBossShip
 * and IncrementExtraEnemyCommingCount (revivals) add EnemyShip components through CreateEnemyShip,
 * which attaches an AI by type. Each UpdateManager call first prunes EnemyShipList with
 * UpdateEnemyShipList, which also sets the boss-defeated flag that IsBattleFinish reads. In
 * ATTACK_PHASE it then waits for every ship to finish shooting before handing over to the skill
 * and player phases.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 敵艦の挙動を一括管理するクラス.
/// </summary>
public class EnemyShipManager2 : BaseSingleton<EnemyShipManager2>
{
	public enum STEP
	{
		WAIT = 0,
		ATTACK_PHASE,
	}
	/// <summary>
	/// Defaults to WAIT, the enum's zero, so until set to ATTACK_PHASE an update only prunes the
	/// list; UpdateEnemyAttackPhase sets it back to WAIT.
	/// </summary>
	public STEP step;

	public GameObject prf_target_tap;              // ターゲットタップのプレハブ
	public GameObject prf_hp_gauge;                 // HPゲージのプレハブ
	public GameObject prf_hp_gauge_boss;            // ボスのHPゲージのプレハブ

	// ##### private / protected ##### //
	private int shipId = 0;                                    // 船管理用のID

	/// <summary>
	/// Index into both bp.enemy_ship_info and arrivalScreenPos for the next timed spawn; revivals
	/// also raise it, capped at the info length, and this class only ever increases it.
	/// </summary>
	public int createShipNum = 0;                              // 現在生成した敵艦数
	/// <summary>
	/// Accumulates frame time between timed spawns and returns to 0 after each one.
	/// </summary>
	public float createTimer = 0.0f;                           // 生成の時間計測用タイマー
	/// <summary>
	/// Screen-space offsets from the centre, one per enemy_ship_info entry, filled on a phase's
	/// first timed spawn or in CreateBossShip, and passed to the STAY/TUTORIAL AIs and to Escape.
	/// </summary>
	private Vector3[] arrivalScreenPos;                        // 敵艦の登場座標（ビューポート座標）
	/// <summary>
	/// Cleared by CreateBossShip and set by UpdateEnemyShipList when it finds the boss dead;
	/// nothing else in this class clears it.
	/// </summary>
	private bool defeatBossEnemy = false;                      // ボス又は敵フレグシップを倒したか
	protected List<GameObject> enemyShipBaseList;  // 敵艦の基礎リスト
	private List<EnemyShip> enemyShipList;             // 敵艦データのリスト
	/// <summary>
	/// Buffer that the EnemyShipControlList getter refills on every read.
	/// </summary>
	private List<EnemyShipControl> enemyShipControlList;    // 敵艦データのリスト（コントロールだけ）
	
	private QuestBattleWork m_pBattleWork;					// クエストのバトルワーククラス
	private QuestCameraManager m_pQuestCameraMng;				// クエストのカメラ関連の処理をするクラス
	private BattlePhaseManager m_pBattlePhaseMng;
	private QuestBattleManager m_pBattleMng;                // クエストバトル関連の処理をするクラス
	private BattleStepManager m_pBattleStepMng;				// 戦闘ステップ処理
	private SkillStepManager m_pSkillStepMng;				// スキルステップ処理
	private QuestSkillManager m_pQuestSkillMng;				// スキル関連の処理をするクラス
	private HudManager m_pHudMng;							// HUDマネージャー

	/// <summary>
	/// ボスを倒したか
	/// </summary>
	/// <value></value>
	public bool DefeatBossEnemy{ get { return defeatBossEnemy; } }

	/// <summary>
	/// バトルを終了させる時がきたかどうか
	/// </summary>
	/// <value></value>
	public bool IsBattleFinish
	{ 
		// Non-boss phases, and boss phases with lesser enemies whose battle_end_condition is 1,
		// finish when no listed ship is alive; every other boss phase finishes once the boss is
		// defeated. Example: is_boss true, has_lesser_enemies true and battle_end_condition 0 give
		// the DefeatBossEnemy result.
		get
		{ 
			BattlePhase bp = BattlePhaseManager.Instance.CurrentBatlePhase;
			if( !bp.is_boss || ( bp.has_lesser_enemies && bp.battle_end_condition == 1 ) )
			{
				return this.IsAllDead;
			}
			else
			{
				return this.DefeatBossEnemy;
			}
		}
	}

	/// <summary>
	/// 敵艦の基礎リスト
	/// </summary>
	/// <value></value>
	public List<GameObject> EnemyShipBaseList
	{
		get
		{
			// Lazy creation means callers never see null.
			if( enemyShipBaseList == null )
			{
				enemyShipBaseList = new List<GameObject>();
			}
			return enemyShipBaseList;
		}
	}

	/// <summary>
	/// 敵艦データのリスト
	/// </summary>
	/// <value></value>
	public List<EnemyShip> EnemyShipList
	{
		get
		{
			if( enemyShipList == null )
			{
				enemyShipList = new List<EnemyShip>();
			}
			return enemyShipList;
		}
	}

	/// <summary>
	/// 敵艦データのリスト
	/// </summary>
	/// <value></value>
	public List<EnemyShipControl> EnemyShipControlList
	{
		// The same list object is cleared and rebuilt from EnemyShipList on each access, so a
		// reference kept from an earlier read changes on the next one; order matches
		// EnemyShipList, so index 0 is the earliest surviving ship.
		get
		{
			if( enemyShipControlList == null )
			{
				enemyShipControlList = new List<EnemyShipControl>();
			}

			enemyShipControlList.Clear();

			foreach( EnemyShip es in EnemyShipList )
			{
				enemyShipControlList.Add( es.EnemyShipControl );
			}

			return enemyShipControlList;
		}
	}

	/// <summary>
	/// 敵が一隻でも生きてるか
	/// </summary>
	/// <value>true:生きてる false:死んでる</value>
	public bool IsExistAlivalEnemy
	{
		get
		{
			// An empty list returns false, which makes IsAllDead true before any ship exists.
			foreach( EnemyShip es in EnemyShipList )
			{
				if( !es.EnemyShipControl.IsDead() )
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// 全隻死んでるか
	/// </summary>
	/// <value>true:全隻死んでる false:1隻でも生きてる</value>
	public bool IsAllDead
	{
		get
		{
			return !IsExistAlivalEnemy;
		}
	}

	/// <summary>
	/// 次のターンに攻撃があるか
	/// </summary>
	/// <value></value>
	public bool ExistAttackEnemyAtNextTurn
	{ 
		get
		{
			// Otherwise any ship whose now_attack_turn is 1 or lower counts; turns of 3 and 1 give
			// true, turns of 3 and 2 give false.
			if( EnemyShipList.Count < 1 || IsBattleFinish )
			{
				return false;
			}

			foreach( EnemyShip es in EnemyShipList )
			{
				if( es.ship.GetComponent<EnemyShipAiBase>().attack_turn_info.now_attack_turn <= 1 )
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// 生きている敵の隻数
	/// </summary>
	public int AlivalEnemyCount
	{
		get
		{
			int count = 0;

			foreach (EnemyShip es in EnemyShipList)
			{
				if (!es.EnemyShipControl.IsDead())
				{
					count++;
				}
			}
			
			return count;
		}
	}

	/// <summary>
	/// 敵艦の通常アイテムのドロップ座標
	/// </summary>
	/// <value></value>
	public Vector3 NormalItemDropPosition
	{
		get { return normalItemDropPosition; }
	}
	private Vector3 normalItemDropPosition = new Vector3();

	private static System.Func<EnemyShipControl, bool> arr;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// Caches the singletons that the rest of the manager uses, so other methods depend on
		// Start having run.
		GameWork gw = GameWork.Instance;
		m_pBattleWork = gw.quest_battle_work; 
		m_pQuestCameraMng = QuestCameraManager.Instance;
		m_pBattlePhaseMng = BaseSingleton<BattlePhaseManager>.Instance;
		m_pBattleMng = QuestBattleManager.Instance;
		m_pSkillStepMng = BaseSingleton<SkillStepManager>.Instance;
		m_pQuestSkillMng = QuestSkillManager.Instance;
		m_pHudMng = HudManager.Instance;
		m_pBattleStepMng = BaseSingleton<BattleStepManager>.Instance;

		// ターゲットタップのプレハブを作成
		prf_target_tap =
				ResourceLoader.Load<GameObject>( "Prefabs/Quest/TargetTap", false, false );

		// HPゲージのプレハブを作成
		prf_hp_gauge =
				ResourceLoader.Load<GameObject>( "Prefabs/Quest/Gauge", false, false );

		// ボスのHPゲージのプレハブを作成
		prf_hp_gauge_boss =
				ResourceLoader.Load<GameObject>( "Prefabs/Quest/Boss_HpGauge", false, false );

		// 適当な座標を設定
		Vector3 new_pos = new Vector3( 0.0f, 1000.0f, 0.0f );

		// One holder per battle-work entry, named with three digits, e.g. index 7 gives
		// "Enemy007".
		List<BattleShipInfo> li = m_pBattleWork.enemy_ship_list;
		for( int i = 0, iMax = li.Count; i < iMax; i++ )
		{
			BattleShipInfo si = li[ i ];

			// GameObjectを作成
			GameObject new_enemyShipBase = new GameObject( "Enemy" + i.ToString( "d3" ) );

			// 基礎リストに追加
			EnemyShipBaseList.Add( new_enemyShipBase );

			si.LoadPrefab( AttackObject.ENEMY_SHIP_LAYER );                             // ここはプレハブのインスタンスを作ってるだけ

			// 船の座標を適当に変更しておく
			si.obj_ship.transform.position			= new_pos;
			si.obj_ship.transform.rotation			= Quaternion.identity;
			// Parenting under the holder means activating the holder later shows the ship.
			si.obj_ship.transform.parent			= new_enemyShipBase.transform;
			Rigidbody rigidbody 					= si.obj_ship.GetComponent<Rigidbody>();
			rigidbody.useGravity					= false;					// 戦闘が始まるまでは無重力方式

			// なえかわったらアクティブにする
			new_enemyShipBase.SetActive( false );
		}

		// 未使用アセットを解放
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	public void UpdateManager()
	{
		// 敵艦リストの更新
		UpdateEnemyShipList();

		// Pruning runs first, so the attack-phase scan only sees ships that are still listed.
		switch( step )
		{
		case STEP.WAIT:
			{
				// 何もしない
			}
			break;
		case STEP.ATTACK_PHASE:
			{
				// 攻撃フェイズ
				UpdateEnemyAttackPhase();
			}
			break;
		}
	}

	/// <summary>
	/// ボス艦の取得
	/// </summary>
	/// <returns></returns>
	public EnemyShipControl GetBossEnemy()
	{
		// ボス艦を返す
		return 
			this
			.EnemyShipControlList
			. Where( (esc) => esc.IsBoss ) 
			. FirstOrDefault();
	}

	/// <summary>
	/// 全ての敵艦を出現させたか
	/// </summary>
	/// <param name="bp">バトルフェイズ情報</param>
	/// <returns></returns>
	public bool IsCreateAllEnemy( BattlePhase bp )
	{
		// 敵艦の数が、出現させるべき敵艦数以上　もしくは　敵艦生成数が、出現させるべき敵艦数以上なら
		return ( bp.enemy_ship_info.Length <= EnemyShipList.Count )  ||  ( bp.enemy_ship_info.Length <= createShipNum );
	}

	/// <summary>
	/// 敵艦の捜索
	/// </summary>
	/// <param name="ship_id">敵艦管理用ID</param>
	/// <returns>敵艦の情報</returns>
	public EnemyShip SearchEnemeyShip( int ship_id )
	{
		// Returns null when no ship matches; ids come from the shipId counter in CreateEnemyShip,
		// so each created ship gets a distinct one.
		return
			EnemyShipList
			. Where( ( es ) => es.ship_id == ship_id )
			. FirstOrDefault();
	}

	/// <summary>
	/// 敵艦達HPゲージ表示のON/OFF切り替え
	/// </summary>
	/// <param name="active">true:ON false:OFF</param>
	public void SwitchHpGaugeBarActivity( bool active )
	{
		if( EnemyShipList.Count < 1 )
		{
			return;
		}

		// Walks the rebuilt control list, so it covers exactly the ships currently in
		// EnemyShipList.
		EnemyShipControlList
		. ForEach( ( esc ) =>
		{
			if( active )
			{
				esc.HpGaugeEnable();
			}
			else
			{
				esc.HpGaugeDisable();
			}
		} );
	}

	/// <summary>
	/// 敵の攻撃フェイズの初期化
	/// </summary>
	public void InitEnemyAttackPhase()
	{
		// ミサイル　と　戦艦部の演出用オブジェクトの衝突を無視させる
		Physics.IgnoreLayerCollision( AttackObject.PLAYER_SHIP_LAYER, AttackObject.ENEMY_ATTACK_OBJECT_LAYER, true );
	}

	/// <summary>
	/// 敵艦リストの更新
	/// </summary>
	protected void UpdateEnemyShipList()
	{
		// Survivors go into a new list that is swapped in at the end, so ships can be dropped
		// without changing the list being enumerated.
		List<EnemyShip> shipList = new List<EnemyShip>();
		EnemyShipInfo enemyShipInfo;
		GameObject ship;
		foreach( EnemyShip es in EnemyShipList )
		{
			enemyShipInfo = es.EnemyShipControl.enemy_ship_info;
			ship = es.ship;

			// 敵が生きてたら
			if( !es.EnemyShipControl.IsDead() )
			{
				// A live ship stays listed only while its holder object still exists.
				if( es.ship_base != null )
				{
					// そのまま代入
					shipList.Add( es );
				}

				// The death bookkeeping that revivals rely on is reset on every pass while the
				// ship lives.
				enemyShipInfo.is_dead = false;
				enemyShipInfo.dead_turn = 0;
			}
			else
			{
				// コントロールから取得したから一応代入しておく
				enemyShipInfo.is_dead = true;
				// When several dead ships are seen in one pass, the last in list order sets the
				// drop position.
				normalItemDropPosition = ship.transform.position;

				// ボスだったら
				if( es.EnemyShipControl.IsBoss )
				{
					// ボスを倒したよフラグをオンにしておく
					if( !DefeatBossEnemy )
					{
						// This stays true until the next CreateBossShip.
						defeatBossEnemy = true;
					}

					EnemyShipAiBase enemyShipAiBase = ship.GetComponent<EnemyShipAiBase>();

					// ボスを倒したか
					if( this.IsBattleFinish )
					{
						// 爆発したら又はやられ状態じゃなかったら
						if( enemyShipAiBase.IsFinish() && es.EnemyShipControl.enemy_damage_sprite == null )
						{
							// 親子関係を切って
							if( ship.transform.parent != null )
							{
								// The parent check makes the drift velocity and explosion apply on
								// the first qualifying pass only; the wreck stays listed either
								// way.
								ship.transform.parent = null;

								// 流される
								Rigidbody rigidbody = ship.GetComponent<Rigidbody>();
								rigidbody.velocity = m_pBattleMng.stage_velocity;

								// 爆散演出
								es.EnemyShipControl.IsExplosion = true;
							}
						}

						// そのまま代入
						shipList.Add( es );
					}
					else
					{
						// 爆発したら又はやられ状態じゃなかったら
						if( enemyShipAiBase.IsFinish() && es.EnemyShipControl.enemy_damage_sprite == null )
						{
							// 爆散演出
							es.EnemyShipControl.IsExplosion = true;
							es.EnemyShipControl.ExplosiveSmokeLost( 2.0f );

							// The holder is removed after 3 seconds, while the EnemyShip component
							// goes at once; leaving es out of shipList drops it from the list this
							// pass.
							Destroy( es.ship_base, 3.0f );
							Destroy( es );
						}
						else
						{
							// そのまま代入
							shipList.Add( es );
						}
					}
				}
				else
				{
					EnemyShipAiBase enemyShipAiBase = ship.GetComponent<EnemyShipAiBase>();

					// 爆発したら又はやられ状態じゃなかったら
					if( enemyShipAiBase.IsFinish() && es.EnemyShipControl.enemy_damage_sprite == null )
					{
						// ボス倒したあとなら
						if ( this.IsBattleFinish && m_pBattlePhaseMng.IsBossPhase && EnemyShipList[0].EnemyShipControl.IsBoss )
						{
							// Once a boss phase has ended with the boss first in the list, lesser
							// wrecks drift away like the boss instead of being destroyed, and stay
							// listed.
							if ( ship.transform.parent != null )
							{
								// 爆散演出
								es.EnemyShipControl.IsExplosion = true;
								es.EnemyShipControl.ExplosiveSmokeLost( 2.0f );

								// 親子関係を切って
								ship.transform.parent = null;

								// 流される
								Rigidbody rigidbody = ship.GetComponent<Rigidbody>();
								rigidbody.velocity = m_pBattleMng.stage_velocity;
							}

							// そのまま代入
							shipList.Add(es);
						}
						else
						{
							// 爆散演出
							es.EnemyShipControl.IsExplosion = true;
							es.EnemyShipControl.ExplosiveSmokeLost( 2.0f );

							// Same removal as for a boss whose phase has not ended: holder after 3
							// seconds, component now, entry dropped.
							Destroy(es.ship_base, 3.0f);
							Destroy(es);
						}
					}
					else if( es.ship_base != null )
					{
						// フィードの橋に引っかからない限りそのまま代入
						shipList.Add( es );
					}
				}
			}
		}

		// Going through the property ensures the list exists; the backing field is then refilled,
		// so the list object callers hold stays the same.
		EnemyShipList.Clear();
		enemyShipList.AddRange( shipList );
	}

	/// <summary>
	/// ボスの生成
	/// </summary>
	/// <param name="ship_index">艦載管理番号</param>
	/// <param name="enemy_ship_info">敵情報</param>
	public void CreateBossShip( int ship_index, EnemyShipInfo enemy_ship_info )
	{
		// A new boss starts undefeated, so IsBattleFinish cannot carry over the last boss's
		// result.
		defeatBossEnemy = false;

		// ここからビューポート座標
		arrivalScreenPos = CalcArrivalScreenPos( m_pBattlePhaseMng.CurrentBatlePhase );

		// ここから本物座標
		Vector3 init_pos = new Vector3( 0.0f, -30.0f, -40.0f );

		// The boss spawns at a fixed offset from the camera, not through screen conversion, e.g. a
		// camera at (0,10,0) gives (0,-20,-40); createShipNum is not advanced here.
		init_pos += m_pQuestCameraMng.main_camera.transform.position;

		EnemyShip es = CreateEnemyShip( ship_index, init_pos, BattlePhase.AI_TYPE.BOSS, true, enemy_ship_info, Vector3.zero );
		EnemyShipList.Add( es );
	}

	/// <summary>
	/// ボス艦が倒されたら増える敵艦の出撃カウントを1進める
	/// </summary>
	public void IncrementExtraEnemyCommingCount()
	{
		// それぞれ死んでたらインクリメントしないようにする

		if( IsBattleFinish || EnemyShipList.Count < 1 )
		{
			return;
		}

		BattlePhase currentBattlePhase = m_pBattlePhaseMng.CurrentBatlePhase;

		// 艦隊出現条件がたりてなかったら
		if( currentBattlePhase.enemy_ship_info.Length < 2 || !currentBattlePhase.is_boss || !currentBattlePhase.has_lesser_enemies )
		{
			// Revivals need a boss phase with lesser enemies and at least two entries.
			return;
		}

		// ボスのＨＰが敵艦が出現するサインを下回ったら
		EnemyShipControl boss = EnemyShipList[0].EnemyShipControl;

		// Continues only when NowHP/MaxHP is at or below enemy_enter_condition percent, without
		// dividing. Example: MaxHP 1000 and condition 50: NowHP 600 gives 60000 > 50000 and
		// returns, NowHP 500 gives 50000 and continues.
		if( boss.NowHP * 100 > boss.MaxHP * currentBattlePhase.enemy_enter_condition )
		{
			return;
		}

		// 避け系だったら
		if( currentBattlePhase.enemy_revive_condition == 2 )
		{
			// When enemy_revive_condition is 2, nothing revives while any ship after index 0 is
			// still alive.
			for( int i = 1; i < EnemyShipList.Count; i++ )
			{
				if( !EnemyShipList[i].EnemyShipControl.IsDead() )
				{
					return;
				}
			}
		}

		// Index 0 is skipped; each qualifying call adds 1 to dead_turn of every eligible dead
		// entry, so with revive_turn 3 the third call revives it.
		for( int i = 1; i < currentBattlePhase.enemy_ship_info.Length; i++ )
		{
			EnemyShipInfo enemyShipInfo = currentBattlePhase.enemy_ship_info[i];

			// ボスだったらスルー
			if( enemyShipInfo.is_boss )
			{
				continue;
			}

			// 現在生きてたらスルー
			if( !enemyShipInfo.is_dead )
			{
				continue;
			}

			// 蘇生条件を満たしていなかったらスルー
			if( enemyShipInfo.revived_count >= enemyShipInfo.revive_cnt )
			{
				continue;
			}

			if( enemyShipInfo.is_dead )
			{
				enemyShipInfo.dead_turn++;

				// 蘇生条件を満たしたら
				if( enemyShipInfo.dead_turn >= enemyShipInfo.revive_turn )
				{
					enemyShipInfo.dead_turn = 0;
					enemyShipInfo.is_dead = false;

					// 登場回数を増やす
					enemyShipInfo.revived_count++;

					// ビューポート座標
					Vector3 boss_arrivalScreenPos = arrivalScreenPos[i - 1];

					// Pushes the point one full screen size outward on each axis, following its
					// sign (0 counts as positive), and halves z. Example: (-200, 50, 20) on an
					// 800x600 screen becomes (-1000, 650, 10). The AI still receives the unshifted
					// point.
					Vector2 screen_size = m_pQuestCameraMng.GetScreenSize();
					boss_arrivalScreenPos.x += ( boss_arrivalScreenPos.x >= 0.0f ) ? screen_size.x : -screen_size.x;
					boss_arrivalScreenPos.y += ( boss_arrivalScreenPos.y >= 0.0f ) ? screen_size.y : -screen_size.y;
					boss_arrivalScreenPos.z /= 2.0f;

					// ワールド座標系に変換
					Vector3 init_pos = m_pQuestCameraMng.ScreenToWorldPoint( boss_arrivalScreenPos );

					// 敵艦を作る
					EnemyShip es = CreateEnemyShip( enemyShipInfo.ship_index, init_pos, m_pBattlePhaseMng.CurrentBatlePhase.ai_type, enemyShipInfo.is_boss, enemyShipInfo, arrivalScreenPos[i - 1] );

					EnemyShipList.Add( es );

					// カウントするか
					if( createShipNum < m_pBattlePhaseMng.CurrentBatlePhase.enemy_ship_info.Length )
					{
						// The cap keeps createShipNum from passing the number of entries in this
						// phase.
						createShipNum++;
					}
					
					// ここで、しばらくHPゲージを無効化し、少ししたらHPゲージを入れ直す
					StartCoroutine(WaitThenCallback( 3.0f, () =>
					{
						// その後、HPゲージを再度入れる
						StartCoroutine( LesserEnemyHpGaugeActive() );
					}
					) );

				}
			}
		}
	}

	
	/// <summary>
	/// HPゲージをアクティブにするタイミング
	/// </summary>
	/// <returns>コルーチン</returns>
	private System.Collections.IEnumerator LesserEnemyHpGaugeActive()
	{
		// Real time is used, so the 5-second limit ignores time scale.
		float t = Time.realtimeSinceStartup;

		// Slot 0 of EnemyShipList is left out, so the array holds one entry for each later ship.
		EnemyShipAiStay[] enemy = new EnemyShipAiStay[EnemyShipList.Count - 1];

		for( int i = 1; i < EnemyShipList.Count; i++ )
		{
			// Ships without an EnemyShipAiStay give null, and the wait condition skips those.
			enemy[i - 1] = EnemyShipList[i].ship.GetComponent<EnemyShipAiStay>();
		}

		// 敵艦の全部が、画面に入るまでか
		// 5秒たっても画面に入らなかったら
		while( enemy.Count( ( ai ) => ai != null && ai.IsComingInStage() ) != 0 && ( Time.realtimeSinceStartup - t < 5.0f ) )
		{
			// This repeats each frame until no STAY AI reports it is still coming in, or 5 real
			// seconds have passed.
			yield return new WaitForEndOfFrame();
		}

		// During a phase change the gauges stay off.
		if( m_pBattleStepMng.step != BattleStepManager.STEP.PHASE_CHANGE )
		{
			// フェイズ変更中じゃなかったら、敵艦HPゲージを入れ直す
			SwitchHpGaugeBarActivity( true );
		}
	}

	/// <summary>
	/// 敵艦を生成する処理
	/// </summary>
	/// <param name="bp">バトルフェイズ情報</param>
	public void GenerateEnemyShips( BattlePhase bp )
	{
		// 全て出現させていたら
		if( IsCreateAllEnemy( bp ) )
		{
			return;
		}

		// タイマーを進めて
		createTimer += Time.deltaTime;

		// 敵艦の生成インターバル以下だったら
		if( createTimer < bp.create_interval )
		{
			// Example: create_interval 0.5 at 60 fps spawns about every 30 frames.
			return;
		}

		// ここから仮想ワールド座標　Z座標が大事（カメラから見て奥に、敵艦Z手前に飛ばす）
		Vector3 init_pos = new Vector3( 0.0f, 0.0f, -50.0f );

		// The first spawn of a phase computes every arrival point at once; later spawns index into
		// that array.
		if( createShipNum == 0 )
		{
			arrivalScreenPos = CalcArrivalScreenPos( bp );
		}

		// 到着予定座標
		Vector3 arrivalPoint2d = arrivalScreenPos[createShipNum];

		// ビューポート座標（手前が大きく１、奥に行けば行く程２に近づく）
		Vector2 screen_size = m_pQuestCameraMng.GetScreenSize();

		// This is the same off-screen shift as in IncrementExtraEnemyCommingCount: one screen
		// outward by sign, half the depth.
		arrivalPoint2d.x += ( arrivalPoint2d.x >= 0.0f ) ? screen_size.x : -screen_size.x;
		arrivalPoint2d.y += ( arrivalPoint2d.y >= 0.0f ) ? screen_size.y : -screen_size.y;
		arrivalPoint2d.z /= 2.0f;

		// ワールド座標系に変換
		init_pos = m_pQuestCameraMng.ScreenToWorldPoint( arrivalPoint2d );

		// Entry createShipNum supplies the hull index, boss flag, info and unshifted arrival
		// point.
		EnemyShip es = CreateEnemyShip( bp.enemy_ship_info[createShipNum].ship_index, init_pos, bp.ai_type, bp.enemy_ship_info[createShipNum].is_boss, bp.enemy_ship_info[createShipNum], arrivalScreenPos[createShipNum] );

		EnemyShipList.Add( es );

		createShipNum++;
		createTimer = 0.0f;
	}

	/// <summary>
	/// 敵の攻撃フェイズの更新処理
	/// </summary>
	protected void UpdateEnemyAttackPhase()
	{
		// 今の　戦闘ステップが　敵の攻撃フェイズじゃなかったら
		if( m_pBattleStepMng.step != BattleStepManager.STEP.PHASE_ENEMY_ATTACK )
		{
			return;
		}

		// Starts true; the first ship found still shooting clears it and ends the scan, and an
		// empty list leaves it true.
		bool is_finish = true;

		// 敵の艦隊
		List<EnemyShip> enemyShipList = EnemyShipManager2.Instance.EnemyShipList;

		// そのリスト分
		foreach( EnemyShip enemyShip in enemyShipList )
		{
			// ボスなら
			if( enemyShip.EnemyShipControl.IsBoss )
			{
				EnemyShipAiBase ai_father = enemyShip.ship.GetComponent<EnemyShipAiBase>();
				if ( !ai_father.IsFinishShot() )
				{
					is_finish = false;
					break;
				}
			}
			else
			{
				EnemyShipAiBase ai_father = enemyShip.ship.GetComponent<EnemyShipAiBase>();

				// This is an exact type match, so a subclass of EnemyShipAiTutorial falls through
				// to the EnemyShipAiStay lookup.
				if ( ai_father.GetType() == typeof(EnemyShipAiTutorial) )
				{
					EnemyShipAiTutorial enemyShipAiTutorial = enemyShip.ship.GetComponent<EnemyShipAiTutorial>();
					if (!enemyShipAiTutorial.IsFinishShot())
					{
						is_finish = false;
						break;
					}
				}
				else
				{
					EnemyShipAiStay enemyShipAiStay = enemyShip.ship.GetComponent<EnemyShipAiStay>();
					if (!enemyShipAiStay.IsFinishShot())
					{
						is_finish = false;
						break;
					}
				}
			}
		}
		
		// 行動終了 且つ ダメージボードが出ていない（残りターン数の更新がやってこない）　且つ　カメラが振動していなけば
		if( is_finish && !m_pHudMng.damage_board.activeSelf && !m_pQuestCameraMng.IsShake() )
		{
			// 処理を止める
			step = STEP.WAIT;

			// Once every ship has finished and the HUD and camera are idle, this order hands over:
			// stop this manager, reset collision layers, update damage reduction, start the player
			// attack, then move the skill and battle steps.
			AttackObject.IgnoreCollisionLayer();

			// スキル器具のダメージ軽減値を更新させる
			m_pQuestSkillMng.UpdateDamageReduce();

			// 自分の攻撃フェイズを始める
			BaseSingleton<PlayerAttackStepManager>.Instance.InitPlayerAttackPhase();

			// スキル効果発生フェイズに移行
			m_pSkillStepMng.step = SkillStepManager.STEP.INIT_SKILL_ENABLE_PHASE;
			m_pBattleStepMng.step = BattleStepManager.STEP.PHASE_SKILL_ATTACK;
		}
	}

	/// <summary>
	/// 敵艦を生成する処理
	/// </summary>
	/// <param name="shipIndex">艦載ID</param>
	/// <param name="initPos">生成座標</param>
	/// <param name="aiType">AIの種類</param>
	/// <param name="isBoss">ボスフラグ</param>
	/// <param name="enemyShipInfo">敵艦情報</param>
	/// <param name="arrivalPoint2d">登場ポイント（ビューポート座標）</param>
	/// <returns>敵艦情報</returns>
	private EnemyShip CreateEnemyShip( int shipIndex, Vector3 initPos, BattlePhase.AI_TYPE aiType, bool isBoss, EnemyShipInfo enemyShipInfo, Vector3 arrivalPoint2d )
	{
		// Each ship is an EnemyShip component on this manager's own GameObject;
		// UpdateEnemyShipList and EscapeAllEnemy destroy those components.
		EnemyShip enemyShip = gameObject.AddComponent<EnemyShip>();
		enemyShip.Init( shipId, shipIndex, initPos, isBoss, enemyShipInfo );
		// Ids start at 0 and rise by one per created ship.
		shipId++;

		// The holder is reset to the origin, and only the ship object is placed at initPos.
		enemyShip.ship_base.transform.position = Vector3.zero;

		GameObject ship = enemyShip.ship;
		ship.transform.position = initPos;

		switch( aiType )
		{
			case BattlePhase.AI_TYPE.SLIP:
			{
				// SLIP, INFIGHT and HIT_AND_AWAY get no Init call; only STAY and TUTORIAL receive
				// the arrival point.
				ship.AddComponent<EnemyShipAiSlip>();
			}
			break;
			
			case BattlePhase.AI_TYPE.INFIGHT:
			{
				ship.AddComponent<EnemyShipAiInfight>();
			}
			break;
			
			case BattlePhase.AI_TYPE.HIT_AND_AWAY:
			{
				ship.AddComponent<EnemyShipAiHitAndAway>();
			}
			break;

			case BattlePhase.AI_TYPE.STAY:
			{
				EnemyShipAiStay ai = ship.AddComponent<EnemyShipAiStay>();
				ai.Init( arrivalPoint2d, enemyShipInfo.attack_turn_info, enemyShipInfo.swipe_count );
			}
			break;

			case BattlePhase.AI_TYPE.TUTORIAL:
			{
				EnemyShipAiTutorial ai = ship.AddComponent<EnemyShipAiTutorial>();
				ai.Init( arrivalPoint2d, enemyShipInfo.attack_turn_info, enemyShipInfo.swipe_count );
			}
			break;

			case BattlePhase.AI_TYPE.BOSS:
			{
				// フェイズ数が１だったら ボスが１隻　かつ　敵の総隻数が１隻なら
				if( BaseSingleton<BattlePhaseManager>.Instance.CurrentBatlePhase.enemy_ship_info.Length == 1 )
				{
					// 50%の確率でI モードかII モードにする
					if( Random.Range( 0, 2 ) == 0 )
					{
						EnemyShipAiBoss ai = ship.AddComponent<EnemyShipAiBoss>();
						ai.Init( enemyShipInfo.attack_turn_info , enemyShipInfo.swipe_count );
					}
					else
					{
						EnemyShipAiBossII ai = ship.AddComponent<EnemyShipAiBossII>();
						ai.Init( enemyShipInfo.attack_turn_info , enemyShipInfo.swipe_count );
					}
				}
				// フェイズ数が１より上だったら ボスが２隻以上なら
				else
				{
					EnemyShipAiBossIII ai = ship.AddComponent<EnemyShipAiBossIII>();
					ai.Init( enemyShipInfo.attack_turn_info, enemyShipInfo.swipe_count );
				}
			}
			break;

			default:
			{
				/* 何もしない */
			}
			break;
		}

		return enemyShip;
	}
	
	/// <summary>
	/// 全ての敵艦を離脱
	/// </summary>
	public void EscapeAllEnemy()
	{
		// Gauges are turned off first, while the EnemyShip components still exist.
		SwitchHpGaugeBarActivity( false );

		foreach( EnemyShip es in EnemyShipList )
		{
			// Ships without an AI are skipped; every AI gets the whole arrival array.
			EnemyShipAiBase enemyShipAiBase = es.ship.GetComponent<EnemyShipAiBase>();

			if( enemyShipAiBase != null )
			{
				enemyShipAiBase.Escape( arrivalScreenPos );
			}

			// Only the EnemyShip component is destroyed; the ship object is left to its AI's
			// Escape.
			Destroy( es );
		}

		// ターゲットマーカーリストを削除する
		BaseSingleton<TargetMarkManager>.Instance.DestroyTargetMark();
		
		// タッチの情報をリセット
		TouchManager.Instance.Unlink( null );
	}

	/// <summary>
	/// 到着予定ポイントリストを算出する
	/// </summary>
	/// <param name="bp">バトルフェイズ情報</param>
	/// <returns>到着座標（ビューポート）</returns>
	private Vector3[] CalcArrivalScreenPos( BattlePhase bp )
	{
		// 到着予定ポイント
		Vector3[] arrivalScreenPos = new Vector3[bp.enemy_ship_info.Length];

		// 例えば画面の手前に出したい時は、1 に近づける
		// 例えば画面の奥に出したい時は、2 に近づける
		float z = 20.0f;

		// Zの最大・最小を算出する
		float near_z = 0.0f;
		// Depth comes from the bounds of the first entry's hull, and one random z is shared by
		// every point.
		float far_z = 0.0f;
		int ship_index = bp.enemy_ship_info[0].ship_index;
		BattleShipInfo si = m_pBattleWork.enemy_ship_list[ship_index];
		CalcBaseZ( si.bounds.size, bp.enemy_ship_info.Length, ref near_z, ref far_z );
		z = Random.Range( near_z, far_z );

		// 敵艦同士が重ならないだけの幅が必要で
		// プレイヤー艦の手首が届くよりも内側でなければならない

		// 敵艦１隻に必要な幅
		float width = 75.0f;
		// 300, the spacing for four ship widths.
		float width_x4 = width * 4.0f;

		// タッチ可能エリア
		float touch_top_border = 308.0f;
		float touch_bottom_border = 262.0f;
		// (-308 + 262) * 0.5 = -23, so the base point sits 23 below the centre.
		float marginOfError = ( -touch_top_border + touch_bottom_border ) * 0.5f;

		Vector2 screen_size = m_pQuestCameraMng.GetScreenSize();
		Vector3 baseArrivalPoint = new Vector3( 0.0f, marginOfError, z );
		Vector3 arrivalPoint;
		float padding_x = width;
		// Example: screen height 640 gives (640 - 570) / 2 = 35 of vertical jitter.
		float padding_y = ( screen_size.y - touch_top_border - touch_bottom_border ) / 2.0f;

		// Phases with more than three entries keep zero vectors for every point.
		if( bp.enemy_ship_info.Length == 1 )
		{
			arrivalPoint = baseArrivalPoint;
			arrivalPoint.x -= Random.Range( -padding_x, padding_x );
			arrivalPoint.y += Random.Range( -padding_y, padding_y );
			arrivalScreenPos[0] = arrivalPoint;
		}
		else if( bp.enemy_ship_info.Length == 2 )
		{
			// ボスフェーズだったら
			if( m_pBattlePhaseMng.IsBossPhase )
			{
				// ボスは左右ランダム（画面縦平行方向　連結なので縦横反対にするなら arrivalPoint.y）
				float x_top_border = screen_size.x / 2.0f - width_x4 * 0.5f;
				// The x range is [300, w/2 - 150], e.g. width 1136 gives [300, 418]; the first
				// ship takes the negative side, its partner the positive side, and both share one
				// vertical side.
				float x_bottom_border = width_x4;
				// Range(0, 2) * 2 - 1 maps 0 to -1 and 1 to 1.
				int up_down = Random.Range( 0, 2 ) * 2 - 1;    // 1 or -1

				// ボス
				arrivalPoint = baseArrivalPoint;
				arrivalPoint.x = -Random.Range( x_bottom_border, x_top_border );
				arrivalPoint.y -= padding_y * up_down;
				arrivalScreenPos[0] = arrivalPoint;

				// ボスと同じ振り幅
				arrivalPoint = baseArrivalPoint;
				arrivalPoint.x = Random.Range( x_bottom_border, x_top_border );
				arrivalPoint.y -= padding_y * up_down;
				arrivalScreenPos[1] = arrivalPoint;
			}
			else
			{
				// ボスじゃないなら左右に分けて出現
				arrivalPoint = baseArrivalPoint;
				// Each ship is a quarter screen from centre, plus or minus 75; width 1136 puts
				// them near -284 and +284.
				arrivalPoint.x -= screen_size.x * 0.25f + Random.Range( -padding_x, padding_x );
				arrivalPoint.y += Random.Range( -padding_y, padding_y );
				arrivalScreenPos[0] = arrivalPoint;

				arrivalPoint = baseArrivalPoint;
				arrivalPoint.x += screen_size.x * 0.25f + Random.Range( -padding_x, padding_x );
				arrivalPoint.y += Random.Range( -padding_y, padding_y );
				arrivalScreenPos[1] = arrivalPoint;
			}
		}
		else if( bp.enemy_ship_info.Length == 3 )
		{
			// ボスは左右ランダム
			float x_top_border = screen_size.x / 2.0f - width_x4 * 0.5f;
			float x_bottom_border = width_x4;
			int up_down = Random.Range( 0, 2 ) * 2 - 1;    // 1 or -1

			// ボス
			arrivalPoint = baseArrivalPoint;
			arrivalPoint.x = -Random.Range( x_bottom_border, x_top_border );
			arrivalPoint.y -= padding_y * up_down;
			arrivalScreenPos[0] = arrivalPoint;

			// ボスと同じ振り幅
			arrivalPoint = baseArrivalPoint;
			arrivalPoint.x = Random.Range( x_bottom_border, x_top_border );
			arrivalPoint.y -= padding_y * up_down;
			arrivalScreenPos[1] = arrivalPoint;

			// 反対振り幅
			arrivalPoint = baseArrivalPoint;
			// The third ship is centred horizontally on the opposite vertical side.
			arrivalPoint.x = 0.0f;
			arrivalPoint.y += padding_y * up_down;
			arrivalScreenPos[2] = arrivalPoint;
		}

		// 算出した座標を返す
		return arrivalScreenPos;
	}

	/// <summary>
	/// 仮想ワールド座標系のZ座標幅を計算
	/// </summary>
	/// <param name="ship_size">敵艦１隻あたりの占める幅</param>
	/// <param name="enemy_ship_num">その敵艦数</param>
	/// <param name="near_z">最小値</param>
	/// <param name="far_z">最大値</param>
	private void CalcBaseZ( Vector3 ship_size, int enemy_ship_num, ref float near_z, ref float far_z )
	{
		// 今画面に映してるカメラ
		Camera cam_main = m_pQuestCameraMng.cam_main;

		// For a perspective camera, m11 is the cotangent of half the vertical field of view and
		// m00 that value divided by the aspect, so size * m is the distance at which that size
		// spans half the view.
		float x = cam_main.projectionMatrix.m00;
		float y = cam_main.projectionMatrix.m11;

		float width_rate_z = 1.10f;    // 余分
		float bandwidth_y = width_rate_z * ship_size.y * y;
		float bandwidth = 0.0f;
		float width_x_rate_z = 0.0f;
		float width_z_rate_z = 0.0f;
		float width_z_rate_far_z = 0.0f;

		// Side views size by the ship's z extent and add its full x length; other views use 1.75
		// times the x extent and add half the z length. Example: size (10,4,30), m00 1.0, m11 1.7
		// under FRONT give near max(7.48, 17.5) = 17.5 and far 32.5.
		switch( BaseSingleton<CameraWorkManager>.Instance.AppearDirection )
		{
			case QuestCameraManager.DIRECTION.RIGHT:
			case QuestCameraManager.DIRECTION.LEFT:
			{
				width_x_rate_z = 0.0f;
				width_z_rate_z = 1.0f;
				width_z_rate_far_z = 1.0f;
				bandwidth = width_z_rate_z * ship_size.z * x;
				near_z = Mathf.Max( bandwidth_y, bandwidth );

				// far_zは艦長分を
				far_z = near_z + ship_size.x * width_z_rate_far_z;
			}
			break;


			case QuestCameraManager.DIRECTION.FRONT:
			case QuestCameraManager.DIRECTION.BACK:
			case QuestCameraManager.DIRECTION.FRONT_UP:
			case QuestCameraManager.DIRECTION.FRONT_DOWN:
			case QuestCameraManager.DIRECTION.BACK_UP:
			case QuestCameraManager.DIRECTION.BACK_DOWN:
			{
				width_x_rate_z = 1.75f;
				width_z_rate_z = 1.0f;
				width_z_rate_far_z = 0.5f;

				// FRONTの場合は艦幅を
				bandwidth = width_x_rate_z * ship_size.x * x;
				near_z = Mathf.Max( bandwidth_y, bandwidth );

				// far_zは艦長分を
				far_z = near_z + ship_size.z * width_z_rate_far_z;
			}
			break;

			default:
			// For FIX or any other value, near_z and far_z keep the caller's values.
			DebugUtils.Assert(false);
			break;
		}
	}

	/// <summary>
	/// 指定秒数待ってからコールバックする
	/// </summary>
	/// <param name="sec">秒数</param>
	/// <param name="callback">コールバック関数</param>
	/// <returns>コルーチン</returns>
	protected System.Collections.IEnumerator WaitThenCallback( float sec, System.Action callback )
	{
		// A zero delay resumes on the next frame; otherwise the wait is in scaled seconds.
		yield return( sec == 0.0f ) ? null : new WaitForSeconds( sec );

		callback();
	}
}
