/*
 * Shows a rotating set of recommended characters in a gacha banner. SetData reads the "char_info"
 * entries into charIdList and the icon slots, and SetCharIndex selects one: it dims the old icon,
 * shows the new one's status and background, and starts a coroutine that waits for its texture in
 * the shared GachaManager.FullSizeCharTextureCache. OnActiveTab resets the rotation timer and
 * starts LoadCharTexturesCor, which downloads any missing full-size textures into that cache.
 * Update moves to the next character every AUTO_CHANGE_TIME seconds, but only while the shown
 * character's texture is cached. A manual icon tap stops the rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaPage_TopBannerRecommend : GachaPage_TopBannerBase
{
	#region const

	/// <summary>
	/// Seconds each character stays on screen before Update advances; with three characters the
	/// cycle returns to index 0 after 9 seconds.
	/// </summary>
	private const float AUTO_CHANGE_TIME = 3.0f;

	#endregion // const

	#region field

	[SerializeField]
	private UITexture charTexture = null;

	[SerializeField]
	private UISprite charBackgroundTexture = null;

	[SerializeField]
	private GameObject fullsizeCharLoading = null;

	[SerializeField]
	private Animation charSelectAnimation = null;

	[SerializeField]
	private List<GameObject> charIconList = null;

	[SerializeField]
	private UITexture charInfoTextTexture = null;

	[SerializeField]
	private CharStatusViewInfo charViewInfo = null;

	[SerializeField]
	private List<GameObject> skillChangeObjectList = new List<GameObject>();

	/// <summary>
	/// Character ids in banner order; entry i belongs to charIconList[i]. Filled by SetData and
	/// read by selection, loading and Update.
	/// </summary>
	private List<int> charIdList = new List<int>();

	/// <summary>
	/// Index of the highlighted character, or -1 when none is selected; SetCharIndex compares
	/// against it to skip reselecting the same one.
	/// </summary>
	private int selectedIndex = -1;

	private static readonly Color ENABLE_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private static readonly Color DISABLE_COLOR = new Color(0.5f, 0.5f, 0.5f, 1.0f);

	/// <summary>
	/// Position in skillChangeObjectList of the one object currently shown.
	/// </summary>
	private int skillViewIndex = 0;

	/// <summary>
	/// Seconds counted toward the next automatic change. A negative value stops rotation (set by a
	/// manual tap), and OnActiveTab resets it to 0.
	/// </summary>
	private float autoChangeTime;

	/// <summary>
	/// The running SetCharTextureCor, kept so a newer selection can stop an older wait before it
	/// assigns its texture.
	/// </summary>
	private Coroutine charTextureCoroutine = null;

	#endregion // field

	#region const_field

	private static readonly string CharChangeAnimationName = "GachaTopChara_Open";

	private static readonly string JSON_CHAR_INFO = "char_info";

	#endregion const_field

	#region method

	protected override IEnumerator SetData(Dictionary<string, object> data, System.Action<GachaPage_TopBannerBase> onFinish)
	{
		// Hide every slot first so slots beyond the received list stay hidden.
		for (int i = 0; i < charIconList.Count; i++)
		{
			charIconList[i].SetActive(false);
		}

		// Cleared so a repeated call does not append to the previous ids.
		charIdList.Clear();

		// キャラデータ取得
		if (data.ContainsKey(JSON_CHAR_INFO))
		{
			var charList = data.GetObject<List<object>>(JSON_CHAR_INFO);

			for (int i = 0; i < charList.Count; i++)
			{
				var charData = (Dictionary<string, object>)charList[i];
				var charObject = charIconList[i];

				// アイコンの設定
				var icon = charObject.transform.Find("icon").GetComponent<UITexture>();

				var charId = charData.GetObject<int>("char_id");
				charIdList.Add(charId);

				string iconPath = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.QuestButton,charId);
				icon.mainTexture = ResourceLoader.Load<Texture2D>(iconPath);

				// Each filled icon starts dimmed; SetCharIndex brightens only the selected one.
				SetActiveIcon(i, false);

				charObject.SetActive(true);
			}
		}
		else
		{
			GachaManager.OnError("GachaPage_TopBanner : JsonError \"" + JSON_CHAR_INFO + "\"", GachaErrorType.Exception);
		}

		// SetCharIndex returns early if index 0 is already selected or the list is empty.
		SetCharIndex(0, true);

		yield return base.SetData(data, onFinish);
	}

	public void OnSkillViewChangeButton()
	{
		SoundManager.PlaySelectSound();

		// Hide the current object, advance with wrap-around, then show the next; with 3 objects,
		// index 2 goes back to 0.
		this.skillChangeObjectList[this.skillViewIndex].SetActive(false);
		this.skillViewIndex++;
		if (this.skillViewIndex >= this.skillChangeObjectList.Count)
		{
			this.skillViewIndex = 0;
		}
		this.skillChangeObjectList[this.skillViewIndex].SetActive(true);
	}

	public void OnCharIconButton(GameObject iconObject)
	{
		SoundManager.PlaySelectSound();

		// The tapped icon is matched by reference to recover its slot index.
		int index = -1;
		for (int i = 0; i < charIconList.Count; i++)
		{
			if (charIconList[i] == iconObject)
			{
				index = i;
				break;
			}
		}

		if (index == -1)
		{
			GachaManager.OnError("OnCharIconButton Error", GachaErrorType.Error);
			return;
		}

		// A negative timer makes Update skip auto-rotation until OnActiveTab resets it, so a
		// manual choice stays on screen.
		autoChangeTime = -1.0f;
		SetCharIndex(index, true);
	}

	private void SetActiveIcon(int index, bool flag)
	{
		var icon = charIconList[index].transform.Find("icon").GetComponent<UITexture>();
		// Selected icon at full brightness, others at half.
		icon.color = flag ? ENABLE_COLOR : DISABLE_COLOR;
	}

	public void PlayCharSelectAnimation()
	{
		// Re-enabled here because OnDisable turns the Animation component off.
		this.charSelectAnimation.enabled = true;
		this.charSelectAnimation.Restart(CharChangeAnimationName);
	}

	/// <summary>
	/// キャラのステータスの初期化
	/// </summary>
	private void SetViewCharStatus(int charId)
	{
		MChar mChar = MasterDataManager.Instance.MCharList.Get(charId);
		if (mChar != null)
		{
			this.charViewInfo.SetCharStatus(charId);

			// Element values 1, 2 and 3 choose red, green and blue backgrounds; any other value
			// leaves the previous sprite in place.
			switch (mChar.Element)
			{
				// 火
				case 1:
					this.charBackgroundTexture.spriteName = "banner_recommend_bg_red";
					break;

				// 水.
				case 3:
					this.charBackgroundTexture.spriteName = "banner_recommend_bg_blue";
					break;

				// 風
				case 2:
					this.charBackgroundTexture.spriteName = "banner_recommend_bg_green";
					break;
			}

			// The rarity number is appended to the path to pick the intro text texture.
			var charInfoText = ResourceLoader.Load<Texture2D>("Textures/Gacha/intro_1_" + mChar.Rarity);

			charInfoTextTexture.gameObject.SetActive(true);
			charInfoTextTexture.mainTexture = charInfoText;
		}
		else
		{
			// For an unknown id only the info text is hidden; status and background keep their
			// previous contents.
			charInfoTextTexture.gameObject.SetActive(false);
		}
	}

	public void SetCharIndex(int index, bool isPlayAnimation)
	{
		if (selectedIndex == index)
		{
			return;
		}

		// Ignores indices past the end, which includes any index when the list is empty.
		if (charIdList.Count <= index)
		{
			return;
		}

		// Dim the previous icon before the new one is highlighted.
		if (selectedIndex != -1)
		{
			SetActiveIcon(selectedIndex, false);
		}

		int charId = charIdList[index];
		SetViewCharStatus(charId);
		selectedIndex = index;
		SetActiveIcon(selectedIndex, true);

		// Stop a pending wait so a slower earlier selection cannot overwrite the new texture.
		if (charTextureCoroutine != null)
		{
			StopCoroutine(charTextureCoroutine);
		}
		charTextureCoroutine = StartCoroutine(SetCharTextureCor(charId, isPlayAnimation));
	}

	private IEnumerator SetCharTextureCor(int charId, bool isPlayAnimation)
	{
		fullsizeCharLoading.SetActive(true);
		charTexture.gameObject.SetActive(false);

		// Polls once per frame until the texture is in the cache; the loading indicator stays
		// visible meanwhile.
		while (!GachaManager.FullSizeCharTextureCache.ContainsKey(charId))
		{
			yield return null;
		}

		charTexture.gameObject.SetActive(true);
		charTexture.mainTexture = GachaManager.FullSizeCharTextureCache[charId];

		if (isPlayAnimation)
		{
			PlayCharSelectAnimation();
		}

		fullsizeCharLoading.SetActive(false);
	}

	private IEnumerator LoadCharTexturesCor()
	{
		for (int i = 0; i < charIdList.Count; i++)
		{
			int charId = charIdList[i];

			// Textures already cached, by this banner or another writer, are not downloaded again.
			if (GachaManager.FullSizeCharTextureCache.ContainsKey(charId))
			{
				continue;
			}

			string url = AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.FullSize, charId);
			using (WWW www = new WWW(url))
			{
				yield return www;

				// A null or empty error string counts as success; on failure nothing is cached and
				// the id's wait keeps polling.
				if (www.error == null || www.error.Length == 0)
				{
					// Checked again after the download because the cache may have been filled
					// during the wait, and Dictionary.Add throws on a duplicate key.
					if (GachaManager.FullSizeCharTextureCache.ContainsKey(charId))
					{
						continue;
					}
					GachaManager.FullSizeCharTextureCache.Add(charId, www.texture);
				}
			}
		}
	}

	public override void OnActiveTab(bool active)
	{
		if (!active)
		{
			return;
		}
		// Reset on each activation, which also restarts rotation after a manual tap.
		autoChangeTime = 0.0f;
		StartCoroutine(LoadCharTexturesCor());
	}

	private void OnEnable()
	{
		// Dim the old icon and clear the selection so the same-index guard in SetCharIndex does
		// not block re-showing index 0.
		if (selectedIndex != -1)
		{
			SetActiveIcon(selectedIndex, false);
			selectedIndex = -1;
		}
		SetCharIndex(0, true);
	}

	private void OnDisable()
	{
		// Stops the texture wait and the download; downloads start again only through OnActiveTab.
		StopAllCoroutines();
		this.charSelectAnimation.enabled = false;
	}

	private void Update()
	{
		if (selectedIndex < 0)
		{
			return;
		}

		// autoChange
		if (GachaManager.FullSizeCharTextureCache.ContainsKey(charIdList[selectedIndex]))
		{
			if (autoChangeTime >= 0.0f)
			{
				autoChangeTime += Time.deltaTime;
				if (autoChangeTime >= AUTO_CHANGE_TIME)
				{
					// Subtracting keeps any extra time, and the modulo wraps the index; with 3
					// characters, index 2 moves to 0.
					autoChangeTime -= AUTO_CHANGE_TIME;
					SetCharIndex((selectedIndex + 1) % charIdList.Count, true);
				}
			}
		}
	}

	#endregion // method
}
