/*
 * Loads the game's master tables from a local SQLite database into typed in-memory lists and
 * serves them from one scene-wide component. UpdateMasterData opens the database asynchronously.
 * LoadMasterData then walks numbered stages, each querying one group of tables. Every query
 * callback recomputes LoadedCount from the lists' LoadComplete flags and, once a group is done,
 * advances currentLoadCount and re-enters LoadMasterData until stage 10 marks the load finished.
 * CheckMasterData validates the schema separately, and setting LoadErrorFlag to true starts a
 * silent reload or a retry popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MasterDataManager : MonoBehaviour
{
	/// <summary>
	/// Connection used by the staged loader and by Query. Each successful Open callback replaces it
	/// with the SQLiteAsync it hands back, and RetryInit closes whichever one is current.
	/// </summary>
	SQLiteAsync db = new SQLiteAsync();
	/// <summary>
	/// Set when stage 10 is reached, and also when opening the database or a staged query fails. It
	/// is read through LoadComplete, so callers must also check IsUpdateError to tell success from
	/// failure.
	/// </summary>
	private bool isFinish = false;
	/// <summary>
	/// Backing field for LoadErrorFlag. The coroutine RetryInit clears it directly so the reset
	/// does not start another retry through the setter.
	/// </summary>
	private bool loadErrorFlag = false;
	/// <summary>
	/// Marks that the one silent retry in the Download scene has been used, so the next failure
	/// shows the popup instead. Only RetryInit(string) clears it.
	/// </summary>
	private bool firstRetryFlag = false;

	private static MasterDataManager instance;

	/// <summary>
	/// Current stage of LoadMasterData: 0 before any load, 1 once the database opens, and up to 10
	/// when every group is done. UpdateMasterData starts a load only while this is 0, unless
	/// forced.
	/// </summary>
	public int currentLoadCount = 0;

	/// <summary>
	/// Set when the database cannot be opened or a staged query returns no result. It stays true
	/// across later reloads, since no code here resets it.
	/// </summary>
	public bool IsUpdateError = false;

	//Master管理リスト
	private BaseMasterModelList<MChar> mCharList = new BaseMasterModelList<MChar>();
	private BaseMasterModelList<MParts> mPartsList = new BaseMasterModelList<MParts>();
	private BaseMasterModelList<MShip> mShipList = new BaseMasterModelList<MShip>();
	private BaseMasterModelList<MGrow> mGrowList = new BaseMasterModelList<MGrow>();
	private BaseMasterModelList<MActiveSkillGuild> mActiveSkillGuildList = new BaseMasterModelList<MActiveSkillGuild>();
	private BaseMasterModelList<MActiveSkillGuildLevel> mActiveSkillGuildLevelList = new BaseMasterModelList<MActiveSkillGuildLevel>();
	private BaseMasterModelList<MPassiveSkillGuild> mPassiveSkillGuildList = new BaseMasterModelList<MPassiveSkillGuild>();
	private BaseMasterModelList<MPartsSkillCondition> mPartsSkillConditionList = new BaseMasterModelList<MPartsSkillCondition>();
	private BaseMasterModelList<MActiveSkillQuest> mActiveSkillQuestList = new BaseMasterModelList<MActiveSkillQuest>();
	private BaseMasterModelList<MPassiveSkillQuest> mPassiveSkillQuestList = new BaseMasterModelList<MPassiveSkillQuest>();
	private BaseMasterModelList<MItem> mItemList = new BaseMasterModelList<MItem>();
	private BaseMasterModelList<MGachaDetail> mGachaDetailList = new BaseMasterModelList<MGachaDetail>();
	private BaseMasterModelList<MGachaDrawRank> mGachaDrawRankList = new BaseMasterModelList<MGachaDrawRank>();
	private BaseMasterModelList<MGachaDrawTable> mGachaDrawTableList = new BaseMasterModelList<MGachaDrawTable>();
	private BaseMasterModelList<MQuestStage> mQuestStageList = new BaseMasterModelList<MQuestStage>();
	private BaseMasterModelList<MQuestStageCondition> mQuestStageConditionList = new BaseMasterModelList<MQuestStageCondition>();
	private BaseMasterModelList<MQuestDrop> mQuestDropList = new BaseMasterModelList<MQuestDrop>();
	private BaseMasterModelList<MQuestDropAddition> mQuestDropAdditionList = new BaseMasterModelList<MQuestDropAddition>();
	private BaseMasterModelList<MQuestArea> mQuestAreaList = new BaseMasterModelList<MQuestArea>();
	private BaseMasterModelList<MEnemyGroup> mEnemyGroupList = new BaseMasterModelList<MEnemyGroup>();
	private BaseMasterModelList<MCampaignMission> mCampaignMissionList = new BaseMasterModelList<MCampaignMission>();
	private BaseMasterModelList<MCampaignMissionStage> mCampaignMissionStageList = new BaseMasterModelList<MCampaignMissionStage>();
	private BaseMasterModelList<MShipPlanPiece> mShipPlanPieceList = new BaseMasterModelList<MShipPlanPiece>();
	private BaseMasterModelList<MQuestMessage> mQuestMessageList = new BaseMasterModelList<MQuestMessage>();
	private BaseMasterModelList<MUserLv> mUserLvList = new BaseMasterModelList<MUserLv>();

	/// <summary>
	/// クランGVGで開放する覚醒スキルリスト
	/// </summary>
	private BaseMasterModelList<MGvgAwakeningSkill> mGvgAwakeningSkillList = new BaseMasterModelList<MGvgAwakeningSkill>();

	/// <summary>
	/// クランGVG覚醒スキルのレベルリスト
	/// </summary>
	private BaseMasterModelList<MGvgAwakeningSkillLv> mGvgAwakeningSkillLvList = new BaseMasterModelList<MGvgAwakeningSkillLv>();

	/// <summary>
	/// 潜在開放値のリスト
	/// </summary>
	private BaseMasterModelList<MCharPotential> mCharPotentialList = new BaseMasterModelList<MCharPotential>();

	/// <summary>
	/// 潜在開放値に必要なExpリスト
	/// </summary>
	private BaseMasterModelList<MPotentialExp> mPotentialExpList = new BaseMasterModelList<MPotentialExp>();

	private BaseMasterModelList<MQuestStory> mQuestStoryList = new BaseMasterModelList<MQuestStory>();

	/// <summary>
	/// 実績リスト
	/// </summary>
	private BaseMasterModelList<MAchievement> mAchievementList = new BaseMasterModelList<MAchievement>();

	/// <summary>
	/// 任務リスト
	/// </summary>
	private BaseMasterModelList<MMission> mMissionList = new BaseMasterModelList<MMission>();

	/// <summary>
	/// 任務ステージリスト
	/// </summary>
	private BaseMasterModelList<MMissionStage> mMissionStageList = new BaseMasterModelList<MMissionStage>();

	/// <summary>
	/// 任務エアスペリスト
	/// </summary>
	private BaseMasterModelList<MMissionAirspace> mMissionAirSpaceList = new BaseMasterModelList<MMissionAirspace>();

	/// <summary>
	/// Validation queries run by CheckMasterData. Entry i pairs with entry i of columnNamesList, so
	/// both lists must keep the same order and length.
	/// </summary>
	private List<string> checkQueryList = new List<string>() {
		BaseMasterModel.GetCheckQuery(MGrow.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MQuestMessage.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MCampaignMission.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MUserLv.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MMissionAirspace.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MAchievement.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MCampaignMissionStage.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MMission.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MMissionStage.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MShip.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MParts.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MChar.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MShipPlanPiece.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MActiveSkillGuildLevel.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MActiveSkillGuild.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MActiveSkillQuest.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MPassiveSkillGuild.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MPassiveSkillQuest.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MPartsSkillCondition.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MGvgAwakeningSkill.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MGvgAwakeningSkillLv.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MCharPotential.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MPotentialExp.TABLE_NAME),
		BaseMasterModel.GetCheckQuery(MItem.TABLE_NAME),
	};

	/// <summary>
	/// Expected column names per table, indexed in step with checkQueryList. A table passes only if
	/// every name here appears in its check result.
	/// </summary>
	private List<string[]> columnNamesList = new List<string[]>() {
		BaseMasterModel.GetColumnNames(MGrow.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MQuestMessage.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MCampaignMission.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MUserLv.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MMissionAirspace.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MAchievement.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MCampaignMissionStage.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MMission.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MMissionStage.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MShip.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MParts.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MChar.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MShipPlanPiece.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MActiveSkillGuildLevel.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MActiveSkillGuild.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MActiveSkillQuest.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MPassiveSkillGuild.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MPassiveSkillQuest.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MPartsSkillCondition.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MGvgAwakeningSkill.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MGvgAwakeningSkillLv.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MCharPotential.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MPotentialExp.SELECT_COLUMN),
		BaseMasterModel.GetColumnNames(MItem.SELECT_COLUMN),
	};

	/// <summary>
	/// Taken from MasterDB.Instance in Start, so UpdateMasterData, CheckMasterData and Query must
	/// not run before Start.
	/// </summary>
	private MasterDB m_pMasterDB;
	/// <summary>
	/// Cached result of CheckMasterData. Once true, later calls return it without touching the
	/// database unless isUpdate is passed.
	/// </summary>
	private bool IsValidMasterData = false;

	/// <summary>
	/// Finds the scene's MasterDataManager on first access and caches it. When none exists it calls
	/// DebugUtils.Log and returns null, and it searches again on the next access.
	/// </summary>
	public static MasterDataManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<MasterDataManager>();
			}
			if (instance == null)
			{
				DebugUtils.Log("*** could not find MasterDataManager!!");
			}
			return instance;
		}
	}

	void Awake()
	{
		// A second instance destroys only this component, not its GameObject, which leaves the
		// first instance found as the singleton.
		if (Instance != this)
		{
			Destroy(this);
			return;
		}
	}

	void Start()
	{
		m_pMasterDB = MasterDB.Instance;
	}

	/// <summary>
	/// Stage number implied by which groups have finished. It starts at 1 and adds one per fully
	/// loaded group, so the nine groups give at most 10. Example: once the seven stage-1 lists and
	/// the campaign mission stage list all report LoadComplete, it returns 3 and LoadMasterData
	/// moves to stage 3. It counts finished groups rather than consecutive stages, so when several
	/// groups are complete at once the stage can jump by more than one.
	/// </summary>
	private int LoadedCount
	{
		get
		{
			int count = 1;
			if (
				(
					mGrowList.LoadComplete &&
					mItemList.LoadComplete &&
					mQuestMessageList.LoadComplete &&
					mCampaignMissionList.LoadComplete &&
					mUserLvList.LoadComplete &&
					mMissionAirSpaceList.LoadComplete &&
					mAchievementList.LoadComplete
				)
			)
			{
				count++;
			}
			if (
				mCampaignMissionStageList.LoadComplete
			)
			{
				count++;
			}
			if (
				mMissionList.LoadComplete
			)
			{
				count++;
			}
			if (
				mMissionStageList.LoadComplete
			)
			{
				count++;
			}
			if (
				mGvgAwakeningSkillList.LoadComplete &&
				mGvgAwakeningSkillLvList.LoadComplete
			)
			{
				count++;
			}
			if (
				mCharPotentialList.LoadComplete &&
				mPotentialExpList.LoadComplete
			)
			{
				count++;
			}
			if (
				mQuestDropList.LoadComplete &&
				mQuestDropAdditionList.LoadComplete
			)
			{
				count++;
			}
			if (
				mShipList.LoadComplete &&
				mPartsList.LoadComplete &&
				mCharList.LoadComplete &&
				mShipPlanPieceList.LoadComplete
			)
			{
				count++;
			}
			if (
				mActiveSkillGuildLevelList.LoadComplete &&
				mActiveSkillGuildList.LoadComplete &&
				mActiveSkillQuestList.LoadComplete &&
				mPassiveSkillGuildList.LoadComplete &&
				mPassiveSkillQuestList.LoadComplete &&
				mPartsSkillConditionList.LoadComplete
			)
			{
				count++;
			}
			return count;
		}
	}
	/// <summary>
	/// Starts a full reload only when no load has begun (currentLoadCount is 0) or when force is
	/// true. After a successful load the count stays at 10, so a plain call does nothing. isFinish
	/// is cleared first so LoadComplete reads false during the reload.
	/// </summary>
	public void UpdateMasterData(bool force = false)
	{
		if (currentLoadCount == 0 || force)
		{
			//最初にアセットバンドルをインストールしてから呼ばれるのを想定
			isFinish = false;
			InitMasterData();
		}
	}

	#region マスターデータ読み込み＆DBがなければ作成
	private void InitMasterData()
	{
		// UnLoadAll runs before the open is requested, so the lists are reset even when the open
		// then fails.
		UnLoadAll();
		m_pMasterDB.Open(delegate(bool succeed, object state)
		{
			// On failure the load ends with IsUpdateError and isFinish both true and
			// currentLoadCount unchanged. LoadComplete then reads true, so callers must check
			// IsUpdateError.
			if (!succeed) {
				IsUpdateError = true;
				isFinish = true;
				Exception("MasterDataManager:DBOpenError");
				return;
			}
			DebugUtils.Log("MasterDataManager:DBOpenSuccess");
			// The open callback passes the async connection as state. Storing it here routes every
			// later stage query through that connection.
			db = (SQLiteAsync)state; //db登録
			currentLoadCount = 1;
			LoadMasterData();
		});
	}

	/// <summary>
	/// Issues the queries of the stage given by currentLoadCount, but only for lists whose Count is
	/// 0, then advances at once if LoadedCount already differs. Most progress comes from
	/// MasterInfoListInit: when the last query of a group finishes, its callback raises
	/// currentLoadCount and calls back in here for the next stage. Both paths set currentLoadCount
	/// before recursing, so a second trigger with an unchanged LoadedCount does nothing. Example:
	/// stage 5 sends both GVG queries; the first callback leaves LoadedCount at 5, and the second
	/// makes it 6 and starts stage 6.
	/// </summary>
	private void LoadMasterData()
	{
		Log("LoadMasterData currentLoadCount = " + currentLoadCount, Color.white);
		switch (currentLoadCount)
		{
			// Stage 1 sends up to seven queries at once. LoadedCount counts this group only after
			// all seven lists report LoadComplete, so the last callback to finish is the one that
			// moves the load on.
			case 1:
				if (mGrowList.Count == 0)
				{
					Log("Start QUERY : " + MGrow.QUERY, Color.blue);
					db.Query(MGrow.QUERY, MasterInfoListInit<MGrow>, mGrowList);
				}
				if (mItemList.Count == 0) {
					Log("Start QUERY : " + MItem.QUERY, Color.blue);
					db.Query(MItem.QUERY, MasterInfoListInit<MItem>, mItemList);
				}
				if (mQuestMessageList.Count == 0) {
					Log("Start QUERY : " + MQuestMessage.QUERY, Color.blue);
					db.Query(MQuestMessage.QUERY, MasterInfoListInit<MQuestMessage>, mQuestMessageList);
				}
				if (mCampaignMissionList.Count == 0) {
					Log("Start QUERY : " + MCampaignMission.QUERY, Color.blue);
					db.Query(MCampaignMission.QUERY, MasterInfoListInit<MCampaignMission>, mCampaignMissionList);
				}
				if (mUserLvList.Count == 0) {
					Log("Start QUERY : " + MUserLv.QUERY, Color.blue);
					db.Query(MUserLv.QUERY, MasterInfoListInit<MUserLv>, mUserLvList);
				}
				if (mMissionAirSpaceList.Count == 0) {
					Log("Start QUERY : " + MMissionAirspace.QUERY, Color.blue);
					db.Query(MMissionAirspace.QUERY, MasterInfoListInit<MMissionAirspace>, mMissionAirSpaceList);
				}
				if (mAchievementList.Count == 0) {
					Log("Start QUERY : " + MAchievement.QUERY, Color.blue);
					db.Query(MAchievement.QUERY, MasterInfoListInit<MAchievement>, mAchievementList);
				}
				DebugUtils.Log("------currentLoadCount");
				// Covers the case where the group is already complete when the stage is entered,
				// since no query callback would then arrive to advance the stage.
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;
			case 2:
				if (mCampaignMissionStageList.Count == 0)
				{
					Log("Start QUERY : " + MCampaignMissionStage.QUERY, Color.blue);
					db.Query(MCampaignMissionStage.QUERY, MasterInfoListInit<MCampaignMissionStage>, mCampaignMissionStageList);
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;
			case 3:
				if (mMissionList.Count == 0)
				{
					Log("Start QUERY : " + MMission.QUERY, Color.blue);
					db.Query(MMission.QUERY, MasterInfoListInit<MMission>, mMissionList);
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;
			case 4:
				if (mMissionStageList.Count == 0)
				{
					Log ("Start QUERY : " + MMissionStage.QUERY, Color.blue);
					db.Query(MMissionStage.QUERY, MasterInfoListInit<MMissionStage>, mMissionStageList);
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;

			case 5:

				if (mGvgAwakeningSkillList.Count == 0)
				{
					Log("Start QUERY : " + MGvgAwakeningSkill.QUERY, Color.blue);
					db.Query(MGvgAwakeningSkill.QUERY, MasterInfoListInit<MGvgAwakeningSkill>, mGvgAwakeningSkillList);
				}
				if (mGvgAwakeningSkillLvList.Count == 0)
				{
					Log("Start QUERY : " + MGvgAwakeningSkillLv.QUERY, Color.blue);
					db.Query(MGvgAwakeningSkillLv.QUERY, MasterInfoListInit<MGvgAwakeningSkillLv>, mGvgAwakeningSkillLvList);
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;
				
			case 6:
				
				if (mCharPotentialList.Count == 0)
				{
					Log("Start QUERY : " + MCharPotential.QUERY, Color.blue);
					db.Query(MCharPotential.QUERY, MasterInfoListInit<MCharPotential>, mCharPotentialList);
				}
				if (mPotentialExpList.Count == 0)
				{
					Log("Start QUERY : " + MPotentialExp.QUERY, Color.blue);
					db.Query(MPotentialExp.QUERY, MasterInfoListInit<MPotentialExp>, mPotentialExpList);
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;

			// Stage 7 runs no query. An empty quest drop list is simply marked complete, so the
			// group can finish at once and the check below moves straight on to stage 8.
			case 7:
				if (mQuestDropList.Count == 0)
				{
					mQuestDropList.LoadComplete = true;
				}
				if (mQuestDropAdditionList.Count == 0) {
					mQuestDropAdditionList.LoadComplete = true;
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;

			// Four queries; the group counts as done only when the ship, parts, char and ship plan
			// piece lists have all completed.
			case 8:
				if (mShipList.Count == 0)
				{
					Log("Start QUERY : " + MShip.QUERY, Color.blue);
					db.Query(MShip.QUERY, MasterInfoListInit<MShip>, mShipList);
				}
				if (mPartsList.Count == 0)
				{
					Log("Start QUERY : " + MParts.QUERY, Color.blue);
					db.Query(MParts.QUERY, MasterInfoListInit<MParts>, mPartsList);
				}
				if (mCharList.Count == 0)
				{
					Log("Start QUERY : " + MChar.QUERY, Color.blue);
					db.Query(MChar.QUERY, MasterInfoListInit<MChar>, mCharList);
				}
				if (mShipPlanPieceList.Count == 0)
				{
					Log("Start QUERY : " + MShipPlanPiece.QUERY, Color.blue);
					db.Query(MShipPlanPiece.QUERY, MasterInfoListInit<MShipPlanPiece>, mShipPlanPieceList);
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;
				
			case 9:
				if (mActiveSkillGuildLevelList.Count == 0)
				{
					Log("Start QUERY : " + MActiveSkillGuildLevel.QUERY, Color.blue);
					db.Query(MActiveSkillGuildLevel.QUERY, MasterInfoListInit<MActiveSkillGuildLevel>, mActiveSkillGuildLevelList);
				}
				if (mActiveSkillGuildList.Count == 0)
				{
					Log("Start QUERY : " + MActiveSkillGuild.QUERY, Color.blue);
					db.Query(MActiveSkillGuild.QUERY, MasterInfoListInit<MActiveSkillGuild>, mActiveSkillGuildList);
				}
				if (mActiveSkillQuestList.Count == 0)
				{
					Log("Start QUERY : " + MActiveSkillQuest.QUERY, Color.blue);
					db.Query(MActiveSkillQuest.QUERY, MasterInfoListInit<MActiveSkillQuest>, mActiveSkillQuestList);
				}
				if (mPassiveSkillGuildList.Count == 0)
				{
					Log("Start QUERY : " + MPassiveSkillGuild.QUERY, Color.blue);
					db.Query(MPassiveSkillGuild.QUERY, MasterInfoListInit<MPassiveSkillGuild>, mPassiveSkillGuildList);
				}
				if (mPassiveSkillQuestList.Count == 0)
				{
					Log("Start QUERY : " + MPassiveSkillQuest.QUERY, Color.blue);
					db.Query(MPassiveSkillQuest.QUERY, MasterInfoListInit<MPassiveSkillQuest>, mPassiveSkillQuestList);
				}
				if (mPartsSkillConditionList.Count == 0)
				{
					Log("Start QUERY : " + MPartsSkillCondition.QUERY, Color.blue);
					db.Query(MPartsSkillCondition.QUERY, MasterInfoListInit<MPartsSkillCondition>, mPartsSkillConditionList);
				}
				DebugUtils.Log("------currentLoadCount");
				if (currentLoadCount != LoadedCount)
				{
					currentLoadCount = LoadedCount;
					LoadMasterData();
				}
				break;
			// LoadedCount tops out at 10, so reaching this stage means every group reported
			// LoadComplete. This is the only place a successful load sets isFinish.
			case 10:
				isFinish = true;
				break;
		}
	}

	/// <summary>
	/// Fraction of stages reached, for progress display. It is 0 before loading, 0.1 right after
	/// the database opens, 0.5 at stage 5 and 1.0 when finished.
	/// </summary>
	public float LoadRate()
	{
		return (float)currentLoadCount / 10f;
	}

	/// <summary>
	/// Validates the local schema synchronously: for each table it runs the check query, steps once
	/// and requires every expected column name. The loop stops at the first failing table and
	/// caches the result. An exception returns false without updating the cache, so the next call
	/// checks again. An empty checkQueryList gives false.
	/// </summary>
	public bool CheckMasterData(bool isUpdate = false)
	{
		if (IsValidMasterData && !isUpdate)
		{
			return IsValidMasterData;
		}
		// Opens a synchronous handle whose local name hides the async db field; the staged loader
		// does not use this handle.
		SQLiteDB db = m_pMasterDB.Open();
		bool isValid = false;
		for (int i = 0; i < checkQueryList.Count; i++)
		{
			string query = checkQueryList[i];
			try
			{
				var qr = new SQLiteQuery(db);
				bool isExecute = qr.Execute(query);
				if (isExecute)
				{
					Log(query + " ok", Color.green);
				}
				else
				{
					Log(query + " error \"" + query + "\"", Color.red);
				}

				// isValid is overwritten on each pass. A failure breaks out of the loop, so the
				// value cached after it is true only when every table passed.
				isValid = isExecute && MasterInfoListCheck(qr, columnNamesList[i]);
			}
			catch (Exception e)
			{
				Exception(e.Message);
				return false;
			}
			if (!isValid)
			{
				Exception("LocalDB Error : " + query);
				break;
			}
		}
		IsValidMasterData = isValid;
		
		return isValid;
	}

	public static void Log(string log, Color color)
	{
	}

	public static void Exception(string ex)
	{
	}

	/// <summary>
	/// Steps the query once and fails if CodeCheck rejects the result code. Each expected name must
	/// then appear in qr.Names, and the loop stops at the first missing one. Example: for
	/// {"id","name"} with only "id" present, "id" sets true, "name" sets false and the loop breaks,
	/// so false is returned. An empty name array returns false. A name whose lookup throws keeps
	/// the previous result, and the loop continues.
	/// </summary>
	private bool MasterInfoListCheck(SQLiteQuery qr, string[] column_names)
	{
		//項目チェック
		int r = qr.Step();
		if (!qr.CodeCheck(r))
		{
			MasterDataManager.Log("MasterInfoListCheck [code:" + r + "] [column:" + String.Join(",", column_names) + "]", Color.red);
			return false;
		}
		bool csv = false;
		foreach (string check_name in column_names)
		{
			try
			{
				csv = qr.Names.ContainsTarget(check_name);
				if (!csv)
				{
					break;
				}
			}
			catch
			{
				Exception("[ff3333]カラムがnullです。該当カラムは" + check_name + "[-]");
			}
		}
		return csv;
	}

	/// <summary>
	/// Completion callback for the staged queries. state is the list passed to db.Query and is cast
	/// back to the matching list type. T must declare a public static field named PRIMARY_KEY
	/// holding a string, because it is read by reflection and passed to Init as the key. A null
	/// query result ends the chain: no further stage runs, and LoadComplete reads true with
	/// IsUpdateError set.
	/// </summary>
	private void MasterInfoListInit<T>(SQLiteQuery qr, object state) where T : BaseMasterModel
	{
		
		if (state == null)
		{
			Exception("MasterInfoListInit" + typeof(T) + "state null");
		}

		BaseMasterModelList<T> instanceT = state as BaseMasterModelList<T>;
		if (qr != null)
		{
			instanceT.Init(qr, (string)typeof(T).GetField("PRIMARY_KEY").GetValue(null));
			MasterDataManager.Log("MasterInfoListCheck" + typeof(T) + " ok", Color.green);
			// Advances only when this result completed a whole group; otherwise the stage waits
			// for its remaining callbacks.
			if (currentLoadCount != LoadedCount)
			{
				currentLoadCount = LoadedCount;
				LoadMasterData();
			}
		}
		else
		{
			IsUpdateError = true;
			isFinish = true;
			Exception("SQLite : IsUpdateError:" + instanceT.GetType().ToString());
			return;
		}

	}

	/// <summary>
	/// When the application quits, destroys the GameObject of every ThreadQueue found in the scene.
	/// </summary>
	void OnApplicationQuit()
	{
		//捨て
		var tq = FindObjectsOfType<ThreadQueue>();
		foreach (ThreadQueue q in tq)
		{
			Destroy(q.gameObject);
		}
	}

	/// <summary>
	/// Releases one list by its table name. The match is exact, so each list is reachable only
	/// under the string in its case. Any other name is written to Unity's Debug.Log and ignored.
	/// </summary>
	public void UnLoad(string tableName)
	{
		switch (tableName)
		{
		case "m_grow":
			mGrowList.UnLoadComplete();
			break;
		case "m_ship_plan_piece":
			mShipPlanPieceList.UnLoadComplete();
			break;
		case "m_parts_skill_condition":
			mPartsSkillConditionList.UnLoadComplete();
			break;
		case "m_passive_skill_quest":
			mPassiveSkillQuestList.UnLoadComplete();
			break;
		case "m_passive_skill_guild":
			mPassiveSkillGuildList.UnLoadComplete();
			break;
		case "m_active_skill_quest":
			mActiveSkillQuestList.UnLoadComplete();
			break;
		case "m_active_skill_guild":
			mActiveSkillGuildList.UnLoadComplete();
			break;
		case "m_active_skill_guild_level":
			mActiveSkillGuildLevelList.UnLoadComplete();
			break;
		case "m_char":
			mCharList.UnLoadComplete();
			break;
		case "m_parts":
			mPartsList.UnLoadComplete();
			break;
		case "m_ship":
			mShipList.UnLoadComplete();
			break;
		case "m_quest_drop_addition":
			mQuestDropAdditionList.UnLoadComplete();
			break;
		case "m_quest_drop":
			mQuestDropList.UnLoadComplete();
			break;
		case "m_enemy_group":
			mEnemyGroupList.UnLoadComplete();
			break;
		case "m_quest_stage_condition":
			mQuestStageConditionList.UnLoadComplete();
			break;
		case "m_quest_area":
			mQuestAreaList.UnLoadComplete();
			break;
		case "m_quest_stage":
			mQuestStageList.UnLoadComplete();
			break;
		case "m_campaign_mission_stage":
			mCampaignMissionStageList.UnLoadComplete();
			break;
		case "m_achievement":
			mAchievementList.UnLoadComplete();
			break;
		case "m_user_lv":
			mUserLvList.UnLoadComplete();
			break;
		case "m_campaign_mission":
			mCampaignMissionList.UnLoadComplete();
			break;
		case "m_mission_message":
			mQuestMessageList.UnLoadComplete();
			break;
		case "m_item":
			mItemList.UnLoadComplete();
			break;
		case "m_quest_story":
			mQuestStoryList.UnLoadComplete();
			break;
		case "m_mission_airspace":
			mMissionAirSpaceList.UnLoadComplete();
			break;
		case "m_gvg_awakeing_skill":
			mGvgAwakeningSkillList.UnLoadComplete();
			break;
		case "m_gvg_awakeing_skill_lv":
			mGvgAwakeningSkillLvList.UnLoadComplete();
			break;
		case "m_char_potential":
			mCharPotentialList.UnLoadComplete();
			break;
		case "m_potential_exp":
			mPotentialExpList.UnLoadComplete();
			break;
		default:
			UnityEngine.Debug.Log("no such table name = " + tableName);
			break;
		}
	}

	/// <summary>
	/// Called at the start of each full reload. The gacha, quest stage and quest area lists are not
	/// included and keep whatever they held.
	/// </summary>
	private void UnLoadAll()
	{
		mGrowList.UnLoadComplete();
		mItemList.UnLoadComplete();
		mQuestMessageList.UnLoadComplete();
		mCampaignMissionList.UnLoadComplete();
		mUserLvList.UnLoadComplete();
		mQuestStoryList.UnLoadComplete();
		mMissionAirSpaceList.UnLoadComplete();
		mAchievementList.UnLoadComplete();
		mCampaignMissionStageList.UnLoadComplete();
		mMissionList.UnLoadComplete();
		mMissionStageList.UnLoadComplete();
		mQuestStageConditionList.UnLoadComplete();
		mEnemyGroupList.UnLoadComplete();
		mQuestDropList.UnLoadComplete();
		mQuestDropAdditionList.UnLoadComplete();
		mShipList.UnLoadComplete();
		mPartsList.UnLoadComplete();
		mCharList.UnLoadComplete();
		mShipPlanPieceList.UnLoadComplete();
		mActiveSkillGuildLevelList.UnLoadComplete();
		mActiveSkillGuildList.UnLoadComplete();
		mActiveSkillQuestList.UnLoadComplete();
		mPassiveSkillGuildList.UnLoadComplete();
		mPassiveSkillQuestList.UnLoadComplete();
		mPartsSkillConditionList.UnLoadComplete();
		mGvgAwakeningSkillList.UnLoadComplete();
		mGvgAwakeningSkillLvList.UnLoadComplete();
		mCharPotentialList.UnLoadComplete();
		mPotentialExpList.UnLoadComplete();
	}

	#endregion

	#region クエリー
	/// <summary>
	/// Single completion action shared by Query and SelectQueryInit. Each Query call overwrites it,
	/// so SelectQueryInit invokes the action stored by the most recent Query.
	/// </summary>
	Action callback;

	/// <summary>
	/// Loads one list on demand, outside the staged sequence: it opens the database, runs the given
	/// query into the list, then invokes the callback. It leaves currentLoadCount, isFinish and
	/// IsUpdateError unchanged. If the open fails, the callback still runs and the list stays as it
	/// was.
	/// </summary>
	public void Query<T>(string query, Action callback, BaseMasterModelList<T> baseMasterModelList)
		where T : BaseMasterModel
	{
		this.callback = callback;
		m_pMasterDB.Open(delegate(bool succeed, object state) {
			if (!succeed) {
				Exception("MasterDataManager:DBOpenError");
				callback.Invoke();
				return;
			}
			db = (SQLiteAsync)state; //db登録
			db.Query(query, SelectQueryInit<T>, baseMasterModelList); });
	}

	/// <summary>
	/// Fills the list as MasterInfoListInit does but advances no stage; PRIMARY_KEY is read by
	/// reflection here too. The callback runs whether or not the query produced a result, so the
	/// caller cannot tell success from failure through it.
	/// </summary>
	private void SelectQueryInit<T>(SQLiteQuery qr, object state) where T : BaseMasterModel
	{
		if (state == null)
		{
			Exception("SelectQueryInit" + typeof(T) + "state null");
		}

		BaseMasterModelList<T> instanceT = state as BaseMasterModelList<T>;
		if (qr != null)
		{
			instanceT.Init(qr, (string)typeof(T).GetField("PRIMARY_KEY").GetValue(null));
			MasterDataManager.Log("SelectQueryInit" + typeof(T) + "ok", Color.green);
		}
		else
		{
			MasterDataManager.Exception("SelectQueryInit" + typeof(T) + "Error");
		}
		callback.Invoke();
	}
	#endregion

	/// <summary>
	/// True once loading has ended, either at stage 10 or through an open or query failure; check
	/// IsUpdateError to tell them apart.
	/// </summary>
	public bool LoadComplete
	{
		get
		{
			return isFinish;
		}
	}

	public bool LoadErrorFlag
	{
		get
		{
			return loadErrorFlag;
		}

		// Only a change from false to true starts a retry. Setting true while already true, or
		// setting false, just stores and logs the value.
		set
		{
			bool before = loadErrorFlag;
			loadErrorFlag = value;
			Log("MasterDataManager::LoadErrorFlag = "+value, Color.yellow);
			if(before != value && value)
			{
				RetryLoadLocalDb();
			}
		}
	}

	#region マスターリスト
	public BaseMasterModelList<MChar> MCharList
	{
		get { return mCharList; }
	}

	public BaseMasterModelList<MParts> MPartsList
	{
		get { return mPartsList; }
	}

	public BaseMasterModelList<MShip> MShipList
	{
		get { return mShipList; }
	}

	public BaseMasterModelList<MGrow> MGrowList
	{
		get { return mGrowList; }
	}

	public BaseMasterModelList<MActiveSkillGuild> MActiveSkillGuildList
	{
		get { return mActiveSkillGuildList; }
	}

	public BaseMasterModelList<MActiveSkillGuildLevel> MActiveSkillGuildLevelList
	{
		get { return mActiveSkillGuildLevelList; }
	}

	public BaseMasterModelList<MPassiveSkillGuild> MPassiveSkillGuildList
	{
		get { return mPassiveSkillGuildList; }
	}

	public BaseMasterModelList<MPartsSkillCondition> MPartsSkillConditionList
	{
		get { return mPartsSkillConditionList; }
	}

	public BaseMasterModelList<MActiveSkillQuest> MActiveSkillQuestList
	{
		get { return mActiveSkillQuestList; }
	}

	public BaseMasterModelList<MPassiveSkillQuest> MPassiveSkillQuestList
	{
		get { return mPassiveSkillQuestList; }
	}

	public BaseMasterModelList<MGachaDetail> MGachaDetailList { get { return mGachaDetailList; } }
	public BaseMasterModelList<MGachaDrawRank> MGachaDrawRankList { get { return mGachaDrawRankList; } }
	public BaseMasterModelList<MGachaDrawTable> MGachaDrawTableList { get { return mGachaDrawTableList; } }
	public BaseMasterModelList<MItem> MItemList
	{
		get { return mItemList; }
	}

	public BaseMasterModelList<MQuestStage> MQuestStageList
	{
		get { return mQuestStageList; }
	}

	public BaseMasterModelList<MQuestStageCondition> MQuestStageConditionList
	{
		get { return mQuestStageConditionList; }
	}

	public BaseMasterModelList<MQuestDrop> MQuestDropList
	{
		get { return mQuestDropList; }
	}

	public BaseMasterModelList<MQuestDropAddition> MQuestDropAdditionList
	{
		get { return mQuestDropAdditionList; }
	}

	public BaseMasterModelList<MQuestArea> MQuestAreaList
	{
		get { return mQuestAreaList; }
	}

	public BaseMasterModelList<MEnemyGroup> MEnemyGroupList
	{
		get { return mEnemyGroupList; }
	}

	public BaseMasterModelList<MCampaignMission> MCampaignMissionList
	{
		get { return mCampaignMissionList; }
	}

	public BaseMasterModelList<MCampaignMissionStage> MCampaignMissionStageList
	{
		get { return mCampaignMissionStageList; }
	}

	public BaseMasterModelList<MShipPlanPiece> MShipPlanPieceList
	{
		get { return mShipPlanPieceList; }
	}

	public BaseMasterModelList<MQuestMessage> MQuestMessageList
	{
		get { return mQuestMessageList; }
	}

	public BaseMasterModelList<MUserLv> MUserLvList
	{
		get { return mUserLvList; }
	}

	public BaseMasterModelList<MGvgAwakeningSkill> MGvgAwakeningSkillList
	{
		get { return mGvgAwakeningSkillList; }
	}

	public BaseMasterModelList<MGvgAwakeningSkillLv> MGvgAwakeningSkillLvList
	{
		get { return mGvgAwakeningSkillLvList; }
	}

	public BaseMasterModelList<MCharPotential> MCharPotentialList
	{
		get { return mCharPotentialList; }
	}

	public BaseMasterModelList<MPotentialExp> MPotentialExpList
	{
		get { return mPotentialExpList; }
	}

	public BaseMasterModelList<MAchievement> MAchievementList
	{
		get { return mAchievementList; }
	}

	public BaseMasterModelList<MQuestStory> MQuestStoryList
	{
		get { return mQuestStoryList; }
	}

	public BaseMasterModelList<MMission> MMissionList
	{
		get { return mMissionList; }
	}

	public BaseMasterModelList<MMissionStage> MMissionStagList
	{
		get { return mMissionStageList; }
	}

	public BaseMasterModelList<MMissionAirspace> MMissionAirSpaceList
	{
		get { return mMissionAirSpaceList; }
	}
	#endregion

	/// <summary>
	/// On a load error, the first failure while the Download scene is active retries silently, and
	/// a first failure in any other scene does nothing further. After the silent retry is used,
	/// each later failure shows a popup. There, Yes retries in place in the Download scene or
	/// switches to Download elsewhere, and No switches to Top.
	/// </summary>
	private void RetryLoadLocalDb()
	{
		// Captured here, so the popup's Yes handler uses the scene that was active when the error
		// occurred, not the one active when the button is pressed.
		var scene = SceneManager.GetActiveScene();
		if(!firstRetryFlag)
		{
			if(scene.name.Equals("Download"))
			{
				firstRetryFlag = true;
				StartCoroutine(RetryInit());
			}
		}
		else
		{
			GameObject errorPrefab = ResourceLoader.Load<GameObject>("Prefabs/System/ErrorMessageWindow");
			PopupWindow errorPopup = GameObject.Instantiate<GameObject>(errorPrefab).GetComponent<PopupWindow>();
			// The popup is parented under the object named "UI Root (2D)", and GameObject.Find
			// returns null when no such active object exists.
			errorPopup.transform.SetParent(GameObject.Find("UI Root (2D)").transform, false);
			OpenErrorPopup(errorPopup, ()=>{
				//スタック積みながらのリトライの時
				if(scene.name.Equals("Download"))
				{
					StartCoroutine(RetryInit());
					Destroy(errorPopup.gameObject);
				}
				//通信失敗してダウンロード画面がついているとき
				else
				{
					RetryInit("Download");
				}
			},()=>{
				//TOPに戻る
				RetryInit("Top");
			});
		}
	}

	/// <summary>
	/// Closes both the loader's connection and MasterDB, then yields a frame at a time until
	/// neither reports open. Waiting keeps the forced reload from opening while the old connection
	/// is still shutting down. It then clears the error flag, re-runs PreInit on the
	/// AssetBundleLoadScene component of the object named "SceneObj", and forces UpdateMasterData.
	/// firstRetryFlag stays true, so the next failure goes to the popup.
	/// </summary>
	IEnumerator RetryInit()
	{
		Log("RetryInit", Color.white);
		db.Close();
		MasterDB.Instance.Close();
		Log("DBCloseStart", Color.white);
		while(MasterDB.Instance.Db.IsOpen || db.IsOpen)
		{
			yield return null;
		}
		Log("DBCloseEnd", Color.white);

		// Written to the field rather than through the property, so clearing it does not re-enter
		// the setter's retry logic.
		loadErrorFlag = false;
		GameObject.Find("SceneObj").GetComponent<AssetBundleLoadScene>().PreInit();

		Instance.UpdateMasterData(true);
	}

	/// <summary>
	/// Closes MasterDB without waiting and changes scene. Both flags are cleared, so the next
	/// failure in Download again gets one silent retry.
	/// </summary>
	private void RetryInit(string sceneName)
	{
		Log("RetryInit ["+sceneName+"]", Color.white);
		MasterDB.Instance.Close();

		loadErrorFlag = false;
		firstRetryFlag = false;

		TFSceneManager.ChangeScene(sceneName);
	}

	/// <summary>
	/// Fills in the popup's message and Yes/No labels, then opens it with the two given actions.
	/// </summary>
	private void OpenErrorPopup(PopupWindow errorPopup, Action positive, Action negative) {
		errorPopup.MessageText = "通信に失敗しました\nリトライしますか?";
		errorPopup.YesButtonText = "は い";
		errorPopup.NoButtonText = "いいえ";

		errorPopup.Open(positive, negative);
	}
}
