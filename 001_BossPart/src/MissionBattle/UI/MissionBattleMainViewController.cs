/*
 * Owns the pause button and the animations that swap between the follower-part UI and the
 * boss-part UI. OnBtnPauseClick opens a pause window only when none is open, the button is
 * enabled, the battle work singleton exists and its model has loaded. During the boss part it also
 * turns off boss touch input. IsPause is true while mw holds a window. SetBtnPauseEnable switches
 * the button and its collider and tints it, and forces it off for any tutorial type other than
 * NORMAL.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattleMainViewController : MonoBehaviour
	{
		[SerializeField] private Animation animFollwerUI;
		[SerializeField] private Animation animBossUI_TimerGauge;
		[SerializeField] private UIButton btnPause;
		
		private MessageWindow mw;

		private void CallbackLeft()
		{
			DebugUtils.Log("left");
			mw.Close();
		}
		
		private void CallbackCenter()
		{
			DebugUtils.Log("center");
			mw.Close();
		}
		
		private void CallbackRight()
		{
			DebugUtils.Log("right");
			mw.Close();
		}
		
		private void CallbackClose()
		{
			DebugUtils.Log("close");
			mw = null;
		}

		public void OnBtnPauseClick()
		{
			// Blocks a second window while mw is set, and any click while the button is disabled.
			if(mw != null || !IsPauseEnable){
				return;
			}
			
			if (mw == null)
			{
				// Returns quietly, with no sound, while the battle work is missing or its model is
				// still loading.
				if (BaseSingleton<MissionBattleWork>.Instance == null)
				{
					return;
				}
				
				if(!BaseSingleton<MissionBattleWork>.Instance.ModelLoadComplete){
					return;
				}
				
				SoundManager.PlayDecideSound();
				
				string stageName = BaseSingleton<MissionBattleWork>.Instance.Model.stage_info.name;

				mw = PauseWindow.CreateWindow(gameObject, stageName, ()=>{
					// The callback passed to the window puts the pause button back into its Normal
					// visual state.
					btnPause.SetState(UIButtonColor.State.Normal, true);
				});

				if (BaseSingleton<MissionBattleManager>.Instance.IsBoss)
				{
					if (BossPart.BossTouchManager.Instance != null)
					{
						// Stops boss touches from reaching the battle behind the pause window.
						BossPart.BossTouchManager.Instance.IsTouchEnable = false;
					}
				}
			}
		}

		public void SetBtnPauseEnable(bool flg){
			
			// Outside the NORMAL tutorial type the button is forced off whatever the caller asked.
			if(BaseSingleton<MissionBattleWork>.Instance.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL) {
				flg = false;
			}
			
			btnPause.enabled = flg;
			// The collider is switched too, so taps on the button are not received while it is
			// disabled.
			btnPause.GetComponent<Collider>().enabled = flg;
			
			if(flg){
				btnPause.defaultColor = Color.white;
				// Both the default color and the target sprite's current color are set, so the
				// tint also applies to the sprite now.
				btnPause.tweenTarget.GetComponent<UISprite>().color = Color.white;
			}else{
				btnPause.defaultColor = Color.gray;
				btnPause.tweenTarget.GetComponent<UISprite>().color = Color.gray;
			}
		}

		public bool IsPause {
			get {
				if (mw == null) {
					return false;
				}
				return true;
			}
		}
		public bool IsPauseEnable {
			get {
				// Reads the same enabled flag that SetBtnPauseEnable writes.
				return btnPause.enabled;
			}
		}

		 public void ChangeFollowerUI () {
			// The follower UI is activated before its "In" animation plays; the boss timer gauge
			// only plays "Out" and stays active.
			animFollwerUI.gameObject.SetActive(true);
			animBossUI_TimerGauge.Play("ChangePart_TimerGauge_Out");
			animFollwerUI.Play("ChangePart_EnemyInfo_In");
			
			if(BaseSingleton<MissionBattleWork>.Instance.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL) {
				SetBtnPauseEnable(false);
			}
		 }
		 
		 public void ChangeBossUI () {
			animBossUI_TimerGauge.gameObject.SetActive(true);
			animFollwerUI.Play("ChangePart_EnemyInfo_Out");
			animBossUI_TimerGauge.Play("ChangePart_TimerGauge_In");
			if(BaseSingleton<MissionBattleWork>.Instance.tutorial_type != MissionBattleWork.TUTORIAL_TYPE.NORMAL) {
				SetBtnPauseEnable(false);
			}
		 }
	}
}
