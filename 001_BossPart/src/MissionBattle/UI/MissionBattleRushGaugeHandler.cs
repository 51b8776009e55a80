/*
 * Drives the rush (fever) gauge and its button. rushPoint, clamped to 0..300, comes from
 * AddRushPoint or SetRushPoint. Each frame, Update grows the two bars toward it while no rush is
 * active, or drains them while one runs. The first 150 points fill the rush bar and the next 150
 * fill the burst bar. A full bar plays a sound, swaps the button sprite, hooks RunRush or
 * RunBurstRush to the button and flashes the gauge. When a rush starts, SetDownRushPoint must be
 * called, because it sets the drain speed and the isRush flag that draining needs. Whether a rush
 * or burst is active comes from the follower rush manager or the boss fever gauge, depending on
 * the battle part.
 */
using UnityEngine;
using System.Collections;
using MissionBattle.Player;

namespace MissionBattle.UI
{
	public class MissionBattleRushGaugeHandler : MonoBehaviour
	{

		/// <summary>
		/// One bar holds 150 points, so the 300 clamp equals one rush bar plus one burst bar.
		/// </summary>
		private const float MAX_FEVER_POINT 		= 150f;			//フィーバーモード時の最大ポイント
		private const float MAX_BURST_FEVER_POINT 	= 150f;			//バーストフィーバーモード時の最大ポイント
		
		[SerializeField] private UISprite spriteGaugeRushBar;
		[SerializeField] private UISprite spriteGaugeBurstRushBar;
		[SerializeField] private UISprite spriteGaugeBGBar;
		[SerializeField] private UISprite spriteGaugeRushBarOutline;
		[SerializeField] private UIButton btnRush;
		[SerializeField] private UISprite spriteRush;
		[SerializeField] private UISprite spriteRushLine;
		[SerializeField] private Animation rushAnim;
		[SerializeField] private UISprite effectBase;
		[SerializeField] private UISprite effectOutline;
		
		private	static readonly Color colorBurstRush = new Color(1f, 0.4f, 0f);				//フィーバーゲージ、バーストフィーバーゲージの色
		private	static readonly Color colorRush = new Color(185f / 255f, 197f / 255f, 77f / 255f);				//フィーバーゲージ、バーストフィーバーゲージの色

		
		private float rushPoint;								//現在のフィーバーポイント
		/// <summary>
		/// Set by SetDownRushPoint and cleared when draining empties the gauge.
		/// </summary>
		private bool isRush;											//フィーバーモード、バーストフィーバーモードなのか判断するフラグ
		/// <summary>
		/// These flags make the full-bar effects fire only once until the gauge is reset.
		/// </summary>
		private bool isRushMax;											//フィーバー、バーストフィーバーのフラグ
		private bool isBurstMax;										//バーストフィーバーフラグ
		/// <summary>
		/// Fill lost per second while draining; it is 0 after ResetRushEvent, so nothing drains
		/// until SetDownRushPoint sets it.
		/// </summary>
		private float coolDownSpeed;
		
		public float RushPoint
		{
			get{
				return rushPoint;
			}
		}
		
		private int maxValueRush {
			get;
			set;
		}
		
		private int nowValueRush {
			get;
			set;
		}
		
		private int maxValueBurstRush {
			get;
			set;
		}
		
		private int nowValueBurstRush {
			get;
			set;
		}
		
		public bool IsBurstMax{
			get {
				return isBurstMax;
			}
		}

		private void Init() {
			spriteGaugeRushBar.fillAmount = 0;
			spriteGaugeBurstRushBar.fillAmount = 0;
			spriteGaugeRushBarOutline.color = colorRush;
			SetSpriteName("btn_rush_off");
		}

		private void Awake() {
			Init();
		}
		
		private void Update() {
			// Draining and growing never run in the same frame.
			if(IsRush() || IsBurst())
			{
				CoolDownRushGauge();
			}
			else
			{
				UpdateRushGauge();
			}
		}

		public void RunRush()
		{
			// Taps are ignored during auto play; the Execute methods still work when called
			// directly.
			if (MissionAutoManager.IsAutoPlay)
			{
				return;
			}
			
			ExecuteRush();
		}

		public void ExecuteRush()
		{
			SetSpriteName("btn_rush_off");
			spriteGaugeRushBarOutline.color = colorRush;
			// Unhooking the handler stops a second tap from firing another rush before the gauge
			// fills again.
			EventDelegate.Remove(btnRush.onClick, RunRush);
			
			new Rush().SendEvent();
		}

