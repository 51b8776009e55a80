/*
 * Parses realtime feed payloads and NPC status. MaintenanceFeed reads a redirect string.
 * BattleJoinFeed turns a list of JSON text entries into a map from user ID to UserStatusJson.
 * NewNPCStatus reads the enemy capital's HP, the NPC rank and one MemberInfo per listed member.
 */
using System.Collections.Generic;

namespace GvG
{
	// メンテナンスフィード用Jsonオブジェクト管理クラス
	public class MaintenanceFeed {
		#region シリアライズ用
        public string redirect;
        #endregion

		public MaintenanceFeed(Dictionary<string, object > json) {
            redirect = DictionaryExtension.GetObject<string>(json, "redirect");
        }
	}

	// 参加ユーザー一覧用Jsonオブジェクト管理クラス
	public class BattleJoinFeed
	{
		// userID, 情報のDictionary
		public Dictionary<int, UserStatusJson> userStatus;

		public BattleJoinFeed(List<object> json)
		{
			userStatus = new Dictionary<int, UserStatusJson>();

			for (int i=0; i<json.Count; i++ )
			{
				// Each element is turned into text, and one leading '[' and one trailing ']' are
				// stripped before deserializing, so "[{...}]" becomes "{...}". Elements must
				// produce non-empty text for the index checks.
				string data = json [i].ToString ();
				if (data [0] == '[') {
					data = data.Remove (0, 1);
				}
				if (data [data.Length - 1] == ']') {
					data = data.Remove (data.Length - 1, 1);
				}

				Dictionary<string, object> parentJson = DataSerializer.Deserialize(data);
				int userId = parentJson.ContainsKey("user_id") ? DictionaryExtension.GetObject<int>(parentJson, "user_id") : -1;
				Dictionary<string, object> userStatusJson = parentJson.ContainsKey("user_status") ? DictionaryExtension.GetObject<Dictionary<string, object>>(parentJson, "user_status") : null;

                // Entries lacking user_id (read as -1) or user_status are skipped. A user_id
                // repeated in the list makes Dictionary.Add throw ArgumentException.
                if (userId != -1 && userStatusJson != null)
				{
					UserStatusJson userStatus = new UserStatusJson(userStatusJson);
					this.userStatus.Add( userId, userStatus );
				}
			}
		}
	}

	// API通信 ユーザー情報データJsonオブジェクト管理クラス 敵
	public class NewNPCStatus
	{
		/// <summary>
		/// These four fields are scratch values reused across members and are overwritten only when
		/// a member has the key. A member missing a key therefore inherits the previous member's
		/// value: with atk 50 on the first member and none on the second, both get atk 50.
		/// </summary>
		private int currentHP;
		private int maxHP;
		private int atk;
		private int user_id;

		public int npcRank;

		public int CapitalHP;
		public int CapitalMaxHP;

            
		public List<MemberInfo> MemberInfo = new List<MemberInfo> ();

		public NewNPCStatus(Dictionary<string, object> json) {

			// CapitalHP and CapitalMaxHP stay 0 when the king object is missing.
			if (json.ContainsKey ("king")) {

				Dictionary<string,object> king = DictionaryExtension.GetObject<Dictionary<string, object>> (json, "king");
				if (king != null) {
					CapitalHP = DictionaryExtension.GetObject<int> (king, "currentHP");
					CapitalMaxHP = DictionaryExtension.GetObject<int> (king, "maxHP");
				}
			}


			if (json.ContainsKey ("npcRank")) {
				npcRank = DictionaryExtension.GetObject<int> (json, "npcRank");
			}

			this.MemberInfo.Clear ();
			if (json.ContainsKey ("members")) {

                List<object> members = DictionaryExtension.GetObject<List<object>>(json, "members");

				if (members != null) {

                    for (int i = 0; i < members.Count; i++)
                    {

                        // The direct cast throws InvalidCastException if a member entry is not a
                        // Dictionary<string, object>.
                        Dictionary<string, object> member = (Dictionary<string, object>)members[i];

                        if (member.ContainsKey("currentHP"))
                        {
                            currentHP = DictionaryExtension.GetObject<int>(member, "currentHP");
                        }
                        if (member.ContainsKey("maxHP"))
                        {
                            maxHP = DictionaryExtension.GetObject<int>(member, "maxHP");
                        }
                        if (member.ContainsKey("atk"))
                        {
                            atk = DictionaryExtension.GetObject<int>(member, "atk");
                        }
                        if (member.ContainsKey("user_id"))
                        {
                            user_id = DictionaryExtension.GetObject<int>(member, "user_id");
                        }

                        // One MemberInfo is added per list entry, in list order, even when the
                        // entry held none of the four keys.
                        this.MemberInfo.Add(new MemberInfo(currentHP, maxHP, atk, user_id));
                    }
                }
			}
		}
	}
		

	/// <summary>
	/// A plain holder for one enemy member's HP, max HP, attack and user ID, copied from
	/// NewNPCStatus's scratch fields.
	/// </summary>
	public class MemberInfo{

		public int currentHP;
		public int maxHP;
		public int atk;
		public int user_id;

		public MemberInfo(int _currentHP,int _maxHP, int _atk,int _user_id){

			currentHP = _currentHP;
			maxHP = _maxHP;
			atk = _atk;
			user_id = _user_id;
		}
	}
}
