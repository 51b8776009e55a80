/*
 * Drives the challenge screen. Start builds the Top and Challenge panels, then a coroutine waits
 * for master data, fills the sheet label and both panel views, switches to Top and hides the
 * loading overlay. ChangeNextScene maps an achievement type from a list entry to a target scene
 * and page, and after a short delay hands them to MyPageSceneManager. List entries reach this
 * manager through the static instance set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Challenge{
	/// <summary>
	/// Challenge scene manager.
	/// </summary>
	public class ChallengeManager : BaseSceneManager
	{
		/// <summary>
		/// 画面(scenes_obj_listの並び)
		/// </summary>
		public enum ScenesIndex
		{
			/// <summary>
			/// These values index scenes_obj_list, so Top is element 0 and Challenge is element 1;
			/// reordering them changes which panel each GetComponent call finds.
			/// </summary>
			Top,
			Challenge,
		}

		/// <summary>
		/// 遷移先のシーン
		/// </summary>
		public enum SceneName
		{
			/// <summary>
			/// Only the ToString spelling of a member is used, as the scene name passed on to
			/// ChangeSceneAsync.
			/// </summary>
			Challenge,
			Communication,
			CrewManagementTop,
			DockPartsList,
			DockScene,
			Download,
			Fox,
			GachaTop,
			GuildBattle,
			Initialize,
			Loading,
			LogInBonus,
			Mission,
			Movie,
			MultiplatformManage,
			MyPage,
			QuestBattle,
			ShipAddTest,
			SimpleWebView,
			Story,
			Top
		};

		/// <summary>
		/// 遷移先のページ名
		/// </summary>
		public enum PageName{
			/// <summary>
			/// Like SceneName, only the member's spelling is used, as the page argument of the
			/// transition.
			/// </summary>
			Gacha_Top,
			Map,
			CrewManagementTop,
			MissionList,
			CharaList,
		};

		/// <summary>
		/// The instance.
		/// </summary>
		public static ChallengeManager instance { get; private set; }
		
		public override void Awake ()
		{
			base.Awake();

			// ChallengeListView.OnListButton reads instance, so list buttons can reach this
			// manager only after this line has run.
			instance = this;
		}

		public MessageInfoUI messageInfoUI;

		/// <summary>
		/// シートNoのView
		/// </summary>
		public UILabel sheet_label;

		public override void Start ()
		{
			base.Start ();
			BaseSingleton<Loading>.Get().SetActive(true);


			// Both panels get their instances here, before the coroutine calls UpdateViews on
			// them.
			messageInfoUI.setInfoParam("0");
			scenes_obj_list[(int)ScenesIndex.Top].GetComponent<ChallengeTopController>().CreateInstances();
			scenes_obj_list[(int)ScenesIndex.Challenge].GetComponent<ChallengeUpdateController>().CreateInstances();

			StartCoroutine (loadChallengeData ());

			// StartCoroutine runs the coroutine immediately up to its first yield. If LoadComplete
			// is already true, ChangeScenes("Top") therefore runs before this assignment.
			PageMoveCategory = "Scenes_Top";
		}

		public override void SetSceneOnCurrent(Scenes scenes)
		{
			base.SetSceneOnCurrent(scenes);
			
		}

		private IEnumerator loadChallengeData(){

			// Polls once per frame, at end of frame, until the master data reports it is loaded.
			while (!MasterDataManager.Instance.LoadComplete) {
				yield return new WaitForEndOfFrame();
			}
			// マスターデータ読み込み完了

			List<MAchievement> achievements = MasterDataManager.Instance.MAchievementList.Data;
			// The achievement list is only logged (its count, then each entry's name, item type
			// and item id); nothing from it feeds the views below.
			Debug.Log(string.Empty + achievements.Count);
			for (int i = 0; i < achievements.Count; i++) {
				var a = achievements[i];
				Debug.Log(a.AchievementName);
				Debug.Log(string.Empty + a.ItemType);
				Debug.Log(string.Empty + a.ItemId);
			}

			int sheetNo = 1;
			int clearCount = 5;
			// With sheetNo 1 and clearCount 5 the label reads "シートNo1 5/9".
			sheet_label.text = "シートNo" + sheetNo + " " + clearCount + "/9";

			scenes_obj_list[(int)ScenesIndex.Top].GetComponent<ChallengeTopController>().UpdateViews(2);
			scenes_obj_list[(int)ScenesIndex.Challenge].GetComponent<ChallengeUpdateController>().UpdateViews(2);

			// Switches to the Top panel first, then hides the loading overlay that Start turned
			// on.
			ChangeScenes("Top");
			BaseSingleton<Loading>.Get().SetActive(false);
			yield break;
		}

		/// <summary>
		/// 各遷移先を指定する
		/// </summary>
		/// <param name="achievement_type">Achievement type.</param>
		public void ChangeNextScene(int achievement_type){

			string sceneName = null;
			string pageName = null;

			// Cases that only break, and any type not listed, leave both names null, so the check
			// below does no transition. Case 15 sets an empty page name; that is not null, so it
			// still transitions.
			switch (achievement_type)
			{
				//達成率
				case 1:
					break;
				//通常任務
				case 2:
					sceneName = SceneName.Mission.ToString ();
					pageName = PageName.Map.ToString ();
					break;
				//建造
				case 3:
					sceneName = SceneName.GachaTop.ToString();
					pageName = PageName.Gacha_Top.ToString ();
					break;
				//近代化改修
				case 4:
					break;
				//装備開発
				case 5:
					break;
				//図鑑
				case 6:
					// For web-view targets, pageName holds a URL taken from EnvironmentConfig, not
					// a page name; the private overload stores it for the web view.
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
					pageName = EnvironmentConfig.KantaisenPageURL;
					break;
				//編成
				case 7:
					break;
				//艦隊任務
				case 8:
					sceneName = SceneName.Mission.ToString ();
					pageName = PageName.Map.ToString ();
					break;
				//出撃
				case 9:
					break;
				//ボス勝利
				case 10:
					break;
				//出撃パーセント
				case 11:
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
					pageName = EnvironmentConfig.SendanPageURL;
					break;
				//敵艦撃破数
				case 12:
					break;
				//艤装
				case 13:
					sceneName = SceneName.CrewManagementTop.ToString ();
					pageName = PageName.CrewManagementTop.ToString ();
					break;
				//プロフィール
				case 14:
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
					pageName = EnvironmentConfig.ProfilePageURL;
					break;
				//戦闘ランク
				case 15:
					sceneName = SceneName.DockScene.ToString ();
					pageName = "";
					break;
				//指揮官ログin
				case 16:
					sceneName = SceneName.CrewManagementTop.ToString ();
					pageName = PageName.CrewManagementTop.ToString ();
					break;
				//メンバー検索
				case 17:
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
					pageName = EnvironmentConfig.SendanPageURL + "/searchMember";
					break;
				//ドックリスト直リンク
				case 18:
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
                    pageName = EnvironmentConfig.DockPageURL + "makeList";
					break;
				//艦船交換
				case 19:
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
					pageName = EnvironmentConfig.KoukanPageURL;
					break;
				//通信
				case 20:
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
					pageName = EnvironmentConfig.SendanPageURL + "/board";
					break;
				//あ号
				case 21:
					break;
				//敵情「あ」
				case 22:
					sceneName = SceneName.Mission.ToString ();
					pageName = PageName.Map.ToString ();
					break;
				//敵情「い」
				case 23:
					sceneName = SceneName.Mission.ToString ();
					pageName = PageName.Map.ToString ();
					break;
				//艦船系の調査
				case 24:
					sceneName = TFSceneManager.SIMPLE_WEBVIEW;
					pageName = EnvironmentConfig.KantaisenPageURL;
					break;
			}

			if (sceneName != null && pageName != null) {
				BaseSingleton<Loading>.Instance.SetActive (true);
				// The loading overlay goes up first so it covers the 0.25-second wait; the lambda
				// captures the two local names.
				this.WaitThenCallbackRoutine (0.25f, () =>
				{
					ChangeNextScene(sceneName, pageName);
				});
			}
		}

		/// <summary>
		/// 遷移前に呼ぶやつ
		/// </summary>
		/// <param name="sceneName">Scene name.</param>
		/// <param name="pageName">Page name.</param>
		private void ChangeNextScene(string sceneName , string pageName){
			// For the web view the URL must be stored in GameWork before ChangeSceneAsync is
			// called; pageName is still passed on either way.
			if (sceneName.Equals (TFSceneManager.SIMPLE_WEBVIEW)) {
				BaseSingleton<GameWork>.Get().simple_webview_url = pageName;
			}
			MyPageSceneManager.ChangeSceneAsync (sceneName, pageName, "", null);
		}
	}
}
