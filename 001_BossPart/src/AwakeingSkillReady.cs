/*
 * Holds one awakening-skill-ready record read from a parsed JSON dictionary. Each field is copied
 * only when its key is present, so a missing key leaves an int at 0 and executeDate at null.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwakeingSkillReady
{
	public int userID;
	public int skillID;
	public int skillLV;
	public int characterID;
	public int guildID;
	public string executeDate;
	public AwakeingSkillReady(Dictionary<string, object> json)
	{
		this.userID = 0;
		if (json.ContainsKey("user_id"))
		{
			this.userID = json.GetObject<int>("user_id");
		}
		if (json.ContainsKey("skill_id"))
		{
			this.skillID = json.GetObject<int>("skill_id");
		}
		if (json.ContainsKey("skill_lv"))
		{
			this.skillLV = json.GetObject<int>("skill_lv");
		}
		if (json.ContainsKey("character_id"))
		{
			this.characterID = json.GetObject<int>("character_id");
		}
		if (json.ContainsKey("guild_id"))
		{
			this.guildID = json.GetObject<int>("guild_id");
		}
		// Unlike the snake-case keys above, this key is camel-case, and its value is kept as the
		// raw string without parsing.
		if (json.ContainsKey("executeDate"))
		{
			this.executeDate = json.GetObject<string>("executeDate");
		}
	}
}
