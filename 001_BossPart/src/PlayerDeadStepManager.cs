/*
 * Singleton step machine for player death. During the player or enemy attack phase it checks the
 * player ship each update. On death it ignores attack collisions, adds a camera effect and
 * switches the battle to PLAYER_DEAD. Once the effect finishes and the game is unpaused, zero
 * crystals return to the quest list; otherwise a continue window opens. When that window is gone,
 * the ship is rebuilt and the battle resumes in the enemy attack phase.
 */
using UnityEngine;

/// <summary>
/// 味方プレイヤーの死亡ステップ管理クラス
/// </summary>
public class PlayerDeadStepManager : BaseSingleton<PlayerDeadStepManager>
{
    public STEP step;
    
    public bool IsOpenContinueWindow
    {
        get
        {
            // WAIT_CONTINUE uses the same null test to know when the window has closed.
            return continueWindow != null;
        }
    }

    /// <summary>カメラ揺れオブジェクト</summary>
    private CameraEffectBase ceb = null;
    /// <summary>コンティニューウインドウ</summary>
    private ContinueWindow continueWindow = null;

    private BattleStepManager m_pBattleStepMng;
    private ShipControl m_pShipCtrl;
    private QuestBattleManager m_pBattleMng;
    private QuestBattleWork m_pBattleWork;

    private void Start()
    {
        m_pBattleWork = BaseSingleton<GameWork>.Instance.quest_battle_work;
        m_pBattleMng = QuestBattleManager.Instance;
        m_pShipCtrl = m_pBattleMng.player_ship.GetComponent<ShipControl>();
        m_pBattleStepMng = BaseSingleton<BattleStepManager>.Instance;
    }

    public void UpdateManager()
    {
        switch(step)
        {
        case STEP.WAIT:
            if(m_pBattleStepMng.step == BattleStepManager.STEP.PHASE_PLAYER_ATTACK
                || m_pBattleStepMng.step == BattleStepManager.STEP.PHASE_ENEMY_ATTACK)
            {
                if(m_pShipCtrl.IsDead())
                {
                    AttackObject.IgnoreCollisionLayer();
                    ceb = gameObject.AddComponent<CameraPlayerDead>();
                    m_pBattleStepMng.step = BattleStepManager.STEP.PLAYER_DEAD;
                    step = STEP.WAIT_FOR_END_OF_CAMERA_EFFECT;
                }
            }
            break;
        case STEP.WAIT_FOR_END_OF_CAMERA_EFFECT:
            // ceb is only assigned in the WAIT branch, so it is set whenever this state is
            // reached.
            if(ceb.IsFinish() && m_pBattleMng.IsPause == false)
            {
                step = STEP.CHECK_CRYSTAL_NUM;
            }
            break;
        case STEP.CHECK_CRYSTAL_NUM:
            if(m_pBattleWork.crystal_num == 0)
            {
                m_pBattleMng.BackQuestListPage(3);
                step = STEP.WAIT;
                m_pBattleStepMng.step = BattleStepManager.STEP.END;
            }
            else
            {
                continueWindow = ContinueWindow.CreateWindow(gameObject, null, null);
                step = STEP.WAIT_CONTINUE;
            }
            break;
        case STEP.WAIT_CONTINUE:
            // Any way the window closes leads to the revival below, because only its null state is
            // checked.
            if(continueWindow != null)
            {
                break;
            }

            // 復活
            m_pShipCtrl.NowHP = m_pShipCtrl.MaxHP;
            var battle_ship_info = m_pShipCtrl.battle_ship_info;
            battle_ship_info.ReloadPrefab(27, true);
            m_pBattleMng.player_ship = battle_ship_info.obj_ship;
            Vector3 player_ship_position = battle_ship_info.obj_ship.transform.position;
            // The revived ship is put at height 0, made kinematic without gravity, made fully
            // transparent and made invincible.
            player_ship_position.y = 0.0f;
            battle_ship_info.obj_ship.transform.position = player_ship_position;
            Rigidbody body = battle_ship_info.obj_ship.GetComponent<Rigidbody>();
            body.useGravity = false;
            body.isKinematic = true;
            m_pShipCtrl = battle_ship_info.obj_ship.AddComponent<ShipControl>();
            m_pShipCtrl.Init(0, battle_ship_info);
            battle_ship_info.SetAlpha(0.0f);
            // Removes the death camera effect so the next death can add a new one.
            Destroy(ceb);
            ceb = null;
            step = STEP.WAIT;
            m_pShipCtrl.SetInvincible(true);
            m_pBattleStepMng.step = BattleStepManager.STEP.PHASE_ENEMY_ATTACK;
            break;
        }
    }

    public enum STEP
    {
        WAIT,
        WAIT_FOR_END_OF_CAMERA_EFFECT,
        CHECK_CRYSTAL_NUM,
        WAIT_CONTINUE,
    }
}
