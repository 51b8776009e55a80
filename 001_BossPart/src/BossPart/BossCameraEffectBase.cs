/*
 * Gives boss camera effects their shared state. Awake takes the main and sub cameras from the
 * camera manager singleton and the player ship from the battle manager, and Start fetches the
 * ship's BossShipControl. Subclasses run their own steps and set is_finish, which IsFinish reports
 * and Abort forces. It also gives the default camera offset above and behind the ship, scaled by
 * its bounds.
 */
using UnityEngine;

//=========================================================================================================================//
//=========================================================================================================================//

namespace BossPart
{
    public class BossCameraEffectBase : MonoBehaviour
    {

        protected GameObject main_camera    = null;
        protected GameObject sub_camera     = null;
        /// <summary>
        /// Cleared again in Awake; once set, nothing here clears it.
        /// </summary>
        protected bool is_finish            = false;
        protected GameObject player_ship    = null;
        protected BossShipControl m_pShipCtrl = null;


        void Awake()
        {
            BossQuestCameraManager manager  = BossQuestCameraManager.Instance;

            main_camera = manager.main_camera;
            sub_camera  = manager.sub_camera;

            player_ship = BossQuestBattleManager.Instance.player_ship;
            is_finish   = false;
        }

        protected virtual void Start()
        {
            // Subclasses that override Start must call this so m_pShipCtrl is set before the
            // position helpers use it.
            m_pShipCtrl = player_ship.GetComponent<BossShipControl>();
        }

        //--------------------------------------------------//
        // 終了したなら
        //--------------------------------------------------//
        public bool IsFinish()
        {
            return is_finish;
        }

        //--------------------------------------------------//
        // 終了させる
        //--------------------------------------------------//
        public void Abort()
        {
            is_finish = true;
        }

        //--------------------------------------------------//
        // デフォルトのカメラ位置取得（ローカル）
        //--------------------------------------------------//
        public Vector3 GetDefaultCameraLocalPosition()
        {
            Vector3 pos = Vector3.zero;

            //  船のサイズを参照
            Vector3 size = m_pShipCtrl.battle_ship_info.bounds.size;
            // Example: a bounds size of (2, 3, 8) gives (0, 3, -8), one ship height up and one
            // ship length back.
            pos.y += size.y;
            pos.z -= size.z;

            return pos;
        }

        //--------------------------------------------------//
        // デフォルトのカメラ位置取得（ワールド）
        //--------------------------------------------------//
        public Vector3 GetDefaultCameraWorldPosition()
        {
            //  船の中心位置を取得
            Vector3 pos = m_pShipCtrl.GetCollisionCenter();

            //  船のサイズを参照
            Vector3 size = m_pShipCtrl.battle_ship_info.bounds.size;
            // Same offset as the local version, but applied to the collision center, so the result
            // is in world space.
            pos.y += size.y;
            pos.z -= size.z;

            return pos;
        }
    }
}
