/*
 * Shows one panel per level of a character's awakening skill in a scroll list. InitPage builds the
 * Panel array by finding each level's widgets through child paths, then styles each panel through
 * SetPanel. UpdatePage restyles the same panels, so InitPage must have run first. The first level
 * always appears released; later levels are lit, dimmed or marked released according to the
 * character's Rank and PotentialLv.
 */
using UnityEngine;

public class AwakeningSkill : MonoBehaviour 
{

	[SerializeField]
	private UILabel labelSkillName;
	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>
	/// Widget references for one level's panel, filled by path lookups in InitPage.
	/// </summary>
	public class Panel
	{
		public UISprite background;
		public UISprite iconLv;
		public GameObject iconReleased;
		public UILabel labelExecuteTime;
        public UILabel labelEffectedTime;
		public UILabel labelLvUpText;
		public UILabel labelReleaseCondition;
	}

	private Panel[] panelList;

	private void OnEnable()
	{
		// Resets the scroll position each time the popup is enabled.
		scrollView.SetDragAmount(0, 0, false);
	}

	public void InitPage(TUserChar charaInfo)
	{
		labelSkillName.text = charaInfo.GvgAwakeningSkill.Name;

		// There is one panel per skill level, and the hierarchy must hold a matching child for
		// each; for example, MaxLv 3 needs AwakenSkill_LV01 to AwakenSkill_LV03.
		panelList = new Panel[charaInfo.GvgAwakeningSkill.MaxLv];
		for (int i = 0; i < panelList.Length; i++)
		{
			int index = i + 1;

			Panel panel = new Panel();
			panel.background = scrollView.transform.Find("ScrollArea/AwakenSkill_LV" + FormatValue(index)).GetComponent<UISprite>();
			panel.iconLv = panel.background.transform.Find("Text_PotentialLV").GetComponent<UISprite>();
			panel.iconReleased = panel.background.transform.Find("Icon_Master").gameObject;
			panel.labelExecuteTime = panel.background.transform.Find("Label_WarmTime/Label_Value").GetComponent<UILabel>();
            panel.labelEffectedTime = panel.background.transform.Find("Label_ActiveTime/Label_Value").GetComponent<UILabel>();
			panel.labelLvUpText = panel.background.transform.Find("Label_UpState").GetComponent<UILabel>();
			panel.labelReleaseCondition = panel.background.transform.Find("Label_Team/Label_Caption").GetComponent<UILabel>();
			panelList[i] = panel;

			SetPanel(i, charaInfo);
		}
	}

	public void UpdatePage(TUserChar charaInfo)
	{
		for (int i = 0; i < panelList.Length; i++)
		{
			SetPanel(i, charaInfo);
		}
	}

	private void SetPanel(int index, TUserChar charaInfo)
	{
		Color disabledColor = new Color(1f, 1f, 1f, 0.588f);

		int showIndex = index + 1;
		// Level N's condition text shows N-1, so the panel for level 3 names potential level 2;
		// released panels overwrite this text below.
		panelList[index].labelReleaseCondition.text = "潜在能力LV" + (showIndex - 1).ToString() + "に到達";
		panelList[index].labelExecuteTime.text = charaInfo.GetGvgAwakeningSkillExecuteTime(showIndex).ToString() + "秒";

		// A zero effect time is shown as a dash placeholder instead of a number of seconds.
		if (charaInfo.GetGvgAwakeningSkillEffectedTime(showIndex) == 0)
		{
			panelList[index].labelEffectedTime.text = "--";
		}
		else
		{
			panelList[index].labelEffectedTime.text = charaInfo.GetGvgAwakeningSkillEffectedTime(showIndex).ToString() + "秒";
		}

		// The first level is always drawn as released, whatever the character's rank.
		if (index == 0)
		{
			panelList[index].background.color = new Color(1f, 1f, 1f, 1f);
			panelList[index].background.spriteName = "Frame_Potential_G02";
			panelList[index].iconLv.spriteName = "Text_AwakeningLV" + FormatValue(showIndex) + "_Blue";
			panelList[index].iconReleased.SetActive(true);
			panelList[index].labelLvUpText.text = "";
			panelList[index].labelReleaseCondition.text = "解放済み";
		}
		else
		{
			// Later levels start silver and then depend on the character: within Rank they are
			// fully opaque, and if also within PotentialLv they turn blue and released. For
			// example, Rank 2 and PotentialLv 1 give index 1 released, index 2 opaque but silver,
			// and index 3 dimmed.
			panelList[index].background.spriteName = "Frame_Potential_W02";
			panelList[index].iconLv.spriteName = "Text_AwakeningLV" + FormatValue(showIndex) + "_Silver";
			panelList[index].labelLvUpText.text = charaInfo.GvgAwakeningSkillLevelUpText(showIndex);

			//限界突破かそれ以下の場合
			if (index <= charaInfo.Rank)
			{
				panelList[index].background.color = new Color(1f, 1f, 1f, 1f);
				panelList[index].iconReleased.SetActive(false);

				//LVによって解放
				if (index <= charaInfo.PotentialLv)
				{
					panelList[index].background.spriteName = "Frame_Potential_G02";
					panelList[index].iconLv.spriteName = "Text_AwakeningLV" + FormatValue(showIndex) + "_Blue";
					panelList[index].iconReleased.SetActive(true);
					panelList[index].labelReleaseCondition.text = "解放済み";
				}
			}
			else
			{
				panelList[index].background.color = disabledColor;
				panelList[index].iconReleased.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Zero-pads to two digits for sprite and object names, so 3 gives 03 and 12 gives 12.
	/// </summary>
	private string FormatValue(int value)
	{
		string valueText = "";
		if (value >= 10)
		{
			valueText = value.ToString();
		}
		else
		{
			valueText = string.Format("{0:D2}", value);
		}
		return valueText;
	}
}
