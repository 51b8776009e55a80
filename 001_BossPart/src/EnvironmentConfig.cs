/// <summary>
/// The addresses of the environment that EnvironmentConfigBase keeps: the server, bundle, image and
/// real-time port values it worked out (after Init), and the pages and APIs under the server.
/// </summary>
public class EnvironmentConfig : EnvironmentConfigBase
{
	/// <summary>
	/// One entry for each of the four values below, in the same order: base server, bundle package,
	/// image host and real-time port.
	/// </summary>
	public enum URLType
	{
		BaseURL,
		BundlePackageURL,
		ImageHostURL,
		NodeJSPort
	}

	// The kind of address that SaveEnvironmentURL writes.
	public static URLType urlType = URLType.BaseURL;

	/// <summary>
	/// Starts empty, and nothing in this class assigns it.
	/// </summary>
	public static string GCMSenderId = string.Empty;

	/// <summary>
	/// These getters read the base-class fields on every call and keep no copy, so they reflect
	/// whatever Init has set by the time they are read.
	/// </summary>
	public static EnvironmentType Environment { get { return environment; } }
	/// <summary>
	/// The scheme is chosen from IsHttps on each read rather than stored.
	/// </summary>
	public static string HttpString { get { return IsHttps ? "https://" : "http://"; } }

	public static string BaseURL { get { return baseURL; } }
	public static string BundlePackageURL { get { return bundleURL; } }
	public static string ImageHostURL { get { return imageURL; } }
	public static string NodeJSPort { get { return nodeJSPort; } }

	// The check server answers with the domain that Init then puts in front of every API.
	public static string ServerCheckURL { get { return EnvironmentBaseURL + "/checkServer"; } }
	/// <summary>
	/// Built on baseURL, not on EnvironmentBaseURL as the check above is, so it carries the domain
	/// from the check only after Init has set baseURL.
	/// </summary>
	public static string SocketIOBalanderURL { get { return baseURL + "/gvg/balancer"; } }

	// Web pages.
	public static string MyPageURL { get { return baseURL + "/mypage"; } }
	public static string InformationPageURL { get { return baseURL + "/information"; } }
	public static string PresentPageURL { get { return baseURL + "/present"; } }
	public static string KantaisenPageURL { get { return baseURL + "/gvg"; } }
	public static string TotalWarPageURL { get { return baseURL + "/totalWar"; } }
	/// <summary>
	/// Already carries a query, so a caller adding parameters must join them with &amp; rather than
	/// ?.
	/// </summary>
	public static string MissionPageURL { get { return baseURL + "/mission/index?method=1"; } }
	public static string SeninPageURL { get { return baseURL + "/guild"; } }
	public static string DockPageURL { get { return baseURL + "/dock"; } }
	public static string DockTopURL { get { return baseURL + "/dock/index"; } }
	public static string SyoukaiPageURL { get { return baseURL + "/char/list"; } }
	/// <summary>
	/// Ends in "page=", so the caller appends the page number directly: "2" gives B +
	/// "/char/list?page=2".
	/// </summary>
	public static string SyoukaiIchiranPageURL { get { return baseURL + "/char/list?page="; } }
	public static string JissekiPageURL { get { return baseURL + "/achievement"; } }
	public static string SendanPageURL { get { return baseURL + "/char/party"; } }
	public static string BosyuuPageURL { get { return baseURL + "/guild/recruit"; } }
	public static string ProfilePageURL { get { return baseURL + "/profile"; } }
	public static string SnsPageURL { get { return baseURL + "/sns"; } }
	public static string ItemPageURL { get { return baseURL + "/item"; } }
	public static string ShopPageURL { get { return baseURL + "/shop"; } }
	public static string CrystalPageURL { get { return baseURL + "/shop/crystal"; } }
	public static string KoukanPageURL { get { return baseURL + "/exchange"; } }
	public static string HelpPageURL { get { return baseURL + "/help"; } }
	public static string SetteiPageURL { get { return baseURL + "/setting"; } }
	public static string TasseiPageURL { get { return baseURL + "/achievement/reward"; } }
	public static string InviteCodePageURL { get { return baseURL + "/invite"; } }
	public static string KisyuhenPageURL { get { return baseURL + "/transfer"; } }
	/// <summary>
	/// TanmatsuPageURL and DevicePageURL give the same address.
	/// </summary>
	public static string TanmatsuPageURL { get { return baseURL + "/transfer/device"; } }
	public static string DevicePageURL { get { return baseURL + "/transfer/device"; } }
	public static string MultiDevicePageURL { get { return baseURL + "/transfer/multiDevice"; } }
	public static string MaintePageURL { get { return baseURL + "/maintenance"; } }
	public static string ErrorPageURL { get { return baseURL + "/error"; } }
	/// <summary>
	/// Points to a text file rather than a page.
	/// </summary>
	public static string TipsPageURL { get { return baseURL + "/tips/tips.txt"; } }
	public static string DebugPageURL { get { return baseURL + "/debug/index"; } }
	public static string FlashBackPageURL { get { return baseURL + "/mission/flashBack"; } }
	public static string LimmitMissionPageURL { get { return baseURL + "/eventMission"; } }
	public static string GvGReadyURL { get { return baseURL + "/gvgready"; } }
	public static string GvGTutorialEndURL { get { return baseURL + "/tutorial/gvgEnd"; } }
	/// <summary>
	/// Holds an address like its neighbours, although its name has no URL suffix.
	/// </summary>
	public static string DockFinishTutorial { get { return baseURL + "/dock/finishTutorial"; } }

	// APIs.
	public static string QuestAreaURL { get { return baseURL + "/quest/stage"; } }
	public static string QuestTutorialStartURL { get { return baseURL + "/quest/tutorialStart"; } }
	public static string QuestEndURL { get { return baseURL + "/quest/end"; } }
	public static string DebugQuestEndURL { get { return baseURL + "/debug/questEnd"; } }
	public static string MissionStartURL { get { return baseURL + "/mission/start"; } }
	public static string MissionConsumeApURL { get { return baseURL + "/mission/consumeAp"; } }
	public static string MissionContinueURL { get { return baseURL + "/mission/questContinue"; } }
	public static string MissionEndURL { get { return baseURL + "/mission/result"; } }
	public static string MissionLoseEnd { get { return baseURL + "/mission/loseEnd"; } }
	public static string FavoriteOnURL { get { return baseURL + "/char/favoriteOn"; } }
	public static string FavoriteOffURL { get { return baseURL + "/char/favoriteOff"; } }
	public static string ShowShipDockInfoURL { get { return baseURL + "/dock/showShipDockInfo"; } }
	public static string DockInfoURL { get { return baseURL + "/dock/getDockInfo"; } }
	/// <summary>
	/// The same path as DockInfoURL with tutorial_type=1 already in its query; further parameters
	/// must be joined with &amp;.
	/// </summary>
	public static string DockTutorialInfoURL { get { return baseURL + "/dock/getDockInfo?tutorial_type=1"; } }
	public static string DockSettingDoURL { get { return baseURL + "/dock/settingDo"; } }
}
