/*
 * Shows active buff icons with remaining turn counts, cycling through them on a timer.
 * SetSkillIcon adds or replaces the entry for a skill category, keeps the list sorted by category,
 * shows the new icon immediately and holds the rotation for a moment while a light effect plays.
 * CountDown decrements one category's turns and drops it at zero, and Update hides the icon when
 * the list empties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SkillIcon : MonoBehaviour
{
    public GameObject buff_obj;
    public UISprite buff_icon_sp;
    public UISprite turn_count_sp;
    public float switch_span;
    public Animator icon_light_anim;

    private bool stop_icon_switch;
    private float current_time;
    private int list_index;
    private List<SkillData> skill_data_list;

    private void Start()
    {
		buff_obj.SetActive(false);
        skill_data_list = new List<SkillData>();
        // A zero span would rotate every frame, so it falls back to 1 second.
        if(switch_span == 0f) {
            switch_span = 1f;
        }

        if(icon_light_anim == null) {
            icon_light_anim = GameObject.Find("IconLightEff").GetComponent<Animator>();
        }
    }

    private void Update()
    {
        if(stop_icon_switch) {
            return;
        }

        if(skill_data_list.Count > 0) {
            if(!buff_obj.activeSelf) {
                buff_obj.SetActive(true);
            }
            current_time += Time.deltaTime;

            // The index advances and wraps after the span elapses, which also recovers when
            // CountDown removes entries: with 2 entries and index 1, one removal makes the next
            // step wrap to 0.
            if(current_time > switch_span) {
                current_time = 0;
                list_index++;
                if(skill_data_list.Count <= list_index) {
                    list_index = 0;
                }

                SkillData data = skill_data_list[list_index];
                SwitchSprite(data.skill_icon_name, data.turn_count);
            }
        } else if(buff_obj.activeSelf) {
            buff_obj.SetActive(false);
        }
    }

    public void SetSkillIcon(BattlePartyData.QuestSkillData qsd)
    {
        if(string.IsNullOrEmpty(qsd.skill_icon) || qsd.skill_icon.Equals("NULL")) {
            return;
        }

        var data = from sd in skill_data_list
            where sd.category_id == qsd.skill_category_id
                select sd;

        // One entry per category: an existing one is updated in place, which changes the list
        // element since SkillData is a class.
        if(data.Count() > 0) {// 重複スキルタイプが存在したら
            SkillData first = data.First();
            first.skill_icon_name = qsd.skill_icon;
            first.turn_count = qsd.value_1;
        } else {
            skill_data_list.Add(new SkillData(qsd));
        }
        skill_data_list = skill_data_list.OrderBy(sd => (int)sd.category_id).ToList();

        SwitchSprite(qsd.skill_icon, qsd.value_1);// 最新アイコンを即表示する処理

        // Rotation is frozen for 3 seconds so the new icon stays visible.
        stop_icon_switch = true;
        this.WaitThenCallbackRoutine(3f, () => stop_icon_switch = false);

        // The icon is hidden right after SwitchSprite showed it, then shown again after 1.15
        // seconds together with the light animation.
        buff_obj.SetActive(false);
        this.WaitThenCallbackRoutine(1.15f, () => {
            buff_obj.SetActive(true);
            icon_light_anim.SetTrigger("IconStart");
        });
    }

    void SwitchSprite(string sprite_name, int turn_count)
    {
        buff_obj.SetActive(true);
        buff_icon_sp.spriteName = sprite_name;
        // The turn sprite name embeds the count, so 3 gives no_3_s_si.
        turn_count_sp.spriteName = "no_" + turn_count + "_s_si";
    }

    public void CountDown(BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID category_id) {
        var data = from sd in skill_data_list
            where sd.category_id == category_id
                select sd;

        if(data.Count() == 0) {
            return;
        }

        SkillData first = data.First();
        first.turn_count -= 1;
        // At zero the entry is removed and the displayed sprite is left as is until the next
        // rotation.
        if(first.turn_count > 0) {
            turn_count_sp.spriteName = "no_" + first.turn_count + "_s_si";
        } else {
            skill_data_list.Remove(first);
        }
    }

    class SkillData
    {
        public BattlePartyData.QuestSkillData.SKILL_CATEGORY_ID category_id;
        public string skill_icon_name;
        public int turn_count;

        public SkillData(BattlePartyData.QuestSkillData qsd)
        {
            category_id = qsd.skill_category_id;
            skill_icon_name = qsd.skill_icon;
            turn_count = qsd.value_1;
        }
    }
}
