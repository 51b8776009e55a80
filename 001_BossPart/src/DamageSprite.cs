using UnityEngine;

/// <summary>
/// Guild battle damage number shown over the damaged ship.
/// </summary>
public class DamageSprite : NumberPlate
{
	public void Init(Vector3 disp_pos, int disp_num)
	{
		// Index i is the sprite of digit i.
		string[] sprite_names = new string[]{ "num_damage_0", "num_damage_1", "num_damage_2", "num_damage_3", "num_damage_4",
			"num_damage_5", "num_damage_6", "num_damage_7", "num_damage_8", "num_damage_9" };
		base.Init(disp_pos, disp_num, "Prefabs/GuildBattle/DigitSprite", sprite_names, new Vector2(30f, 40f), true);
	}
}
