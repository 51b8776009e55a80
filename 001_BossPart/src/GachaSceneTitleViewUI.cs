/*
 * Sets the header label from a scene name through TITLE_NAME. When the character manager's page
 * category is BuildUp, Scenes_CharaList is rewritten to Scenes_BuildUp first. Unknown names and
 * empty titles leave the label unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaSceneTitleViewUI : MonoBehaviour {
    public UILabel m_title;

    public Dictionary<string, string> TITLE_NAME = new Dictionary<string, string>() {
		{ "Scenes_Gacha_Top", "船員紹介所"},
		{ "Scenes_Gacha", "船員紹介所"},
		{ "Scenes_GachaResult", "船員紹介所"},
		{ "Scenes_Gacha_ResultList", "船員紹介所" },
		{ "Scenes_GachaResultOnce", "船員紹介所" }
    };

	void Start () {
	
	}

	void Update () {
	
	}

    public void SetTitle(string name) {
        if(name.Equals("Scenes_CharaList")) {
            if(CharManager.instance.PageMoveCategory.Equals("BuildUp")) {
                name = "Scenes_BuildUp";
            } else if(!m_title.text.Equals("船員管理")) {//船員管理以外だった場合、変更しない
                return;
            }
        }
        string title;
        if(!TITLE_NAME.TryGetValue(name, out title) || title.Equals(string.Empty)) {
            return;
        }
        m_title.text = title;
    }
}
