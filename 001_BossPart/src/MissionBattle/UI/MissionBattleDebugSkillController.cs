/*
 * A debug panel for swapping party members' skills during a mission battle and for overriding the
 * boss's HP. Start first fills skillDic from the skillText data through LoadSkill. It then builds
 * one clickable row for each skill name and one for each distinct effect id, and finally selects
 * the first member. SelectMember records currentIndex, which OnSkillChild and OnEffectIdChild use
 * to choose the entry of MissionBattleWork's battle_party_data that receives the picked skill.
 * OnBossHp and OnSubmit write HP directly onto every ship in BossEnemyShipManager2's list.
 */
namespace MissionBattle.UI {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// バトル画面デバッグ用
    /// スキル作成
    /// </summary>
    public class MissionBattleDebugSkillController : MonoBehaviour {

        public UILabel name;
        public UILabel description;
        public UILabel element;
        public UILabel target_type;
        public UILabel target_num;
        public UILabel target_type_2;
        public UILabel target_num_2;
        public UILabel condition_id;
        public UILabel condition_value;
        public UILabel effect_id;
        public UILabel value_1;
        public UILabel value_2;
        public UILabel value_3;
        public UILabel value_4;
        /// <summary>スキルのデータ(csv)</summary>
        public TextAsset skillText;
        /// <summary>パーティ画面UI</summary>
        public GameObject[] memberList;
        /// <summary>
        /// The parent objects carry the UIScrollView and UIGrid that are reset after rows are added
        /// or moved, and the panel objects are the windows that OnSelect and OnEffectId show and
        /// hide.
        /// </summary>
        public GameObject selectParentObj;
        public GameObject selectPanelObj;
        public GameObject effectParentObj;
        public GameObject effectPanelObj;
        /// <summary>ボスのHPを変更するインプット</summary>
        public UIInput bossHpInput;
        /// <summary>ボスのHP</summary>
        public UILabel bossHp;

        /// <summary>DBで取得したスキルデータ</summary>
        private Dictionary<string, BattlePartyData.QuestSkillData> skillDic;
        /// <summary>パーティ画面UIのスクロールチャイルド</summary>
        private List<GameObject> skillList = new List<GameObject>();
        /// <summary>
        /// The party slot being edited. It indexes both memberList and battle_party_data, so the
        /// two must line up.
        /// </summary>
        private int currentIndex;
        
        /// <summary>
        /// LoadSkill has to run first because both row lists are built from skillDic.
        /// </summary>
        private void Start() {
            LoadSkill();
            Vector3 pos = Vector3.zero;
            UnityEngine.Object prefabSelectChild = Resources.Load("Prefabs/MissionBattle/SelectChild");
            List<string> effectIdList = new List<string>();
            foreach (var pair in skillDic) {
                GameObject obj = Instantiate(prefabSelectChild) as GameObject;
                obj.transform.parent = selectParentObj.transform;
                obj.transform.localPosition = Vector3.zero + pos;
                obj.transform.localEulerAngles = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<UILabel>().text = pair.Key;
                obj.GetComponent<UILabel>().depth = 1;
                pos.y -= 1.0f;
                List<EventDelegate> list = new List<EventDelegate>();
                EventDelegate eventDelegate = new EventDelegate();
                eventDelegate.target = this;
                // The click is bound by method name as a string, so renaming OnSkillChild breaks
                // every skill row without a compile error.
                eventDelegate.methodName = "OnSkillChild";
                list.Add(eventDelegate);
                obj.GetComponent<UIButton>().onClick = list;
                // Rows are kept so that OnEffectIdChild can later find them by label text and hide
                // or show them.
                skillList.Add(obj);
                // Each effect id is collected once, in the order it is first met while enumerating
                // skillDic.
                if (!effectIdList.Contains(pair.Value.effect_id)) {
                    effectIdList.Add(pair.Value.effect_id);
                }
            }
            selectParentObj.GetComponent<UIScrollView>().ResetPosition();
            selectParentObj.GetComponent<UIGrid>().Reposition();

            pos = Vector3.zero;
            UnityEngine.Object prefabEffectIdChild = Resources.Load("Prefabs/MissionBattle/EffectIdChild");
            foreach (var effectId in effectIdList) {
                GameObject obj = Instantiate(prefabEffectIdChild) as GameObject;
                obj.transform.parent = effectParentObj.transform;
                obj.transform.localPosition = Vector3.zero + pos;
                obj.transform.localEulerAngles = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.GetComponent<UILabel>().text = effectId;
                obj.GetComponent<UILabel>().depth = 1;
                pos.y -= 1.0f;
                List<EventDelegate> list = new List<EventDelegate>();
                EventDelegate eventDelegate = new EventDelegate();
                eventDelegate.target = this;
                eventDelegate.methodName = "OnEffectIdChild";
                list.Add(eventDelegate);
                obj.GetComponent<UIButton>().onClick = list;
            }
            effectParentObj.GetComponent<UIScrollView>().ResetPosition();
            effectParentObj.GetComponent<UIGrid>().Reposition();
            // Requires battle_party_data[0] to exist, because SelectMember reads its skill
            // immediately.
            SelectMember(0);
        }

