using UnityEngine;

/// <summary>
/// Popup showing a skill's name and guide text.
/// </summary>
public class SkillGuidePopup : MonoBehaviour
{
	// スキルガイド
	public UILabel m_labelGuide;

	// スキル名
	public UILabel m_labelName;

	// ウインドウ枠のオブジェクト
	public GameObject m_objWindowFrame;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	//	ガイド文言表示
	//	name:	ギルド技名
	//	guide:	ガイド文言
	public void SetMessage( string name, string guide )
	{
		m_labelName.text = name;
		m_labelGuide.text = guide;
	}
}
