/*
 * Holds a scene-wide instance that loads the two guild-battle skill cut-in prefabs in Awake and
 * keeps one inactive copy of each for CutinAnim to borrow by index. Each copy is set to play once
 * and not on its own, so it waits until StartAnim activates and plays it. OnDestroy clears the
 * instance and destroys both copies.
 */
using UnityEngine;

/// <summary>
/// スプライトアニメの素材を管理している
/// </summary>
public class SpriteAnimationManager : MonoBehaviour {

	private static SpriteAnimationManager instance;

	public GameObject prf_gvg_cutin;
	public GameObject prf_gvg_cutin_e;

	public GameObject[] cutin_anim;

	private void Awake(){
		instance = this;

		string file_path = "Prefabs/SpriteAnimation";

		// ギルバトスキルカットイン
		prf_gvg_cutin = ResourceLoader.Load<GameObject>
			(file_path + "/skill_cutin02s", false, false);

		prf_gvg_cutin_e = ResourceLoader.Load<GameObject>
			(file_path + "/skill_cutin02es", false, false);

		int cutin_anim_num = 2;

		cutin_anim = new GameObject[cutin_anim_num];
		// アニメーションの再生等の設定
		for (int i = 0; i < cutin_anim_num; i++) {

			if (i == 0) {
				cutin_anim [i] = (GameObject)GameObject.Instantiate (prf_gvg_cutin);
			} else {
				cutin_anim [i] = (GameObject)GameObject.Instantiate (prf_gvg_cutin_e);
			}
			Animation ani = cutin_anim [i].GetComponent<Animation> (); //アニメーションを取得する
			ani.wrapMode = WrapMode.Once;    //アニメーションを一回だけ再生する

			ani.playAutomatically = false; //自動的にアニメーションを再生させるか

			//カットイン
			cutin_anim [i].SetActive (false); 

		}

	}

	/// <summary>
	/// インスタンス取得
	/// </summary>
	/// <returns>The get.</returns>
	public static SpriteAnimationManager Get(){
		// Returns null before any instance's Awake has run or after it is destroyed; the latest
		// Awake wins.
		return instance;
	}

	private void OnDestroy(){
		instance = null;

		prf_gvg_cutin = null;
		prf_gvg_cutin_e = null;

		if (cutin_anim != null) {
			for (int i = 0; i < cutin_anim.Length; i++) {
				GameObject.Destroy (cutin_anim [i]);
			}
		}
	}
}
