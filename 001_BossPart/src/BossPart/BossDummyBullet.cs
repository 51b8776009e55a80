using UnityEngine;

namespace BossPart
{
	/// <summary>
	/// ダミー弾クラス.
	/// </summary>
	public class BossDummyBullet : BossTargetBulletBase
	{
		/// <summary>
		/// Awake this instance.
		/// </summary>
		public override void Awake ()
		{

		}
		
		/// <summary>
		/// ターゲット設定.
		/// </summary>
		public void Init (UnityEngine.GameObject mark)
		{
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		public override void Start ()
		{
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		public override void Update ()
		{
		}

		/// <summary>
		/// 弾削除時の処理をする（マークなど）
		/// </summary>
		public override void Destroy ()
		{
			BossTargetMark target_mark = gameObject.GetComponent<BossTargetMark>();
			if(target_mark != null){
				// Removes the mark component before the object itself; the object goes away at the
				// end of the frame either way.
				Destroy (target_mark);
			}
			Destroy (this.gameObject);
		}

		/// <summary>
		/// マークをタッチ出来るかどうかを設定
		/// これを呼ぶことで、マークをタッチ出来なくする.
		/// </summary>
		public override void MarkTouchDisable()
		{
			BossTargetMark target_mark = gameObject.GetComponent<BossTargetMark>();
			// Requires a BossTargetMark on this object; without one this throws.
			target_mark.SetLock(true);
		}
	}
}
