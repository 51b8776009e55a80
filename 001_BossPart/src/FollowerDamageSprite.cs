/*
 * Damage number built on NumberPlate: draws digits with the num_damage sprites, staggers an effect
 * across the digits on Start, then reports itself through an optional callback.
 */
using UnityEngine;
using System;

public class FollowerDamageSprite : NumberPlate {
	private Action<object> mCallback;
	
	public override void Awake() {
		base.Awake();
	}
	
	public void Init(Vector3 disp_pos, long disp_num, float ratio = 1.25f, Action<object> callback = null)
	{
		String[] digit_sprite_path =
			new string[]
		{
			"num_damage_0",
			"num_damage_1",
			"num_damage_2",
			"num_damage_3",
			"num_damage_4",
			"num_damage_5",
			"num_damage_6",
			"num_damage_7",
			"num_damage_8",
			"num_damage_9"};


		// Each digit is 24 by 26 scaled by ratio; the default 1.25 gives 30 by 32.5.
		Init(disp_pos, disp_num, "Prefabs/Quest/DigitSprite", digit_sprite_path, new Vector2(24f*ratio, 26f*ratio), true);
		mCallback = callback;
	}

	public override void Start()
	{
		base.Start();
		
		// Delay grows by 0.1 per digit index: digit 0 starts at 0, digit 2 at 0.2.
		digit_sprite.Each((go, i) => {
			AttachEffect(go, 0.1f * i);
		});

		if(mCallback != null)
		{
			mCallback(this);
		}
	}
	
	/// <summary>
	/// Left empty, so the base Update does no per-frame work for this sprite.
	/// </summary>
	public override void Update()
	{
	}
}
