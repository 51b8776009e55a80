/*
 * Small UI tasks, each of which carries one value into the battle frame view controller when it
 * runs. A caller builds a handler with its value and enqueues it through SendEvent. Later, execute
 * forwards the value to the view as an addition or a replacement. ChainNumHandler also changes the
 * shared chain count in MissionBattleManager as soon as it is built, and when executed it heals
 * the player ship on every tenth chain.
 */
using MissionBattle.Follower;
using UnityEngine;

namespace MissionBattle.UI
{
    /// <summary>
    /// HP計算の処理をタスクタスク化したUIクラス
    /// </summary>
    public class HPGaugeHandler : FollowerUITask
    {
        private FollowerPlayerShipControl mShipControl;
        public HPGaugeHandler(FollowerPlayerShipControl shipControl)
        {
            mShipControl = shipControl;
        }
        public override void execute()
        {
            // NowHP is read when the task runs, not when it is built, so the gauge shows the
            // ship's HP at execution time.
            missionBattleFrameViewController.SetNowHP(mShipControl.NowHP);
        }
    }

    /// <summary>
    /// ラッシュゲージ計算の処理をタスク化したUIクラス
    /// </summary>
    public class RushGaugeHandler : FollowerUITask
    {
        private int mRushPoint;
        public RushGaugeHandler(int rushPoint)
        {
            mRushPoint = rushPoint;
        }

        public override void execute()
        {
            // Adds to the rush gauge, whereas RushGaugeDebugHandler replaces the gauge value with
            // its own.
            missionBattleFrameViewController.AddRushPoint(mRushPoint);
        }
    }

    /// <summary>
    /// ラッシュゲージを固定値にする
    /// ※検証用
    /// </summary>
    public class RushGaugeDebugHandler : FollowerUITask
    {
        private int mRushPoint;

        public RushGaugeDebugHandler(int rushPoint)
        {
            mRushPoint = rushPoint;
        }
        public override void execute()
        {
            missionBattleFrameViewController.SetRushPoint(mRushPoint);
        }
    }

    /// <summary>
    /// 倒した敵をカウントする処理をタスク化したクラス
    /// </summary>
    public class EnemyCountHandler : FollowerUITask
    {
        private int mEncount;
        public EnemyCountHandler(int encount)
        {
            mEncount = encount;
        }

        public override void execute()
        {
            missionBattleFrameViewController.SetCountEnemy(mEncount);
        }
    }


    public class CPCountHandler : FollowerUITask
    {
        private long mCP;
        public CPCountHandler(long cp)
        {
            mCP = cp;
        }

        public override void execute()
        {
            missionBattleFrameViewController.AddCPFollower(mCP);
        }
    }

    public class GoldCountHandler : FollowerUITask
    {
        private long mGold;
        public GoldCountHandler(long gold)
        {
            mGold = gold;
        }

        public override void execute()
        {
            missionBattleFrameViewController.AddGFollower(mGold);
        }
    }

    public class ScoreCountHandler : FollowerUITask
    {
        private long mScore;
        public ScoreCountHandler(long score)
        {
            mScore = score;
        }

        public override void execute()
        {
            missionBattleFrameViewController.AddScore(mScore);
        }
    }

    /// <summary>
    /// スキルゲージ計算の処理をタスク化したUIクラス
    /// </summary>
    public class SkillGaugeHandler : FollowerUITask
    {
        private BattlePartyData mPartyData;
        private int mSkillUpPoint;
        private int mChainBonus;

        public SkillGaugeHandler(BattlePartyData partyData, int skillUpPoint, int chainBonus)
        {
            mPartyData = partyData;
            mSkillUpPoint = skillUpPoint;
            mChainBonus = chainBonus;
        }

        public override void execute()
        {
            //スキルポイント加算
            missionBattleFrameViewController.AddSkillPoint(mPartyData, mSkillUpPoint);
            //ボーナスゲージの加算
            if (mChainBonus > 0)
            {
                // The chain bonus is sent only when it is positive; zero or negative bonuses leave
                // that gauge untouched.
                missionBattleFrameViewController.AddSkillChainBonus(mChainBonus);
            }
        }

    }

    public class ChainNumHandler : FollowerUITask
    {
        private bool mIsChain;

        private int mChainNum;

        private MissionBattleManager missionBattleManager;

        public ChainNumHandler(bool isChain)
        {
            mIsChain = isChain;
            missionBattleManager = MissionBattleManager.Instance;
            var tmpMain = missionBattleManager.ChainNum;

            // The shared ChainNum changes here, when the handler is built, not when it runs. A
            // chain adds one, a break resets the count to 0, and the handler keeps its own copy of
            // the new value.
            mChainNum = missionBattleManager.ChainNum = isChain ? tmpMain = tmpMain + 1 : 0;
        }

        /// <summary>
        /// Heals only when the copied count is a nonzero multiple of 10, such as 10 or 20. The heal
        /// adds 5% of MaxHP truncated to an int, so a MaxHP of 2000 adds 100, then updates the HP
        /// display, spawns the recovery effect at the ship and plays a sound.
        /// </summary>
        public override void execute()
        {
            // The view receives only the chain flag, not the count kept by this handler.
            missionBattleFrameViewController.CalcChainNum(mIsChain);
            //チェインステップ定義
            if (mChainNum != 0 && mChainNum % 10 == 0)
            {
                // HP回復
                //プレイヤー艦追跡コンポーネントの取得
                var tmpshipController = BaseSingleton<FollowerPlayerManager>.Instance.shipCtrl;
                //プレイヤー艦追跡コンポーネントのシールド値を％ベースで回復している。
                //5%回復
                tmpshipController.NowHP += (int)(tmpshipController.MaxHP * 0.05f);
                //MissionBattleManager.Instanctの取得、 HPのセット
                missionBattleManager.mission_battle_frame_view_controller.SetNowHP(tmpshipController.NowHP);
                //プレハブにあるエフェクトのインスタンス化
                var tmpObj = GameObject.Instantiate(BaseSingleton<FollowerEffectManager>.Instance.prefabRecovery);
                //プレイヤー艦の位置にオブジェクトを生成しています
                tmpObj.transform.position = tmpshipController.transform.position;
                //SEの再生
                SoundManager.PlaySound("se_1043", false);
            }
        }
    }
}
