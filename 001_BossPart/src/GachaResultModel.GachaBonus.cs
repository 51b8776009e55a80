/*
 * Holds one bonus entry from a gacha result, filled from a string-keyed dictionary whose amount
 * key lands in num. GachaResultModel builds one of these for each element of its gachaBonus list.
 */
using System.Collections.Generic;


public partial class GachaResultModel
{
    /// <summary>
    /// ガチャのボーナス
    /// </summary>
	public	class GachaBonus {

        public string name {get;set;}
        public int object_category {get;set;}
        public int object_id {get;set;}
        public string unit {get;set;}
        public int num {get;set;}
        public string description {get;set;}

		public GachaBonus() {
		}

		public GachaBonus(Dictionary<string, object> data) {
			SetData (data);
		}

        /// <summary>
        /// A null dictionary leaves every field at its current value, so a bonus built from a list
        /// entry that is not a dictionary keeps its defaults.
        /// </summary>
        public virtual void SetData(Dictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }
            name = data.GetObject<string>("name");
            object_category = data.GetObject<int>("object_category");
            object_id = data.GetObject<int>("object_id");
            unit = data.GetObject<string>("unit");
            num = data.GetObject<int>("amount");
            description = data.GetObject<string>("description");
        }
        
        public override string ToString()
        {
            // description is left out of the text.
            return string.Format("name: {0}, object_category: {1}, object_id: {2}, unit: {3}, num: {4}", name , object_category , object_id , unit , num);
                    }
	}

}
