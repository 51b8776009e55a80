/*
 * Wraps a user selection record: a type and a selected id. Only the selected id can be changed,
 * and it is written straight into the record's dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class TUserSelect : BaseModel 
{
	readonly static string KEY_TYPE = "type";
	readonly static string KEY_SELECT_ID = "select_id";
	
	public TUserSelect() {}

	public TUserSelect(Dictionary<string, object> data) 
		: base(data) {}

	public int Type {
		get { return GetInt(KEY_TYPE); }}

	public int SelectId { 	
		get { return GetInt(KEY_SELECT_ID); }			
		set { data[KEY_SELECT_ID] = value; }}


}
