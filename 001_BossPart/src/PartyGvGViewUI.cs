/*
 * Holds the popup widgets for the auto-formation preview and fills them from a server response.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartyGvGViewUI : MonoBehaviour
{
	//自動編成のステータス表示用
	[System.Serializable]
	public class GvGAutoFormationView
	{
		public UILabel hpLabel;
		public UILabel atkLabel;
		public UILabel costLabel;
		public UISprite hpRank;
		public UISprite atkRank;
		public Dictionary<int, int> before = new Dictionary<int, int>();
		public Dictionary<int, int> after = new Dictionary<int, int>();
		/// <summary>
		/// Gets preview totals by rebuilding the selected party for a moment. It records the
		/// proposed position-to-char map from the response (key party, or praty when party is
		/// absent) and the current map, loads the proposed members and the response's total_hp and
		/// total_attack, then fills labels and rank sprites. Afterwards it reloads the current
		/// members and restores the old totals. TotalCost and the rank sprite names are read while
		/// the proposed members are loaded.
		/// </summary>
		public void SetInfo(object response)
		{
			before.Clear();
			after.Clear();
			var dic = ((JsonWrapper)response).Dic;
			var members = dic.ContainsKey("party") == true ? dic.GetObject<List<object>>("party") : dic.GetObject<List<object>>("praty");
			foreach(object member in members){
				Dictionary<string, object> d = member as Dictionary<string, object>;
				// A later entry with the same position_id overwrites the earlier one.
				after[d.GetObject<int>("position_id")] = d.GetObject<int>("char_id");
			}
			var data = BaseSingleton<UserDataManager>.Instance.User.CurrentSelectedParty;
			data.UserChars.Each((pair, i) => { before[pair.Key] = pair.Value.CharId; });
			int nowHp = data.TotalHp, nowAtk = data.TotalAttack;
			data.Members.Clear();
			after.Each((pair, i) => { data.SetUserChar(pair.Value, pair.Key); });
			data.TotalHp = dic.GetObject<int>("total_hp");
			data.TotalAttack = dic.GetObject<int>("total_attack");
			hpLabel.text = data.TotalHp.ToString();
			atkLabel.text = data.TotalAttack.ToString();
			costLabel.text = data.TotalCost.ToString();
			hpRank.enabled = true;
			hpRank.spriteName = data.HpRankSpriteName;
			atkRank.enabled = true;
			atkRank.spriteName = data.AttackRankSpriteName;
			data.Members.Clear();
			before.Each((pair, i) => { data.SetUserChar(pair.Value, pair.Key); });
			data.TotalHp = nowHp;
			data.TotalAttack = nowAtk;
		}
	}

	public GvGAutoFormationView auto;
}
