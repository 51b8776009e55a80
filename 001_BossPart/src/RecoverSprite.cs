/*
 * Displays a number with the cure_0 to cure_9 digit sprites by giving the base Init a fixed prefab
 * path and a 30 by 40 size, while the other methods only call the base.
 */
using UnityEngine;

public class RecoverSprite : NumberPlate {

	public RecoverSprite(){
		
	}
	public override void Awake () {
		base.Awake();
	}

	public void Init(Vector3 disp_pos, int disp_num){
		string[] GRAPHIC_NAME = new string[]{"cure_0","cure_1","cure_2","cure_3","cure_4","cure_5","cure_6","cure_7","cure_8","cure_9"};
		Init (disp_pos, disp_num, "Prefabs/GuildBattle/DigitSprite", GRAPHIC_NAME, new Vector2(30f,40f), true);
	}


	public override void Start(){
		base.Start ();
	}
	public override void Update () {
		base.Update();
	}
}
