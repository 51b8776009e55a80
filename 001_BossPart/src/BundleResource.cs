/*
 * Maps a resource path to an AssetBundle file name and loads the asset from that bundle, falling
 * back to Resources.Load. The static constructor fills the prefab, texture and sound folder tables
 * once, before any member is used. GetBundleName checks a path against them in a fixed order:
 * prefab folders first, then Sound/, then Textures/. Both Load overloads use its result.
 * GetGroupString splits character assets into bundles by the last digit of their id, and Md5Sum
 * hex-encodes an MD5 digest.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;

/// <summary>
/// AssetBundleを使用した動的リソース処理
/// </summary>
public class BundleResource {
	//Prefabのサブディレクトリ情報<AssetBundleの名称,<サブディレクトリ相対パス>>
	private static Dictionary<string, string[]> prefab_sub_dir_list;
	//テクスチャのサブディレクトリ情報<AssetBundleの名称,<サブディレクトリ相対パス>>
	private static Dictionary<string, string[]> texture_sub_dir_list;
	//サウンドのサブディレクトリリスト
	private static List<string> sound_sub_dir_list;
	
	/// <summary>
	/// 静的コンストラクタ
	/// </summary>
	static BundleResource() {
		//Prefabサブディレクトリ情報の初期化
		prefab_sub_dir_list = new Dictionary<string, string[]>();
		// Each key becomes part of a bundle name: a match on any listed folder gives
		// Prefab_<key>.unity3d. Only the last segment of each entry is compared.
		prefab_sub_dir_list.Add("Atlas_General", 
			new string[]{"/AssetBundle/Resources/Atlas", 
			             "/AssetBundle/Resources/Prefabs", 
			             "/AssetBundle/Resources/Shaders", 
			             "/AssetBundle/Resources/Capitals",
						 "/AssetBundle/Resources/CapitalCollider", 
						 "/AssetBundle/Resources/Effects", 
			             "/AssetBundle/Resources/MasterData" });
		prefab_sub_dir_list.Add("Ship", 
			new string[]{"/AssetBundle/Resources/Ships",
						 "/AssetBundle/Resources/ShipCollider"});
		prefab_sub_dir_list.Add("Parts",
			new string[]{"/AssetBundle/Resources/Parts"});
		prefab_sub_dir_list.Add("Sky",
			new string[]{"/AssetBundle/Resources/Sky"});
		
		
		//テクスチャサブディレクトリ情報の初期化
		texture_sub_dir_list = new Dictionary<string, string[]>();
		// Only the last segment of each entry is used, and it is compared with the folder right
		// after Textures/. The Sound/se entry can therefore only match a path such as
		// Textures/se/x.
		texture_sub_dir_list.Add("Chara", 
			new string[]{"/AssetBundle/Resources/Textures/gvg_chat", 
			             "/AssetBundle/Resources/Textures/gvg_skill", 
			             "/AssetBundle/Resources/Textures/quest_btn", 
			             "/AssetBundle/Resources/Textures/icon",
			             "/AssetBundle/Resources/Sound/se" });
		texture_sub_dir_list.Add("Parts", 
			new string[]{"/AssetBundle/Resources/Textures/parts" });
		texture_sub_dir_list.Add("Ship", 
			new string[]{"/AssetBundle/Resources/Textures/ships" });
		texture_sub_dir_list.Add("Etc", 
			new string[]{"/AssetBundle/Resources/Textures/bg",
						 "/AssetBundle/Resources/Textures/CharaIcon",
						 "/AssetBundle/Resources/Textures/challenge_Panel",
						 "/AssetBundle/Resources/Textures/CrewManagement",
						 "/AssetBundle/Resources/Textures/Gacha",
						 "/AssetBundle/Resources/Textures/GvG",
						 "/AssetBundle/Resources/Textures/Login",
						 "/AssetBundle/Resources/Textures/Mission",
						 "/AssetBundle/Resources/Textures/MyPage",
						 "/AssetBundle/Resources/Textures/Story",
						 "/AssetBundle/Resources/Textures/Tutorial",
						 "/AssetBundle/Resources/Textures/Fleet"});
		
		//サウンドサブディレクトリ情報の初期化
		sound_sub_dir_list = new List<string>{"Bgm", "se"};
	}
	
	/// <summary>
	/// 未使用のAssetを解放する
	/// </summary>
	public static void UnloadUnusedAssets() {
		//未使用のリソースをアンロードする。
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// prefab用サブディレクトリリストを取得する
	/// </summary>
	/// <returns>prefab用サブディレクトリ情報</returns>
	public static Dictionary<string, string[]> GetPrefabSubDirList() {
		return prefab_sub_dir_list;
	}
	
	/// <summary>
	/// サウンド用サブディレクトリリストを取得する
	/// </summary>
	/// <returns>サウンド用サブディレクトリリスト</returns>
	public static List<string> GetSoundSubDirList() {
		return sound_sub_dir_list;
	}
	
	/// <summary>
	/// テクスチャ用サブディレクトリリストを取得する
	/// </summary>
	/// <returns>テクスチャ用サブディレクトリ情報</returns>
	public static Dictionary<string, string[]> GetTextureSubDirList() {
		return texture_sub_dir_list;
	}
	
	/// <summary>
	/// AssetBundleの名称を取得する
	/// </summary>
	/// <returns>AssetBundleの名称</returns>
	private static string GetBundleName(string path) {
		//keyであるAssetBundleの名称でループ
		foreach (var d in prefab_sub_dir_list) {
			//AssetBundleの名称を取得
			string bundle_name = d.Key;
			//すべてのサブディレクトリパスでループ
			foreach (var sub_dir in d.Value) {
				//最後のディレクトリ名を取得する
				string[] split_sub_dirs = sub_dir.Split('/');
				// Example: "/AssetBundle/Resources/Prefabs" gives "Prefabs/", so
				// "Prefabs/Enemy/boss" returns Prefab_Atlas_General.unity3d. The test is a
				// case-sensitive substring match, so "Textures/parts/" does not match "Parts/".
				string last_dir_name = split_sub_dirs[split_sub_dirs.Length - 1] + "/";
				
				//最後のディレクトリが引数pathに含まれているかを確認する
				if(path.Contains(last_dir_name)) {
					//AssetBundleのファイル名を取得して返す
					return "Prefab_" + bundle_name + ".unity3d";
				}
			}
		}
		
		// This is reached only when no prefab folder matched. A file name starting with cv_
		// returns a character texture bundle on the first loop pass, whatever its folder. Other
		// names need Sound/Bgm/ or Sound/se/, so "Sound/se/click" gives Sound_se.unity3d; any
		// other path falls through to the Textures check.
		if(path.Contains("Sound/")) {
			foreach(string sub_dir in sound_sub_dir_list) {
				string sub_dir_path = "Sound/" + sub_dir + "/";
				
				// チェック不要な音声ファイルは即リターン
				if(path.Substring(path.LastIndexOf("/")+1).IndexOf("cv_") != 0) {
					if(path.Contains(sub_dir_path)) {
						return "Sound_" + sub_dir + ".unity3d";
					}
				}
				else {
					// Example: "Sound/voice/cv_1234_01" gives "cv_1234_01", then "1234_01", then
					// "1234", so the bundle is Texture_Chara_4.unity3d. The name needs an
					// underscore after the id, or Substring(0, -1) throws.
					string id = path.Substring(path.LastIndexOf("/")+1);
					id = id.Substring(id.IndexOf("_")+1);
					id = id.Substring(0, id.IndexOf("_"));
					return "Texture_Chara_" + GetGroupString(id) + ".unity3d";
				}
			}
		}
		
		if(path.Contains("Textures/")) {
			// Textures/以下のバンドル情報
			// ・Texture.unity3d
			// ・Texture_CharaX.unity3d
			// ・Texture_EtcXXX.unity3d

			string[] path_split = path.Split('/');
			// Textures直下の場合はTexture.unity3dから返す
			if(path_split.Length <= 2) {
				// A path such as "Textures/bg_main" splits into only two parts, so it has no
				// category folder.
				return "Texture.unity3d";
			}
			
			// ファイルパスからTextureの分類名を取得する
			string texture_category = string.Empty;
			foreach (var d in texture_sub_dir_list) {
				
				// ファイルパスに分類のサブディレクトリが含まれているかを確認する
				foreach (var sub_dir in d.Value) {
					string[] split_sub_dirs = sub_dir.Split('/');
					string last_dir_name = split_sub_dirs[split_sub_dirs.Length - 1];
					
					// This compares the whole folder right after Textures/, so it assumes the path
					// starts there. A folder listed under no key, such as boss, finds no category
					// and the method returns null.
					if(path_split[1] == last_dir_name) {
						texture_category = d.Key;
						break;
					}
				}
				
				// 分類が見つかった時点で処理終了
				if(texture_category != string.Empty) {
					// キャラ分割の場合はキャラクターIDを付加して返却
					if(texture_category.Equals("Chara")) {
						// Example: "Textures/icon/chara0012" matches icon under Chara and returns
						// Texture_Chara_2.unity3d, using the last character of the file name.
						string idHead = path_split[path_split.Length - 1];
						return "Texture_Chara_" + GetGroupString(idHead) + ".unity3d";
					}
					// それ以外の場合は分類名のみ
					else {
						return "Texture_" + texture_category + ".unity3d";
					}
				}
			}			
		}
		//AssetBundleの対象外であればnullを返す
		return null;
	}
	
	/// <summary>
	/// キャラクター情報からグループ化名を取得する
	/// </summary>
	/// <returns>グループ化名</returns>
	/// <param name="nameKey">キャラID</param>
	public static string GetGroupString(string nameKey) {
		// 末尾が数値であれば数値を返す
		double tmp;
		// Only the last character is parsed: "1234" gives "4", while "abc" fails and gives "9". An
		// empty nameKey makes Substring throw.
		if(double.TryParse(nameKey.Substring(nameKey.Length-1), out tmp)
		) {
			return ((int)tmp).ToString();
		}
		// 数値でなければ9を返す
		else {
			return "9";
		}
	}
	
	/// <summary>
	/// リソース読み込み
	/// </summary>
	public static UnityEngine.Object Load(string path) {
		UnityEngine.Object result = null;
		
		// パスから負荷分散用バンドル名を取得
		AssetBundle asset_bundle = null;
		string asset_bundle_name = GetBundleName(path);
		if(!string.IsNullOrEmpty(asset_bundle_name)) {
			// バンドルを登録
			asset_bundle = DownloadManager.GetAssetBundle(asset_bundle_name);
			
			// 利用可能であれば読み込み実行
			if(asset_bundle != null) {
				result = asset_bundle.Load(path);
				// The bool test of UnityEngine.Object is false for null and for destroyed objects.
				// Either case, like a null bundle name or a bundle DownloadManager does not
				// return, ends in Resources.Load with the same path.
				if(result) {
					return result;
				}
			}
		}
		
		result = Resources.Load(path);
		
		return result;
	}
	
	/// <summary>
	/// リソース読み込み
	/// </summary>
	public static UnityEngine.Object Load(string path, System.Type systemTypeInstance) {
		UnityEngine.Object result = null;
		
		// パスから負荷分散用バンドル名を取得
		AssetBundle asset_bundle = null;
		string asset_bundle_name = GetBundleName(path);
		if(!string.IsNullOrEmpty(asset_bundle_name)) {
			// バンドルを登録
			asset_bundle = DownloadManager.GetAssetBundle(asset_bundle_name);
			
			// 利用可能であれば読み込み実行
			if(asset_bundle != null) {
				// This uses the same lookup and fallback as the untyped Load, and passes the type
				// to both AssetBundle.Load and Resources.Load.
				result = asset_bundle.Load(path, systemTypeInstance);
				if(result) {
					return result;
				}
			}
		}
		
		result = Resources.Load(path, systemTypeInstance);
		
		return result;
	}
	
	/// <summary>
	/// ハッシュ値計算
	/// </summary>
	public static string Md5Sum(byte[] bytes)
	{
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] hash = md5.ComputeHash(bytes);
		
		string md5hash = string.Empty;
		for (int i = 0; i < hash.Length; ++i) {
			// Each byte becomes two lowercase hex digits: 10 gives "a", padded to "0a". MD5 yields
			// 16 bytes, so the string already has 32 characters and the final PadLeft changes
			// nothing.
			md5hash += Convert.ToString(hash[i], 16).PadLeft(2, '0');
		}
		
		return md5hash.PadLeft(32, '0');
	}
}
