// The battle code's damage rules and the follower battle's task queue, on the code's own
// components in the engine stand-in.
using MissionBattle;
using MissionBattle.Follower;
using BossPart;
using UnityEngine;
using Xunit;
using E = Element.ELEMENT;

public class BattleTests
{
    // A red party member with 1000 attack hits a ship of the given element and defence.
    [Theory]
    [InlineData(E.GREEN, E.RED, BaseBattleShipInfo.DEFENSE_TYPE.NORMAL, 0, 244)]  // red beats green: x2
    [InlineData(E.BLUE, E.RED, BaseBattleShipInfo.DEFENSE_TYPE.NORMAL, 0, 64)]    // red against blue: x0.5
    [InlineData(E.RED, E.RED, BaseBattleShipInfo.DEFENSE_TYPE.NORMAL, 0, 124)]    // same element: x1
    [InlineData(E.GREEN, E.BLUE, BaseBattleShipInfo.DEFENSE_TYPE.NORMAL, 0, 4)]   // a blue shot: only the 4% floor
    [InlineData(E.GREEN, E.RED, BaseBattleShipInfo.DEFENSE_TYPE.NORMAL, 40, 204)] // normal defence counts
    [InlineData(E.GREEN, E.RED, BaseBattleShipInfo.DEFENSE_TYPE.RUSH, 40, 244)]   // rush defence does not
    public void FollowerShotDamageFollowsElementsAndDefence(E ship, E shot, BaseBattleShipInfo.DEFENSE_TYPE defenceType, int defence, long expected)
    {
        using var host = new TestHost(withServer: false);
        host.Bare();
        // FeverGauge only registers itself under the start-up's "Initialize" object.
        GameWork work = new GameObject("Initialize").AddComponent<GameWork>();
        var battle = new GameObject("Battle");
        battle.AddComponent<FeverGauge>();
        battle.AddComponent<PartsSkillManager>();
        battle.AddComponent<QuestSkillManager>();
        Engine.Frame();
        work.quest_battle_work.battle_party_data[0] = new BattlePartyData { TotalAttack = 1000, Element = (int)E.RED };
        var enemy = new GameObject("Enemy").AddComponent<FollowerBattleShipInfo>();
        enemy.InitShipStatus(_defense: defence, _defense_type: defenceType, _element: ship);

        Assert.False(FeverGauge.Instance.IsFever());
        Assert.Equal(expected, FollowerDamageCalculator.CalcDamage(shot, enemy));
    }

    [Fact]
    public void ElementCoefficientsAgreeAcrossTheBattleCode()
    {
        E[] attackers = { E.RED, E.GREEN, E.BLUE, E.MAX, E.ALL };
        E[] targets = { E.NOTHING, E.RED, E.GREEN, E.BLUE };
        foreach (E self in attackers)
            foreach (E enemy in targets)
            {
                float coef = Element.GetCoef(self, enemy, 0.5f, 2f, 1f);
                Assert.Equal(FollowerDamageCalculator.GetElementCoef(self, enemy), coef);
                Assert.Equal(BossQuestBattleDamageCalculator.GetElementCoef(self, enemy), coef);
            }
        Assert.Equal(E.BLUE, Element.GetElement(3));
        Assert.Equal(E.NOTHING, Element.GetElement(42));
    }

    [Fact]
    public void FollowerManagerRunsQueuedTasksBeforeItsStep()
    {
        using var host = new TestHost(withServer: false);
        host.Bare();
        var battle = new GameObject("Battle");
        battle.AddComponent<MissionBattleWork>();
        FollowerManager manager = battle.AddComponent<FollowerManager>();
        Engine.Frame();
        manager.step = FollowerManager.STEP.WAIT;
        FollowerEvent.Clear();

        new FollowerPartClear().AddTask();
        Engine.Frame();

        // The task moved the battle to END, and END's handler ran in the same frame.
        Assert.Equal(FollowerManager.STEP.NEXT_PART_SHIP, manager.step);
        Assert.Empty(FollowerEvent.FollowerEventQueue);
    }
}