        public void LoadSkill() {
            skillDic = new Dictionary<string, BattlePartyData.QuestSkillData>();
            // The data must hold a "skills" list whose items are dictionaries. Each one is turned
            // into a QuestSkillData through Set.
            Dictionary<string, object> dic = DataSerializer.Deserialize(skillText.text);
            List<object> skills = dic.GetObject<List<object>>("skills");
            foreach (object skillObj in skills) {
                Dictionary<string, object> skilDic = (Dictionary<string, object>)(skillObj);
                BattlePartyData.QuestSkillData skillData = new BattlePartyData.QuestSkillData();
                var result = skillData.Set(skilDic);
                // Skills are keyed by skill_name, and Dictionary.Add throws if two entries share a
                // name.
                skillDic.Add(skillData.skill_name, skillData);
            }

            Debug.Log("key -----------------------------");
            foreach (var key in skillDic.Keys) {
                Debug.Log("key:" + key);
            }
            Debug.Log("end -----------------------------");
        }

        private void SelectMember(int index) {
            currentIndex = index;
            BattlePartyData battlePartyData = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[currentIndex];
            name.text = battlePartyData.quest_skill_data.skill_name;
            description.text = battlePartyData.quest_skill_data.description;
            effect_id.text = battlePartyData.quest_skill_data.effect_id;

            for (int i = 0; i < memberList.Length; i++) {
                // Resets every member's "index" label to white, then marks only the selected one
                // red. Each memberList entry needs a child named "index".
                memberList[i].transform.FindChild("index").GetComponent<UILabel>().color = Color.white;
            }
            memberList[currentIndex].transform.FindChild("index").GetComponent<UILabel>().color = Color.red;
        }

        /// <summary>
        /// オーダー編成でパーティリストをクリック
        /// </summary>
        public void OnSelectMember() {
            // The button's parent is named with a 1-based number, so a parent named "3" selects
            // index 2. A non-numeric name makes int.Parse throw.
            SelectMember(int.Parse(UIButton.current.transform.parent.name) - 1);
        }

        /// <summary>
        /// スキル編集をクリック
        /// </summary>
        public void OnSelect() {
            selectPanelObj.SetActive(!selectPanelObj.activeSelf);
            // Scroll and grid are reset only when the panel has just been shown.
            if (selectPanelObj.activeSelf) {
                selectParentObj.GetComponent<UIScrollView>().ResetPosition();
                selectParentObj.GetComponent<UIGrid>().Reposition();
            }
        }

        /// <summary>
        /// スキル編集をクリック
        /// スキルリスト
        /// </summary>
        public void OnSkillChild() {
            // The row's label text is the dictionary key, so it always finds the skill the row was
            // built from.
            string skillName = UIButton.current.GetComponent<UILabel>().text;
            BattlePartyData battlePartyData = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[currentIndex];
            name.text = skillName;
            description.text = skillDic[skillName].description;
            battlePartyData.quest_skill_data = skillDic[skillName];
        }

