/*
 * Runs the rush and burst fever periods. StartRush or StartBurstRush shows a band animation and a
 * screen tint and sets FEVER_START. Update then waits for the band animation, sets the fever
 * duration and the gauge's per-second drain, counts down, and calls FinishRush. FinishRush resets
 * the rush points, clears the flags, flashes the screen and calls the rushComplete callback.
 * During the tutorial the countdown can be held in WAIT until SetFeverWait resumes it.
 */
using UnityEngine;
using MissionBattle.Follower;
using MissionBattle.UI;

namespace MissionBattle.Follower {
	/// <summary>
		/// Rush mode manager.
		/// </summary>
	public class FollowerRushModeManager : BaseSingleton<FollowerRushModeManager> {

		/// <summary>
		/// ResetRushPoint subtracts this amount when a normal rush ends.
		/// </summary>
		public const float MAX_RUSH_POINT = 150;
		private const float gaugeSpeed = 300;

		private const float DEC_RUSH_POINT = 0.0f;	// コアを倒すと上がる

		private const float MAX_FEVER_TIME = 5;
		private const float MAX_BURST_TIME = 5;

		// 画面効果
		[SerializeField]
		private BattleScreenEff battleScreenEffect;
		// 全画面.
		[SerializeField]
		public GameObject mainPanel;

		Color yellow = new Color(0.95f, 1.0f, 0.5f, 0.5f);
		Color orange = new Color(1.0f, 0.45f, 0.24f, 0.5f);

		float rushPoint = 0;
		float RushTime = 0;
		float RushTimeMax;

		GameObject rushBand;
		Animation rushBandAnim;

		GameObject prfRushBand;
		GameObject prfBurstBand;

		// BattleScene側のrushGaugeHandler
		MissionBattleRushGaugeHandler rushGaugeHandler;
		
		public bool IsRush
		{
			get;
			private set;
		}
		public bool IsBurst
		{
			get;
			private set;
		}
		
		public int feverIntCount {
			get;
			private set;
		}
		
		public int burstFeverIntCount {
			get;
			private set;
		}
		
		private enum STEP{
			INIT,
			WAIT,
			FEVER_START,
			FEVER_WAIT,
			FEVER_END,
			END,
		}
		
		// ラッシュ終了時に呼ばれるイベント
		public delegate void RushFinish();

		/// <summary>
		/// Called from FinishRush only when a handler is assigned.
		/// </summary>
		public RushFinish rushComplete;

		private STEP step;

		//------------------------------
		// Init()
		//------------------------------
		void Init(){
			
			prfRushBand = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/fever_effect01");
			prfBurstBand = ResourceLoader.Load<GameObject>("Prefabs/SpriteAnimation/BurstRush_Effect01");

			// BattleScene側のrushGaugeHandlerへの参照を取得
			this.rushGaugeHandler = BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_rush_gauge_hl;
			
			// Init完了.
			step = STEP.INIT;
			IsRush = false;
			IsBurst = false;
		}

		protected override void Awake(){
			base.Awake();
		}
		
		void Start () {
			Init();
		}

		//------------------------------
		// Update()
		//------------------------------
		void Update () {
			switch(step){
			case STEP.INIT:
				// INIT lasts one frame before the manager idles in WAIT until a rush starts.
				step= STEP.WAIT;
				break;
			case STEP.WAIT:
				break;
			case STEP.FEVER_START:
				// Called every frame in FEVER_START; it returns early until the band animation
				// stops.
				SetRushTime();
				break;
			case STEP.FEVER_WAIT:
				RushTime-= Time.deltaTime;
				if(RushTime <= 0){
					step = STEP.FEVER_END;
				}
				break;
			case STEP.FEVER_END:
				FinishRush();
				break;
			default:
				break;
			}
		}

		//-----------------------------------
		// ラッシュタイム発動(通常)
		//-----------------------------------
		public void StartRush()
		{
			this.IsRush = true;
			
			SoundManager.PlaySound("se_1033", true);
			
			battleScreenEffect.SetScreenColor(yellow);
			battleScreenEffect.StartBlinkFrameLightAnim();
			
			rushBand = (GameObject)Object.Instantiate(prfRushBand);
            AtlasUtil.CheckAndSetTargetMaterialTexture(rushBand);

			rushBand.transform.parent = mainPanel.transform;
			// The band object created here is destroyed by SetRushTime once its animation ends.
			rushBand.transform.localPosition = Vector3.one;
			rushBandAnim = rushBand.GetComponent<Animation>();
			rushBand.transform.localScale = Vector3.one;
			
			step = STEP.FEVER_START;
		}

		
		//-----------------------------------
		// ラッシュタイム発動(オーバー)
		//-----------------------------------
		public void StartBurstRush()
		{
			this.IsBurst = true;
				
			SoundManager.PlaySound("se_1033", true);

			battleScreenEffect.SetScreenColor(orange);
			battleScreenEffect.StartBlinkFrameLightAnim();

			rushBand = (GameObject)Object.Instantiate(prfBurstBand);
            AtlasUtil.CheckAndSetTargetMaterialTexture(rushBand);
				
			rushBand.transform.parent = mainPanel.transform;
			rushBand.transform.localPosition = Vector3.one;
			rushBandAnim = rushBand.GetComponent<Animation>();
			rushBand.transform.localScale = Vector3.one;

			step = STEP.FEVER_START;
		}
		
