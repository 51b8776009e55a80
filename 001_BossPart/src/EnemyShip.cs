/*
 * Builds one enemy ship at runtime. Awake creates an empty container object, and Init fills it
 * with a cloned ship record, the ship model and an EnemyShipControl that then handles the ship's
 * behaviour. Init must run after Awake and before ShotBullet, which relies on ship and ship_ctrl.
 */
using UnityEngine;

/// <summary>
/// 敵船管理クラス
/// </summary>
public class EnemyShip : MonoBehaviour
{
	public GameObject ship_base;
	public GameObject ship = null;
	private EnemyShipControl ship_ctrl = null;
    private float shot_timer = 0.0f;
	public int ship_id;

	public EnemyShipControl EnemyShipControl
	{
		get { return this.ship_ctrl; }
	}
	
	/// <summary>
	/// オブジェクト生成前に呼ばれます.
	/// </summary>
	private void Awake()
	{
		this.ship_base = new GameObject();
		this.ship_base.name = "Enemy";
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="ship_index">敵リスト中での位置.</param>
	/// <param name="pos">出現位置</param>
	public void Init(int ship_id, int ship_index, Vector3 pos, bool is_boss, EnemyShipInfo enemy_ship_info)
	{
		this.ship_id = ship_id;

		GameWork gw = GameWork.Instance;

		BattleShipInfo bsi = this.ship_base.AddComponent<BattleShipInfo>();
		// Copies the shared enemy list entry at ship_index, then overrides its HP with the
		// per-encounter values from enemy_ship_info.
		bsi.Clone(gw.quest_battle_work.enemy_ship_list[ship_index]);
		bsi.now_hp = enemy_ship_info.now_hp;
		bsi.max_hp = enemy_ship_info.max_hp;

		this.ship = bsi.obj_ship;
		this.ship.transform.parent = this.ship_base.transform;
		this.ship.layer = AttackObject.ENEMY_SHIP_LAYER;	// 船とは当たり判定したくない為.

		Rigidbody rb = this.ship.GetComponent<Rigidbody>();
		// Gravity off keeps the ship floating; EnemyShipControl.BreakPin later reads this flag to
		// tell a first break from repeats.
		rb.useGravity = false;

		// ステージ生成.
		QuestBattleManager qb = QuestBattleManager.Instance;

		this.ship_base.transform.parent        = qb.stage.transform;
		this.ship_base.transform.localPosition = Vector3.zero;
		this.ship_base.transform.position      = pos;

		this.ship_ctrl = this.ship.AddComponent<EnemyShipControl>();
		this.ship_ctrl.Init(0, bsi, 0, ship_id, enemy_ship_info);
		this.ship_ctrl.NowHP = bsi.now_hp;
		this.ship_ctrl.MaxHP = bsi.max_hp;
	}
	
	public void ShotBullet()
	{
		// 破壊されてたら撃たない.
        EnemyShipControl ctrl = this.ship.GetComponent<EnemyShipControl>();
		if(ctrl.IsDead() == true) { return; }

        // 属性はランダム
        int ado_id = 0;
        // Integer Random.Range excludes the upper bound, so the color is one of 0 to 4; each call
        // fires 3 bullets at the player ship.
        int color = UnityEngine.Random.Range(0, 5);
        this.ship_ctrl.ShotTargetBullet(1, QuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, (TargetBulletBase.TARGET_COLOR)color, 3, ado_id, string.Empty);
	}
}
