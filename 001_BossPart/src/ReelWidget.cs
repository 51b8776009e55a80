/*
 * Animates a two-strip slot reel. Start caches Slot1 and Slot2 with their start positions and
 * registers the TweenValue finish handler, so it must run before Move. Move waits delayTime, then
 * tweens a value from 0 to a computed offset. While isMove is set, Update passes the tween value
 * to StepHandler, and Rolling places both strips and leapfrogs one over the other. When the tween
 * ends, the handler snaps to the target, runs onFinishedFast at once and onFinished after
 * delayFinishTime, and plays a sound.
 */
using UnityEngine;
using portwebview;

// リール用Widget. ガシャの結果演出に使用.
public class ReelWidget : UIWidget {
	
	private const int STAR_MAX = 6;
	
	private GameObject Slot1;
	private GameObject Slot2;
	private GameObject Slot3;
	private UIWidget c_slot1;
	private UIWidget c_slot2;
	private UIWidget c_slot3;
	private Vector3 position1;
	private Vector3 position2;
	private Vector3 position3;
	
	private Vector3 value = Vector3.zero;
	private Vector3 to = Vector3.zero;
	private TweenValue tween;
	private bool isMove;
	
	private const float UNIT_HEIGHT = 172; //リールのキャライラストの1体分の高さ
	
	public int Result {get;set;}
	
	public float delayTime {get;set;}
	public float delayFinishTime {get;set;}
	
	public System.Collections.Generic.List<EventDelegate> onFinished;
	public System.Collections.Generic.List<EventDelegate> onFinishedFast;
	
	/// <summary>
	/// 初期化
	/// </summary>
	void Start () {
		Slot1 = transform.Find("Slot1").gameObject;
		Slot2 = transform.Find("Slot2").gameObject;
		c_slot1 = Slot1.GetComponent<UIWidget>();
		c_slot2 = Slot2.GetComponent<UIWidget>();
		position1 = Slot1.transform.localPosition;
		position2 = Slot2.transform.localPosition;
		
		// スロット停止時の動作メソッド追加
		tween = this.GetComponent<TweenValue>();
		tween.ignoreTimeScale = false;
		EventDelegate.Set(tween.onFinished, delegate() {
			// Snaps to the stored target so the reel rests exactly on the result even if the last
			// tween step fell short. isMove is cleared next so Update stops moving the strips.
			value.Set(to.x, to.y, to.z);
			StepHandler(to);
			
			isMove = false;
			this.tween.enabled = false;
			
			/*****************
			 * nguiアニメーションの値が1024にならなく0にもならない対策
			 * 位置異常等がでるので 対象のwidgetのheightで割った値にしておく
			 *******************/
			value.y = value.y % c_slot1.height;
			// Resetting lets the same tween play again from 0 on the next Move.
			tween.ResetToBeginning();
			
			// スロットの回転によって待機している処理を実行
			if(onFinishedFast != null)
				EventDelegate.Execute(onFinishedFast);
			
			// 指定時間待機
			this.WaitThenCallbackRoutine(delayFinishTime, () => {
				// リール停止して表示する
				if(onFinished != null)
					EventDelegate.Execute(onFinished);
			});
			
			// SE 再生
			SoundManager.instance.PlaySE(SoundManager.SELabel.SE_0008);
		});
	}
	
	/// <summary>
	/// 毎フレーム
	/// </summary>
	void Update () {
		if (isMove) {
			StepHandler(tween.value);
		}
	}
	
