using UnityEngine;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// 戦艦データクラス
/// </summary>
public class BattleShipData : MonoBehaviour {
	//パーツ番号連想配列データ
	private static PartsList[] parts_list;
	
	/// <summary>
	/// パーツ番号連想配列データを取得する。
	/// </summary>
	/// <returns>パーツ番号連想配列データ</returns>
	public static PartsList[] GetPartsList() {
		//parts_listがnullならXMLファイルからデシリアライズ
		if(parts_list == null) {
			//XMLファイルからデータをインポート
			ImportXmlData();
		}
		
		//返り値
		return parts_list;
	}
	
	/// <summary>
	/// XMLデータの作成
	/// </summary>
	private static void MakeXmlData() {
		//パス文字列
		string path = "parts_list_data.xml";
		
		//XmlSerializerのインスタンス生成
		XmlSerializer serializer = new XmlSerializer(typeof(PartsList[]));
		
		//ファイル書き込みストリームの生成
		using(FileStream file_stream = new FileStream(path, FileMode.Create)) {
			//シリアライズ
			serializer.Serialize(file_stream, parts_list);
		}
	}
	
	/// <summary>
	/// XMLデータのインポート
	/// </summary>
	private static void ImportXmlData() {
		//パス文字列
		string path = "MasterData/parts_list_data";
		
		//XmlSerializerのインスタンス生成
		XmlSerializer serializer = new XmlSerializer(typeof(PartsList[]));
		
		// The path has no extension and no "Textures/" or "Sound/" part, so the bundle lookup
		// matches it by its "MasterData/" directory and the Atlas_General bundle is tried before
		// Resources; a missing asset leaves asset null and the next line throws.
		TextAsset asset = BundleResource.Load(path) as TextAsset;
		
		//読み込みストリームの生成
		using(TextReader reader = new StringReader(asset.text)) {
			// The cache is set only when deserialization succeeds, so a failed import is retried
			// on the next GetPartsList call.
			parts_list = (PartsList[])serializer.Deserialize(reader);
		}
	}
	/// <summary>
	/// パーツデータ
	/// </summary>
	public class PartsData {
		//パーツ位置
		public ShipPartsLocation location;
		//番号
		public int index;
		//パーツ名
		public string parts_name;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PartsData() {}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="location">パーツ位置</param>
		/// <param name="index">番号</param>
		/// <param name="parts_name">パーツ名</param>
		public PartsData(ShipPartsLocation location, int index, string parts_name) {
			// The parameterless constructor stays for XmlSerializer, which needs it to build each
			// element.
			this.location = location;
			this.index = index;
			this.parts_name = parts_name;
		}
	}
	
	/// <summary>
	/// パーツリスト
	/// </summary>
	public class PartsList {
		//キー
		public string key;
		//パーツデータリスト
		public PartsData[] parts_data;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PartsList() {}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="key">キー</param>
		/// <param name="parts_data">パーツデータリスト</param>
		public PartsList(string key, PartsData[] parts_data) {
			// Key and parts_data are public fields so that XmlSerializer reads and writes them by
			// name.
			this.key = key;
			this.parts_data = parts_data;
		}
	}
}
