/*
 * Holds one mission's settings read from a parsed JSON dictionary; SetInfo copies each key into
 * its field through the GetObject extension.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionInfo {
	public int id;
	public int space_id;
	public int type;
	public string nameData;
	public string description;
	public int story_view_flag;
	public int sequence;
	public string banner_image;	
	public int user_boss_id;
	public bool is_raid_event;
	public float turn_limit;
	public int boss_hp;
	public int add_damage;
	
	public MissionInfo() {
	}
	
	public void SetInfo(Dictionary<string, object> json) {
		id = json.GetObject<int>("id",false);
		space_id = json.GetObject<int>("space_id",false);
		type = json.GetObject<int>("type",false);
		// The key in the data is name; it is stored in nameData.
		nameData = json.GetObject<string>("name",false);
		description = json.GetObject<string>("description",false);
		story_view_flag = json.GetObject<int>("story_view_flag",false);
		sequence = json.GetObject<int>("sequence",false);
		banner_image = json.GetObject<string>("banner_image",false);
		user_boss_id = json.GetObject<int>("user_boss_id",false);
		// The data holds an integer here: exactly 1 becomes true, and any other value, 0 or 2
		// alike, becomes false.
		is_raid_event = json.GetObject<int>("is_raid_event",false)== 1 ? true : false;
		turn_limit = json.GetObject<float>("turn_limit",false);
		boss_hp = json.GetObject<int>("boss_hp",false);
		add_damage = json.GetObject<int>("add_damage",false);
	}
}
