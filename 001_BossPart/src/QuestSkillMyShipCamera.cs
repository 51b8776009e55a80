/*
 * Shows a close-up of the player ship while a skill effect plays, then restores the scene. Awake
 * switches to the sub camera, remembers its local pose, forces the player ship opaque, hides
 * enemies and aims the camera at the ship. Start spawns the effect prefab given to Init. Update
 * waits for its particles to end, pauses one second, then undoes the changes and destroys this
 * component. Skills poll for this component becoming null to know the sequence is over.
 */
using UnityEngine;

/// <summary>
/// クエスト用のスキルの主人公船使用時カメラ
/// </summary>
public class QuestSkillMyShipCamera : MonoBehaviour {
	private enum STEP {
		INIT,
		WAIT_EFFECT,
		WAIT,
		END
	}


	private float timer;
	private Vector3 cam_local_pos;
	private Quaternion cam_local_quat;
	private GameObject prf_effect;
	private GameObject effect_obj;
	private STEP step;

	/// <summary>
	/// Runs inside AddComponent, before Init can be called, so nothing here may depend on
	/// prf_effect.
	/// </summary>
	private void Awake() {

		// サブカメラに切り替える
		QuestCameraManager.Instance.ChangeSubCamera( true );

		GameObject obj_sub_cam = QuestCameraManager.Instance.sub_camera;

		this.cam_local_pos = obj_sub_cam.transform.localPosition;
		this.cam_local_quat = obj_sub_cam.transform.localRotation;

		GameObject player_ship = QuestBattleManager.Instance.player_ship;
		ShipControl player_ship_control = player_ship.GetComponent<ShipControl>();

		// 透明度を変えたくないので上書き
		player_ship_control.battle_ship_info.SetAlpha( 1.0f );

		// コライダサイズから回転済みのサイズを計算する
		player_ship_control.battle_ship_info.CalcBounds();

		// The bounds size is added to the collision center as a diagonal offset. This places the
		// camera away from the ship along +x, +y and +z, at a distance that grows with the ship's
		// size.
		Vector3 size = player_ship_control.battle_ship_info.bounds.size;
		// 他の敵を消す
		this.SetAllEnemyAlpha( 0.00001f );

		// カメラ位置を変更し、船を見る
		obj_sub_cam.transform.position = player_ship_control.GetCollisionCenter() + size;
		CameraControl cam_control = obj_sub_cam.GetComponent<CameraControl>();
		cam_control.SetLookAt( player_ship_control.GetCollisionCenter(), false );

		this.step = STEP.INIT;
	}

	/// <summary>
	/// 初期化関数
	/// スキルで生成と使用で別の処理になるのでこちらを呼んでもらう
	/// </summary>
	public void Init( GameObject prf_effect ) {
		this.prf_effect = prf_effect;
	}

	/// <summary>
	/// Sets the layer on the object and on every descendant, depth first.
	/// </summary>
	private void ChangeLayer( GameObject go, int layer ) {
		go.layer = layer;

		for ( int i = 0; i < go.transform.childCount; i++ ) {
			GameObject child = go.transform.GetChild( i ).gameObject;
			// 子も再帰的に処理
			ChangeLayer( child, layer );
		}
	}

	private void Start() {

		GameObject player_ship = QuestBattleManager.Instance.player_ship;
		ShipControl player_ship_control = player_ship.GetComponent<ShipControl>();

		// スキルのエフェクト生成
		this.effect_obj = GameObject.Instantiate( this.prf_effect ) as GameObject;
		// Parenting the effect to the stage makes it follow the stage's transform.
		this.effect_obj.transform.parent = QuestBattleManager.Instance.stage.transform;
		
		this.effect_obj.transform.position = player_ship_control.GetCollisionCenter();
	}

	private void Update() {
		GameObject obj_sub_cam = QuestCameraManager.Instance.sub_camera;

		switch (this.step) {
		case STEP.INIT: // 初期化
			// INIT only delays the particle check by one frame after Start.
			this.step = STEP.WAIT_EFFECT;
			break;

		case STEP.WAIT_EFFECT: // エフェクト待ち
			// Polled every frame; the effect object is destroyed here rather than by its own
			// lifetime.
			if ( !EffectManager.Instance.IsAliveParticle( this.effect_obj ) ) {
				GameObject.Destroy( this.effect_obj );
				this.timer = 0.0f;
				this.step = STEP.WAIT;
			}
			break;

		case STEP.WAIT: // ほんのちょっと待ち
			this.timer += Time.deltaTime;
			if (this.timer > 1.0f) {
				this.step = STEP.END;
			}
			break;

		case STEP.END: // 終了
			GameObject player_ship = QuestBattleManager.Instance.player_ship;
			ShipControl player_ship_control = player_ship.GetComponent<ShipControl>();
			// 透明度を戻す
			player_ship_control.battle_ship_info.SetAlpha( 0.0f );
			// 他の敵を表示する
			this.SetAllEnemyAlpha( 1.0f );

			// カメラを戻す
			obj_sub_cam.transform.localPosition = this.cam_local_pos;
			obj_sub_cam.transform.localRotation = this.cam_local_quat;

			// サブカメラを解除する
			QuestCameraManager.Instance.ChangeSubCamera( false );

			// Destroying the component makes the caller's reference compare equal to null, which
			// ends its WAIT_CAMERA step.
			GameObject.Destroy( this );
			break;
		}
	}


	private void SetAllEnemyAlpha( float alpha ) {

		foreach ( EnemyShip ship in BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList ) {
			EnemyShipControl esc = ship.ship.GetComponent<EnemyShipControl>();
			esc.battle_ship_info.SetAlpha( alpha );

			if ( alpha <= 0.01f ) {
				esc.SetDispHpGauge( false );
			}
			else {
				esc.SetDispHpGauge( true );
			}
		}
	}
}