		public void RunBurstRush()
		{
			if (MissionAutoManager.IsAutoPlay)
			{
				return;
			}

			ExecuteBurstRush();
		}

		public void ExecuteBurstRush()
		{		
			SetSpriteName("btn_rush_off");
			spriteGaugeRushBarOutline.color = colorRush;
			EventDelegate.Remove(btnRush.onClick, RunBurstRush);
			
			new BurstRush().SendEvent();
		}
		
		/// <summary>
		/// ゲージの状態を表す
		/// </summary>
		public void UpdateRushGauge() {
			
			// E.g. 225 points give a ratio of 1.5: the rush bar grows toward full, and the 0.5
			// overflow goes to the burst bar below.
			float gaugeRatio = rushPoint / MAX_FEVER_POINT;
			
			// Growth stops once either bar is full.
			if(spriteGaugeRushBar.fillAmount < 1 && spriteGaugeBurstRushBar.fillAmount < 1)
			{
				RushGaugeUpAnimation(gaugeRatio);
			}
			
			if(Mathf.Approximately(spriteGaugeRushBar.fillAmount,1) && !spriteRush.spriteName.Equals("btn_rush_on") && !isRushMax)
			{		
				SoundManager.PlaySound("se_1041", true);
				SetSpriteName("btn_rush_on");
				spriteGaugeRushBar.color = colorRush;
				EventDelegate.Add(btnRush.onClick, RunRush);
				StartGaugeMaxAnimation(colorRush);
				isRushMax = true;

				// In the tutorial, the first fill waits for the blink to finish and then adds a
				// tutorial task.
				if(MissionBattleManager.IsTutorial && !BaseSingleton<MissionBattle.Follower.FollowerTutorialManager>.Instance.IsRushMax)
				{
					StartCoroutine(RushGaugeComplete());
				}
			}
			
			if(gaugeRatio > 1 && spriteGaugeBurstRushBar.fillAmount < 1)
			{
				// Depth 4 puts the burst bar in front of the rush bar while it grows.
				spriteGaugeBurstRushBar.depth = 4;
				BurstRushGaugeUpAnimation(gaugeRatio - 1);
			}
			
			// Both bars full turns the button into a burst button; RunRush is swapped for
			// RunBurstRush so one tap fires only one handler.
			if(spriteGaugeRushBar.fillAmount >= 1 && spriteGaugeBurstRushBar.fillAmount >= 1
			    && !spriteRush.spriteName.Equals("btn_burst_rush_on") && !isBurstMax)
			{
				SoundManager.PlaySound("se_1042", true);
				SetSpriteName("btn_burst_rush_on");
				spriteGaugeRushBarOutline.color = colorBurstRush;
				EventDelegate.Remove(btnRush.onClick, RunRush);
				EventDelegate.Add(btnRush.onClick, RunBurstRush);
				StartGaugeMaxAnimation(colorBurstRush);
				isBurstMax = true;
			}
		}
		
		private void RushGaugeUpAnimation(float ratio)
		{
			if(Mathf.Approximately(spriteGaugeRushBar.fillAmount, ratio))
			{
				return;
			}
			
			// Grows by deltaTime per frame, so an empty bar fills in about one second, and it
			// stops at the target ratio.
			spriteGaugeRushBar.fillAmount += Time.deltaTime;
			if(spriteGaugeRushBar.fillAmount > ratio)
			{
				spriteGaugeRushBar.fillAmount = ratio;
			}
		}
		
		private void BurstRushGaugeUpAnimation(float ratio)
		{
			if(Mathf.Approximately(spriteGaugeBurstRushBar.fillAmount, ratio))
			{
				return;
			}
			
			spriteGaugeBurstRushBar.fillAmount += Time.deltaTime;
			if(spriteGaugeBurstRushBar.fillAmount > ratio)
			{
				spriteGaugeBurstRushBar.fillAmount = ratio;
			}
		}

		public void CoolDownRushGauge(){
			// While the tutorial keeps the gauge at max, draining is skipped.
			if(MissionBattleManager.IsTutorial && BaseSingleton<MissionBattle.Follower.FollowerTutorialManager>.Instance.IsMaxKeep)
			{
				return;
			}
			
			RunRushGaugeDownAnimation();
		}
		
