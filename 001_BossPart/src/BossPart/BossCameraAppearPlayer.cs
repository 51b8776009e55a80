/*
 * Plays the camera intro for the player ship as a step machine that moves one step per frame.
 * Start resets the ship and sub camera to their parent origin. It then puts the main camera at a
 * random diagonal corner off the ship's bounds center, set back along z by twice the ship length,
 * and aims it at the ship. Update plays a wind sound, passes the ship-in step, plays a second
 * sound, then runs a one-second camera glide that fades the ship out. At the end it raises
 * is_finish for callers polling IsFinish.
 */
using UnityEngine;

//=========================================================================================================================//
//=========================================================================================================================//

namespace BossPart
{
    public class BossCameraAppearPlayer : BossCameraEffectBase
    {

        /// <summary>
        /// Update moves through these values in declared order; every step except CAMERA_IN moves
        /// on in the same frame it is entered.
        /// </summary>
        enum STEP : int
        {
            INIT = 0,           // 初期化
            SE_BEFORE_SHIP_IN,  // 登場前ＳＥ
            SHIP_IN,            // 船降下
            SE_BEFORE_CAMERA_IN,// カメラ移動ＳＥ
            CAMERA_IN,          // 視点降下
            END,                // 終了
        }
        
        private STEP step;

        /// <summary>
        /// Capsule height plus its diameter; Start uses it to set how far back the camera sits
        /// along z.
        /// </summary>
        float ship_length;

        private BossQuestCameraManager m_pQuestCameraMng = null;
        private BossQuestBattleManager m_pBattleMng      = null;

        /// <summary>
        /// Reset by UpdateCameraInInit and clamped to one second inside UpdateCameraIn, so it
        /// drives the glide ratio.
        /// </summary>
        float camera_move_time;
        float total_time;

        protected override void Start()
        {
            base.Start();

            m_pQuestCameraMng = BossQuestCameraManager.Instance;
            m_pBattleMng      = BossQuestBattleManager.Instance;

            //　船の位置取得
            player_ship.transform.localPosition = Vector3.zero;
            sub_camera.transform.localPosition = Vector3.zero;
            Vector3 pos = player_ship.transform.localPosition;

            // カメラの初期位置をセット
            Vector3 pos_add = Vector3.zero;
            float length = 0.0f;
            BossShipControl info = player_ship.GetComponent<BossShipControl>();
            CapsuleCollider col  = info.battle_ship_info.GetCapsuleCollider();
            // Offset from the ship's pivot to its bounds center, used so the camera frames the
            // hull and not the pivot.
            pos_add = info.battle_ship_info.bounds.center - player_ship.transform.position;
            m_pShipCtrl = info;

            // Example: height 4 and radius 1 give a length of 6, so the camera moves 12 along z
            // and 2 either way on x and y.
            length = col.height + col.radius * 2f;
            ship_length = length;

            //　船の横に置く
            main_camera.transform.localPosition = pos;

            //　初期位置の調整
            Vector3 cam_pos = main_camera.transform.position;
            main_camera.transform.position = cam_pos + pos_add;

            cam_pos = main_camera.transform.localPosition;
            // Random.Range with int bounds excludes the maximum, so it returns 0 or 1; x and y are
            // picked on their own, which gives four possible diagonal corners.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                cam_pos.x += col.radius * 2f;
            }
            else
            {
                cam_pos.x -= col.radius * 2f;
            }
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                cam_pos.y += col.radius * 2f;
            }
            else
            {
                cam_pos.y -= col.radius * 2f;
            }
            cam_pos.z += ship_length * 2f;

            main_camera.transform.localPosition = cam_pos;

            cam_pos = main_camera.transform.position;
            cam_pos += main_camera.transform.parent.position;
            main_camera.transform.localPosition = cam_pos;

            // Aims at the ship's local origin plus the bounds-center offset.
            main_camera.transform.LookAt(pos + pos_add);

            // スキルボタンをタップ不可
            m_pBattleMng.TapFullScreenEnable(true);

