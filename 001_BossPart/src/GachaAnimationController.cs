/*
 * Runs the three-reel slot animation for a gacha result, then hands control back to the scene that
 * opened it. Start sizes each reel strip to the result's slotType. OnEnable starts StartGachaSlot,
 * which spins the reels in NewGachaAnimation using the pattern that SlotPatternManager registers
 * for the top rarity. The last reel's one-shot onFinished callback starts NewEffect, which plays
 * each pattern stage and then hooks either the next stage or Finish. Finish fades to white and
 * calls GoNext, which the skip button also calls and which destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaAnimationController : MonoBehaviour
{
	public UIButton	SkipBtn;
	public UIPanel panel;

	/// <summary>
	/// Indexed 0 to 2 from Container1 to Container3; index 2 stops last, and its onFinished starts
	/// NewEffect.
	/// </summary>
	private ReelWidget[] Reels;
	private int[] result;
	/// <summary>
	/// Both are set by NewGachaAnimation, and isFever2 clears isFever, so at most one is true;
	/// Finish stops the light effect if either is.
	/// </summary>
	private bool isFever;
	private bool isFever2;

	private int Rarity = 1;

	private LightEffects lightEffects;
	
	private SlotPatternManager slotPatternManager;

	/// <summary>
	/// Counts effect activations; NewEffect picks the grass effect set from its parity.
	/// </summary>
	private int grassCount = 0;

	private const int REEL_PANEL_WIDTH = 248;
	private const int REEL_PANEL_HEIGHT = 172;

	private void Awake()
	{
		AtlasUtil.CheckAndSetAllMaterialTexture();
		// Unity runs Awake before OnEnable, so this component exists by the time the coroutine
		// started in OnEnable reaches NewGachaAnimation.
		slotPatternManager = gameObject.AddComponent<SlotPatternManager>();
	}

	private void Start()
	{
		var anchorObj = transform.FindChild("MainPanel").FindChild("Anchor_BottomRight");
		UIAnchor anchor = anchorObj.GetComponent<UIAnchor>();
		anchor.uiCamera = transform.parent.camera;
		anchor.enabled = true;

		var centerAnchor = transform.Find("MainPanel/Anchor_Center").gameObject;
		lightEffects = centerAnchor.GetComponent<LightEffects>();
		lightEffects.Initialize();
		
		//リール.
		var cont1 = transform.Find("MainPanel/Anchor_Center/Container1").gameObject;
		var reel1 = cont1.GetComponent<ReelWidget>();
		var cont2 = transform.Find("MainPanel/Anchor_Center/Container2").gameObject;
		var reel2 = cont2.GetComponent<ReelWidget>();
		var cont3 = transform.Find("MainPanel/Anchor_Center/Container3").gameObject;
		var reel3 = cont3.GetComponent<ReelWidget>();
		Reels = new ReelWidget[]{reel1, reel2, reel3};
		
		// Any slotType of 5 or less becomes 5 and is written back to the shared result, so
		// NewGachaAnimation reads the same value when it computes spin distance.
		int slotType = GachaResult.Instance.Data.slotType;
		if(slotType <= 5) {
			slotType = 5;
			GachaResult.Instance.Data.slotType = slotType;
		}
		// For slotType 5 the strip is 172 × 5 = 860 tall.
		int height = REEL_PANEL_HEIGHT * slotType;
		Debug.Log("ReelHeight:"+height);
		for(int i = 0; i < Reels.Length; i++) {
			Reels[i].SetDimensions(REEL_PANEL_WIDTH, height);
			//Slot2.
			var slot2 = Reels[i].transform.Find("Slot2");
			slot2.GetComponent<UIWidget>().SetDimensions(REEL_PANEL_WIDTH, height);
			// Star children numbered above slotType, up to STAR_MAX, are hidden on both strips.
			if(slotType < SlotUtil.STAR_MAX) {
				for(int j = slotType+1; j <= SlotUtil.STAR_MAX; j++) {
					slot2.Find("Star"+j).gameObject.SetActive(false);
				}
			}
			// Stacks the two strips: with slotType 5 the offset is 4 × 172 = 688, so Slot2 sits at
			// y 688 and Slot1 at 688 × 2 + 172 = 1548.
			int offset = (slotType-1)*REEL_PANEL_HEIGHT;
			slot2.localPosition = new Vector3(0, offset, 0);
			//Slot1.
			var slot1 = Reels[i].transform.Find("Slot1");
			slot1.GetComponent<UIWidget>().SetDimensions(REEL_PANEL_WIDTH, REEL_PANEL_HEIGHT * slotType);
			if(slotType < SlotUtil.STAR_MAX) {
				for(int j = slotType+1; j <= SlotUtil.STAR_MAX; j++) {
					slot1.Find("Star"+j).gameObject.SetActive(false);
				}
			}
			slot1.localPosition = new Vector3(0, offset*2+REEL_PANEL_HEIGHT, 0);
		}
	}
	
	private void OnEnable()
	{
		// The loading overlay stays up until StartGachaSlot hides it after the reels start.
		BaseSingleton<Loading>.Instance.SetActive(true);
		GachaResultModel ginfo = GachaResult.Instance.Data; 
		Rarity = ginfo.GetMaxRank();
		// Set replaces the click handlers, so enabling again does not stack extra GoNext calls.
		EventDelegate.Set(SkipBtn.onClick, GoNext);
		SkipBtn.pressed = new Color(0.384f, 1f, 0.819f, 1f);
		SkipBtn.hover = new Color(0.384f, 1f, 0.819f, 1f);
		SkipBtn.transform.localPosition = new Vector3(-110f, 63f, 0f);
		
		// The wait inside StartGachaSlot puts NewGachaAnimation after Start, which is where Reels
		// gets filled.
		StartCoroutine(StartGachaSlot(0.5f));
	}

	public void NewGachaAnimation() {
		// Register chooses the patterns for this rarity, and CurrentPattern is read only after it.
		slotPatternManager.Register(Rarity);
		SlotPattern slotPattern = slotPatternManager.CurrentPattern;
		int[] slot = slotPattern.slot;
		int[] slot_result = slotPattern.slot_result;

		// The first fever needs a first-reel result of 4 or more. The second needs the first reel
		// to stop on 3 and the last result to exceed 3, and it cancels the first.
		isFever  = slot_result[0] >= 4;
		isFever2 = (slot[0] == 3 && slot_result[SlotUtil.SLOT_MAX-1] > 3);
		if (isFever2) {
			isFever = false;
		}

		// Rarity 5 with no effect stages makes the last reel spin with an overshooting ease.
		bool isYellowTailBad = false;
		if(Rarity == 5) {
			if(!slotPattern.HasEffect) {
				isYellowTailBad = true;
			}
		}

		for(int i = 0; i < Reels.Length; i++) {
			//移動量・時間の計算.
			float time = i*2f + 2f;
			float distance = GachaResult.Instance.Data.slotType * 4f;
			if(isFever && i == 2) {
				time *= 2f;
				distance *= 2f;
			}
			distance += 1f;
			//値をセットして動かす.
			var easeType = portwebview.Easing.Type.EaseOutCirc;
			if(isYellowTailBad && i == 2) {
				easeType = portwebview.Easing.Type.EaseOutBack;
				time += 2f;
				distance += 2f;
				// Back-ease overshoot for the last reel's move.
				Reels[i].GetParam().s = 0.60158f;
			}
			Reels[i].Move(time, distance, 1, slot[i], easeType);
			if(isFever && i == 1) {
				// The true flag makes each callback one-shot, so it fires once and is then
				// removed.
				EventDelegate.Add(Reels[i].onFinished, new EventDelegate.Callback(Fever), true);
			}
			//最後のリールに止まったら演出を開始.
			EventDelegate.Callback _delegate = NewEffect;
			// Only the last reel, which has the longest time, starts NewEffect; under isFever2 the
			// same stop also starts the light effect.
			if(i == (Reels.Length-1)) {
				EventDelegate.Add(Reels[i].onFinished, _delegate, true);
				//二段目フィーバーの処理
				if (isFever2) {
					EventDelegate.Add(Reels[i].onFinished, new EventDelegate.Callback(Fever), true);
				}
			}
		}
	}

	public IEnumerator StartGachaSlot(float wait=0f) {
		yield return new WaitForSeconds(wait);
		SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0007);
		NewGachaAnimation();
		panel.alpha = 1f;
		BaseSingleton<Loading>.Instance.SetActive(false);
	}

	//演出を開始する.
	public void NewEffect() {
		// Each call plays the current stage; the reel at finish_slot then moves the chain on to
		// the next stage or to Finish.
		SlotPattern pat = slotPatternManager.CurrentPattern;
		int[] slot = pat.slot;
		int[] slot_result = pat.slot_result;
		SlotUtil.Effect[] effect = pat.slot_effect;
		float[] slot_delay = pat.slot_delay;
		if(pat.HasEffect) {
			GameObject[] Effects = null;
			// grassCount grows by 3 per stage, an odd step, so stages alternate sets: a count of 0
			// picks set 1, 3 picks set 2, and 6 picks set 1.
			if((grassCount%2)==0) {
				Effects = lightEffects.GrassEffects1;
			} else {
				Effects = lightEffects.GrassEffects2;
			}
			//黄色テール.
			if (CheckYellowTail()) {
				// Only on the last stage with a matching sum: stops the running light effect and
				// plays the second one.
				lightEffects.StopEffect();
				lightEffects.PlayEffect2();
			}
			for(int i = 0; i < Reels.Length; i++) {
				// The step passed to Move is slot_result minus slot, for example 5 − 3 = 2. A reel
				// whose effect duration is not positive is not moved.
				int result = slot_result[i] - slot[i];
				Reels[i].delayTime = slot_delay[i];
				if(effect[i].duration > 0f) {
					Reels[i].Move(effect[i], result);
				}
				//演出（spine）再生
				Effects[i].SetActive(true);
				Effects[i].GetComponent<Animation>().Play();
				grassCount++;
				//遅延用.
				if(i == pat.finish_slot) {
					// Registration is put off one frame through DelayReelDelegate rather than made
					// while this onFinished callback is still running.
					StartCoroutine(DelayReelDelegate(() => {
						float finishDelay = pat.finish_delay;
						Reels[pat.finish_slot].delayFinishTime = finishDelay;
						// With a next stage, that stage's finish_slot reel calls NewEffect again.
						// Otherwise Finish is hooked, and a bad pattern also stops the light on
						// onFinishedFast.
						if(slotPatternManager.HasNext) {
							SlotPattern _nextPat = slotPatternManager.Next;
							EventDelegate.Add(Reels[_nextPat.finish_slot].onFinished, new EventDelegate.Callback(NewEffect), true);
						} else {
							//フィニッシュの演出を入れる.
							EventDelegate.Add(Reels[pat.finish_slot].onFinished, new EventDelegate.Callback(Finish), true);
							if(slotPatternManager.IsBadPattern) {
								Debug.Log("BadPattern..");
								EventDelegate.Add(Reels[pat.finish_slot].onFinishedFast, new EventDelegate.Callback(lightEffects.Stop), true);
							}
						}
					}));
				}
			}
		} else {
			// Without effect stages, Finish runs after finish_delay seconds.
			StartCoroutine(DelayAction(pat.finish_delay, Finish));
		}
	}

	IEnumerator DelayReelDelegate(System.Action action = null) {
		yield return null;
		if(action != null) action();
	}

	public void Fever() {
		lightEffects.PlayEffect();
	}
	
	public void Finish() {
		SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0017);
		if(isFever || isFever2) {
			if(lightEffects != null) lightEffects.StopEffect();
		}
		var white = transform.Find("MainPanel/Anchor_Center/FadeWhite").gameObject;
		TweenAlpha tweenAlpha = white.GetComponent<TweenAlpha>();
		tweenAlpha.duration = 1.0f; 
		tweenAlpha.from = 0f;
		tweenAlpha.to = 1f;
		tweenAlpha.enabled = false;
		white.SetActive(true);
		tweenAlpha.PlayForward();
		// Set replaces earlier handlers, so the end of the fade calls GoNext once.
		EventDelegate.Set(tweenAlpha.onFinished, () => {
			GoNext(); 
		});
	}

	IEnumerator DelayAction(float wait, System.Action action = null) {
		// With a wait of zero or less, the action runs at once, inside the StartCoroutine call.
		if(wait > 0) yield return new WaitForSeconds(wait); 
		if(action != null) action();
	}

	/// <summary>
	/// True only on the last stage, and only when the final results add up to 6 per slot, for
	/// example 6 + 6 + 6 over three slots.
	/// </summary>
	bool CheckYellowTail() {
		//コンプ(黄色テール).
		if(!slotPatternManager.HasNext) {
			SlotPattern pat = slotPatternManager.CurrentPattern;
			int[] slot_result = pat.slot_result;
			int sum = 0;
			for(int i = 0; i < SlotUtil.SLOT_MAX; i++) {
				sum += slot_result[i];
			}
			if(sum == (6 * SlotUtil.SLOT_MAX)) {
				return true;
			}
		}
		return false;
	}

	public void GoNext() {
		// Destroy takes effect at the end of the frame, so the lines below still run. In GachaTop
		// the gacha manager's second scene object is shown; in any other scene, the tutorial
		// manager's.
		DestroyObject(gameObject);
		if(Application.loadedLevelName == "GachaTop") {
			GachaManager.instance.scenes_obj_list[1].SetActive(true);
		} else {
			TutorialGachaTopManager2.instance.scenes_obj_list[1].SetActive(true);
		}
	}
}
