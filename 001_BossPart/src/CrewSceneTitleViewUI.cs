/*
 * Holds title and description texts for each scene name and writes them into the manager's title
 * and message labels. SetTitle may remap the scene name using the page category, the current
 * labels or the previous scenes. In some cases it leaves both labels unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrewSceneTitleViewUI : MonoBehaviour 
{

	/// <summary>
	/// Entries with an empty title are resolved in SetTitle from the previous scenes.
	/// </summary>
	public Dictionary<string, string> TITLE_NAME = new Dictionary<string, string>()
	{
		{"Scenes_BuildUp", "訓練"},
		{"Scenes_CharaList", "船員一覧"},
		{"Scenes_CharaView", string.Empty},
		{"Scenes_Compose", "継承　船員選択"},
		{"Scenes_CrewManagementTop", "船員管理"},
		{"Scenes_Formation", "ミッション　部隊編成"},
        { "Scenes_Formation_2","ミッション　部隊編成 部隊入れ替え"},
		{"Scenes_PartyGvG", "艦隊戦　部隊編成"},
		{"Scenes_PartyQuest", "ミッション　部隊編成"},
		{"Scenes_ShipListGvG", "船選択"},
		{"Scenes_SkillList", string.Empty},
        {"Scenes_Potential", "潜在能力解放"}
        ,{"Scenes_AwakeningSkillSelect", "艦隊戦　秘奥義編成"}
        ,{"Scenes_PotentialList",string.Empty},
        {"Scenes_Compose_Base", "継承　継承先船員選択"},
        {"Scenes_Compose_Material", "継承　継承船員選択"},
	};	

	public Dictionary<string, string> TITLE_MESSAGE = new Dictionary<string, string>()
	{
		{"Scenes_BuildUp", "CPを消費して船員を強化します。"},
		{"Scenes_CharaList", "現在所属している船員の一覧を確認します。"},
		{"Scenes_CharaView", string.Empty},
		{"Scenes_Compose", "船員を他の船員に継承させて強化します。"},
		{"Scenes_CrewManagementTop", "部隊の編成や船員の強化・管理を行います。"},
		{"Scenes_Formation", "ミッションに参加する船を編成します。"},
        { "Scenes_Formation_2","ミッションに参加する船の船員を入れ替えます。"},
		{"Scenes_PartyGvG", "艦隊戦に参加する部隊を編成します。"},
		{"Scenes_PartyQuest", "編成する部隊を選択してください。"},
		{"Scenes_ShipListGvG", "艦隊戦に参加する船を編成します。"},
		{"Scenes_SkillList", string.Empty},
        {"Scenes_Potential", "天穹玉を使用して船員の潜在能力LVを上昇させます。"},
        {"Scenes_AwakeningSkillSelect", "艦隊戦で使用する秘奥義を選択します。"},
        { "Scenes_PotentialList", string.Empty },
        { "Scenes_Compose_Base", "船員を他の船員に継承させて強化します。" },
        { "Scenes_Compose_Material", "船員を他の船員に継承させて強化します。" },
	};	


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	/// <summary>
	/// 乗組員管理などのサブタイトル設定処理　crew_info_main.fsmのActionScriptsから呼び出し
	/// </summary>
	/// <param name="name">Name.</param>
	public void SetTitle( string name )
	{
		// CharaList is titled by category for BuildUp or Potential; otherwise labels change only
		// while the current title is the CrewManagementTop title.
		if (name.Equals ("Scenes_CharaList")) {
			if (CharManager.instance.PageMoveCategory.Equals ("BuildUp")) {
				name = "Scenes_BuildUp";
			} else if (CharManager.instance.PageMoveCategory.Equals ("Potential")) {
				name = "Scenes_Potential";
			} else {
                if (!CharManager.instance.titleLabel.text.Equals("船員管理"))
                    return;
			}
		} else if (name.Equals ("Scenes_Formation")) {
			// While the swap message is shown, both labels are left as they are, so the
			// Formation_2 texts are not overwritten by Formation.
			if (CharManager.instance.messageLabel.text.Equals (TITLE_MESSAGE ["Scenes_Formation_2"])) {
				return;
			}
		} else {
			// Scenes with an empty title take the previous scene's texts: Compose when
			// GetBeforeSceneName(0) is CharaList and (1) is Compose, CharaList when only (0) is
			// CharaList, otherwise no change.
			if (TITLE_NAME [name].Equals (string.Empty)) { //CharaView,Skill
                if (CharManager.instance.GetBeforeSceneName(0) =="CharaList") {
                    if (CharManager.instance.GetBeforeSceneName(1) == "Compose") {
                        name = "Scenes_Compose";
                    }
                    else {
                        name = "Scenes_CharaList";
                    }
                }
                else
					return;
			}

        }

        // Both labels always come from the same resolved key.
        CharManager.instance.titleLabel.text = TITLE_NAME[name];


        CharManager.instance.messageLabel.text = TITLE_MESSAGE[name];
	}

}