        /// <summary>
        /// スキルエフェクトを編集をクリック
        /// スキルエフェクトリスト
        /// </summary>
        public void OnEffectId() {
            effectPanelObj.SetActive(!effectPanelObj.activeSelf);
            if (effectPanelObj.activeSelf) {
                effectParentObj.GetComponent<UIScrollView>().ResetPosition();
                effectParentObj.GetComponent<UIGrid>().Reposition();
            }
        }

        /// <summary>
        /// スキルエフェクトを編集をクリック
        /// スキルエフェクトリスト
        /// </summary>
        public void OnEffectIdChild() {
            // Hides every skill row first, so only those with the clicked effect id come back.
            foreach(var obj in skillList) {
                obj.SetActive(false);
            }

            string effectId = UIButton.current.GetComponent<UILabel>().text;
            var effectIdList = skillDic.Where(pair => string.Equals(pair.Value.effect_id, effectId)).ToList();
            // The first matching skill becomes the one shown and assigned. Because the effect ids
            // came from skillDic, at least one match always exists.
            var effectIdVal = skillDic.First(pair => string.Equals(pair.Value.effect_id, effectId));
            Vector3 pos = Vector3.zero;
            foreach (var pair in effectIdList) {
                GameObject obj = skillList.First(skillObj => string.Equals(skillObj.GetComponent<UILabel>().text, pair.Value.skill_name));
                obj.SetActive(true);
                obj.transform.parent = selectParentObj.transform;
                obj.transform.localPosition = Vector3.zero + pos;
                // Matches are stacked 75 units apart. For example, two skills A and B that share
                // an effect sit at y 0 and y -75, and A is assigned.
                pos.y -= 75;
                obj.transform.GetComponent<UILabel>().depth = 1;
            }
            effectParentObj.GetComponent<UIScrollView>().ResetPosition();
            effectParentObj.GetComponent<UIGrid>().Reposition();

            name.text = effectIdVal.Key;
            description.text = effectIdVal.Value.description;
            effect_id.text = effectIdVal.Value.effect_id;

            BattlePartyData battlePartyData = BaseSingleton<MissionBattleWork>.Instance.Model.battle_party_data[currentIndex];
            battlePartyData.quest_skill_data = skillDic[effectIdVal.Key];
        }

        public void OnBossHp() {
            foreach (var enemyShip in BaseSingleton<BossPart.BossEnemyShipManager2>.Get().EnemyShipList) {
                var control = enemyShip.ship.GetComponent<BossPart.BossEnemyShipControl>();
                // MaxHP is raised along with NowHP so that the boss stands at the largest int HP,
                // and the label mirrors that value.
                control.MaxHP = int.MaxValue;
                control.NowHP = int.MaxValue;
            }
            bossHp.text = int.MaxValue.ToString();
        }

        public void OnSubmit() {
            string newHp = UIInput.current.value;
            // An empty input is logged and ignored.
            if (newHp == string.Empty) {
                Debug.Log("text is null.");
                return;
            }
            // Acts only when the boss HP field is the selected input, so submits from other inputs
            // do nothing.
            if (bossHpInput.selected == true) {
                // Parsed as a long so that values above int range can be clamped instead of
                // overflowing. "5000000000" becomes 2147483647, "-3" becomes 0, and non-numeric
                // text makes long.Parse throw.
                long hp = long.Parse(newHp);
                if(hp > int.MaxValue) {
                    hp = int.MaxValue;
                } else if(hp < 0) {
                    hp = 0;
                }
                bossHp.text = hp.ToString();
                foreach(var enemyShip in BaseSingleton<BossPart.BossEnemyShipManager2>.Get().EnemyShipList) {
                    var control = enemyShip.ship.GetComponent<BossPart.BossEnemyShipControl>();
                    // MaxHP is set before RecoveryHp, so each ship receives the same value as its
                    // new maximum and as the amount recovered.
                    control.MaxHP = hp;
                    control.RecoveryHp(hp);
                }
            }
        }

        public void OnSkill() {
            Debug.Log("OnSkill..");
        }
    }
}
