/*
 * Keeps a static reference to itself and preloads the ship animation clips so other code can reach
 * them through Instance. Awake stores the reference and loads the two dodge clips from one folder
 * and the six move and state clips from another through ResourceLoader. OnDestroy clears the
 * reference. Instance stays null until some manager's Awake has run, and the last manager to wake
 * is the one it returns.
 */
using UnityEngine;

public class AnimationManager : MonoBehaviour {

	//シングルトンのインスタンスにアクセス()
	private static AnimationManager anim_manager;

	//回避モーション
	public AnimationClip kaihi_l;
	public AnimationClip kaihi_r;
	/*艦首移動モーション*/
	public AnimationClip move00;
	public AnimationClip move01;
	public AnimationClip move02;
	public AnimationClip move03;
	/*艦首状態モーション*/
	public AnimationClip boss_00;
	public AnimationClip boss_01;

	public static AnimationManager Instance
	{
		get { return anim_manager; }
	}

	//シングルトン実装
	void Awake () {

		anim_manager = this;
		//艦船アニメーションをロードしていく
		kaihi_l		=ResourceLoader.Load<AnimationClip>	("Ships/animStd/kaihi", true, false);
		kaihi_r		=ResourceLoader.Load<AnimationClip>	("Ships/animStd/kaihi_R", true, false);

		/*すでにあるアニメーションをロードしてくるとき*/
		 string path= "Prefabs/Quest/Anim";
		 move00 =ResourceLoader.Load<AnimationClip>(path+"/ship_move_00", false, false);
		 move01 =ResourceLoader.Load<AnimationClip>(path+"/ship_move_01", false, false);
		 move02 =ResourceLoader.Load<AnimationClip>(path+"/ship_move_02", false, false);
		 move03 =ResourceLoader.Load<AnimationClip>(path+"/ship_move_03", false, false);
		 boss_00=ResourceLoader.Load<AnimationClip>(path+"/ship_boss_00", false, false);
		 boss_01=ResourceLoader.Load<AnimationClip>(path+"/ship_boss_01", false, false);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy()
	{
		// Without this, Instance would keep pointing at a destroyed component after scene teardown
		// instead of returning null.
		anim_manager = null;
	}
}
