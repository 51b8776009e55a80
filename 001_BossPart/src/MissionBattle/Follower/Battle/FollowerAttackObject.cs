/*
 * Base component for follower-battle projectiles. A subclass calls Init to record its owner index,
 * attack type and object ID. Init puts the object on a physics layer chosen by owner and makes it
 * ignore every collider on the ships that fired it. The static IgnoreCollisionLayer sets the
 * global layer-pair collision matrix between the attack, obstacle, ship and camera layers, so
 * which pairs can touch depends on both that call and the layer Init picks. The empty virtual
 * Awake, Start and Update are there for subclasses to override.
 */
using System;
using UnityEngine;

namespace MissionBattle.Follower.Battle
{
    public class FollowerAttackObject : MonoBehaviour
    {

		public enum TYPE
		{
			/** 弾(通常) */
			BULLET_NORMAL,
			/** 弾(赤) */
			BULLET_RED,
			/** 弾(青) */
			BULLET_BLUE,
			/** 弾(緑) */
			BULLET_GREEN,

			/** ミサイル(通常) */
			MISSILE_NORMAL,
			/** ミサイル(火属性：火状態時に撃てる) */
			MISSILE_FIRE,
			/** ミサイル(水属性：水状態時に撃てる) */
			MISSILE_ICE,
			/** ミサイル(砂属性：砂嵐を発生させる特殊ミサイル) */
			MISSILE_THUNDER,
			/** ミサイル(ホーミング属性：敵を追尾したのち、カメラ方向に向かって急旋回する移動を、最終的には等速直線運動を行う) */
			MISSILE_HOMING,

			/// <summary>
			/// MAX follows the nine real types, so its value, 9, equals their count.
			/// </summary>
			MAX,
		}

		/// <summary>
		/// This layer is only temporary: Init sets it and then always overwrites it with one of the
		/// owner layers below.
		/// </summary>
		public const int ATTACK_OBJECT_LAYER = 30;

		public const int CAMERA_LAYER = 20;			// カメラのレイヤー
		public const int ENEMY_OBSTACLE_OBJECT_LAYER = 21;	// 敵障害物のレイヤー

		public const int PLAYER_ATTACK_OBJECT_LAYER = 25;	// プレイヤーの攻撃オブジェクトのレイヤー
		public const int ENEMY_ATTACK_OBJECT_LAYER = 26;	// 敵の攻撃オブジェクトのレイヤー

		public const int PLAYER_SHIP_LAYER = 27;	// プレイヤーの艦全てのレイヤー
		public const int ENEMY_SHIP_LAYER = 28;		// 敵の艦全てのレイヤー

		protected TYPE type;    // タイプ
		/// <summary>
		/// 0 selects the player attack layer and 2 the enemy obstacle layer; 1 or any other value
		/// selects the enemy attack layer.
		/// </summary>
		protected int index;	// 自艦かどうかのインデックス
		protected int ado_id;	// オブジェクトのID


		// タイプの取得
		public TYPE Type { get { return this.type; } }

		// 自艦かどうかのインデックスの取得
		public int Index { get { return this.index; } }

		// オブジェクトのIDの取得
		public int AdoID { get { return this.ado_id; } }

		public virtual void Awake()
        {

		}

		// 初期化
		protected void Init(int _index, TYPE _type, GameObject[] ignore_object, int ado_id)
		{
			index = _index;
			this.type = _type;
			this.ado_id = ado_id;

			// レイヤーの設定
			gameObject.layer = ATTACK_OBJECT_LAYER;
			// 攻撃オブジェクトがぶつからないようにする
			Physics.IgnoreLayerCollision(ATTACK_OBJECT_LAYER, ATTACK_OBJECT_LAYER);

			// The owner index picks the final layer; for example, index 2 lands on layer 21, and
			// index 5 falls through to layer 26.
			if (index == 0) {
				gameObject.layer = PLAYER_ATTACK_OBJECT_LAYER;
			}
			else if (index == 1) {
				gameObject.layer = ENEMY_ATTACK_OBJECT_LAYER;
			}
			else if (index == 2) {
				gameObject.layer = ENEMY_OBSTACLE_OBJECT_LAYER;
			}
			else {
				gameObject.layer = ENEMY_ATTACK_OBJECT_LAYER;
			}

		  // With a null array no per-ship exemptions are made, and only the layer rules decide
		  // hits against the shooter.
		  if(ignore_object!=null){
				// 発射した艦とは当たらない様にする
				foreach (GameObject ship_obj in ignore_object) {
					// なぜかたまによくわからないときにぬるので「.Collider」を先に判定する
					if (gameObject.GetComponent<Collider>() == null)
						continue;

					// Children are searched so that a ship built from several colliders is
					// exempted as a whole.
					Collider[] ship_colliders = ship_obj.GetComponentsInChildren<Collider>();
					foreach (Collider margin_obj in ship_colliders) {
						Physics.IgnoreCollision(gameObject.GetComponent<Collider>(), margin_obj);
					}
				}
			}
		}


		// Layer同士を当たらないように設定する
		public static void IgnoreCollisionLayer()
		{
			// 攻撃オブジェクトがぶつからないようにする
			Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, PLAYER_ATTACK_OBJECT_LAYER);
			Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_ATTACK_OBJECT_LAYER);
			Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);

			// 自艦とは当たらないように設定する
			Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, ENEMY_ATTACK_OBJECT_LAYER);
			Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);	// 敵障害物
			Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_OBSTACLE_OBJECT_LAYER);	// 敵障害物
			// An attack object never collides with ships on its own layer side: player attacks
			// pass player ships, and enemy attacks and obstacles pass enemy ships.
			Physics.IgnoreLayerCollision(PLAYER_ATTACK_OBJECT_LAYER, PLAYER_SHIP_LAYER);
			Physics.IgnoreLayerCollision(ENEMY_ATTACK_OBJECT_LAYER, ENEMY_SHIP_LAYER);
			Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, ENEMY_SHIP_LAYER);            // Follower攻撃
			Physics.IgnoreLayerCollision(ENEMY_SHIP_LAYER, ENEMY_SHIP_LAYER);                       // Follower(EnemyShipColのIgnorePersonalLayerCollisionで使われています)
			// Player and enemy ships pass through each other, so contact between sides comes only
			// through the attack layers.
			Physics.IgnoreLayerCollision(PLAYER_SHIP_LAYER, ENEMY_SHIP_LAYER);
			Physics.IgnoreLayerCollision(CAMERA_LAYER, PLAYER_SHIP_LAYER);   // カメラとPlayerは当たらないように設定する
			Physics.IgnoreLayerCollision(CAMERA_LAYER, ENEMY_SHIP_LAYER);   // カメラとEnemyは当たらないように設定する
			Physics.IgnoreLayerCollision(CAMERA_LAYER, PLAYER_ATTACK_OBJECT_LAYER); // カメラと攻撃オブジェクトは当たらないようにする
			Physics.IgnoreLayerCollision(CAMERA_LAYER, ENEMY_ATTACK_OBJECT_LAYER); // カメラと攻撃オブジェクトは当たらないようにする
			Physics.IgnoreLayerCollision(ENEMY_OBSTACLE_OBJECT_LAYER, PLAYER_SHIP_LAYER);	// 敵と障害物は攻撃しないようにする

		}

		// Use this for initialization
		public virtual void Start ()
		{

		}

		// Update is called once per frame
		public virtual void Update ()
        {

		}

	}

}
