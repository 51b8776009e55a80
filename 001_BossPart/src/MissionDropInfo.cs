/// <summary>
/// ミッションクリア時のドロップ品情報
/// </summary>
public class MissionDropInfo
{
	/// <summary>
	/// 住民ランク
	/// </summary>
	public int rank;
	
	public MissionDropInfo()
	{
	}

	/// <summary>
	/// Copies the rank field out of a decoded server reply dictionary.
	/// </summary>
	public void SetInfo(System.Collections.Generic.Dictionary<string, object> json)
	{
		rank = json.GetObject<int>("rank",false);
	}
}