            // Start skips INIT, so Update never stays in it.
            step = STEP.SE_BEFORE_SHIP_IN;
        }

        /// <summary>
        /// Always returns true, so SHIP_IN lasts one frame and only undoes the tap block set in
        /// SE_BEFORE_SHIP_IN.
        /// </summary>
        bool UpdateShipIn()
        {
            bool ret = true;
                        
            if (ret) 
            {
                // スキルボタンをタップ可
                m_pBattleMng.TapFullScreenEnable(false);
            }

            return true;
        }

        void UpdateCameraInInit()
        {
            camera_move_time = 0f;
            total_time = 0f;
            // Runs one frame with no smoothing so the look target snaps to the start point before
            // smoothed frames follow; that frame already adds one deltaTime.
            UpdateCameraIn(false);
        }

        /// <summary>
        /// Interpolates, relative to the camera parent, from center+(0, size.y, -size.z) to
        /// center+(0, size.y/2, 0). The look point goes from center to center+(0, size.y/2,
        /// size.z). It returns true on the frame the glide completes.
        /// </summary>
        bool UpdateCameraIn(bool is_smooth)
        {
            // ワールド座標で作動する

            // ターゲットの位置取得
            Vector3 target_pos = ((m_pShipCtrl.battle_ship_info.bounds.center - player_ship.transform.position));
            
            // 移動開始位置
            Vector3 target = target_pos;
            Vector3 size = m_pShipCtrl.battle_ship_info.bounds.size;
            target.y += size.y;
            target.z -= size.z;

            // 移動終了位置
            Vector3 last_cam_pos = target_pos;
            last_cam_pos.y += size.y * 0.5f;

            // 視線移動開始位置
            Vector3 start_pos = target_pos;

            // 視線移動終了位置
            Vector3 last_pos = target_pos;
            last_pos.y += size.y * 0.5f;
            last_pos.z += size.z;

            // 移動時間取得
            float move_max = 1.0f;
            total_time += Time.deltaTime;
            camera_move_time += Time.deltaTime;

            if (camera_move_time >= move_max)
            {
                camera_move_time = move_max;
            }

            // Example: at 0.75 s the ratio is 0.75, so alpha is 1 - 0.25/0.5 = 0.5; alpha stays
            // untouched until the ratio passes 0.5.
            float ratio = camera_move_time / move_max;
            
            // カメラ移動座標の取得
            Vector3 cam_move = (last_cam_pos - target) * ratio + target;
            Vector3 look_pos = (last_pos - start_pos) * ratio + start_pos;
            
            // 座標セット
            main_camera.transform.position = cam_move + main_camera.transform.parent.position;
            m_pQuestCameraMng.SetLookAt(BossQuestCameraManager.DIRECTION.FIX, look_pos, is_smooth);

            bool ret = false;

            float alpha = 1.0f;
            if (ratio > 0.5f)
            {
                alpha = 1.0f - (ratio - 0.5f) / 0.5f;
                // Exact comparison holds because the clamp above assigns move_max itself.
                if (camera_move_time == move_max)
                {
                    alpha = 0f;
                    ret = true;
                }
                m_pShipCtrl.SetAlpha(alpha, 0f);
            }
            return ret;
        }

        void Update()
        {
            switch (step)
            {
                case STEP.INIT:
                    break;

                //--------------------------------------------------//
                // 登場前ＳＥ
                //--------------------------------------------------//
                case STEP.SE_BEFORE_SHIP_IN:

                    // 効果音 
					SoundManager.PlaySound("se_wind_righttoleft", false);
                    step = STEP.SHIP_IN;

                    m_pBattleMng.TapFullScreenEnable(true);

                    break;

                //--------------------------------------------------//
                // 登場
                //--------------------------------------------------//
                case STEP.SHIP_IN:
                    if (UpdateShipIn())
                    {
                        UpdateCameraInInit();
                        step = STEP.SE_BEFORE_CAMERA_IN;
                    }
                    break;

                //--------------------------------------------------//
                // カメラ移動ＳＥ
                //--------------------------------------------------//
                case STEP.SE_BEFORE_CAMERA_IN:
                    // 効果音 
					SoundManager.PlaySound("se_wind_front" , false);
                    step = STEP.CAMERA_IN;
                    break;

                //--------------------------------------------------//
                // カメラ移動
                //--------------------------------------------------//
                case STEP.CAMERA_IN:
                    if (UpdateCameraIn(true))
                    {
                        // END then sets is_finish on every later frame.
                        step = STEP.END;
                    }
                    break;

                //--------------------------------------------------//
                // 終了
                //--------------------------------------------------//
                case STEP.END:
                    is_finish = true;
                    break;
            }
            
        }
    }
}
