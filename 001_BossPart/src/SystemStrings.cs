/// <summary>
/// Holds the fixed Japanese user-facing texts as static readonly strings: common button labels (OK,
/// yes, no, back, close, use), network-failure prompts, a storage-shortage notice, file-check and
/// download progress labels, a crew-formation error, an ID-acquisition failure notice, a Wi-Fi
/// recommendation, per-category data-loading labels and a Game Center linking label.
/// </summary>
public class SystemStrings {
	//共通
	public static readonly string OK = "OK";
	public static readonly string Yes = "はい";
	public static readonly string No = "いいえ";
	public static readonly string Back = "戻る";
	public static readonly string Close = "閉じる";
	public static readonly string Use = "使う";
	/// <summary>
	/// Asks the user whether to retry, while the next string only announces that a retry will
	/// happen.
	/// </summary>
	public static readonly string CommunicationFailedMessage = "通信に失敗しました。\nリトライしますか？";
	public static readonly string CommunicationFailedMessageRetryOk = "通信に失敗しました。\nリトライします。";
	public static readonly string SizeOverMessage = "容量が不足しています。\n容量を空けてから再度お試し下さい。";
	public static readonly string FileCheck = "ファイルチェック中";
	public static readonly string Downloading = "ダウンロード中";
	public static readonly string ForceDownload = "データが最新ではありません。\n最新のデータをダウンロードします。";
	
	public static readonly string PartySetError = "編成できる船員がいません。";

	public static readonly string RegistrationIDErrorMessage = "ID取得に失敗しました。\n電波状態の良い場所で起動し直してください。\n改善しない場合は\nサポートにお問い合わせください。";

	public static readonly string WifiDownload = "ダウンロードには時間がかかる場合があります。Wi-Fi環境でのダウンロードをおすすめします。";

	public static readonly string Download_Prefab = "ゲームデータのロード中";
	public static readonly string Download_Sound = "サウンドデータのロード中";
	public static readonly string Download_Texture = "画像データのロード中";
	/// <summary>
	/// Holds the same text as Download_Texture.
	/// </summary>
	public static readonly string Download_Texture_Etc = "画像データのロード中";
	public static readonly string Download_Texture_Chara = "キャラ画像データのロード中";
	public static readonly string Download_Texture_Ship = "船画像データのロード中";
	public static readonly string Download_Texture_Parts = "パーツ画像データのロード中";
	public static readonly string Download_Other = "ゲームデータのダウンロード中";

	public static readonly string GameCenterLoading = "ゲームセンター連携中";
}
