/*
 * FSM event handlers for the mission tips dialogue: each Talk method puts one fixed line into
 * message_lbl, and ChangeFaceImage switches the speaker's face sprite by name.
 */
using UnityEngine;

public class MissionTipsEvents : BaseFSMEvents
{
	public UILabel message_lbl;
	public UISprite face_img_sp;

	void Talk1() 
	{
		message_lbl.text = "ミッションを受けよう!!";
	}

	void Talk2()
	{
		message_lbl.text = "空域探索は艦隊連盟からの[de4f5b]【ミッション】[ffffff]を受けることで進めていくよ!";
	}

	void Talk3()
	{
		message_lbl.text = "空域探索には空賊や、宝を独り占めにしようとする冒険者みたいな無法者との戦闘は避けられないから、十分に注意して!";
	}

	void Talk4()
	{
		message_lbl.text = "さぁ、世界地図の完成を目指して、果てなき空に飛び立とう!";
	}

	void ChangeFaceImage(string sprite_name)
	{
		face_img_sp.spriteName = sprite_name;
	}

	void OnDestroy()
	{
		this.fsm = null;
		this.face_img_sp = null;
	}
}
