/*
 * Drives the battle screen's frame-light and flash effects through one Animator, and lets damage
 * tint the frame red on top of them. Starting either effect saves the frame colour and sets
 * is_play_anim. SetDamageEnd uses that flag to choose between restoring the saved colour and
 * hiding the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleScreenEff : MonoBehaviour {
	public GameObject frame_light_obj;							
	public UISprite frame_light_sp;								
	public GameObject flash_obj;			
	public Animator animator;								
	private Color holdColor;								
	private bool is_play_anim = false;	
	private bool is_damage = false;										
	void Awake () {
		frame_light_sp = frame_light_obj.GetComponent<UISprite>();
	}

	public void StartBlinkFrameLightAnim() {
		is_play_anim = true;
		holdColor = frame_light_sp.color;
		frame_light_obj.SetActive(true);
		animator.SetTrigger("frame_light_blink");
	}

	public void StartFlashAnim() {
		is_play_anim = true;
		holdColor = frame_light_sp.color;
		flash_obj.SetActive (true);
		animator.SetTrigger("screen_flash");
		StartCoroutine(FinishAnims());
	}

	public void SetScreenColor(Color color) {
		frame_light_sp.color = color;
	}

	/// <summary>
	/// Hides the frame light, then skips one frame so the screen_flash trigger can take effect. It
	/// then polls layer 0 until the animator settles in Idle, and only then hides the flash and
	/// clears is_play_anim.
	/// </summary>
	IEnumerator FinishAnims() {
		frame_light_obj.SetActive(false);
		yield return null;
		while(animator.IsInTransition(0) || !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
			yield return null;
		}
		flash_obj.SetActive(false);
		is_play_anim = false; yield break;
	}
	public void AnimationQuite () {
		frame_light_obj.SetActive(false);
		flash_obj.SetActive (false);
		is_play_anim = false;
	}
	public void SetDamageStart() {
		frame_light_obj.gameObject.SetActive(true);
		frame_light_sp.color = Color.red;
	}
	public void SetDamageEnd() {
		if (is_play_anim) {
			frame_light_sp.color = holdColor;
		} else {
			frame_light_obj.gameObject.SetActive (false);
		}
	}
}
