/*
 * Wraps one boss-battle enemy ship. Awake makes an empty "Enemy" base object, Init builds the
 * ship's info from the mission's boss ship list, places the ship model under that base at the
 * given position and attaches its control, and ShotBullet fires at the player's ship, so Init must
 * run before ShotBullet.
 */
using UnityEngine;

namespace BossPart {
	public class BossEnemyShip :MonoBehaviour {
		public int posIndex;
		public GameObject ship_base;
		public GameObject ship;

		BossEnemyShipControl ship_ctrl;
		float shot_timer = 0.0f;

		public BossEnemyShipControl EnemyShipControl {
			get {
				return ship_ctrl;
			}
		}
		public int ship_id;

		void Awake ()
		{
			ship_base = new GameObject ();
			ship_base.name = "Enemy";
		}
	
		/// <summary>
		/// Copies the template at ship_index from the boss ship list, then overwrites its HP with
		/// the live values from enemy_ship_info.
		/// </summary>
		public void Init(int ship_id, int ship_index, Vector3 pos, bool is_boss, EnemyShipInfo enemy_ship_info){ 
			this.ship_id = ship_id;
			var enemy_ship_info_combind = ship_base.AddComponent<BossBattleShipInfo>();
			enemy_ship_info_combind.Clone(MissionBattleWork.Instance.boss_enemy_ship_list[ship_index]);
			enemy_ship_info_combind.now_hp  = enemy_ship_info.now_hp;
			enemy_ship_info_combind.max_hp = enemy_ship_info.max_hp;
					
			// With no ship model Init stops early, leaving ship and ship_ctrl null, and ShotBullet
			// then does nothing.
			if (enemy_ship_info_combind.obj_ship == null) {
				return;
			}
			ship = enemy_ship_info_combind.obj_ship;
			ship.transform.parent = ship_base.transform;
			ship.layer = AttackObject.ENEMY_SHIP_LAYER;
			// The ship model needs a Rigidbody; gravity is turned off so it does not fall.
			var rigidbody = ship.GetComponent<Rigidbody> ();
			rigidbody.useGravity = false;

			BossQuestBattleManager boss_quest_battle_manager = BossQuestBattleManager.Instance;	

			ship_base.transform.parent = boss_quest_battle_manager.stage.transform;

			// Local zero is set first and the world position last, so pos ends up as the world
			// position under the stage.
			ship_base.transform.localPosition = Vector3.zero;
			ship_base.transform.position = pos;
	
			ship_ctrl = ship.AddComponent<BossEnemyShipControl>();
			ship_ctrl.Init(0, enemy_ship_info_combind, 0.0f, ship_id, enemy_ship_info);
			ship_ctrl.NowHP = enemy_ship_info_combind.now_hp;
			ship_ctrl.MaxHP = enemy_ship_info_combind.max_hp;
		}

		public void ShotBullet(){
			if (ship == null) {
				return;
			}
			var ctrl = ship.GetComponent<BossEnemyShipControl> ();
			if (ctrl.IsDead ()) {
				return;
			}
			// Picks an element from 0 to 7, since the integer form of Random.Range leaves out its
			// upper bound.
			int element = Random.Range (0, 8);
			ship_ctrl.ShotTargetBullet(1, BossQuestBattleManager.Instance.player_ship, AttackObject.TYPE.BULLET_NORMAL, (Element.ELEMENT)element, 3);
		}
	}
}