	/// <summary>
	/// 起動
	/// </summary>
	public void Move(float duration=2f, float count=5f, int dir=1, int result=1, Easing.Type easing=Easing.Type.EaseOutCirc) {
		float position = 0;
		this.WaitThenCallbackRoutine(delayTime, () => {
			position1 = Slot1.transform.localPosition;
			position2 = Slot2.transform.localPosition;
			
			// 回転数からずらし値を算出する
			int slotType = GachaResult.Instance.Data.slotType;
			// Example: height 1200, count 5, slotType 6 and result 2 give 6000 - 2 * 200 = 5600,
			// so the tween runs to y -5600. That is five full strip heights less two slots.
			position = (c_slot1.height * count) - ( result * ((float)c_slot1.height / (float)slotType));
			
			// 斜め抽選の場合は移動方向を反転する
			if(dir<0) {
				// With the same numbers, dir < 0 gives -6400, so the tween runs upward to +6400.
				position = -(c_slot1.height * count) - ( result * ((float)c_slot1.height / (float)slotType));
			}
			
			this.Result = result;
			
			// tween作成
			tween.EMethod        = easing;
			// duration
			tween.duration       = duration;
			// 始点の値
			tween.from           = new Vector3(0, 0, 0);
			// 終点の値
			tween.to             = new Vector3(0, -position, 0);
			// Kept apart from tween.to so the finish handler can apply the exact target.
			to = new Vector3(0, -position, 0);
			
			tween.enabled        = true;
			
			// 単発
			tween.style          = UITweener.Style.Once;
			// USE_THIS
			tween.EMethodParam   = easing;
			// 始点
			tween.param.b        = 0;
			// 変化量
			tween.param.c        = -position;
			// duration
			tween.param.d        = duration;
			
			isMove = true;
			tween.PlayForward();
		});
	}
	
	public void Move(SlotUtil.Effect effect, int result) {
		Move(effect.duration, effect.count, effect.dir, result, effect.easing);
	}
	
	/// <summary>
	/// スロットの絵柄が途中でなくなることを防ぐ. ローリング処理.
	/// </summary>
	public void Rolling(Vector3 val) {
		// C# % keeps the sign of the value, so with height 1200, -5600 gives -800 and 6400 gives
		// 1600. Each strip stays within two heights of its start.
		float posY1 = val.y % ((float) c_slot1.height * 2f);
		float posY2 = val.y % ((float) c_slot2.height * 2f);
		
		// ローリング
		val.y = posY1;
		Slot1.transform.localPosition = position1 + val;
		val.y = posY2;
		Slot2.transform.localPosition = position2 + val;
		
		
		// 対象の位置からローリングを実行
		Vector3 pos = Vector3.zero;
		// Once Slot1 is more than one sixth of a height below y 0, it is placed one height above
		// Slot2, so the two strips swap order as they scroll down.
		if (Slot1.transform.localPosition.y <= (-c_slot1.height / (float) STAR_MAX)) {
			pos = new Vector3(0, (float) c_slot1.height, 0);
			Slot1.transform.localPosition = Slot2.transform.localPosition + pos;
		}
		
		if (val.y < 0) {
			if (Slot2.transform.localPosition.y <= (-c_slot2.height / (float) STAR_MAX)) {
				pos = new Vector3(0, (float) c_slot2.height, 0);
				Slot2.transform.localPosition = Slot1.transform.localPosition + pos;
			}
		} else {
			// For upward motion, a strip that rises above Slot1's start is placed one height below
			// the other.
			if (Slot1.transform.localPosition.y > position1.y) {
				pos = new Vector3(0, (float) -c_slot1.height, 0);
				Slot1.transform.localPosition = Slot2.transform.localPosition + pos;
			}
			
			if (Slot2.transform.localPosition.y > position1.y) {
				pos = new Vector3(0, (float) -c_slot1.height, 0);
				Slot2.transform.localPosition = Slot1.transform.localPosition + pos;
			}
		}
	}
	
	public void StepHandler(Vector3 val) {
		value = val;

		// 対象の位置からローリングを実行
		Rolling(value);
		
		// tweenのstepsでループしてくることがある為　対象Widgetの大きさで割ったあまりを取得する
		value.y %= c_slot1.height;
	}
	
	private float getYPositionForRarity(int rarity=1) {
		float height = UNIT_HEIGHT;
		float addY = -UNIT_HEIGHT;
		// This gives UNIT_HEIGHT times (rarity - 1): rarity 1 gives 0 and rarity 3 gives 344.
		return addY + (UNIT_HEIGHT * rarity);
	}
	
	public void BeginMove() {
		// Lets Update drive the strips from the tween's current value without starting a new
		// tween.
		isMove = true;
	}
	
	public Easing.Param GetParam() {
		return tween.param;
	}
}
