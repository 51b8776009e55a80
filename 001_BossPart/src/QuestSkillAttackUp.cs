/*
 * Attack-up skill run as a per-frame step machine. Once the cut-in begun in Start is gone, INIT
 * writes the buff into QuestSkillManager's attack_up, attaches a ship camera and plays a sound;
 * WAIT_CAMERA waits for that camera component to be destroyed; END restores the HUD through
 * FinishSkill and removes this component. Init must have run before Start, since the cut-in reads
 * battle_party_data.
 */
using UnityEngine;

/// <summary>
/// 攻撃力アップスキル
/// </summary>
public class QuestSkillAttackUp : QuestSkillBase
{
    private enum STEP
    {
        INIT = 0,
        WAIT_CAMERA,
        WAIT,

        END,
    }

    private STEP step;

    private GameObject target_ship;

    //! タイマー
    private float   timer;

    //! カメラ
    private QuestSkillMyShipCamera  quest_camera = null;

    public override void Awake()
    {
        base.Awake();

        step = STEP.INIT;
    }

    public override void Start()
    {
        base.Start();

        StartCutin();
    }

    public override void Update()
    {
        base.Update();

        switch(step)
        {
        case STEP.INIT:
            {
                if(!IsFinishCutin())
                {
                    break;
                }

                // スキル効果の設定
                QuestSkillManager work = QuestSkillManager.Instance;
                {
                    // value_1 is the buff length in turns and value_2 a percentage, so 30 becomes
                    // a rate of 0.3.
                    work.attack_up.turn                 = battle_party_data.quest_skill_data.value_1;
                    work.attack_up.rate                 = battle_party_data.quest_skill_data.value_2 * 0.01f;

                    // A value_3 of 0 means every element; any other value is converted by
                    // Element.GetElement.
                    if(battle_party_data.quest_skill_data.value_3 == 0)
                    {
                        work.attack_up.element = Element.ELEMENT.ALL;
                    }
                    else
                    {
                        work.attack_up.element = Element.GetElement(battle_party_data.quest_skill_data.value_3);
                    }

                    quest_camera = gameObject.AddComponent<QuestSkillMyShipCamera>();
                    quest_camera.Init(EffectManager.Instance.prf_skill_c_nsu00);
                }

                SoundManager.Play3DSound("se_1002", QuestCameraManager.Instance.sub_camera.transform.position, true);

                timer = 0.0f;
                step = STEP.WAIT_CAMERA;
            }
            break;

        case STEP.WAIT_CAMERA:
            {
                // A destroyed component compares equal to null, which ends this wait.
                if(quest_camera == null)
                {
                    step = STEP.WAIT;
                }
            }
            break;

        case STEP.WAIT:
            {
                timer += Time.deltaTime;
                // Passes on the first frame with a positive deltaTime, so this step normally lasts
                // one frame and holds while the time scale is zero.
                if(timer > 0.0f)
                {
                    step = STEP.END;
                }
            }
            break;

        case STEP.END:
            {
                // FinishSkill runs first; Destroy removes only this component, and only at the end
                // of the frame.
                FinishSkill();
                Destroy(this);
            }
            break;
        }
    }
}
