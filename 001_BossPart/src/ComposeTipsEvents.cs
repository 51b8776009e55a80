/*
 * Tutorial tip steps about crew inheritance. Each Talk method replaces the message label text,
 * Talk2 and Talk4 also swap the tutorial picture, and ChangeFaceImage switches the speaker's face
 * sprite. The Talk methods never call each other, so the caller decides their order.
 */
using UnityEngine;

public class ComposeTipsEvents : BaseFSMEvents 
{
	public UILabel message_lbl;
	public UISprite face_img_sp;
	public UITexture tutorial_image;
	
	void Talk1()
	{
		this.message_lbl.text = "継承でさらに船員の能力UP!!";
	}
	void Talk2()
	{
		// [de4f5b] and [ffffff] are NGUI color tags that highlight the bracketed term and then
		// return to white.
		this.message_lbl.text = "[de4f5b]【継承】[ffffff]に成功すれば仲間の船員の力を他の船員に引き継がせることができるよ。";
		Texture2D img = ResourceLoader.Load<Texture2D>("Textures/Tutorial/tutorial_senin_2", true, false);
		this.tutorial_image.mainTexture = (Texture)img;
	}
	void Talk3()
	{
		this.message_lbl.text = "[de4f5b]【継承】[ffffff]には成功率があって、継承確率が低いと失敗しちゃうこともあるんだ。";
	}
	void Talk4()
	{
		this.message_lbl.text = "継承確率はより強い船員を[de4f5b]【継承】[ffffff]させることで高くなるよ。\n100%をこえている状態なら成功確実!";
		Texture2D img = ResourceLoader.Load<Texture2D>("Textures/Tutorial/tutorial_senin_3", true, false);
		this.tutorial_image.mainTexture = (Texture)img;
	}
	void Talk5()
	{
		this.message_lbl.text = "ただ、[de4f5b]【継承】[ffffff]に使った船員は仲間からいなくなっちゃうんだ。";
	}
	void Talk6()
	{
		this.message_lbl.text = "訓練の限界よりもさらに船員を強くすることができるけど、失敗しちゃうこともあるからよく考えて使ってね。";
	}
	
	
	void ChangeFaceImage(string sprite_name)
	{
		this.face_img_sp.spriteName = sprite_name;
	}
}
