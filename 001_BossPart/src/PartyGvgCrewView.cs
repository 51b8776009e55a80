/*
 * Shows one party slot in a scrolling list. setParam fills the portrait, element background,
 * rarity and type icons, stat labels and skill names from a TUserChar and records the slot
 * position. setEmpty clears the labels and shows the empty base. Both point the NGUI-to-PlayMaker
 * forwarder at the FSM that PrefabScrollControll stored on this object's PrefabScrollTouch, so
 * that link must be set before either call.
 */
using UnityEngine;

public class PartyGvgCrewView : MonoBehaviour
{
	public GameObject m_objCharaBase;

	public UISprite m_sprCharaBase;

	public UITexture m_texChara;

	public UISprite m_sprRankIcon;

	public UISprite m_sprTypeIcon;

	public GameObject m_objEmptyBase;

	public UILabel m_labelAtk;

	public UILabel m_labelCharaName;

	public UILabel m_labelCost;

	public UILabel m_labelHp;

	public UILabel m_labelLv;

	public UILabel m_labelRegularSkill;

	public UILabel m_labelSupportSkill;

	private TUserChar m_crew;
	
	/// <summary>
	/// The slot index supplied by the caller; only setParam and setEmpty set it.
	/// </summary>
	public int Position { get; private set; }

	private void Start()
	{
	}

	private void Update()
	{
	}

	public TUserChar TUserChar
	{
		get {
			return m_crew;
		}

		set {
			m_crew = value;
		}
	}


	public void setParam(TUserChar inf, int pos)
	{
		this.Position = pos;
		this.m_objCharaBase.SetActive(true);
		this.LoadCharaImage(this.m_texChara, inf.CharId);
		this.m_sprCharaBase.enabled = true;
		this.m_sprCharaBase.spriteName = "chara_back_" + inf.ElementInitial;
		this.m_sprRankIcon.enabled = true;
		// Rarity 4 gives "chara_rank04"; the literal "0" assumes one-digit rarities.
		this.m_sprRankIcon.spriteName = "chara_rank0" + inf.Rarity;
		this.m_sprTypeIcon.enabled = true;
		this.m_sprTypeIcon.spriteName = "type_icon_" + inf.ElementInitial;
		this.m_objEmptyBase.SetActive(false);
		this.m_labelAtk.text = string.Empty + inf.Attack;
		this.m_labelCharaName.text = string.Empty + inf.Name;
		this.m_labelCost.text = string.Empty + inf.Cost;
		this.m_labelHp.text = string.Empty + inf.Hp;
		// Lv 30, NowMaxLv 50 and Plus 2 give "30/50(+2)".
		this.m_labelLv.text = string.Concat(new object[]
		                                    {
			string.Empty,
			inf.Lv,
			"/",
			inf.NowMaxLv,
			"(+",
			inf.Plus,
			")"
		});
		// A missing skill clears the label, so text left by a previously shown crew does not stay.
		if (inf.GvGRegularSkill != null)
		{
			this.m_labelRegularSkill.text = inf.GvGRegularSkill.Name;
		}
		else
		{
			this.m_labelRegularSkill.text = string.Empty;
		}
		if (inf.GvGSupportSkill != null)
		{
			this.m_labelSupportSkill.text = inf.GvGSupportSkill.Name;
		}
		else
		{
			this.m_labelSupportSkill.text = string.Empty;
		}
		// TUserChar reads this after setParam; setEmpty sets it to null to mark the slot empty.
		this.m_crew = inf;
		NGuiEventsToPlaymakerFsmEvents fsmEvents = base.gameObject.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
		fsmEvents.targetFSM = base.gameObject.GetComponent<PrefabScrollTouch>().m_parentFsm;
		fsmEvents.enabled = true;
	}

	public void setEmpty(int pos)
	{
		this.Position = pos;
		// Hiding the base hides the portrait and icon sprites under it, so they need no separate
		// reset.
		this.m_objCharaBase.SetActive(false);
		this.m_objEmptyBase.SetActive(true);
		this.m_labelAtk.text = string.Empty;
		this.m_labelCharaName.text = string.Empty;
		this.m_labelCost.text = string.Empty;
		this.m_labelHp.text = string.Empty;
		this.m_labelLv.text = string.Empty;
		this.m_labelRegularSkill.text = string.Empty;
		this.m_labelSupportSkill.text = string.Empty;
		this.m_crew = null;
		NGuiEventsToPlaymakerFsmEvents fsmEvents = base.gameObject.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
		fsmEvents.targetFSM = base.gameObject.GetComponent<PrefabScrollTouch>().m_parentFsm;
		fsmEvents.enabled = true;
	}

	private void LoadCharaImage(UITexture tex, int id)
	{
		string path = ImagePathDefine.CHARA_ICON + id;
		StartCoroutine(BaseSingleton<ImagesPoolLoader>.Get().TryToLoadImageFromCache(path, delegate(Texture2D texture)
		                                                                              {
			tex.mainTexture = texture;
		}));
	}
}
