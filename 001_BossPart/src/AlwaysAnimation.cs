/*
 * Drives legacy Animation clips on real time instead of scaled game time, so an effect keeps its
 * real length when Time.timeScale is not 1. Nothing runs until SetCountStart is called. At normal
 * speed, playback is left to Unity.
 */
using UnityEngine;

public class AlwaysAnimation : MonoBehaviour
{
	void Start()
	{
	}

	// アニメーションの終わりと同じタイミングでDestroyできない場合の対処.
	float							startSinceTime;
	bool							isStart = false;

	System.Action					endAction;


	void Update()
	{
		if( isStart == false ) {
			return;
		}

		if( GetComponent<Animation>().isPlaying == false ) {
			return;
		}

		//通常速度なら何もしない
		if( Time.timeScale == 1.0f ) {
			return;
		}

		foreach( AnimationState state in GetComponent<Animation>() ) {
			// 再生中のみ
			string name = state.clip.name;
			if( !GetComponent<Animation>().IsPlaying( name ) ) {
				continue;
			}

			//エフェクトの再生経過時間を取得
			if( startSinceTime == 0.0f ) {
				startSinceTime = Time.realtimeSinceStartup;
			}
			// One start time is shared by every playing clip. It is taken on the first slowed
			// frame, and each clip's time is then set to the real seconds since that moment.
			float diffFrame = Time.realtimeSinceStartup - startSinceTime;

			//経過時間がエフェクト再生時間を過ぎていたら終了
			if( GetComponent<Animation>()[ name ].length < diffFrame ) {
				// A clip that plays once ends by stopping, rewinding, firing endAction and
				// removing only this component. Other wrap modes restart the count.
				if( GetComponent<Animation>().wrapMode == WrapMode.Default ||
					GetComponent<Animation>().wrapMode == WrapMode.Once ) {
					isStart = false;
					startSinceTime = 0.0f;
					GetComponent<Animation>().Stop();
					GetComponent<Animation>().Rewind();

					if( endAction != null ) {
						endAction();
						endAction = null;
					}
					Destroy( this );
					return;
				}
				else {
					startSinceTime = Time.realtimeSinceStartup;
				}
			}
			GetComponent<Animation>()[ name ].time = diffFrame;
		}
	}

	public void SetCountStart( System.Action endAction = null )
	{
		isStart = true;
		this.endAction = endAction;
	}
}
