/*
 * Scripts a follower-battle tutorial as chains of talk messages, pointing finger icons, overlay
 * objects and timed pauses. Outside code calls the public event methods. Each one shows UI copies
 * or filters, then calls SetStopTime or SetTalkEvent and puts the next step inside their
 * callbacks, so the steps run strictly one after another. Init must run first: it stores the
 * manager and finds the HP labels that the HP advice later copies between. The Try-prefixed
 * methods repeat the first sequence with the mes_03 message keys, and the Rush methods cover the
 * rush gauge and button. The live instance is kept in a static field that is set in Awake and
 * cleared in OnDestroy.
 */
using MissionBattle.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MissionBattle.Follower
{
	public class FollowerTutorialScene1 : MissionFollowerTutorialManager
	{
		/// <summary>
		/// Set only by Init. RushFinishEvent reads it and OnDestroy clears it, so Init must be
		/// called before RushFinishEvent.
		/// </summary>
		private FollowerTutorialManager tutorialManager;

		[SerializeField]
		private BattleScreenEff screenEffect;

		[SerializeField]
		private UIButton pauseBtn;

		[SerializeField]
		private MissionBattleRushGaugeHandler rushGauge;

		[SerializeField]
		private MissionBattleCharaIconHandler chara_icon_origin;

		[SerializeField]
		private GameObject anchor_top;

		[SerializeField]
		private GameObject anchor_top_left;

		[SerializeField]
		private GameObject anchor_bottom_left;

		[SerializeField]
		private GameObject bg_back;

		[SerializeField]
		private GameObject chara_icon_copy;

		[SerializeField]
		private GameObject mainPanel_copy;

		[SerializeField]
		private GameObject hp_bar_copy;

		[SerializeField]
		private GameObject hp_bar_origin;

		[SerializeField]
		private GameObject rush_bar_copy;

		[SerializeField]
		private GameObject rush_btn_copy;

		[SerializeField]
		private GameObject chain_copy;

		/// <summary>
		/// Entry i is marked by fingerIcons[i + 1], because finger 0 is kept for the main pointer,
		/// so fingerIcons needs at least Count + 1 entries.
		/// </summary>
		[SerializeField]
		private List<Transform> iconElement = new List<Transform>();

		[SerializeField]
		private GameObject attackFilter;

		[SerializeField]
		private GameObject rushFilter;

		[SerializeField]
		private GameObject enemyInfo;

		/// <summary>
		/// fingerIconEnemyMove keeps looping only while this is true.
		/// </summary>
		private bool isElementAdvice1;

		/// <summary>
		/// Both labels are looked up in Init. The HP advice copies the original label's text into
		/// the copy's label.
		/// </summary>
		private UILabel hp_label_copy;

		private UILabel hp_label_origin;

		/// <summary>
		/// Null until Awake runs and again after OnDestroy, and Instance and Get return it as it
		/// is.
		/// </summary>
		private static FollowerTutorialScene1 instance = null;

		public static FollowerTutorialScene1 Instance
		{
			get
			{
				return instance;
			}
		}
		/// <summary>
		/// Uses new to hide the base class's Get, so a call through this type returns this
		/// subclass's static instance.
		/// </summary>
		public static new FollowerTutorialScene1 Get() { return instance; }

		protected override void Awake()
		{
			FollowerTutorialScene1.instance = this;
		}

		/// <summary>
		/// Stores the manager, resets both copied panels to unit scale, disables the pause button
		/// and starts with only the attack filter on. The lookups at the end need both HP bars to
		/// have a child at HP_Count/Label_HP.
		/// </summary>
		public void Init(FollowerTutorialManager _tutorialManager)
		{
			this.tutorialManager = _tutorialManager;
			this.InitTutorialData(null);
			this.mainPanel_copy.transform.localScale = Vector3.one;
			this.chara_icon_copy.transform.localScale = Vector3.one;
			this.pauseBtn.enabled = false;
			this.attackFilter.SetActive(true);
			this.rushFilter.SetActive(false);
			this.hp_label_copy = this.hp_bar_copy.transform.FindChild("HP_Count/Label_HP").GetComponent<UILabel>();
			this.hp_label_origin = this.hp_bar_origin.transform.FindChild("HP_Count/Label_HP").GetComponent<UILabel>();
		}

		/// <summary>
		/// Fills only the copied icon used for the tutorial, not chara_icon_origin.
		/// </summary>
		public void SetCharaIconDammyData(BattlePartyData partyData)
		{
			MissionBattleCharaIconHandler iconHandler = this.chara_icon_copy.GetComponent<MissionBattleCharaIconHandler>();
			iconHandler.SetChara(partyData);
		}

		public void SetCharaIconCompatible(Element.ELEMENT targetElement)
		{
			MissionBattleCharaIconHandler iconHandler = this.chara_icon_copy.GetComponent<MissionBattleCharaIconHandler>();
			iconHandler.SetCompatible(targetElement);
		}

		/// <summary>
		/// Toggles only the UIButton component on Main/Button_Chara, so the icon stays visible but
		/// cannot be pressed while this is false.
		/// </summary>
		public void SetCharaIconBtnEnable(bool enable)
		{
			GameObject charaButton = this.chara_icon_copy.transform.FindChild("Main/Button_Chara").gameObject;
			charaButton.GetComponent<UIButton>().enabled = enable;
		}

		/// <summary>
		/// The copied rush bar and rush button are always shown or hidden together.
		/// </summary>
		private void SetRushGaugeActive(bool active)
		{
			this.rush_bar_copy.SetActive(active);
			this.rush_btn_copy.SetActive(active);
		}

		public void SetRushGauge(int rushPoint)
		{
			this.rushGauge.SetRushPoint(rushPoint);
		}

		public void ScreenEffectAnimQuite()
		{
			this.screenEffect.AnimationQuite();
		}

		public void SelfActiveOff()
		{
			this.attackFilter.SetActive(false);
			base.gameObject.SetActive(false);
		}

		public void ResetCoolGauge()
		{
			this.chara_icon_origin.ResetCooldownGauge();
		}

		/// <summary>
		/// After the messages, the step is set to WAIT through the manager's singleton, not through
		/// the stored tutorialManager field.
		/// </summary>
		public void StartTalkEvent(params string[] messages)
		{
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				BaseSingleton<FollowerTutorialManager>.Instance.step = FollowerTutorialManager.STEP.WAIT;
			}, messages);
		}

		/// <summary>
		/// Points finger 0 just left of and below the marker: a marker at (1, 1, 0) puts the finger
		/// at (0.8, 0.9, 0). The icon is tinted for the target ship's element first. After a 2
		/// second stop, the finger is hidden and RockOn continues the chain.
		/// </summary>
		public void EnemyRockOnEvent(Vector3 markerPosition, FollowerEnemyShipControl control)
		{
			this.fingerIcons[0].SetActive(true);
			this.SetCharaIconCompatible(control.shipInfo.element);
			this.SetMoveFingerIcon(markerPosition - new Vector3(0.2f, 0.1f, 0f), new Vector3(0f, 0f, -45f), false);
			this.worldTimeManager.SetStopTime(2f, delegate
			{
				this.fingerIcons[0].SetActive(false);
				this.RockOn();
			});
		}

		/// <summary>
		/// Talk mes_01_02, then AttackAssist.
		/// </summary>
		private void RockOn()
		{
			string[] messages = new string[]
			{
				"mes_01_02"
			};
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				this.AttackAssist();
			}, messages);
		}

		/// <summary>
		/// The copied icon is first shown with its button disabled, only to point at it. After the
		/// timed stop and mes_01_03, it is shown again with the button enabled and SetStopTime() is
		/// called with no argument, so the step waits for the player to press it.
		/// PlayerAttackAfterActiveOff later hides what was shown here.
		/// </summary>
		private void AttackAssist()
		{
			UnityEngine.Debug.Log("AttackAssist");
			// Subtracting (-0.2, -0.2, 0) moves the finger up and right: an icon at (0, 0, 0)
			// gives (0.2, 0.2, 0), rotated 135 degrees to point back at it.
			this.SetMoveFingerIcon(this.chara_icon_copy.transform.position - new Vector3(-0.2f, -0.2f, 0f), new Vector3(0f, 0f, 135f), false);
			this.chara_icon_copy.SetActive(true);
			this.SetCharaIconBtnEnable(false);
			this.fingerIcons[0].SetActive(true);
			this.worldTimeManager.SetStopTime(2f, delegate
			{
				this.chara_icon_copy.SetActive(false);
				this.fingerIcons[0].SetActive(false);
				this.SetTalkEvent(delegate
				{
					return true;
				}, delegate
				{
					this.bg_back.SetActive(true);
					this.chara_icon_copy.SetActive(true);
					this.SetCharaIconBtnEnable(true);
					this.fingerIcons[0].SetActive(true);
					this.worldTimeManager.SetStopTime();
				}, new string[]
				{
					"mes_01_03"
				});
			});
		}

		public void PlayerAttackAfterActiveOff()
		{
			this.fingerIcons[0].SetActive(false);
			this.bg_back.SetActive(false);
			this.chara_icon_copy.SetActive(false);
		}

		/// <summary>
		/// Waits 0.5 seconds on this component, then shows only the copy's cooldown gauge over the
		/// backdrop. After mes_01_04, ResetCoolGaugeActive restores the icon.
		/// </summary>
		public void EnemyDamageEvent()
		{
			CoroutineExtensions.WaitThenCallbackRoutine(this, 0.5f, delegate
			{
				this.bg_back.SetActive(true);
				this.CoolGaugeAcriveOn();
				this.SetTalkEvent(delegate
				{
					return true;
				}, delegate
				{
					this.ResetCoolGaugeActive();
					this.bg_back.SetActive(false);
				}, new string[]
				{
					"mes_01_04"
				});
			});
		}

		/// <summary>
		/// Finger 0 goes at the last entry of posList, so an empty list throws here. Each active
		/// iconElement entry i gets finger i + 1, and inactive entries leave their finger
		/// unchanged. The chain is: 2 s stop, messages, the attack filter on again, 2 s stop, then
		/// messages2.
		/// </summary>
		public void ElementAdviceEvent(List<Vector3> posList)
		{
			string[] messages = new string[]
			{
				"mes_01_05",
				"mes_01_06"
			};
			string[] messages2 = new string[]
			{
				"mes_01_07",
				"mes_01_08"
			};
			// Here the third argument is a finger index (0) rather than the false used elsewhere.
			// An entry at (2, 1, 0) places the finger at (1.9, 1, 0).
			this.SetMoveFingerIcon(posList[posList.Count - 1] - new Vector3(0.1f, 0f, 0f), new Vector3(0f, 0f, -45f), 0);
			this.fingerIcons[0].SetActive(true);
			for (int i = 0; i < this.iconElement.Count; i++)
			{
				if (this.iconElement[i].gameObject.activeSelf)
				{
					this.SetMoveFingerIcon(this.iconElement[i].position - new Vector3(-0.1f, -0.1f, 0f), new Vector3(0f, 0f, 135f), i + 1);
					this.fingerIcons[i + 1].SetActive(true);
				}
			}
			this.attackFilter.SetActive(true);
			this.worldTimeManager.SetStopTime(2f, delegate
			{
				this.fingerIcons[0].SetActive(false);
				this.attackFilter.SetActive(false);
				this.SetTalkEvent(delegate
				{
					return true;
				}, delegate
				{
					this.attackFilter.SetActive(true);
					this.worldTimeManager.SetStopTime(2f, delegate
					{
						for (int j = 0; j < this.iconElement.Count; j++)
						{
							// This loop hides fingers 1 to Count, the ones set above. Finger 0 was
							// already hidden earlier in the step.
							this.fingerIcons[j + 1].SetActive(false);
						}
						this.attackFilter.SetActive(false);
						this.SetTalkEvent(delegate
						{
							return true;
						}, delegate
						{
						}, messages2);
					});
				}, messages);
			});
		}

		public void PlayerDamageEvent()
		{
			this.StartCoroutine(this.HPAdviceEvent());
		}

		/// <summary>
		/// Waits 0.7 seconds of scaled time before the first message, so the advice starts after
		/// the damage has shown.
		/// </summary>
		private IEnumerator HPAdviceEvent()
		{
			yield return new WaitForSeconds(0.7f);
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				this.SetMoveFingerIcon(this.hp_bar_copy.transform.position - new Vector3(-0.5f, 0.2f, 0f), new Vector3(0f, 0f, 45f), false);
				this.fingerIcons[0].SetActive(true);
				this.bg_back.SetActive(true);
				// The copy's label gets the current HP text before the copy replaces the original
				// bar, and the 2 s callback swaps them back. After that, mes_01_10 to mes_01_12
				// point at the enemy info panel.
				this.hp_label_copy.text = this.hp_label_origin.text;
				this.hp_bar_copy.SetActive(true);
				this.hp_bar_origin.SetActive(false);
				this.worldTimeManager.SetStopTime(2f, delegate
				{
					this.fingerIcons[0].SetActive(false);
					this.bg_back.SetActive(false);
					this.hp_bar_copy.SetActive(false);
					this.hp_bar_origin.SetActive(true);
					this.SetTalkEvent(delegate
					{
						return true;
					}, delegate
					{
						this.SetTalkEvent(delegate
						{
							return true;
						}, delegate
						{
							this.SetMoveFingerIcon(this.enemyInfo.transform.position + new Vector3(0.2f, -0.2f, 0f), new Vector3(0f, 0f, 45f), false);
							this.fingerIcons[0].SetActive(true);
							this.bg_back.SetActive(true);
							this.worldTimeManager.SetStopTime(2f, delegate
							{
								this.fingerIcons[0].SetActive(false);
								this.bg_back.SetActive(false);
								this.SetTalkEvent(delegate
								{
									return true;
								}, delegate
								{
								}, new string[]
								{
									"mes_01_12"
								});
							});
						}, new string[]
						{
							"mes_01_11"
						});
					}, new string[]
					{
						"mes_01_10"
					});
				});
			}, new string[]
			{
				"mes_01_09"
			});
		}

		/// <summary>
		/// Turns the copied icon into a gauge-only view. Any sprite whose name contains
		/// CooldownGauge gets alpha 1, and every other sprite gets alpha 0. The character button
		/// object is deactivated.
		/// </summary>
		public void CoolGaugeAcriveOn()
		{
			this.chara_icon_copy.SetActive(true);
			UISprite[] componentsInChildren = this.chara_icon_copy.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in componentsInChildren)
			{
				Color color = sprite.color;
				if (sprite.name.IndexOf("CooldownGauge") > -1)
				{
					color.a = 1f;
				}
				else
				{
					color.a = 0f;
				}
				sprite.color = color;
			}
			this.chara_icon_copy.transform.FindChild("Main/Button_Chara").gameObject.SetActive(false);
		}

		/// <summary>
		/// Sets every sprite's alpha to 1 rather than restoring earlier values, reactivates the
		/// button and hides the copy. It undoes CoolGaugeAcriveOn.
		/// </summary>
		public void ResetCoolGaugeActive()
		{
			UISprite[] componentsInChildren = this.chara_icon_copy.GetComponentsInChildren<UISprite>();
			foreach (UISprite sprite in componentsInChildren)
			{
				Color color = sprite.color;
				color.a = 1f;
				sprite.color = color;
			}
			this.chara_icon_copy.transform.FindChild("Main/Button_Chara").gameObject.SetActive(true);
			this.chara_icon_copy.SetActive(false);
		}

		/// <summary>
		/// The timer starts at changeTime, so the first move happens after 1.5 seconds of frame
		/// time. The finger then steps through posList in order every 1.5 s, wrapping to index 0
		/// after the last entry. With three positions the order is 0, 1, 2, 0, and posList must not
		/// be empty.
		/// </summary>
		private IEnumerator fingerIconEnemyMove(List<Vector3> posList)
		{
			int count = 0;
			float timer = 0f;
			float changeTime = 1.5f;
			timer = changeTime;
			while (this.isElementAdvice1)
			{
				timer -= Time.deltaTime;
				if (timer < 0f)
				{
					UnityEngine.Debug.Log("SetMovefingerIcon");
					if (count >= posList.Count)
					{
						count = 0;
					}
					this.SetMoveFingerIcon(posList[count], new Vector3(0f, 0f, -45f), false);
					timer = changeTime;
					count++;
				}
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// Swaps the attack filter for the rush filter, then points in turn at the rush bar and the
		/// chain copy. Each pointer stays for a 2 s stop before the next messages, ending with
		/// mes_02_04.
		/// </summary>
		public void RushGaugeAdviceEvent()
		{
			this.attackFilter.SetActive(false);
			this.rushFilter.SetActive(true);
			string[] messages = new string[]
			{
				"mes_02_00"
			};
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				string[] messages2 = new string[]
				{
					"mes_02_01",
					"mes_02_02",
					"mes_02_03"
				};
				this.fingerIcons[0].SetActive(true);
				this.bg_back.SetActive(true);
				this.SetRushGaugeActive(true);
				this.SetMoveFingerIcon(this.rush_bar_copy.transform.position - new Vector3(-0.3f, 0.1f, 0f), new Vector3(0f, 0f, 45f), false);
				this.worldTimeManager.SetStopTime(2f, delegate
				{
					this.fingerIcons[0].SetActive(false);
					this.bg_back.SetActive(false);
					this.SetRushGaugeActive(false);
					this.SetTalkEvent(delegate
					{
						return true;
					}, delegate
					{
						// An (-0.4, 0.1, 0) offset puts the finger 0.4 right of the chain and 0.1
						// below it.
						this.SetMoveFingerIcon(this.chain_copy.transform.position - new Vector3(-0.4f, 0.1f, 0f), new Vector3(0f, 0f, 45f), false);
						this.bg_back.SetActive(true);
						this.fingerIcons[0].SetActive(true);
						this.SetRushGaugeActive(false);
						this.chain_copy.SetActive(true);
						this.worldTimeManager.SetStopTime(2f, delegate
						{
							this.fingerIcons[0].SetActive(false);
							this.chain_copy.SetActive(false);
							this.bg_back.SetActive(false);
							this.SetTalkEvent(delegate
							{
								return true;
							}, delegate
							{
							}, new string[]
							{
								"mes_02_04"
							});
						});
					}, messages2);
				});
			}, messages);
		}

		/// <summary>
		/// The gauge is set to 0 before the message. After mes_02_05, time runs again through
		/// SetStopTime(), the rush event is set up on the gauge and SetRunRush(true) points at the
		/// shown rush button.
		/// </summary>
		public void RushGaugeCompleteEvent()
		{
			this.SetRushGauge(0);
			string[] messages = new string[]
			{
				"mes_02_05"
			};
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				this.rushFilter.SetActive(false);
				this.worldTimeManager.SetStopTime();
				this.rushGauge.SetTutorialRushEvent();
				this.SetRunRush(true);
				this.rush_btn_copy.SetActive(true);
			}, messages);
		}

		/// <summary>
		/// The backdrop and finger 0 follow the flag in both directions.
		/// </summary>
		public void SetRunRush(bool isRushOn)
		{
			this.bg_back.SetActive(isRushOn);
			this.fingerIcons[0].SetActive(isRushOn);
			UISprite rushButtonSprite = this.rush_btn_copy.transform.FindChild("Sprite_RushButton").GetComponent<UISprite>();
			// The sprite names switch the button image between "btn_rush_on" and "btn_rush_off";
			// the finger is moved only when isRushOn is true.
			rushButtonSprite.spriteName = ((!isRushOn) ? "btn_rush_off" : "btn_rush_on");
			if (isRushOn)
			{
				this.SetMoveFingerIcon(this.rush_btn_copy.transform.position - new Vector3(-0.2f, 0.2f, 0f), new Vector3(0f, 0f, 45f), false);
			}
		}

		/// <summary>
		/// Unlike the other rush steps, there is no timed stop here: the mes_02_08 talk starts
		/// straight from the callback of the first talk, and the rush button is left shown at the
		/// end.
		/// </summary>
		public void RushStartAdvice()
		{
			string[] messages = new string[]
			{
				"mes_02_06",
				"mes_02_07"
			};
			this.rushFilter.SetActive(true);
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				this.fingerIcons[0].SetActive(true);
				this.bg_back.SetActive(true);
				this.SetRushGaugeActive(true);
				this.SetMoveFingerIcon(this.rush_bar_copy.transform.position - new Vector3(-0.3f, 0.1f, 0f), new Vector3(0f, 0f, 45f), false);
				this.SetTalkEvent(delegate
				{
					return true;
				}, delegate
				{
					this.fingerIcons[0].SetActive(false);
					this.bg_back.SetActive(false);
					this.SetRushGaugeActive(false);
					this.rush_btn_copy.SetActive(true);
				}, new string[]
				{
					"mes_02_08"
				});
			}, messages);
		}

		/// <summary>
		/// IsMaxKeep is cleared before the messages. After them, the rush UI is reset and a
		/// FollowerTutorialClear task is added.
		/// </summary>
		public void RushFinishEvent()
		{
			this.tutorialManager.IsMaxKeep = false;
			string[] messages = new string[]
			{
				"mes_02_10",
				"mes_02_11",
				"mes_02_12"
			};
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				this.fingerIcons[0].SetActive(false);
				this.bg_back.SetActive(false);
				this.SetRushGaugeActive(false);
				this.rush_btn_copy.SetActive(true);
				FollowerTutorialClear followerTutorialClear = new FollowerTutorialClear();
				followerTutorialClear.AddTask();
			}, messages);
		}

		public void RushBtnActiveOff()
		{
			this.rush_btn_copy.SetActive(false);
		}

		/// <summary>
		/// The same flow as EnemyRockOnEvent, with mes_03_06 and mes_03_07.
		/// </summary>
		public void TryEnemyRockOnEvent(Vector3 markerPosition, FollowerEnemyShipControl control)
		{
			this.fingerIcons[0].SetActive(true);
			this.SetCharaIconCompatible(control.shipInfo.element);
			this.SetMoveFingerIcon(markerPosition - new Vector3(0.2f, 0.1f, 0f), new Vector3(0f, 0f, -45f), false);
			this.worldTimeManager.SetStopTime(2f, delegate
			{
				this.fingerIcons[0].SetActive(false);
				this.TryRockOn();
			});
		}

		private void TryRockOn()
		{
			string[] messages = new string[]
			{
				"mes_03_06"
			};
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				this.TryAttackAssist();
			}, messages);
		}

		private void TryAttackAssist()
		{
			UnityEngine.Debug.Log("TryAttackAssist");
			this.SetMoveFingerIcon(this.chara_icon_copy.transform.position - new Vector3(-0.2f, -0.2f, 0f), new Vector3(0f, 0f, 135f), false);
			this.chara_icon_copy.SetActive(true);
			this.SetCharaIconBtnEnable(false);
			this.fingerIcons[0].SetActive(true);
			this.worldTimeManager.SetStopTime(2f, delegate
			{
				this.chara_icon_copy.SetActive(false);
				this.fingerIcons[0].SetActive(false);
				this.SetTalkEvent(delegate
				{
					return true;
				}, delegate
				{
					this.bg_back.SetActive(true);
					this.chara_icon_copy.SetActive(true);
					this.SetCharaIconBtnEnable(true);
					this.fingerIcons[0].SetActive(true);
					this.worldTimeManager.SetStopTime();
				}, new string[]
				{
					"mes_03_07"
				});
			});
		}

		/// <summary>
		/// The same as EnemyDamageEvent, with mes_03_08.
		/// </summary>
		public void TryEnemyDamageEvent()
		{
			CoroutineExtensions.WaitThenCallbackRoutine(this, 0.5f, delegate
			{
				this.bg_back.SetActive(true);
				this.CoolGaugeAcriveOn();
				this.SetTalkEvent(delegate
				{
					return true;
				}, delegate
				{
					this.ResetCoolGaugeActive();
					this.bg_back.SetActive(false);
				}, new string[]
				{
					"mes_03_08"
				});
			});
		}

		/// <summary>
		/// The same finger layout and chain as ElementAdviceEvent, with the mes_03_09 to mes_03_12
		/// keys, so an empty posList throws here too.
		/// </summary>
		public void TryElementAdviceEvent(List<Vector3> posList)
		{
			string[] messages = new string[]
			{
				"mes_03_09",
				"mes_03_10"
			};
			string[] messages2 = new string[]
			{
				"mes_03_11",
				"mes_03_12"
			};
			this.SetMoveFingerIcon(posList[posList.Count - 1] - new Vector3(0.1f, 0f, 0f), new Vector3(0f, 0f, -45f), 0);
			this.fingerIcons[0].SetActive(true);
			for (int i = 0; i < this.iconElement.Count; i++)
			{
				if (this.iconElement[i].gameObject.activeSelf)
				{
					this.SetMoveFingerIcon(this.iconElement[i].position - new Vector3(-0.1f, -0.1f, 0f), new Vector3(0f, 0f, 135f), i + 1);
					this.fingerIcons[i + 1].SetActive(true);
				}
			}
			this.attackFilter.SetActive(true);
			this.worldTimeManager.SetStopTime(2f, delegate
			{
				this.fingerIcons[0].SetActive(false);
				this.attackFilter.SetActive(false);
				this.SetTalkEvent(delegate
				{
					return true;
				}, delegate
				{
					this.attackFilter.SetActive(true);
					this.worldTimeManager.SetStopTime(2f, delegate
					{
						for (int j = 0; j < this.iconElement.Count; j++)
						{
							this.fingerIcons[j + 1].SetActive(false);
						}
						this.attackFilter.SetActive(false);
						this.SetTalkEvent(delegate
						{
							return true;
						}, delegate
						{
						}, messages2);
					});
				}, messages);
			});
		}

		public void TryPlayerDamageEvent()
		{
			this.StartCoroutine(this.TryHPAdviceEvent());
		}

		/// <summary>
		/// Waits 1 second instead of 0.7, then runs the HP and enemy info chain with mes_03_13 to
		/// mes_03_16.
		/// </summary>
		private IEnumerator TryHPAdviceEvent()
		{
			yield return new WaitForSeconds(1f);
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				this.SetMoveFingerIcon(this.hp_bar_copy.transform.position - new Vector3(-0.5f, 0.2f, 0f), new Vector3(0f, 0f, 45f), false);
				this.fingerIcons[0].SetActive(true);
				this.bg_back.SetActive(true);
				this.hp_label_copy.text = this.hp_label_origin.text;
				this.hp_bar_copy.SetActive(true);
				this.hp_bar_origin.SetActive(false);
				this.worldTimeManager.SetStopTime(2f, delegate
				{
					this.fingerIcons[0].SetActive(false);
					this.bg_back.SetActive(false);
					this.hp_bar_copy.SetActive(false);
					this.hp_bar_origin.SetActive(true);
					this.SetTalkEvent(delegate
					{
						return true;
					}, delegate
					{
						this.SetTalkEvent(delegate
						{
							return true;
						}, delegate
						{
							this.SetMoveFingerIcon(this.enemyInfo.transform.position + new Vector3(0.2f, -0.2f, 0f), new Vector3(0f, 0f, 45f), false);
							this.fingerIcons[0].SetActive(true);
							this.bg_back.SetActive(true);
							this.worldTimeManager.SetStopTime(2f, delegate
							{
								this.fingerIcons[0].SetActive(false);
								this.bg_back.SetActive(false);
								this.SetTalkEvent(delegate
								{
									return true;
								}, delegate
								{
								}, new string[]
								{
									"mes_03_16"
								});
							});
						}, new string[]
						{
							"mes_03_15"
						});
					}, new string[]
					{
						"mes_03_14"
					});
				});
			}, new string[]
			{
				"mes_03_13"
			});
		}

		/// <summary>
		/// Adds the clear task after the messages, but leaves IsMaxKeep and the rush UI as they
		/// are, unlike RushFinishEvent.
		/// </summary>
		public void TrialFinishEvent()
		{
			string[] messages = new string[]
			{
				"mes_03_17",
				"mes_03_18"
			};
			this.SetTalkEvent(delegate
			{
				return true;
			}, delegate
			{
				FollowerTutorialClear followerTutorialClear = new FollowerTutorialClear();
				followerTutorialClear.AddTask();
			}, messages);
		}

		/// <summary>
		/// The static instance and manager reference are cleared before the base cleanup, so later
		/// Get calls return null.
		/// </summary>
		protected override void OnDestroy()
		{
			FollowerTutorialScene1.instance = null;
			this.tutorialManager = null;
			base.OnDestroy();
		}
	}
}
