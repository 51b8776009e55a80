/*
 * Records whether a gacha result offers one more draw and, if so, for which gacha and with what
 * count, reading one of three alternative sub-dictionaries.
 */
using System.Collections.Generic;


public partial class GachaResultModel
{
	public class GachaResultOneMore {

		public int gacha_id{get;set;}
		public int num{get;set;}
		public bool is_one_more{ get; set;}
		public GachaResultOneMore() {
		}
		
		public GachaResultOneMore(Dictionary<string, object> data, int _num) {
			SetData (data, _num);
		}
		
		public void SetData (Dictionary<string, object> data, int _num)
		{
            // is_one_more starts true and is cleared only for null data; in that case num takes
            // _num, which GachaResultModel passes as crystalNum.
            is_one_more = true;
			if(data == null){
				is_one_more = false;
				num = _num;
				return;
			}
			Dictionary<string, object> gachaBody = null;
			// Keys are tried in the order crystal, ticket, gachap, and the first one found wins.
			// For example, data holding only ticket with gacha_id 7 and ticketNum 2 gives gacha_id
			// 7 and num 2.
			if (data.ContainsKey("crystal")) {
				gachaBody = data.GetObject<Dictionary<string, object>>("crystal");
				gacha_id = gachaBody.GetObject<int> ("gacha_id");
                num = gachaBody.GetObject<int>("crystalNum");
			} else if (data.ContainsKey("ticket")) {
				gachaBody = data.GetObject<Dictionary<string, object>>("ticket");
				gacha_id = gachaBody.GetObject<int> ("gacha_id");
                num = gachaBody.GetObject<int>("ticketNum");
			} else if (data.ContainsKey("gachap")) {
				gachaBody = data.GetObject<Dictionary<string, object>>("gachap");
				gacha_id = gachaBody.GetObject<int> ("gacha_id");
                num = gachaBody.GetObject<int>("gachaPoint");
			}
		}

	}
}
