/*
 * Builds a list of effect records from decoded JSON entries, copying type, element and finishTime
 * when present. A stock value may be a dictionary keyed by element numbers or a single count,
 * which is stored under the ALL element key. Keys that match no ELEMENT value and zero counts are
 * dropped, and a record whose stock ends up empty, or whose single count is zero, is left out of
 * arSt; records with no stock key are kept as read.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SkillEffectInfo
{
	// 背景色属性
	public enum ELEMENT
	{
		NORMAL,		/* ノーマル */
		RED,		/* 赤 */
		GREEN,		/* 緑 */
		BLUE,		/* 青 */
		ALL = 99,	/* 全部 */
	};

	public class St
	{
		public int		type;		// SKILL.TYPE
		public int		element;	// BattleDefine.THEME_COLOR
		public string	time;		// 終了時間
		public Dictionary<string, object> stock;
	}
	public List<St>		arSt;

	public SkillEffectInfo( List<object> json )
	{
		arSt = new List<St>();
		arSt.Clear();

		for( int i = 0; i < json.Count; ++i ){
			St tmpSt = new St();
			var record = json[ i ] as Dictionary<string, object>;

			if( record.ContainsKey( "type" ) ){
				tmpSt.type = record.GetObject<int>("type");
			}

			if( record.ContainsKey( "element" ) ){
				tmpSt.element = record.GetObject<int>("element");
			}

			if( record.ContainsKey( "finishTime" ) ){
				tmpSt.time = record.GetObject<string>("finishTime");
			}

			if( record.ContainsKey( "stock" ) ){
				if( (record[ "stock" ] is Dictionary<string, object>) ){
					tmpSt.stock = record.GetObject<Dictionary<string, object>>("stock");
					
				}else{
					tmpSt.stock = new Dictionary<string, object>();

					if( record.GetObject<int>("stock") == 0 ){
						continue;
					}
					tmpSt.stock.Add( ELEMENT.ALL.ToInt().ToString(), record.GetObject<int>("stock") );
				}

				
				if( tmpSt.stock != null ){
					// Iterates a copy because removing from the dictionary being enumerated would
					// throw.
					Dictionary<string, object> tmpStock = new Dictionary<string, object> (tmpSt.stock);
					foreach( KeyValuePair<string, object> keyValue in tmpStock ){
						if( !IsElement( keyValue.Key ) ){
							tmpSt.stock.Remove( keyValue.Key );
						}
					}

					// 個数が0のデータがあったら、削除する
					foreach( ELEMENT value in System.Enum.GetValues(typeof(ELEMENT)) ){
						string tmpCounts;

						tmpCounts = ((int)value).ToString();

						if( !tmpSt.stock.ContainsKey( tmpCounts ) ){
							continue;
						}
						// The boxed count is read through its string form before comparing it with
						// zero.
						if( 0 == int.Parse( "" + tmpSt.stock[ tmpCounts ] ) ){
							tmpSt.stock.Remove( tmpCounts );
						}
					}
					if( tmpSt.stock.Count == 0 ){
						continue;
					}
				}
			}
			arSt.Add( tmpSt );
		}
	}
	public static bool IsElement( string ele )
	{
		// Compares against each enum value's decimal string, so "99" matches ALL while "4" matches
		// nothing.
		foreach( ELEMENT val in System.Enum.GetValues(typeof(ELEMENT)) ){
			if( ele == ((int)val).ToString() ){
				return true;
			}
		}
		return false;
	}
}
