/*
 * Shows active skill buffs in one icon slot with a two-digit countdown, keeping at most one entry
 * per skill category. SetSkillIcon adds or refreshes an entry and shows its icon at once, then
 * hides the slot for 0.5 seconds. After the delay it reveals the slot, plays the icon light
 * trigger, sorts entries by category and asks the frame view controller to start a decrease timer.
 * Update subtracts deltaTime from every entry and rotates the shown entry every switch_span
 * seconds. It drops expired entries when the rotation reaches them and hides the slot once the
 * list is empty. CountDown and ResetSkillTimer let outside code refresh or clear the timers.
 */
using MissionBattle;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace MissionBattle.UI
{
	public class BossSkillBuffHandler : MonoBehaviour
	{
		/// <summary>
		/// time_count is in seconds, taken as value_1 / 100, e.g. value_1 1500 gives 15 seconds.
		/// </summary>
		private class SkillData
		{
			public BattlePartyData bpd;
			public BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID category_id;
			public string skill_icon_name;
			public int element;
			public float time_count;

			public SkillData(BattlePartyData bpd)
			{
				this.bpd = bpd;
                BattlePartyData.QuestSkillData qsd = bpd.quest_skill_data;
				this.category_id     = qsd.skill_category_id;
                this.skill_icon_name = qsd.skill_icon;
                this.time_count      = qsd.value_1*0.01f;
				this.element         = qsd.element;
			}
		}

		public GameObject buff_obj;
		public GameObject buff_count_obj;
		public UISprite   buff_icon_sp;
		public UISprite   spriteIconSkillType;
		private int maxCountTime { get; set; }
		private int nowCountTime { get; set; }
		private string skillName { get; set; }
		public UILabel             labelCountTimeLimit;
		public UISprite            spriteCountTimeLimit_01;
		public UISprite            spriteCountTimeLimit_10;
		public  float              switch_span;
		public Animator            icon_light_anim;
		public bool                stop_icon_switch;
		public bool				   stop_skill_time;

		/// <summary>
		/// Created in Start, so Update and SetSkillIcon depend on Start having run first.
		/// </summary>
		private List<SkillData> skill_data_list;
		private float      current_time;
		private int        list_index;
		private string     prefixSpriteName = "num_chain_";

		/// <summary>
		/// Runs from Awake: shows "00" and falls back to the "Buff_TimeLimit" and "Icon_Skill"
		/// children when references are unset, so buff_obj must be assigned in the inspector.
		/// </summary>
		private void Init()
		{
			spriteIconSkillType.spriteName = "skill_icon_buff_bg_none";
			nowCountTime = 0;
			this.CreateDigit(nowCountTime);
			if (buff_count_obj == null)
			{
				buff_count_obj = transform.FindChild("Buff_TimeLimit").gameObject;
			}
			if (buff_icon_sp == null)
			{
				buff_icon_sp = buff_obj.transform.FindChild("Icon_Skill").GetComponent<UISprite>();
			}
		}

		void Awake()
		{
			this.Init();
		}

		// Use this for initialization
		void Start ()
		{
            this.buff_obj.SetActive (false);
            this.buff_count_obj.SetActive (false);
		    this.skill_data_list = new List<SkillData> ();
		    // A zero span from the inspector is treated as one second.
		    if (this.switch_span == 0f)
		    {
		        this.switch_span = 1f;
		    }

            if (this.icon_light_anim == null)
            {
                this.icon_light_anim = GameObject.Find("IconLightEff").GetComponent<Animator>();
            }
		}
		
		// Update is called once per frame
		void Update ()
		{
            // Either flag freezes the timers as well as the rotation; SetSkillIcon raises
            // stop_icon_switch for its 0.5 second reveal delay.
            if (this.stop_icon_switch || stop_skill_time)
            {
                return;
            }

		    if (this.skill_data_list.Count > 0)
		    {
                foreach (SkillData data in this.skill_data_list)
                {
                    data.time_count -= Time.deltaTime;
                }

		        this.current_time += Time.deltaTime;
                // The shown entry advances every switch_span seconds and wraps to 0. An expired
                // entry is only removed when the rotation lands on it, and list_index is kept as
                // is.
                if (this.current_time>this.switch_span)
                {
                    this.current_time = 0f;
                    ++this.list_index;
                    if (this.skill_data_list.Count <= this.list_index)
                    {
                        this.list_index = 0;
                    }
                    SkillData switch_data = this.skill_data_list[this.list_index];
                    if (switch_data.time_count > 0)
                    {
                        // Adds one second before the digits truncate it, e.g. 3.4 seconds left
                        // shows as 4.
                        this.SwitchSprite(switch_data.skill_icon_name, switch_data.element, switch_data.time_count+1f);
                    }
                    else
                    {
                        this.skill_data_list.Remove(switch_data);
                        // With one entry left the span becomes 0, so a switch is considered on
                        // every frame that has time to add.
                        this.switch_span = this.skill_data_list.Count > 1 ? 1 : 0;
                    }
                }
		    }
            else if (this.buff_obj.activeSelf)
            {
                this.buff_obj.SetActive(false);
                this.buff_count_obj.SetActive(false);
            }
		}

		public void SetSkillIcon(BattlePartyData bpd)
		{
			BattlePartyData.QuestSkillData qsd = bpd.quest_skill_data;
            float skillTime = qsd.value_1*0.01f;
            // スキルアイコンが無いので、表示しない
            // NullはサーバーからNullStringが来た場合
            if (string.IsNullOrEmpty(qsd.skill_icon) || qsd.skill_icon.Equals("NULL")) {
                return;
            }

            // A buff in an existing category refreshes that entry instead of adding one. If it
            // comes from a different party member, the old member's decrease timer is cancelled
            // and the entry changes owner.
            IEnumerable<SkillData> dataList = this.skill_data_list.Where(data => data.category_id == qsd.skill_category_id);
            if (dataList.Count()>0)
            {
                SkillData data = dataList.First();
                data.skill_icon_name = qsd.skill_icon;
                data.time_count = skillTime;
                data.element = qsd.element;
                // もし違う攻撃があったら最後の攻撃を効果があるようにレモーしてセットする
                if (data.bpd != bpd)
                {
					Debug.Log("reset!");
                    BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.CancelSkillDecreaseTime(data.bpd);
                    data.bpd = bpd;
                }
            }
            else
            {
                this.skill_data_list.Add(new SkillData(bpd));
                this.switch_span = this.skill_data_list.Count > 1 ? 1 : 0;
            }

		    // Shows the new icon straight away with the raw time, without the extra second Update
		    // adds.
		    this.SwitchSprite(qsd.skill_icon, qsd.element, skillTime);

			stop_icon_switch = true;
			buff_obj.SetActive (false);
			buff_count_obj.SetActive (false);
			CoroutineExtensions.WaitThenCallbackRoutine(this, 0.5f, () => {
				buff_obj.SetActive (true);
				buff_count_obj.SetActive (true);
				stop_icon_switch = false;

				// Only proceeds if the list still holds an entry for this character after the
				// delay (ResetSkillTimer may have cleared it); the decrease time is padded by 5%,
				// e.g. 10 seconds becomes 10.5.
				IEnumerable<SkillData> chara_skills = this.skill_data_list.Where(data => data.bpd.CharaId == bpd.CharaId);
				if (chara_skills.Count() > 0)
				{
					icon_light_anim.SetTrigger("IconStart");
					this.skill_data_list = this.skill_data_list.OrderBy(data => data.category_id).ToList<SkillData>();
                    BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.SetSkillDecreaseTime(bpd, skillTime*1.05f, 0);
				}
			});
		}

		private void SwitchSprite(string spriteName, int typeElement, float time_count)
        {
			buff_obj.SetActive (true);
			buff_count_obj.SetActive (true);

            buff_icon_sp.spriteName = spriteName;
            this.CreateDigit(nowCountTime);
            this.CreateDigit((int)time_count);

            // The element number is cast to the enum; any value other than red, blue or green gets
            // the neutral background.
            switch ((Element.ELEMENT)typeElement)
            {
                case Element.ELEMENT.RED:
                    spriteIconSkillType.spriteName = "skill_icon_buff_bg_red";
                    break;
                case Element.ELEMENT.BLUE:
                    spriteIconSkillType.spriteName = "skill_icon_buff_bg_blue";
                    break;
                case Element.ELEMENT.GREEN:
                    spriteIconSkillType.spriteName = "skill_icon_buff_bg_green";
                    break;
                default:
                    spriteIconSkillType.spriteName = "skill_icon_buff_bg_none";
                    break;
            }
        }

        /// <summary>
        /// One digit gets a leading zero, e.g. 7 shows as num_chain_0 and num_chain_7, and 42 shows
        /// as 4 and 2. Three or more characters, e.g. 120, leave both sprites unchanged.
        /// </summary>
        public void CreateDigit(int num)
        {
            var len = num.ToString().Length;

            switch (len) 
            {
            case 1:
				spriteCountTimeLimit_10.spriteName = prefixSpriteName + 0;
                spriteCountTimeLimit_01.spriteName = prefixSpriteName + num % 10;
                break;
            case 2:
                spriteCountTimeLimit_01.spriteName = prefixSpriteName + num % 10;
                spriteCountTimeLimit_10.spriteName = prefixSpriteName + (num / 10) % 10;
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Refreshes the digits from the first entry of the category, or removes that entry once
        /// expired; an unknown category does nothing, and hiding the slot is left to Update.
        /// </summary>
        public void CountDown(BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID category_id)
        {
            IEnumerable<SkillData> dataList = this.skill_data_list.Where(data => data.category_id == category_id);
            if (dataList.Count() == 0)
            {
                return;
            }

            SkillData data = dataList.First();
            if (data.time_count > 0)
            {
                this.CreateDigit((int)data.time_count);
            }
            else
            {
                this.skill_data_list.Remove(data);
            }
        }

        /// <summary>
        /// Cancels the decrease timer of every entry's party member before clearing the list, then
        /// hides the slot if it is showing.
        /// </summary>
        public void ResetSkillTimer()
        {
            MissionBattleFrameViewController mbfvc = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller;
            foreach (SkillData data in this.skill_data_list)
            {
                data.time_count = 0f;
                mbfvc.CancelSkillDecreaseTime(data.bpd);
            }
            this.skill_data_list.Clear();
            if (buff_obj.activeSelf)
            {
                buff_obj.SetActive(false);
                buff_count_obj.SetActive(false);
            }
        }
	}
}