		private void BurstRushGaugeDownAnimation()
		{
			if(Mathf.Approximately(spriteGaugeBurstRushBar.fillAmount, 0))
			{
				return;
			}
			
			spriteGaugeBurstRushBar.fillAmount -= Time.deltaTime * coolDownSpeed;
			if(spriteGaugeBurstRushBar.fillAmount < 0)
			{
				spriteGaugeBurstRushBar.fillAmount = 0;
			}
		}
		
		private void RushGaugeDownAnimation(float ratio)
		{
			if(Mathf.Approximately(spriteGaugeRushBar.fillAmount, ratio))
			{
				return;
			}
			
			spriteGaugeRushBar.fillAmount -= Time.deltaTime * coolDownSpeed;
			if(spriteGaugeRushBar.fillAmount < ratio)
			{
				spriteGaugeRushBar.fillAmount = ratio;
			}
		}
		
		private void RunRushGaugeDownAnimation()
		{
			// Without SetDownRushPoint having run, isRush stays false and nothing drains, even
			// while a rush is active.
			if(!isRush)
			{
				return;
			}
			
			if(IsBurst())
			{
				spriteGaugeBurstRushBar.fillAmount -= Time.deltaTime * coolDownSpeed;
				
				// When the burst bar empties, both bars, the button and every flag go back to the
				// off state.
				if(spriteGaugeBurstRushBar.fillAmount <= 0)
				{
					spriteRushLine.color = colorRush;
					spriteGaugeRushBar.fillAmount = 0;
					spriteGaugeBurstRushBar.fillAmount = 0;
					SetSpriteName("btn_rush_off");
					EventDelegate.Remove(btnRush.onClick, RunRush);
					EventDelegate.Remove(btnRush.onClick, RunBurstRush);
					spriteGaugeRushBar.depth = 3;
					isRush = false;
					isRushMax = false;
					isBurstMax = false;
				}
			}
			else if(IsRush())
			{
				spriteGaugeRushBar.fillAmount -= Time.deltaTime * coolDownSpeed;
				if(spriteGaugeRushBar.fillAmount <= 0)
				{
					// After a plain rush, the rush bar takes the burst bar's fill, which showed
					// the points left over beyond 150.
					spriteGaugeRushBar.fillAmount = spriteGaugeBurstRushBar.fillAmount;
					spriteRushLine.color = colorRush;
					SetSpriteName("btn_rush_off");
					EventDelegate.Remove(btnRush.onClick, RunRush);
					EventDelegate.Remove(btnRush.onClick, RunBurstRush);
					spriteGaugeRushBar.depth = 3;
					isRush = false;
					isRushMax = false;
					isBurstMax = false;
				}
			}
		}
		
		public void AddRushPoint(int point)
		{
			// Points gained while a rush or burst runs are dropped, not banked.
			if(IsRush() || IsBurst())
			{
				return;
			}

			rushPoint += point;
			rushPoint = Mathf.Clamp(rushPoint, 0f, 300f);
		}
		
		public void SetRushPoint(int point)
		{
			rushPoint = point;
			rushPoint = Mathf.Clamp(rushPoint, 0f, 300f);
		}

		public void SetRushButtonEnable(bool enableStatus){
			
			btnRush.enabled = enableStatus;
			btnRush.GetComponent<Collider>().enabled = enableStatus;
			
			if(enableStatus) {
				// Only enabling resets the tween color to white; disabling leaves the last color
				// in place.
				btnRush.tweenTarget.GetComponent<TweenColor>().to = Color.white;
				btnRush.tweenTarget.GetComponent<TweenColor>().enabled = true;
			}
		}
		
		/// <summary>
		/// フィーバーボタンを選択した時やフィーバーモード、バーストフィーバーモードのフィーバーポイントの値を減らす
		/// </summary>
		public void SetDownRushPoint(float speed = 1){
			
			coolDownSpeed = speed;
			
			// A burst uses every point and shows a full burst bar in front. A plain rush uses 150,
			// e.g. 210 leaves 60 for the next fill, and pushes the burst bar behind.
			if(IsBurst())
			{
				rushPoint = 0;
				spriteGaugeBurstRushBar.fillAmount = 1;
				spriteGaugeRushBar.depth = -1;
			}
			else
			{
				rushPoint -= 150f;
				spriteGaugeRushBar.fillAmount = 1;
				spriteGaugeBurstRushBar.depth = -1;
				spriteGaugeRushBar.color = Color.white;
			}
			
			rushPoint = Mathf.Clamp(rushPoint, 0f, 300f);
			// Setting isRush here is what lets RunRushGaugeDownAnimation drain the bars.
			isRush = true;
		}
		
