/*
 * Picks a random viewing direction for the quest camera and keeps the camera aimed according to
 * step each time UpdateManager is called. Start caches three singletons, rolls a direction from
 * the eight-entry table and aims along it. In NORMAL the aim is reapplied unless the camera is
 * tracing or shaking. In BOSS_OUT the camera is fixed on the midpoint between the first listed
 * enemy ship and the player ship while backing away. ChangeDirection and SetBossDirection only
 * replace appearDirection, which EnemyShipManager2 also reads to size spawn depths.
 */
using System.Linq;
using UnityEngine;

// カメラの挙動を一括管理するクラス
public class CameraWorkManager : BaseSingleton<CameraWorkManager>
{
	public enum STEP
	{
		WAIT = 0,
		NORMAL,
		BOSS_OUT,
	}

	/// <summary>
	/// Any value assigned before Start is overwritten by the random pick in Start.
	/// </summary>
	public QuestCameraManager.DIRECTION appearDirection;                            // カメラの振り向く方向
	public QuestCameraManager.DIRECTION AppearDirection { get { return appearDirection; } }

	private QuestCameraManager m_pQuestCameraMng;		// クエストカメラ関連の処理をするクラス
	private EnemyShipManager2 m_pEnemyShipMng2;        // 敵艦関連の処理をするクラス
	private QuestBattleManager m_pBattleMng;            // クエストバトル関連の処理をするクラス

	public STEP step = STEP.NORMAL;

	/// <summary>
	/// FIX is not in this table, so a random pick never yields it; CalcBaseZ in EnemyShipManager2
	/// handles each of these eight.
	/// </summary>
	private QuestCameraManager.DIRECTION[] directions = new QuestCameraManager.DIRECTION[]
	{
		QuestCameraManager.DIRECTION.FRONT
		, QuestCameraManager.DIRECTION.BACK
		, QuestCameraManager.DIRECTION.RIGHT
		, QuestCameraManager.DIRECTION.LEFT
		, QuestCameraManager.DIRECTION.FRONT_UP
		, QuestCameraManager.DIRECTION.FRONT_DOWN
		, QuestCameraManager.DIRECTION.BACK_UP
		, QuestCameraManager.DIRECTION.BACK_DOWN
	};
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Start ()
	{
		m_pQuestCameraMng = QuestCameraManager.Instance;
		m_pEnemyShipMng2 = EnemyShipManager2.Instance;
		m_pBattleMng = QuestBattleManager.Instance;

		// カメラの方向をランダムで決める
		ChangeDirection();

		m_pQuestCameraMng.SetLookAt(
				AppearDirection,
				Vector3.zero,
				false);
	}

	/// <summary>
	/// カメラワークの更新処理
	/// </summary>
	public void UpdateManager()
	{
		switch( step )
		{
		case STEP.WAIT:
			{
				// 何もしない
			}
			break;
		case STEP.NORMAL:
			{
				// ボス戦以前のステップである事。
				// カメラの追従・演出モードでない事。
				// 演出中（振動中）でない事
				if( this.step == STEP.NORMAL
				&&  !m_pQuestCameraMng.IsTraceMode()
				&&  !m_pQuestCameraMng.is_shake )
				{
					// カメラの視線を戻す
					m_pQuestCameraMng.SetLookAt(
							AppearDirection,
							Vector3.zero,
							false);
				}
			}
			break;
		case STEP.BOSS_OUT:
			{
				// ボス戦以前のステップでない場合は
				if( this.step != STEP.BOSS_OUT )
				{
					// 処理を中断する
					return;
				}

				// 敵艦リストの先頭を
				// ボス艦と判定する。
				EnemyShipControl boss_ship
					= m_pEnemyShipMng2
					. EnemyShipControlList
					. FirstOrDefault();

				// ボスがいなかったら
				if( boss_ship == null )
				{
					// 処理を中断する
					return;
				}

				// カメラをボス艦に向かせる。
				Vector3 boss_ship_pos
						= boss_ship.GetCollisionCenter();

				ShipControl player_ship
						= m_pBattleMng
						. player_ship
						. GetComponent<ShipControl>();
				
				Vector3 player_ship_pos
						= player_ship
						. GetCollisionCenter();

				// Example: boss centre (0,0,40) and player centre (0,0,0) give a look target of
				// (0,0,20).
				m_pQuestCameraMng.SetLookAt(
						QuestCameraManager.DIRECTION.FIX,
						( boss_ship_pos + player_ship_pos ) * 0.5f,
						true);

				// カメラ位置を取得する。
				GameObject cameraGameObject = m_pQuestCameraMng.main_camera;
				// The retreat is frame-rate independent at 3 units per second, e.g. 0.05 units
				// over a 1/60 s frame.
				Vector3 cameraPosition = cameraGameObject.transform.position;

				// カメラをだんだん後退させる。
				cameraPosition -=
					cameraGameObject.transform.forward
						* 3.0f * Time.deltaTime;

				cameraGameObject.transform.position = cameraPosition;
			}
			break;
		}
	}

	// カメラの挙動の方向変更
	public void ChangeDirection()
	{
		// The integer Range excludes its max, so the index is 0 to 7 with equal odds.
		appearDirection = directions[Random.Range(0, directions.Length)];
	}

	// ボス戦開始時のカメラ方向変更
	public void SetBossDirection()
	{
		// Range(0, 2) yields 0 or 1, so FRONT_UP and FRONT_DOWN are equally likely.
		appearDirection = Random.Range(0, 2) == 0 ? QuestCameraManager.DIRECTION.FRONT_UP : QuestCameraManager.DIRECTION.FRONT_DOWN;
	}

}
