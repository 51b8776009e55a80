/*
 * Base component for the camera sequences. Awake takes the main and sub cameras from the quest
 * camera manager and the player ship from the battle manager. Start caches the ship's ShipControl
 * for the default-position helpers. Subclasses set is_finish, and callers poll it through IsFinish
 * or force it through Abort.
 */
using UnityEngine;

/*
 * カメラ演出クラスベース
 * マネージャーの都合上スクリプトオブジェクトにアタッチして、UpdateすることになるのでMonoBehaviourを継承
 */
public class CameraEffectBase : MonoBehaviour
{
	//======================
	// メンバー変数
	//======================
	protected GameObject main_camera;
	protected GameObject sub_camera;

	protected bool is_finish;						// 終了しているか

	protected GameObject player_ship;
	ShipControl m_pShipCtrl;

	//--------------------
	// 初期化
	//--------------------
	void Awake ()
	{
		QuestCameraManager cm = QuestCameraManager.Instance;

		main_camera = cm.main_camera;
		sub_camera = cm.sub_camera;

		player_ship = QuestBattleManager.Instance.player_ship;

		// Cleared in Awake, so a newly attached sequence always reports unfinished.
		is_finish = false;
	}

	// Use this for initialization
	void Start ()
	{
		m_pShipCtrl = player_ship.GetComponent<ShipControl>();
	}

	//--------------------
	// フラグを返す
	//--------------------
	public bool IsFinish ()
	{
		return is_finish;
	}

	//--------------------
	// 演出を終了させる
	//--------------------
	public void Abort ()
	{
		is_finish = true;
	}

	/// <summary>
	/// 船を基準にしたデフォルトのカメラのローカル座標を返す
	/// </summary>
	/// <returns>カメラのローカル座標</returns>
	public Vector3 GetDefaultCameraLocalPosition()
	{
		Vector3 camera_pos = Vector3.zero;
		// A local offset of one bounds height up and one bounds depth back: size (2, 3, 8) gives
		// (0, 3, -8).
		Vector3 size = m_pShipCtrl.battle_ship_info.bounds.size;
		camera_pos.y += size.y;
		camera_pos.z -= size.z;
		return camera_pos;
	}

	/// <summary>
	/// 船を基準にしたデフォルトのカメラのワールド座標を返す
	/// </summary>
	/// <returns>カメラのワールド座標</returns>
	public Vector3 GetDefaultCameraWorldPosition ()
	{
		// Applies the same offset as the local version, but starts from the ship's collision
		// centre in world space.
		Vector3 camera_pos = m_pShipCtrl.GetCollisionCenter();
		Vector3 size = m_pShipCtrl.battle_ship_info.bounds.size;
		camera_pos.y += size.y;
		camera_pos.z -= size.z;
		return camera_pos;
	}
}
