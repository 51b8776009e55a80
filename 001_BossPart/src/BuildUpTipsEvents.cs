/*
 * Sets the message text for three tutorial pages about training and swaps the face sprite; the
 * bracketed hex codes are NGUI color tags.
 */
using UnityEngine;


public class BuildUpTipsEvents : BaseFSMEvents {
	public UILabel message_lbl;

	public UISprite face_img_sp;

	//1ページ目
	private void Talk1() {
		this.message_lbl.text = "訓練で船員を強化しよう!!";
	}

	//2ページ目
	private void Talk2() {
		this.message_lbl.text = "[de4f5b]【訓練】[ffffff]では[de4f5b]【CP】[ffffff]を使って仲間にした船員を強くすることができるよ!";
	}


	//3ページ目
	private void Talk3() {
		this.message_lbl.text = "[de4f5b]【CP】[ffffff]はミッションや艦隊戦で手に入るから、たくさん集めて最高の部隊を目指そう!";
	}

	private void ChangeFaceImage(string sprite_name) {
		this.face_img_sp.spriteName = sprite_name;
	}
}
