/*
 * Resolves the server endpoints (API base URL, asset bundle host, image host and a NodeJS port
 * string) for one of 23 environments, choosing between http and https tables. Static lookup tables
 * map each EnvironmentType to a string. The Environment* properties look up the current static
 * environment, and the Prefs* properties layer overrides on top: first a check-server domain for
 * the base URL, then values saved in PlayerPrefs for any environment other than Production. Init
 * copies the resolved values into the cached baseURL, bundleURL, imageURL and nodeJSPort fields.
 * SaveEnvironmentURL switches the environment and persists the one value chosen by
 * EnvironmentConfig.urlType. All state is static, so every instance and subclass shares it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentConfigBase : MonoBehaviour
{
	/// <summary>
	/// Declares 23 values, and every table below has an entry for each of them, so lookups with a
	/// declared member succeed; a value cast from an undeclared integer makes the indexers throw
	/// KeyNotFoundException.
	/// </summary>
	public enum EnvironmentType
	{
		Develop,
		Develop1,
		Develop2,
		Develop3,
		Develop4,
		Develop5,
		Develop6,
		Develop7,
		Develop8,
		Develop9,
		Develop10,
		Staging,
		Staging1,
		Staging2,
		Staging3,
		Staging4,
		Staging5,
		Staging6,
		Staging7,
		Staging8,
		Staging9,
		Staging10,
		Production
	}

	/// <summary>
	/// These prefixes are used only when PrefsBaseURL builds a URL from CheckServerDomain; the
	/// table entries already carry their own scheme.
	/// </summary>
	private static readonly string strHttp = "http://";
	private static readonly string strHttps = "https://";

	/// <summary>
	/// Plain http API hosts, read only when IsHttps is false or the key is absent from
	/// BaseURLListATS.
	/// </summary>
	private static readonly Dictionary<EnvironmentType, string> BaseURLList =
		new Dictionary<EnvironmentType, string>
		{
			{ EnvironmentType.Develop,     "http://dev.app.example" },
			{ EnvironmentType.Develop1,    "http://dev1.app.example" },
			{ EnvironmentType.Develop2,    "http://dev2.app.example" },
			{ EnvironmentType.Develop3,    "http://dev3.app.example" },
			{ EnvironmentType.Develop4,    "http://dev4.app.example" },
			{ EnvironmentType.Develop5,    "http://dev5.app.example" },
			{ EnvironmentType.Develop6,    "http://dev6.app.example" },
			{ EnvironmentType.Develop7,    "http://dev7.app.example" },
			{ EnvironmentType.Develop8,    "http://dev8.app.example" },
			{ EnvironmentType.Develop9,    "http://dev9.app.example" },
			{ EnvironmentType.Develop10,   "http://dev10.app.example" },
			{ EnvironmentType.Staging,     "http://pre.app.example" },
			{ EnvironmentType.Staging1,    "http://pre1.app.example" },
			{ EnvironmentType.Staging2,    "http://pre2.app.example" },
			{ EnvironmentType.Staging3,    "http://pre3.app.example" },
			{ EnvironmentType.Staging4,    "http://pre4.app.example" },
			{ EnvironmentType.Staging5,    "http://pre5.app.example" },
			{ EnvironmentType.Staging6,    "http://pre6.app.example" },
			{ EnvironmentType.Staging7,    "http://pre7.app.example" },
			{ EnvironmentType.Staging8,    "http://pre8.app.example" },
			{ EnvironmentType.Staging9,    "http://pre9.app.example" },
			{ EnvironmentType.Staging10,   "http://pre10.app.example" },
			{ EnvironmentType.Production,  "http://app.example" }
		};

	/// <summary>
	/// GetEnvironmentBaseURL tries these https API hosts first while IsHttps is true; each entry
	/// matches BaseURLList except for the scheme.
	/// </summary>
	private static readonly Dictionary<EnvironmentType, string> BaseURLListATS =
		new Dictionary<EnvironmentType, string>
		{
			{ EnvironmentType.Develop,     "https://dev.app.example" },
			{ EnvironmentType.Develop1,    "https://dev1.app.example" },
			{ EnvironmentType.Develop2,    "https://dev2.app.example" },
			{ EnvironmentType.Develop3,    "https://dev3.app.example" },
			{ EnvironmentType.Develop4,    "https://dev4.app.example" },
			{ EnvironmentType.Develop5,    "https://dev5.app.example" },
			{ EnvironmentType.Develop6,    "https://dev6.app.example" },
			{ EnvironmentType.Develop7,    "https://dev7.app.example" },
			{ EnvironmentType.Develop8,    "https://dev8.app.example" },
			{ EnvironmentType.Develop9,    "https://dev9.app.example" },
			{ EnvironmentType.Develop10,   "https://dev10.app.example" },
			{ EnvironmentType.Staging,     "https://pre.app.example" },
			{ EnvironmentType.Staging1,    "https://pre1.app.example" },
			{ EnvironmentType.Staging2,    "https://pre2.app.example" },
			{ EnvironmentType.Staging3,    "https://pre3.app.example" },
			{ EnvironmentType.Staging4,    "https://pre4.app.example" },
			{ EnvironmentType.Staging5,    "https://pre5.app.example" },
			{ EnvironmentType.Staging6,    "https://pre6.app.example" },
			{ EnvironmentType.Staging7,    "https://pre7.app.example" },
			{ EnvironmentType.Staging8,    "https://pre8.app.example" },
			{ EnvironmentType.Staging9,    "https://pre9.app.example" },
			{ EnvironmentType.Staging10,   "https://pre10.app.example" },
			{ EnvironmentType.Production,  "https://app.example" }
		};

	/// <summary>
	/// For every non-Production entry, the http bundle host equals the http API host; only
	/// Production points at a separate host.
	/// </summary>
	private static readonly Dictionary<EnvironmentType, string> AssetBundleURLList =
		new Dictionary<EnvironmentType, string>
		{
			{ EnvironmentType.Develop,     "http://dev.app.example" },
			{ EnvironmentType.Develop1,    "http://dev1.app.example" },
			{ EnvironmentType.Develop2,    "http://dev2.app.example" },
			{ EnvironmentType.Develop3,    "http://dev3.app.example" },
			{ EnvironmentType.Develop4,    "http://dev4.app.example" },
			{ EnvironmentType.Develop5,    "http://dev5.app.example" },
			{ EnvironmentType.Develop6,    "http://dev6.app.example" },
			{ EnvironmentType.Develop7,    "http://dev7.app.example" },
			{ EnvironmentType.Develop8,    "http://dev8.app.example" },
			{ EnvironmentType.Develop9,    "http://dev9.app.example" },
			{ EnvironmentType.Develop10,   "http://dev10.app.example" },
			{ EnvironmentType.Staging,     "http://pre.app.example" },
			{ EnvironmentType.Staging1,    "http://pre1.app.example" },
			{ EnvironmentType.Staging2,    "http://pre2.app.example" },
			{ EnvironmentType.Staging3,    "http://pre3.app.example" },
			{ EnvironmentType.Staging4,    "http://pre4.app.example" },
			{ EnvironmentType.Staging5,    "http://pre5.app.example" },
			{ EnvironmentType.Staging6,    "http://pre6.app.example" },
			{ EnvironmentType.Staging7,    "http://pre7.app.example" },
			{ EnvironmentType.Staging8,    "http://pre8.app.example" },
			{ EnvironmentType.Staging9,    "http://pre9.app.example" },
			{ EnvironmentType.Staging10,   "http://pre10.app.example" },
			{ EnvironmentType.Production,  "http://unity.app.example" }
		};

	/// <summary>
	/// The https bundle table uses a separate -unity host for each environment, unlike the http
	/// table, so switching scheme changes the host as well as the prefix.
	/// </summary>
	private static readonly Dictionary<EnvironmentType, string> AssetBundleURLListATS =
		new Dictionary<EnvironmentType, string>
		{
			{ EnvironmentType.Develop,     "https://dev-unity.app.example" },
			{ EnvironmentType.Develop1,    "https://dev1-unity.app.example" },
			{ EnvironmentType.Develop2,    "https://dev2-unity.app.example" },
			{ EnvironmentType.Develop3,    "https://dev3-unity.app.example" },
			{ EnvironmentType.Develop4,    "https://dev4-unity.app.example" },
			{ EnvironmentType.Develop5,    "https://dev5-unity.app.example" },
			{ EnvironmentType.Develop6,    "https://dev6-unity.app.example" },
			{ EnvironmentType.Develop7,    "https://dev7-unity.app.example" },
			{ EnvironmentType.Develop8,    "https://dev8-unity.app.example" },
			{ EnvironmentType.Develop9,    "https://dev9-unity.app.example" },
			{ EnvironmentType.Develop10,   "https://dev10-unity.app.example" },
			{ EnvironmentType.Staging,     "https://pre-unity.app.example" },
			{ EnvironmentType.Staging1,    "https://pre1-unity.app.example" },
			{ EnvironmentType.Staging2,    "https://pre2-unity.app.example" },
			{ EnvironmentType.Staging3,    "https://pre3-unity.app.example" },
			{ EnvironmentType.Staging4,    "https://pre4-unity.app.example" },
			{ EnvironmentType.Staging5,    "https://pre5-unity.app.example" },
			{ EnvironmentType.Staging6,    "https://pre6-unity.app.example" },
			{ EnvironmentType.Staging7,    "https://pre7-unity.app.example" },
			{ EnvironmentType.Staging8,    "https://pre8-unity.app.example" },
			{ EnvironmentType.Staging9,    "https://pre9-unity.app.example" },
			{ EnvironmentType.Staging10,   "https://pre10-unity.app.example" },
			{ EnvironmentType.Production,  "https://unity.app.example" }
		};

	/// <summary>
	/// Every Develop value shares one image host and every Staging value shares another, so
	/// DevelopN or StagingN selects nothing more specific here; only Production differs.
	/// </summary>
	private static readonly Dictionary<EnvironmentType, string> ImageURLList =
		new Dictionary<EnvironmentType, string>
		{
			{ EnvironmentType.Develop,     "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop1,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop2,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop3,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop4,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop5,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop6,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop7,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop8,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop9,    "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Develop10,   "http://devimg.dev.img.app.example" },
			{ EnvironmentType.Staging,     "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging1,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging2,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging3,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging4,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging5,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging6,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging7,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging8,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging9,    "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Staging10,   "http://preimg.pre.img.app.example" },
			{ EnvironmentType.Production,  "http://img.app.example" }
		};

	/// <summary>
	/// Follows the same grouping as ImageURLList (one host for all Develop values, one for all
	/// Staging values, one for Production) but with different host names.
	/// </summary>
	private static readonly Dictionary<EnvironmentType, string> ImageURLListATS =
		new Dictionary<EnvironmentType, string>
		{
			{ EnvironmentType.Develop,     "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop1,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop2,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop3,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop4,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop5,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop6,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop7,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop8,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop9,    "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Develop10,   "https://devimg-dev-image.app.example" },
			{ EnvironmentType.Staging,     "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging1,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging2,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging3,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging4,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging5,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging6,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging7,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging8,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging9,    "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Staging10,   "https://preimg-pre-image.app.example" },
			{ EnvironmentType.Production,  "https://image.app.example" }
		};

	/// <summary>
	/// Each port is 18080 plus the environment's number, kept as a string. For example, Develop3
	/// and Staging3 both map to "18083", Develop10 maps to "18090", and Develop, Staging and
	/// Production share "18080".
	/// </summary>
	private static readonly Dictionary<EnvironmentType, string> NodeJSPortList =
		new Dictionary<EnvironmentType, string>
		{
			{ EnvironmentType.Develop,      "18080" },
			{ EnvironmentType.Develop1,     "18081" },
			{ EnvironmentType.Develop2,     "18082" },
			{ EnvironmentType.Develop3,     "18083" },
			{ EnvironmentType.Develop4,     "18084" },
			{ EnvironmentType.Develop5,     "18085" },
			{ EnvironmentType.Develop6,     "18086" },
			{ EnvironmentType.Develop7,     "18087" },
			{ EnvironmentType.Develop8,     "18088" },
			{ EnvironmentType.Develop9,     "18089" },
			{ EnvironmentType.Develop10,    "18090" },
			{ EnvironmentType.Staging,      "18080" },
			{ EnvironmentType.Staging1,     "18081" },
			{ EnvironmentType.Staging2,     "18082" },
			{ EnvironmentType.Staging3,     "18083" },
			{ EnvironmentType.Staging4,     "18084" },
			{ EnvironmentType.Staging5,     "18085" },
			{ EnvironmentType.Staging6,     "18086" },
			{ EnvironmentType.Staging7,     "18087" },
			{ EnvironmentType.Staging8,     "18088" },
			{ EnvironmentType.Staging9,     "18089" },
			{ EnvironmentType.Staging10,    "18090" },
			{ EnvironmentType.Production,   "18080" }
		};

	/// <summary>
	/// This is the environment read by every Environment* and Prefs* getter. It starts as
	/// Production and is changed by SaveEnvironmentURL.
	/// </summary>
	protected static EnvironmentType environment = DefaultEnvironmentType;

	//HTTPS ON
	private static bool isHttps = true;

	//Preference to change server.
	protected static string baseURL = EnvironmentBaseURL;
	/// <summary>
	/// Like baseURL above, these initializers run during static initialization in declaration
	/// order, after the tables, environment and isHttps have been set. Moving them above any of
	/// those would make them read a null table or a still-false isHttps. Until Init runs, they hold
	/// the https table values for Production.
	/// </summary>
	protected static string bundleURL = EnvironmentBundlePackageURL;
	protected static string imageURL = EnvironmentImageHostURL;
	protected static string nodeJSPort = EnvironmentNodeJSPort;

	/// <summary>
	/// When non-empty, it replaces the base URL in PrefsBaseURL in every environment, Production
	/// included, and the scheme follows IsHttps.
	/// </summary>
	public static string CheckServerDomain = null;
	public static bool IsCheckServer = false;
	public static string AppCheckRedirectURL = null;

	/// <summary>
	/// Returns a constant false regardless of the environment field; IsStaging below does the same.
	/// </summary>
	public static bool IsDevelopment
	{
		get
		{
			return false;
		}
	}

	public static bool IsStaging
	{
		get
		{
			return false;
		}
	}

	public static EnvironmentType DefaultEnvironmentType
	{
		get
		{
			/* デフォルトはProduction */
			return EnvironmentType.Production;
		}
	}

	public static bool IsHttps
	{
		get
		{
			return isHttps;
		}
		set
		{
		}
	}

	/// <summary>
	/// BASE_URLを環境情報から取得します.
	/// </summary>
	/// <param name="environment">環境</param>
	/// <returns>URL</returns>
	public static string GetEnvironmentBaseURL(EnvironmentType environment)
	{
		// The https table is tried first, and the ContainsKey guard lets a key missing there fall
		// through to the http table. That indexer throws if the key is missing there too.
		if ( IsHttps == true )
		{
			if (BaseURLListATS.ContainsKey(environment) == true)
			{
				return BaseURLListATS[environment];
			}
		}
		return BaseURLList[environment];
	}

	/// <summary>
	/// BUNDLE_PACKAGE_URLを環境情報から取得します.
	/// </summary>
	/// <param name="environment">環境</param>
	/// <returns>URL</returns>
	public static string GetEnvironmentBundlePackageURL(EnvironmentType environment)
	{
		// Same selection as GetEnvironmentBaseURL, but over the bundle tables, whose https and
		// http hosts differ by more than scheme.
		if ( IsHttps == true )
		{
			if (AssetBundleURLListATS.ContainsKey(environment) == true)
			{
				return AssetBundleURLListATS[environment];
			}
		}
		return AssetBundleURLList[environment];
	}

	/// <summary>
	/// IMAGE_HOST_URLを環境情報から取得します.
	/// </summary>
	/// <param name="environment">環境</param>
	/// <returns>URL</returns>
	public static string GetEnvironmentImageHostURL(EnvironmentType environment)
	{
		// Same selection again over the image tables; for any Develop or Staging value the result
		// depends only on the group and the scheme.
		if ( IsHttps == true )
		{
			if (ImageURLListATS.ContainsKey(environment) == true)
			{
				return ImageURLListATS[environment];
			}
		}
		return ImageURLList[environment];
	}

	/// <summary>
	/// Reads the current static environment, so its result changes after SaveEnvironmentURL assigns
	/// a new one.
	/// </summary>
	protected static string EnvironmentBaseURL
	{
		get
		{
			return GetEnvironmentBaseURL(environment);
		}
	}

	protected static string EnvironmentBundlePackageURL
	{
		get
		{
			return GetEnvironmentBundlePackageURL(environment);
		}
	}

	protected static string EnvironmentImageHostURL
	{
		get
		{
			return GetEnvironmentImageHostURL(environment);
		}
	}

	protected static string EnvironmentNodeJSPort
	{
		get
		{
			// There is no https variant, so the port is the same whatever IsHttps returns. It uses
			// the indexer directly, so an undeclared environment value throws here.
			return NodeJSPortList[environment];
		}
	}

	protected static string PrefsBaseURL
	{
		get
		{
			string url = EnvironmentBaseURL;

			if (!string.IsNullOrEmpty(CheckServerDomain))
			{
				if (IsHttps)
				{
					url = strHttps + CheckServerDomain;
				}
				else
				{
					url = strHttp + CheckServerDomain;
				}
				DebugUtils.Log("Server_url = " + url);
			}

			// Production returns here and never consults PlayerPrefs.
			if (environment == EnvironmentType.Production)
			{
				return url;
			}

			// In any other environment, a non-empty saved value overrides both the table URL and
			// the CheckServerDomain result. Its key is the URLType name, the same key
			// SaveEnvironmentURL writes.
			string preUrl = PlayerPrefs.GetString(EnvironmentConfig.URLType.BaseURL.ToString(), string.Empty);
			if (!string.IsNullOrEmpty(preUrl))
			{
				url = preUrl;
				DebugUtils.Log("prefs_url = " + url);
			}

			return url;
		}
	}

	protected static string PrefsBundlePackageURL
	{
		get
		{
			// Unlike PrefsBaseURL, there is no CheckServerDomain override here: the result is the
			// table value or, outside Production, a non-empty saved PlayerPrefs value.
			string url = EnvironmentBundlePackageURL;

			if (environment == EnvironmentType.Production)
			{
				return url;
			}

			string preUrl = PlayerPrefs.GetString(EnvironmentConfig.URLType.BundlePackageURL.ToString(), string.Empty);
			if (!string.IsNullOrEmpty(preUrl))
			{
				url = preUrl;
				DebugUtils.Log("prefs_url = " + url);
			}

			return url;
		}
	}

	protected static string PrefsImageHostURL
	{
		get
		{
			// Follows the same rule as PrefsBundlePackageURL, using the ImageHostURL key.
			string url = EnvironmentImageHostURL;

			if (environment == EnvironmentType.Production)
			{
				return url;
			}

			string preUrl = PlayerPrefs.GetString(EnvironmentConfig.URLType.ImageHostURL.ToString(), string.Empty);
			if (!string.IsNullOrEmpty(preUrl))
			{
				url = preUrl;
				DebugUtils.Log("prefs_url = " + url);
			}

			return url;
		}
	}

	protected static string PrefsNodeJSPort
	{
		get
		{
			if (environment == EnvironmentType.Production)
			{
				return EnvironmentNodeJSPort;
			}

			// The table port is passed as GetString's default, so it is used only when the key is
			// absent. Unlike the URL getters, a stored empty string is returned as is rather than
			// replaced by the table value.
			return PlayerPrefs.GetString(EnvironmentConfig.URLType.NodeJSPort.ToString(), EnvironmentNodeJSPort);
		}
	}

	/// <summary>
	/// Refreshes the four cached fields through the Prefs* getters, using the environment and
	/// CheckServerDomain at call time; while the environment is Production, saved PlayerPrefs
	/// values are ignored. Later changes to either are not reflected until Init runs again.
	/// </summary>
	public static void Init()
	{
		baseURL = PrefsBaseURL;
		bundleURL = PrefsBundlePackageURL;
		imageURL = PrefsImageHostURL;
		nodeJSPort = PrefsNodeJSPort;
		DebugUtils.Log("baseURL = " + baseURL);
		DebugUtils.Log("bundleURL = " + bundleURL);
		DebugUtils.Log("imageURL = " + imageURL);
		DebugUtils.Log("nodeJSPort = " + nodeJSPort);
	}

	public static void SaveEnvironmentURL(EnvironmentType environmentType)
	{
		string url = string.Empty;

		// The environment is assigned first so the Environment* getters below resolve the new
		// value. The change is global and remains even when urlType matches no case, in which case
		// nothing is stored or cached.
		environment = environmentType;

		// Only the one value selected by EnvironmentConfig.urlType is persisted and cached; the
		// other three cached fields keep whatever they held before.
		switch (EnvironmentConfig.urlType)
		{
			case EnvironmentConfig.URLType.BaseURL:
				url = EnvironmentBaseURL;
				// Writes under the key PrefsBaseURL reads, so a later Init in a non-Production
				// environment picks this value up.
				PlayerPrefs.SetString(EnvironmentConfig.URLType.BaseURL.ToString(), url);
				baseURL = url;
				DebugUtils.Log("url = " + url);
				break;

			case EnvironmentConfig.URLType.BundlePackageURL:
				url = EnvironmentBundlePackageURL;
				PlayerPrefs.SetString(EnvironmentConfig.URLType.BundlePackageURL.ToString(), url);
				bundleURL = url;
				DebugUtils.Log("url = " + url);
				break;

			case EnvironmentConfig.URLType.ImageHostURL:
				url = EnvironmentImageHostURL;
				PlayerPrefs.SetString(EnvironmentConfig.URLType.ImageHostURL.ToString(), url);
				imageURL = url;
				DebugUtils.Log("url = " + url);
				break;

			// The port is stored as a string under the NodeJSPort key, where PrefsNodeJSPort reads
			// it back; unlike the other branches, this one does not log the value.
			case EnvironmentConfig.URLType.NodeJSPort:
				url = EnvironmentNodeJSPort;
				PlayerPrefs.SetString(EnvironmentConfig.URLType.NodeJSPort.ToString(), url);
				nodeJSPort = url;
				break;
		}
	}
}
