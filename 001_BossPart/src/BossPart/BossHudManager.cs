/*
 * Links the boss battle's HUD to its skill system. It hands skill points to the frame view
 * controller for one slot, for slots matching an element, or for every slot with a skill. It also
 * gates skill presses on the battle step, on skill usability and on whether a skill window is
 * open. An accepted press stops world time, turns off touch input and hides the target marks
 * before the skill starts through the battle manager. Awake registers the singleton only when a
 * GameObject named "Initialize" exists. Start caches managers and per-slot element values, so the
 * element-based AddSkillPoint depends on Start having run.
 */
using UnityEngine;
using MissionBattle;
using MissionBattle.UI;

namespace BossPart
{
	public class BossHudManager : BossUIManager
	{
		MissionBattleFrameViewController frameViewController;
		public static readonly string panel_path = UIManager.UIFRAME_PATH + "MainPanel";
		public enum IconStatus
		{
			OPEN,
			CLOSE,
		};

		/// <summary>
		/// Set in Awake and cleared in OnDestroy; it stays null when Awake returns early.
		/// </summary>
		private static BossHudManager instance;
		public static BossHudManager Instance
		{
			get
			{
				return instance;
			}
		}
		public static BossHudManager Get() { return Instance; }

		// 排他ゲージ触ったかどうか
		public enum EXCLUSIVE_TYPE
		{
			NONE,
			CHECK,
			WAIT,
		}
		private bool isOpenSkillWindow = false;
		/// <summary>
		/// One entry per party slot: the slot's Element value, or 0 when the slot is empty or has
		/// no skill.
		/// </summary>
		private int[] skill_color;

		// メッセージウインドウ
		private MessageWindow mw;

		public GameObject panel;
		public GameObject panel_window_00;
		public GameObject panel_window_01;
		public GameObject anchor_top;
		public GameObject anchor_top_left;
		public GameObject anchor_bottom_left;
		public UIButton btn_pause;		// ポーズ
		private GameObject m_pDebugMenuObj;
		/// <summary>
		/// Counts skills started through StartSkill.
		/// </summary>
		public int skill_use_num { get; private set; }
		/// <summary>
		/// When false, the slot and element overloads of AddSkillPoint do nothing; the overload
		/// that takes only a point amount does not check it.
		/// </summary>
		public bool IsAddSkillPoint { get; set; }
		public EXCLUSIVE_TYPE ExclusiveSkill { get; set; }

		public bool IsPauseEnable
		{
			get
			{
				return btn_pause.enabled;
			}
		}
		private MissionBattleWork m_pBattleWork;
		private BossQuestBattleManager m_pBattleMng;
		private SoundManager m_pSoundMng;
		private BattlePartyData skillBpd;

		protected override void Awake()
		{
			var init = GameObject.Find("Initialize");
			// Without an "Initialize" object, base.Awake is skipped and Instance stays null.
			if (init == null)
			{
				return;
			}

			base.Awake();

			instance = this;

			// The debug menu button is hidden outside debug builds.
			if (!Debug.isDebugBuild)
			{
				m_pDebugMenuObj = GameObject.Find(panel_path + "/AnchorTopRight/ButtonDebugMenu");
				if (m_pDebugMenuObj != null)
				{
					m_pDebugMenuObj.SetActive(false);
				}
			}
			ExclusiveSkill = EXCLUSIVE_TYPE.NONE;
		}

		void Start()
		{
			frameViewController = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller;
			m_pBattleWork = BaseSingleton<MissionBattleWork>.Instance;
			m_pBattleMng = BossQuestBattleManager.Instance;
			if (btn_pause == null)
			{
				btn_pause = GameObject.Find(UIManager.UIFRAME_PATH + "CharaIconPanel/AnchorBottom/ButtonPause").GetComponent<UIButton>();
			}
			IsAddSkillPoint = true;

			// Sized for five party slots.
			skill_color = new int[5];
			var bpds = m_pBattleWork.Model.battle_party_data;
			var count = bpds.Length;
			for (int i = 0; i < count; ++i)
			{
				var bpd = bpds[i];
				// Empty or skill-less slots get 0 so that no element value 1 to 3 can match them.
				if (bpd == null || bpd.SkillId == 0)
				{
					skill_color[i] = 0;
					continue;
				}
				skill_color[i] = bpd.Element;
			}
		}

		public void AddSkillPoint(int slot, int point)
		{
			if (!IsAddSkillPoint)
			{
				return;
			}

			// slot indexes battle_party_data directly, with no null or skill check.
			var bpd = m_pBattleWork.Model.battle_party_data[slot];
			frameViewController.AddSkillPoint(bpd, point);
		}

		public void AddSkillPoint(Element.ELEMENT tc, int point)
		{
			if (!IsAddSkillPoint)
			{
				return;
			}

			// The element maps RED→1, GREEN→2 and BLUE→3, and any other element maps to 0. Points
			// go to each slot whose stored Element equals that number; for example, GREEN reaches
			// only slots whose Element is 2.
			int n = skill_color.Length;
			for (int i = 0; i < n; ++i)
			{
				var bpd = m_pBattleWork.Model.battle_party_data[i];
				if (bpd == null || bpd.SkillId == 0)
				{
					continue;
				}
				int t = 0;
				switch (tc)
				{
				case Element.ELEMENT.RED:
					t = 1;
					break;
				case Element.ELEMENT.GREEN:
					t = 2;
					break;
				case Element.ELEMENT.BLUE:
					t = 3;
					break;
				}
				if (skill_color[i] == t)
				{
					frameViewController.AddSkillPoint(bpd, point);
				}
			}
		}