		//-----------------------------------
		// ラッシュタイム設定
		//-----------------------------------
		private void SetRushTime()
		{
			if(rushBandAnim.isPlaying){ return; }
			
			Destroy(rushBand);
			rushBand = null;
			
			if(IsRush){
				// Duration is MAX_FEVER_TIME minus half the band clip length; a 2-second clip
				// gives 5 − 1 = 4 seconds. The burst branch also uses MAX_FEVER_TIME, and if both
				// flags are set its value is the one kept.
				RushTime = MAX_FEVER_TIME -  rushBandAnim["fever_eff01"].length /2;
				feverIntCount ++;
			}
			
			if(IsBurst){
				RushTime = MAX_FEVER_TIME -  rushBandAnim["BurstRush_Effect01"].length /2;
				burstFeverIntCount ++;
			}
			
			RushTimeMax = RushTime;

			// The gauge is given the reciprocal of the duration, for example 1 / 4 = 0.25 for a
			// 4-second rush.
			float second = (1.0f / this.RushTimeMax);
			this.rushGaugeHandler.SetDownRushPoint(second);
			
			feverIntCount ++;

			// チュートリアル中なら処理を断続的に止める
			if(MissionBattleManager.IsTutorial){
				// When the tutorial holds the gauge at maximum, an advice task is queued and the
				// countdown waits in WAIT until SetFeverWait is called.
				if(FollowerTutorialManager.Instance.IsMaxKeep){
					new RushStartAdvice().AddTask();
					step = STEP.WAIT;
				}else{
					step = STEP.FEVER_WAIT;
				}
			}else{
				step = STEP.FEVER_WAIT;
			}
		}

		//-----------------------------------
		// ラッシュ終了
		//-----------------------------------
		private void FinishRush(){
			// ラッシュポイントを初期化
			ResetRushPoint();
			
			// ラッシュ状態終了
			this.IsRush = false;
			this.IsBurst = false;
			
			// 全画面フラッシュ
			battleScreenEffect.StartFlashAnim();
			
			// ラッシュ終了時処理
			if(rushComplete != null){
				rushComplete();
				// チュートリアルでバナーに何か載っていたら消す開放する
				if(MissionBattleManager.IsTutorial && BaseSingleton<FollowerTutorialManager>.Instance.tutorialType == MissionBattleWork.TUTORIAL_TYPE.SCENE_2){
					
					FollowerTutorialScene1 tutorial_manager = FollowerTutorialScene1.Instance;
					
					tutorial_manager.RushBtnActiveOff();
					tutorial_manager.SelfActiveOff();
				}
			}
			
			step= STEP.WAIT;
		}
		
		//----------------------------------------
		// ラッシュポイントをリセットする（Fever用）
		//----------------------------------------
		public void ResetRushPoint(){
			if (IsRush) {
				// A normal rush keeps any overflow, for example 170 becomes 20; otherwise the
				// points go back to 0.
				this.rushPoint = this.rushPoint - MAX_RUSH_POINT;
			} else {
				this.rushPoint = 0;
			}
		}
		
		//----------------------------------------
		// ラッシュタイムの終了を受け取る
		//----------------------------------------
		public void SetFeverWait(){
			step = STEP.FEVER_WAIT;
		}
		
		//----------------------------------------
		// ラッシュ中なら下わず前の状態に戻す
		// ミッション開始前、ミッションリトライ、エネミー消去時
		//----------------------------------------
		public void ResetRushEffect(){
			if(! IsRush && ! IsBurst){
				return;
			}
			
			// Once the band has been destroyed, Unity's null comparison treats its Animation as
			// null, so this branch applies only while the band still exists.
			if(rushBandAnim != null){
				rushBandAnim.Stop();
				// Stopping the animation first lets SetRushTime get past its isPlaying check and
				// destroy the band; FinishRush then puts the step back to WAIT.
				SetRushTime();
			}
			FinishRush();
			
			BaseSingleton<MissionBattleManager>.Instance.mission_battle_frame_view_controller.mb_rush_gauge_hl.ResetRushEvent();
			
		}
		
		/// <summary>
		/// OnDestroy this instance.
		/// </summary>
		void OnDestroy(){
			prfRushBand = null;
			prfBurstBand = null;
			// Clearing the shared instance keeps later lookups from returning this destroyed
			// manager.
			BaseSingleton<FollowerRushModeManager>.instance = null;
		}

	}
}
