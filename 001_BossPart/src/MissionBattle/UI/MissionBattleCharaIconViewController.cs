/*
 * Owns the row of party icons. Init must run first to give each icon its slot index. SetPartyData
 * then binds party_data[i] to charaIconList[i] and records each bound member in charaIconDic.
 * Calls about one member look up its icon in that dictionary, and bulk calls go to every icon in
 * the list, including empty slots.
 */
using System.Collections.Generic;
using UnityEngine;
using BossPart.Player;

namespace MissionBattle.UI
{
    public class MissionBattleCharaIconViewController : MonoBehaviour
    {
        [SerializeField] MissionBattleCharaIconHandler[] charaIconList;
        /// <summary>
        /// Filled only by SetPartyData; an icon for an empty slot has no entry.
        /// </summary>
        public Dictionary<BattlePartyData, MissionBattleCharaIconHandler> charaIconDic = new Dictionary<BattlePartyData, MissionBattleCharaIconHandler>();

        /// <summary>
        /// party_data must not be longer than charaIconList, since the same index is used for both.
        /// Dictionary.Add throws on a duplicate key, so binding the same member twice without
        /// clearing fails.
        /// </summary>
        public void SetPartyData(BattlePartyData[] party_data)
        {
            party_data.Each((bpd, i) =>
            {
                if (bpd != null)
                {
                    MissionBattleCharaIconHandler charaIcon = charaIconList[i];
                    charaIconDic.Add(bpd, charaIcon);
                    charaIcon.SetChara(bpd);
                }
                else
                {
                    MissionBattleCharaIconHandler charaIcon = charaIconList[i];
                    charaIcon.SetCharaEmpty();
                }
            });
        }

        public void Init()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.Init(i);
            });
        }

        public void ResetCooldownGauge()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.ResetCooldownGauge();
            });
        }

        public void SetFullCooldownGauge()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.SetFullCooldownGauge();
            });
        }

        public void SetCompatible(Element.ELEMENT targetElement)
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.SetCompatible(targetElement);
            });
        }

        public void ResetSwipeGuideEffect()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.ResetSwipeGuideEffect();
            });
        }

        public void ResetSkillGauge()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.ResetSkillGauge();
            });
        }

        /// <summary>
        /// Unlike the lookups through GetCharaIconHandler, an unknown member is silently ignored
        /// here.
        /// </summary>
        public void ResetSkillGauge(BattlePartyData bpd)
        {
            MissionBattleCharaIconHandler charaIcon;
            if (charaIconDic.TryGetValue(bpd, out charaIcon))
            {
                charaIcon.ResetSkillGauge();
            }
        }

        public void RegisterRushEvent()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.RegisterRushEvent();
            });
        }

        public void RemoveRushEvent()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.RemoveRushEvent();
            });
        }

        public void RegisterBurstRushEvent()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.RegisterBurstRushEvent();
            });
        }

        public void RemoveBurstRushEvent()
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.RemoveBurstRushEvent();
            });
        }

        public void AddSkillPoint(BattlePartyData bpd, int point)
        {
            MissionBattleCharaIconHandler charaIcon = GetCharaIconHandler(bpd);
            charaIcon.AddSkillPoint(point);
        }

        public void SetSkillEnable(BattlePartyData bpd, bool flg)
        {
            MissionBattleCharaIconHandler charaIcon = GetCharaIconHandler(bpd);
            charaIcon.SetSkillEnable(flg);
        }

        public void SetSkillEnable(bool flg)
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.SetSkillEnable(flg);
            });
        }

        /// <summary>
        /// Every icon gets the bonus, but icons without a bound member ignore it in AddSkillPoint.
        /// </summary>
        public void AddSkillChainBonus(int point)
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.AddSkillPoint(point);
            });
        }

        public void SwitchCooldownGaugeCharaIconActive(bool active)
        {
            charaIconList.Each((charaIcon, i) =>
            {
                charaIcon.SwitchCooldownGaugeCharaIconActive(active);
            });
        }

        public void SetSkillPoint(BattlePartyData bpd, long point)
        {
            MissionBattleCharaIconHandler charaIcon = GetCharaIconHandler(bpd);
            charaIcon.SetSkillPoint(point);
        }

        /// <summary>
        /// An index of -1 means all icons; any other index selects one slot and must be within
        /// charaIconList.
        /// </summary>
        public void SetCharaIconButtonEnable(bool enableStatus, int index = -1)
        {
            if (index == -1)
            {
                charaIconList.Each((charaIcon, i) =>
                {
                    charaIcon.ButtonEnable(enableStatus);
                });
            }
            else
            {
                MissionBattleCharaIconHandler charaIcon = charaIconList[index];
                charaIcon.ButtonEnable(enableStatus);
            }
        }

        public void SetSkillDecreaseTime(BattlePartyData bpd, float time, long basePoint = 0)
        {
            MissionBattleCharaIconHandler charaIcon = GetCharaIconHandler(bpd);
            charaIcon.SetSkillDecreaseTime(time, basePoint);
        }

        public void CancelSkillDecreaseTime(BattlePartyData bpd)
        {
            MissionBattleCharaIconHandler charaIcon = GetCharaIconHandler(bpd);
            charaIcon.CancelSkillDecreaseTime();
        }

        /// <summary>
        /// Logs an error and returns null for an unregistered member; the public callers use the
        /// result directly, so the member must have been bound by SetPartyData.
        /// </summary>
        MissionBattleCharaIconHandler GetCharaIconHandler(BattlePartyData bpd)
        {
            MissionBattleCharaIconHandler charaIcon;
            if (charaIconDic.TryGetValue(bpd, out charaIcon))
            {
                return charaIcon;
            }
            else
            {
                Debug.LogError("BattlePartyData is not match [id:" + bpd.CharaId + "]");
                return null;
            }
        }

        /// <summary>
        /// Checks every icon in the list, empty slots included, and an empty list returns true.
        /// </summary>
        public bool IsSkillGaugeAllMax()
        {
            foreach (MissionBattleCharaIconHandler charaIcon in charaIconList)
            {
                if (!charaIcon.IsSkillGaugeComplete())
                {
                    return false;
                }
            }

            return true;
        }

        void OnDestroy()
        {
            charaIconDic.Clear();
            charaIconDic = null;
            charaIconList = null;
        }
    }
}