		public void AddSkillPoint(int point)
		{
			int n = m_pBattleWork.Model.battle_party_data.Length;
			for (int i = 0; i < n; ++i)
			{
				var bpd = m_pBattleWork.Model.battle_party_data[i];
				if (bpd == null || bpd.SkillId == 0)
				{
					continue;
				}
				frameViewController.AddSkillPoint(bpd, point);
				// A negative amount also resets each slot's skill gauge UI.
				if (point < 0)
				{
					// 発動してたら消す
					MissionBattleCharaIconHandler ciHandle;
					frameViewController.mb_ci_vc.charaIconDic.TryGetValue(bpd, out ciHandle);
					ciHandle.ResetSkillUIGauge();
				}
			}
		}

		/// <summary>
		/// スキル説明だけのもの
		/// </summary>
		public void OnPressDesc(BattlePartyData bpd)
		{
			// This only shows the skill description. Unlike OnPressSkill it does not check the
			// battle step, and it starts no skill, but it still stops time and turns off touch
			// input.
			if (!m_pBattleMng.IsSkillUsable())
			{
				return;
			}

			if (mw != null)
			{
				return;
			}
			SoundManager.PlaySound("se_skill_window", true);

			skillBpd = bpd;
			// 表示
			BattlePartyData.QuestSkillData qsd = bpd.quest_skill_data;

			mw = BossSkillConfirmWindow.CreateDescWindow(gameObject,
				qsd.skill_name,
				qsd.description);
			
			WorldTimeManager.Instance.SetStopTime();
			
			BossTouchManager.Instance.IsTouchEnable = false;
			BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive(false);
		}

		// スキル発動許可
		public bool IsWaitStep()
		{
			// Waiting steps block skills only in the NORMAL tutorial type. In other tutorial types
			// this always returns false.
			if (BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL)
			{
				if (BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.PLAYER_DEAD ||
					BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.INIT ||
					BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.WAIT ||
					BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.WAIT_CONTINUE)
				{
					return true;
				}
			}
			return false;
		}

		// スキルのボタン押したらリセットする
		public bool CheckSkillReset(BattlePartyData bpd)
		{
			// スキル停止中は何があろうと出来ない
			if (IsWaitStep())
			{
				return false;
			}

			// スーキル中は出来ない
			if (m_pBattleMng != null &&
				!m_pBattleMng.IsSkillUsable())
			{
				return false;
			}

			// スキル確認確認画面表示中は出来ない
			if (mw != null)
			{
				return false;
			}
			// Allowed only when not in a waiting step, skills are usable (or no battle manager is
			// set) and no skill window is open.
			return true;
		}

		/// <summary>
		/// 使うか聞く
		/// </summary>
		public void OnPressSkill(BattlePartyData bpd)
		{
			// The same step test as IsWaitStep, written out inline.
			if (BaseSingleton<MissionBattleWork>.Instance.tutorial_type == MissionBattleWork.TUTORIAL_TYPE.NORMAL)
			{
				if (BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.PLAYER_DEAD ||
					BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.INIT ||
					BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.WAIT ||
					BaseSingleton<BossBattleStepManager>.Instance.step == BossBattleStepManager.STEP.WAIT_CONTINUE)
				{
					return;
				}
			}

			if (!m_pBattleMng.IsSkillUsable())
			{
				return;
			}

			if (mw != null)
			{
				return;
			}
			SoundManager.PlaySound("se_skill_window", true);

			// The auto-play manager is told about the skill before any window opens.
			MissionAutoManager.OnUseSkill(bpd);

			skillBpd = bpd;
			// isOpenSkillWindow starts false and nothing here sets it, so by default no confirm
			// window is made and mw stays null.
			if (isOpenSkillWindow)
			{
				// 表示
				BattlePartyData.QuestSkillData qsd = bpd.quest_skill_data;
				mw = BossSkillConfirmWindow.CreateWindow(gameObject,
					qsd.skill_name,
					qsd.description);
			}
			WorldTimeManager.Instance.SetStopTime();
			BossTouchManager.Instance.IsTouchEnable = false;
			BaseSingleton<BossTargetMarkManager>.Instance.target_mark_panel.SetActive(false);

			// The skill starts right away whether or not a window was created.
			StartSkill();
		}
		/// <summary>
		/// 直接スキル発動
		/// </summary>
		public void StartSkill()
		{
			// Uses the party data stored by the last OnPressSkill or OnPressDesc; before either
			// runs, it is null.
			m_pBattleMng.StartSkill(skillBpd);
			skill_use_num++;
		}

		/// <summary>
		/// Also used by other checks here: while true, presses and CheckSkillReset are refused.
		/// </summary>
		public bool IsOpenSkillConfirmWindow()
		{
			return mw != null;
		}

		void OnDestroy()
		{
			instance = null;
		}
	}
}
