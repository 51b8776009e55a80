/*
 * Sets up and coordinates a mission battle scene and plays party voice lines. Awake prepares
 * materials, screen size and a 60 fps target, and turns off the SoundManager's AudioListener.
 * Start finds the stage and instantiates a window prefab under it. It then initialises the frame
 * UI and runs Init once MissionBattleWork's model is loaded, falling back to dummy data if it is
 * not. Init sets HP, hands party data to the UI, records high-rarity characters, then picks the
 * follower or boss part through PartChanger. OnDestroy turns the listener back on and clears
 * references and FollowerEvent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MissionBattle.UI;
using MissionBattle.Follower;
using BossPart;

namespace MissionBattle {
	
	public class MissionBattleManager : BaseSingleton<MissionBattleManager> {
		
		public MissionBattleFrameViewController mission_battle_frame_view_controller;
		public MissionBattle3DFrameViewController mission_battle_3d_frame_view_controller;

		public PartChanger part_changer;
		public SkyManager sky_manager;
		public AnimationManager anim_manager;
		public BossEffectManager effect_manager;
		public BossAttackObjectManager attack_object_manager;
		public SpriteAnimationManager sprite_animation_manager;
		public FollowerManager follower_manager;
		public BossQuestBattleManager boss_quest_battle_manager;
		
		public GameObject stage;
		public Vector3 stage_velocity;

		private BoxCollider cameraCollider;

		public GameObject loadingObj;

		public TextAsset quest_battle_json;

		/// <summary>
		/// Static, so it outlives the scene; Awake resets it to false each time a manager wakes.
		/// </summary>
		public static bool IsTutorial = false; // チュートリアルかどうか

		public bool IsFollwer {
			get{ return part_changer.IsFollwer; }
		}

		public bool IsBoss {
			get{ return part_changer.IsBoss; }
		}
		int chainNum;
		int maxChainNum;
		public int MaxChainNum {
			get {return maxChainNum;}
		}
		
		/// <summary>
		/// The setter raises maxChainNum whenever a larger value arrives, so setting 5 and then 0
		/// leaves MaxChainNum at 5; neither value is reset in this class.
		/// </summary>
		public int ChainNum {
			get {return chainNum;}
			set {
				chainNum = value;
				if(maxChainNum<chainNum) {
					maxChainNum = chainNum;
				}
			}
		}

		bool isPause;
		public bool IsPause {
			get {return isPause;}
			set {isPause = value;}
		}
		
		protected override void Awake() {
			base.Awake();

			AtlasUtil.CheckAndSetAllMaterialTexture();
			NguiSetting.ResizeScreen();
			Application.targetFrameRate = 60;

			IsTutorial = false;	//基本チュートリアルではないものとする

			Initialize.Check();

			//サウンドマネージャーのAudioListenerの有効のオンオフを行う
			GameObject soundManagerObj = GameObject.Find("SoundManager");
			if (soundManagerObj != null) {
				soundManagerObj.GetComponent<AudioListener>().enabled = false;
			}

			if (Loading.Instance != null) {
				Loading.Instance.SetActive(false);
			}
		}
		
		// Use this for initialization
		void Start () {
			stage = GameObject.Find("Stage");
			// Requires Stage to have the child path CameraBase/MainCamera/CameraCollider with a
			// BoxCollider; CameraColliderEnable toggles this collider.
			cameraCollider = stage.transform.FindChild("CameraBase/MainCamera/CameraCollider").GetComponent<BoxCollider>();

			// With the debug option set, the stage velocity's z component becomes 5.
			if(DebugConfig.QuestBattleSetting.is_stage_proceed) {
				stage_velocity.z = 5f;
			}
			
			// フィーバータイム繰り返し対策
			GameObject prefab_window = BossEffectManager.Instance.prefab_window;
			// The window instance sits under the stage at its local origin.
			GameObject window = (GameObject)Instantiate(prefab_window);
			window.transform.parent = stage.transform;
			window.transform.localPosition = Vector3.zero;
			prefab_window = null;
			window = null;
			
			mission_battle_frame_view_controller.Init();

			MissionBattleWork mbw = BaseSingleton<MissionBattleWork>.Instance;
			// When the model is not yet loaded, Init starts from the dummy-load callback;
			// otherwise it starts at once.
			if (!mbw.ModelLoadComplete) {
				mbw.LoadDummyData(()=>{
					StartCoroutine(Init());
				});
			}
			else {
				StartCoroutine(Init());
			}

            // These calls read Model.battle_party_data right away in Start, not after Init.
            SetPlayVoiceCharaList();
            OnPlayVoice(SoundManager.VoiceType.MissionStart);
		}
		
		private IEnumerator Init() {
            // Polls once per frame until the model reports loaded.
            while(!BaseSingleton<MissionBattleWork>.Instance.ModelLoadComplete) {
                yield return null;
			}
			MissionBattleWork mbw = BaseSingleton<MissionBattleWork>.Instance;
			mission_battle_frame_view_controller.SetMaxHP(mbw.Model.hp);
			mission_battle_frame_view_controller.SetNowHP(mbw.Model.hp);

			// Party data reaches the UI before the part changes.
			yield return StartCoroutine(InitPartyData());
			// The follower part is chosen when the model has a follower part or the tutorial type
			// is not NORMAL; otherwise the boss part is chosen.
			if (mbw.Model.ExistFollowerPart || mbw.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL) {
				part_changer.ChangeFollower();
			}
			else {
				part_changer.ChangeBoss();
			}
		}

		private IEnumerator InitPartyData() {
			MissionBattleWork mbw = BaseSingleton<MissionBattleWork>.Instance;

			while(!mbw.ModelLoadComplete) {
				yield return null;
			}
            
			BattlePartyData[] party_data = mbw.Model.battle_party_data;
			// UnitSwitchButtonにviewController渡す
			mission_battle_frame_view_controller.SetPartyData(party_data);
			SetRarity(party_data);
		}

        private List<int> rarityList = new List<int>();

        /// <summary>
        /// Clears first, so repeated calls don't duplicate entries, then keeps the CharaId of each
        /// non-null member whose Rarity is 4 or more.
        /// </summary>
        private void SetRarity(BattlePartyData[] party_data) {
            rarityList.Clear();
            foreach (BattlePartyData data in party_data) {
                if (data == null) {
                    continue;
                }
                if (data.Rarity > 3) {
                    rarityList.Add(data.CharaId);
                }
            }
        }

        /// <summary>
        /// Returns 0 when no member qualifies; with 3 entries, Random.Range(0, 3) yields index 0, 1
        /// or 2, since the int overload excludes its upper bound.
        /// </summary>
        public int GetRarity4OverVoiceID() {
            int voiceID = 0;
            if (rarityList.Count != 0) {
                int listIndex = UnityEngine.Random.Range(0, rarityList.Count);
                voiceID = rarityList[listIndex];
            }

            return voiceID;
        }

        /// <summary>
        /// Holds party slot indices, not CharaIds.
        /// </summary>
        List<int> playVoiceCharaList = new List<int>();

        /// <summary>
        /// Unity calls this both when the app pauses and when it resumes, so the pause button
        /// handler runs in both cases unless a tutorial is active.
        /// </summary>
        void OnApplicationPause(bool pauseStatus) {
            if (!IsTutorial) {
                mission_battle_frame_view_controller.mb_m_vc.OnBtnPauseClick();
            }
        }

        public void CameraColliderEnable(bool status)
        {
            cameraCollider.enabled = status;
        }

        void OnDestroy()
        {
            //////////////////サウンドマネージャーのAudioListenerの有効のオンオフを行う
            GameObject soundManagerObj = GameObject.Find("SoundManager");
            if(soundManagerObj != null)
            {
                soundManagerObj.GetComponent<AudioListener>().enabled = true;
            }

            sky_manager = null;
            anim_manager = null;
            effect_manager = null;
            attack_object_manager = null;
            sprite_animation_manager = null;
            follower_manager = null;
            boss_quest_battle_manager = null;
            FollowerEvent.Clear();
        }

        /// <summary>
        /// Adds the index t of each non-null member whose CanPlayVoice is set; the list is never
        /// cleared, so it relies on being filled only once, from Start.
        /// </summary>
        private void SetPlayVoiceCharaList() {
			for(int t=0; t<BaseSingleton<MissionBattleWork>.instance.Model.battle_party_data.Length; t++)
			{
				if(BaseSingleton<MissionBattleWork>.instance.Model.battle_party_data[t] == null)	continue;
                if (BaseSingleton<MissionBattleWork>.instance.Model.battle_party_data[t].CanPlayVoice)
                    playVoiceCharaList.Add(t);
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when no listed character has the requested voice
        /// type.
        /// </summary>
        private List<int> CheckHaveVoice(SoundManager.VoiceType voiceType) {
            List<int> haveVoiceCharaList = new List<int>();

            foreach (int list in playVoiceCharaList) {
				if (SoundManager.ExistVoice(BaseSingleton<MissionBattleWork>.instance.Model.battle_party_data[list].CharaId, voiceType)) {
					haveVoiceCharaList.Add ( list );
				}
            }

            if (haveVoiceCharaList.Count == 0) {
                return null;
            }

            return haveVoiceCharaList;
        }

        /// <summary>
        /// For example, if slots 0 and 2 have the voice, one of them is picked uniformly and its
        /// CharaId is played.
        /// </summary>
        public void OnPlayVoice(SoundManager.VoiceType voiceType) {
            if (playVoiceCharaList.Count == 0) {
                return;
            }
            List<int> hasVoiceCharaList = CheckHaveVoice(voiceType);
            if (hasVoiceCharaList == null) {
                return;
            }
            int listIndex = UnityEngine.Random.Range(0, hasVoiceCharaList.Count);
            SoundManager.PlayVoice(BaseSingleton<MissionBattleWork>.instance.Model.battle_party_data[hasVoiceCharaList[listIndex]].CharaId, voiceType, false, true);
        }
	}
}