		private bool IsRush(){
			// The current battle part picks the source; outside both parts no rush is reported.
			if(BaseSingleton<MissionBattleManager>.Instance.IsFollwer)
			{
				return BaseSingleton<MissionBattle.Follower.FollowerRushModeManager>.Instance.IsRush;
			}
			else if(BaseSingleton<MissionBattleManager>.Instance.IsBoss)
			{
				return BossPart.BossFeverGauge.Instance.IsFever();
			}
			return false;
		}
		
		private bool IsBurst(){
			if(BaseSingleton<MissionBattleManager>.Instance.IsFollwer)
			{
				return BaseSingleton<MissionBattle.Follower.FollowerRushModeManager>.Instance.IsBurst;
			}
			else if(BaseSingleton<MissionBattleManager>.Instance.IsBoss)
			{
				return BossPart.BossFeverGauge.Instance.IsBurst();
			}
			return false;
		}
		
		private void StartGaugeMaxAnimation(Color color)
		{
			effectBase.color = color;
			effectOutline.color = color;
			rushAnim.Play("RushGauge_Blink");
		}
		
		public float GetMaxRushPoint()
		{
			return MAX_FEVER_POINT;
		}
		
		public float GetMaxBurstRushPoint()
		{
			return MAX_BURST_FEVER_POINT;
		}
		
		private IEnumerator RushGaugeComplete()
		{
			// Waits one frame at a time until the blink animation stops, then adds the tutorial
			// completion task.
			while(rushAnim.isPlaying)
			{
				yield return null;
			}
			
			(new MissionBattle.Follower.TutorialRushGaugeComplete()).AddTask();
		}

		public void RunRushTutorial()
		{
			// Repeat taps in the RUN_RUSH step are ignored.
			if(BaseSingleton<MissionBattle.Follower.FollowerTutorialManager>.Instance.step == MissionBattle.Follower.FollowerTutorialManager.STEP.RUN_RUSH)
			{
				return;
			}
			
			// Clearing onClick drops every handler, including the tutorial one, before the step
			// moves on.
			btnRush.onClick = null;
			
			BaseSingleton<MissionBattle.Follower.FollowerTutorialManager>.Instance.step = MissionBattle.Follower.FollowerTutorialManager.STEP.RUN_RUSH;
			
			MissionBattle.Follower.FollowerTutorialScene1.Instance.SetRunRush(false);
			WorldTimeManager.Instance.SetDefaultTime();
			( new MissionBattle.Follower.TutorialRushMaxKeep()).AddTask();
			( new Rush()).SendEvent();
		}
		
		public void SetTutorialRushEvent()
		{
			System.Collections.Generic.List<EventDelegate> delegates = new System.Collections.Generic.List<EventDelegate>();
			EventDelegate eventDelegate = new EventDelegate();
			eventDelegate.target = this;
			eventDelegate.methodName = "RunRushTutorial";
			delegates.Add(eventDelegate);
			// Replaces the whole click list, so RunRushTutorial, found by method name, is the only
			// handler.
			btnRush.onClick = delegates;
		}
		
		/// <summary>
		/// Returns the bars, flags, drain speed, depths and button to the Init state; rushPoint is
		/// kept.
		/// </summary>
		public void ResetRushEvent()
		{
			isRush = false;
			isRushMax = false;
			isBurstMax = false;
			
			coolDownSpeed = 0;
			
			spriteGaugeRushBar.fillAmount = 0;
			spriteGaugeBurstRushBar.fillAmount = 0;
			spriteGaugeRushBar.depth = 3;
			spriteGaugeBurstRushBar.depth = -1;
			spriteGaugeRushBarOutline.color = colorRush;
			
			EventDelegate.Remove(btnRush.onClick, RunRush);
			EventDelegate.Remove(btnRush.onClick, RunBurstRush);
			SetSpriteName("btn_rush_off");
		}
		
		void SetSpriteName(string spriteName){
			spriteRush.spriteName = spriteName;
			
			// Normal and pressed use the same sprite, so pressing does not change how the button
			// looks.
			btnRush.normalSprite = spriteName;
			btnRush.pressedSprite = spriteName;
		}
	}
}
