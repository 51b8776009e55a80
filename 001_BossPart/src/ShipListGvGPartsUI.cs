using UnityEngine;
using System.Linq;

/// <summary>
/// One ship card in the list; it also routes its button events to the parent view's state machine.
/// </summary>
public class ShipListGvGPartsUI : MonoBehaviour
{
	/// <summary>	アクティブ枠のオブジェクト
	public GameObject m_objActiveFrame;

	/// <summary>	艦隊ボーナスパラメータ　耐久
	public UILabel m_labelBonus00;

	/// <summary>	艦隊ボーナスパラメータ　射撃
	public UILabel m_labelBonus01;

	/// <summary>	艦隊システムパラメータ　Ｌｖ
	public UILabel m_labelLv;

	/// <summary>	艦隊名　艦名
	public UILabel m_labelNameChara;

	/// <summary>	艦隊アイコン画像
	public UITexture m_texShip;

	/// <summary>	艦隊攻撃力
	public UILabel m_labelAtk;

	public GameObject m_objParent;

	// 選択されている艦隊情報
	public TUserShip m_shipInfo;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// swSel marks the card as the currently selected ship with the active frame.
	/// </summary>
	public void SetParam(TUserShip shipInfo,bool swSel)
	{
		//アクティブフレームの表示非表示
		m_objActiveFrame.SetActive(swSel);
		/// <summary>	艦隊アイコン画像
		m_texShip.mainTexture = ResourceLoader.Load<Texture2D>(AssetBundlePath.GetShipTexturePath(shipInfo.ShipId), true, false);

		// 耐久補正率
		m_labelBonus00.text = shipInfo.BaseHpCorrection + "%";
		// 攻撃力補正率
		m_labelBonus01.text = shipInfo.BaseAttackCorrection + "%";

		// レベル
		m_labelLv.text = shipInfo.Lv + "/" + shipInfo.MaxLv;

		// 艦載名
		m_labelNameChara.text = shipInfo.Name;

		//パッシブスキルのスキルグループに予想倍率を表示する
		var skillList = GuildBattlePartyUI.Instance.SelectedPartyInfo.GetPassiveSkillList(shipInfo);
		m_labelAtk.text = string.Format("{0}/{1}", skillList.Count(skill => skill.IsActive), skillList.Count);

		//ボタン処理の設定
		var nangFsm = this.gameObject.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
		nangFsm.targetFSM = m_objParent.GetComponent<ShipListGvGViewController>().main_fsm;
		nangFsm.enabled = true;

		//艦隊情報の保持
		m_shipInfo = shipInfo;
	}

	/// <summary>
	/// Disables the card's events and drops its ship; the widget is left nearly transparent rather
	/// than deactivated.
	/// </summary>
	public void HideContent()
	{
		var nanguiScript = this.gameObject.GetComponent<NGuiEventsToPlaymakerFsmEvents>();
		nanguiScript.enabled = false;

		var widget = this.gameObject.GetComponent<UIWidget>();
		widget.alpha = 0.004f;

		m_shipInfo = null;
	}
}
