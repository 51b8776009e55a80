/*
 * Shows a compose confirmation for one character: the alert panel lists its current cost, attack,
 * HP and level, and ExchangeResultWindow switches to the result panel with the new values.
 * m_swSide picks the panel, is reset on disable, and Update applies it once after each enable.
 * While the slide animation plays, Redraw waits; on the first frame after it stops, it forces the
 * visible panel's widgets to refresh.
 */
using UnityEngine;

public class ComposeAlert : MonoBehaviour {
	public TUserChar m_targetCrew;
	public GameObject m_objAlert;
	public GameObject m_objResult;
	public UITexture m_texIcon;
	public UISprite m_sprIconBack;
	public UISprite m_sprIconRank;
	public UILabel m_lblSrcAtk;
	public UILabel m_lblSrcHp;
	public UILabel m_lblSrcLv;
	public UILabel m_lblDestAtk;
	public UILabel m_lblDestHp;
	public UILabel m_lblDestLv;
	public UILabel m_lblCost;
	public UILabel m_lblName;
	public bool m_swSide;
	public GameObject slide;
	private bool m_swDisp;

	void Start() {
		anim = slide.GetComponent<Animation>();
	}

	void Update() {
		if(m_swDisp) {
			m_swDisp = false;
			m_objAlert.SetActive(!m_swSide);
			m_objResult.SetActive(m_swSide);
		}

		Redraw();
	}

	void OnEnable() {
		m_swDisp = true;
		SetComposeAlertParam();
	}

	public void SetComposeAlertParam() {
		if(m_targetCrew != null) {
			// Element picks one character of " rgb", e.g. 2 gives "chara_back3g"; values outside 0
			// to 3 throw.
			m_sprIconBack.spriteName = "chara_back3" + (" rgb").Substring(m_targetCrew.Element, 1);
			m_sprIconRank.spriteName = "chara_rank0" + m_targetCrew.Rarity;
			m_lblCost.text = string.Empty + m_targetCrew.Cost;
			m_lblName.text = string.Empty + m_targetCrew.Name;
			
			m_lblSrcAtk.text = string.Empty + m_targetCrew.Attack;
			m_lblSrcHp.text  = string.Empty + m_targetCrew.Hp;
			// Shows level, current cap and plus value, e.g. "10/40(+3)".
			m_lblSrcLv.text  = string.Empty + m_targetCrew.Lv + '/' + m_targetCrew.NowMaxLv + "(+" + m_targetCrew.Plus + ")";
			m_lblDestAtk.text = string.Empty;
			m_lblDestHp.text = string.Empty;
			m_lblDestLv.text  = string.Empty;

			m_texIcon.mainTexture = BaseSingleton<ImagesPoolLoader>.Instance.LoadImage(AssetBundlePath.CharacterTextureType.Icon, m_targetCrew.CharId);
		}
	}

	public void ExchangeResultWindow(TUserChar afterCrew) {
		m_swSide = true;
		m_objAlert.SetActive(!m_swSide);
		m_objResult.SetActive(m_swSide);
		m_lblDestAtk.text = string.Empty + afterCrew.Attack;
		m_lblDestHp.text = string.Empty + afterCrew.Hp;
		m_lblDestLv.text = string.Empty + afterCrew.Lv + '/' + afterCrew.NowMaxLv + "(+" + afterCrew.Plus + ")";
	}

	void OnDisable() {
		m_swSide = false;
	}

	Animation anim;
	bool isFinished;

	void Redraw() {

		// isFinished records that the animation started, so the refresh runs only once, on the
		// first frame after it stops.
		if(anim.isPlaying && !isFinished) {
			isFinished = true;
		} else if(isFinished && !anim.isPlaying) {
			if(m_swSide) {
				markAsChange(m_objResult);
			} else {
				markAsChange(m_objAlert);
			}
			isFinished = false;
		}
	}

	void markAsChange(GameObject target) {
		UIWidget[] uiwidgets = target.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget w in uiwidgets) {
			w.MarkAsChanged();
		}
	}
}
