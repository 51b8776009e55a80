/*
 * Target bullet that keeps only its target mark: its lifecycle hooks do nothing, and it acts only
 * when destroyed or locked.
 */
using UnityEngine;

/// <summary>
/// ダミー弾クラス
/// ターゲットマークのみ残っているタイプのオブジェクト
/// </summary>
public class DummyBullet : TargetBulletBase
{
    // Awake.
    public override void Awake()
    {
    }

    // ターゲットマーク初期化.
    public void Init(GameObject mark)
    {
    }

	// Start
    public override void Start()
	{
	}

	// 更新処理.
	public override void Update()
    {
	}

	// 削除処理.
    public override void Destroy()
    {
        TargetMark dtmk = this.gameObject.GetComponent<TargetMark>();
        if(dtmk != null)
        {
            Destroy(dtmk);
        }
        Destroy(this.gameObject);
    }

    // タッチ不能にする.
    public override void MarkTouchDisable()
    {

        // Locking the attached TargetMark is what stops touches on this dummy.
        TargetMark dtmk = this.gameObject.GetComponent<TargetMark>();
        dtmk.SetLock(true);
    }
}
