/*
 * Drives the build-up screen, where the player spends CP to raise a character's level and up to
 * three skill levels, then confirms. SetUserChar stores the character and calls InitPanel, which
 * fills the labels and then zeroes the four pending-increase counters through their property
 * setters. Each setter clamps its counter, rewrites the preview labels and enables or disables its
 * plus and minus buttons by toggling their colliders. TotalLvUpCost sums the pending cost, and
 * UpdateTotalCP shows it and gates the confirm button. Update mirrors collider state onto button
 * visuals and repeats a held plus or minus button.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ビルドアップ画面のUI管理
/// </summary>
public class BuildUpUI : MonoBehaviour
{
    //キャラクターデータ
	TUserChar chara_info;

	/// 全身イラスト
	public cfFullSizeCharacter fullSizeChar ;

	//全身イラスト UITexture
	public UITexture eff_chara_image ;
	//キャラクター名表示用ラベル
	public UILabel	charcterName;
	//コスト表示用ラベル
	public UILabel	cost;
	//属性
	public UISprite element;
	//レア度
	public UISprite rarity;

	//所持cp
	public UILabel	cp;
	//消費cp
	public UILabel	totalCP;
	//残cp
	public UILabel	restCP;
	//成長ボタン
	public UIButton execBtn;

	//表示用　現在レベル
	public UILabel	fromLv;
	//表示用　成長後レベル
	public UILabel	toLv;
	//表示用　現在のｈｐ
	public UILabel	fromHp;
	//表示用　成長後のｈｐ
	public UILabel	toHp;
	//表示用　現在の攻撃力
	public UILabel	fromAtk;
	//表示用　成長後の攻撃力
	public UILabel	toAtk;

	//表示用　成長時に必要な経験値
	public UILabel	nextLvCP;
	//成長ボタン
	public UIButton	upLvBtn;
	//成長逆ボタン
	public UIButton	downLvBtn;

	//表示用　クエストスキル名
	public UILabel	questName;
	//表示用　現在のレベル
	public UILabel	questFromLv;
	//表示用　成長後のレベル
	public UILabel	questToLv;
	//表示用　スキル効果
	public UILabel	questLvUpText;
	//表示用　成長時に必要な経験値
	public UILabel	questNextCP;
	//成長ボタン
	public UIButton	questUpBtn;
	//成長逆ボタン
	public UIButton	questDownBtn;
	
	//表示用　オーバードライブスキル名
	public UILabel	regularName;
	//表示用　現在のレベル
	public UILabel	regularFromLv;
	//表示用　成長後のレベル
	public UILabel	regularToLv;
	//表示用　スキル効果
	public UILabel	regularLvUpText;
	//表示用　成長時に必要な経験値
	public UILabel	regularNextCP;
	//成長ボタン
	public UIButton	regularUpBtn;
	//成長逆ボタン
	public UIButton	regularDownBtn;
	
	//表示用　オーバードライブスキル名
	public UILabel	supportName;
	//表示用　現在のレベル
	public UILabel	supportFromLv;
	//表示用　成長後のレベル
	public UILabel	supportToLv;
	//表示用　スキル効果
	public UILabel	supportLvUpText;
	//表示用　成長時に必要な経験値
	public UILabel	supportNextCP;
	//成長ボタン
	public UIButton	supportUpBtn;
	//成長逆ボタン
	public UIButton	supportDownBtn;
	
	//現在増やしているレベル
	int upLv = 0;
	/// <summary>
	/// Pending increases for the quest, regular and support skill tracks, alongside upLv for the
	/// character level; change them only through their Increase properties, which clamp each value
	/// to between zero and the skill's MaxLevel minus its current level.
	/// </summary>
	int questUpLv = 0;
	int regularUpLv = 0;
	int supportUpLv = 0;

	//ビルドアップ後の詳細情報用　キャラ名表示用ラベル
	public UILabel	resultName;
	//ビルドアップ後の詳細情報用　属性
	public UISprite	resultElement;
	//ビルドアップ後の詳細情報用　レア度
	public UISlider	resultRarity;
	//ビルドアップ後の詳細情報用　レベル
	public UILabel	resultLv;
	//ビルドアップ後の詳細情報用　ＨＰ
	public UILabel	resultHp;
	//ビルドアップ後の詳細情報用　Atk
	public UILabel	resultAtk;

	//ビルドアップ後の詳細情報用　スキル
	public UILabel	resultQuestName;
	//ビルドアップ後の詳細情報用　レベル
	public UILabel	resultQuestLv;
	
	//ビルドアップ後の詳細情報用　OverDrive名
	public UILabel	resultRegularName;
	//ビルドアップ後の詳細情報用　レベル
	public UILabel	resultRegularLv;
	//ビルドアップ後の詳細情報用　Energy
	public UILabel	resultRegularUseTp;
	//ビルドアップ後の詳細情報用　回数
	public UILabel	resultRegularUseNum;

	//ビルドアップ後の詳細情報用　OverDrive名
	public UILabel	resultSupportName;
	//ビルドアップ後の詳細情報用　レベル
	public UILabel	resultSupportLv;
	//ビルドアップ後の詳細情報用　Energy
	public UILabel	resultSupportUseTp;
	//ビルドアップ後の詳細情報用　回数
	public UILabel	resultSupportUseNum;

	//通常時ゲームオブジェ
	public GameObject charaNormalGO;
	//最大レベル時ゲームオブジェ
	public GameObject charaLvMaxGO;
	/// <summary>
	/// Each track has a normal-editing object and a max-level object; when the character has the
	/// skill, InitPanel shows one of the pair from the matching IsMax flag, and the setters hide
	/// the normal object when the skill is absent.
	/// </summary>
	public GameObject questNormalGO;
	public GameObject questLvMaxGO;
	public GameObject regularNormalGO;
	public GameObject regularLvMaxGO;
	public GameObject supportNormalGO;
	public GameObject supportLvMaxGO;
	//最大レベルステータス表示
	public UILabel charaLvMaxLv;
	/// <summary>
	/// Copies of the current Hp and attack, shown instead of the preview when the character is
	/// already at max level.
	/// </summary>
	public UILabel charaLvMaxHp;
	public UILabel charaLvMaxAtk;
	public UILabel questLvMaxLv;
	public UILabel regularLvMaxLv;
	public UILabel supportLvMaxLv;

	//ビルドアップ後の情報
	public GameObject resultRegularNormalGO;
	/// <summary>
	/// The regular and support result blocks are shown only when the character has that skill, as
	/// set in InitPanel.
	/// </summary>
	public GameObject resultSupportNormalGO;

	//キャラの詳細画面ビルドアップ後のゲームオブジェクト
	public GameObject BrildUp_Detailed02;
    /// <summary>
    /// Star strip whose sprite name and width both come from the rarity in InitPanel.
    /// </summary>
    public UISprite m_sprStar;

    /// <summary>
    /// One UIEventTrigger per plus or minus button, in the index order used by Awake.
    /// </summary>
    UIEventTrigger[] btnEventTrigger;
    /// <summary>
    /// Hold-to-repeat state: isPressed and btnPressed mark the held button, and nextTime is the
    /// realtimeSinceStartup value at which the next repeat step fires.
    /// </summary>
    bool isPressed;
    UIButton btnPressed;
    float nextTime;

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        isPressed = false;
        btnPressed = null;
        nextTime = 0;

        // Eight slots, one for each plus or minus button; the index only decides where each
        // trigger is stored.
        btnEventTrigger = new UIEventTrigger[8];

        // Adds press and release hooks so a held button keeps stepping, separate from any onClick
        // delegates added by SetUIButtonDelegate.
        InitButtonMessage(0, upLvBtn);
        InitButtonMessage(1, downLvBtn);
        InitButtonMessage(2, questUpBtn);
        InitButtonMessage(3, questDownBtn);
        InitButtonMessage(4, regularUpBtn);
        InitButtonMessage(5, regularDownBtn);
        InitButtonMessage(6, supportUpBtn);
        InitButtonMessage(7, supportDownBtn);
    }

	/// <summary>
	/// フレーム毎の呼び出し
	/// </summary>
	void Update()
	{
        // Visuals are synced before the repeat step, so a button whose collider a repeat step just
        // disabled shows as disabled from the next frame.
        UpdateButtonState();
        UpdateButtonPressed();
	}

    void OnEnable()
    {
        // The post-build-up detail panel starts hidden every time this screen is enabled.
        BrildUp_Detailed02.SetActive(false);
    }

    void OnDisable()
    {
        // Clears a held button so repeating does not resume when the object is enabled again.
        if (btnPressed != null)
            OnReleaseButton(btnPressed);
    }

    public void SetUserChar(TUserChar data)
    {
        DebugUtils.Log("SetUserChar:open");
        // Stored before InitPanel because the Increase setters that InitPanel triggers read
        // chara_info, not the argument.
        chara_info = data;

        InitPanel(data);

        // The image loads over several frames while the panel is already filled.
        StartCoroutine(LoadCharaImage());
        // Zeroing every counter again refreshes all preview labels and plus/minus buttons for the
        // new character.
        InitLvUpValue();

        DebugUtils.Log("SetUserChar:close");
    }

    public void BuildUp()
    {
        DebugUtils.Log("BuildUp:open");
        //UserDataManagerから最新のキャラクターデータ取得
        chara_info = BaseSingleton<UserDataManager>.Instance.UserChars[chara_info.CharId];
        InitPanel(chara_info);
        DebugUtils.Log("BuildUp:close");
    }

    public void SetUIButtonDelegate(EventDelegate item)
    {
        // The same delegate goes to all eight buttons, so the receiver must tell them apart
        // itself; IncreaseValue does this by comparing the clicked button.
        upLvBtn.onClick.Add(item);
        downLvBtn.onClick.Add(item);
        questUpBtn.onClick.Add(item);
        questDownBtn.onClick.Add(item);
        regularUpBtn.onClick.Add(item);
        regularDownBtn.onClick.Add(item);
        supportUpBtn.onClick.Add(item);
        supportDownBtn.onClick.Add(item);
    }

    #region パネル初期化
    /// <summary>
    /// パネルの初期化
    /// </summary>
    void InitPanel(TUserChar data)
    {
        DebugUtils.Log("InitPanel:open");

        //詳細画面
        {
            //キャラ名
            charcterName.text = string.Format("{0}(+{1})", data.Name, data.Plus);
            cost.text = data.Cost.ToString();
            //属性
            element.spriteName = "type_icon_" + data.ElementInitial;
            //レア度
            rarity.spriteName = "chara_rank0" + data.Rarity;

            //results
            //キャラ名
            resultName.text = charcterName.text;
            //属性
            resultElement.spriteName = element.spriteName;
            //レア度
            resultRarity.value = 1f;
        }

        //ビルドアップパネル
        {
            //所持cp
            cp.text = BaseSingleton<UserDataManager>.Instance.User.CP.ToString();
            //消費cp
            totalCP.text = "0";
            //成長ボタン
            execBtn.GetComponent<Collider>().enabled = false;

            //現在レベル
            fromLv.text = (data.Lv).ToString();
            //現在のｈｐ
            fromHp.text = data.Hp.ToString();
            //現在の攻撃力
            fromAtk.text = data.Attack.ToString();

            //最大レベルステータス
            charaLvMaxLv.text = fromLv.text + " MAX";
            charaLvMaxHp.text = fromHp.text;
            charaLvMaxAtk.text = fromAtk.text;

            //通常ステータスと最大ステータスの切り替え
            charaNormalGO.SetActive(!data.IsMaxLv);
            // The normal editing block and the MAX block are switched in opposite directions by
            // the same flag.
            charaLvMaxGO.SetActive(data.IsMaxLv);

            //成長後レベル
            resultLv.text = toLv.text;
            //成長後のｈｐ
            resultHp.text = toHp.text;
            //成長後の攻撃力
            resultAtk.text = toAtk.text;
            // The result labels above copy the preview text first, and this reset then rewrites
            // the preview to the current stats, so these steps must stay in this order.
            IncreaseLv = 0;

            //スキル名とスキルレベル
            if (data.HasQuestSkill)
            {
                questName.text = data.QuestSkill.Name;
                questFromLv.text = data.QuestSkillLv.ToString();
                questLvMaxLv.text = questFromLv.text + " MAX";
                // Reads chara_info, which is the same object as data in both callers.
                questNormalGO.SetActive(!chara_info.IsMaxQuestSkill);
                questLvMaxGO.SetActive(chara_info.IsMaxQuestSkill);
            }
            else
            {
                // Runs the setter's no-skill branch, which disables the quest buttons and writes
                // なし into questName, which is copied to resultQuestName just below.
                IncreaseQuestSkillLv = 0;
            }
            resultQuestName.text = questName.text;
            // While an increase is still pending, the result shows the level with a white (+n)
            // suffix and the level-up text, e.g. level 5 with 2 pending gives 5[FFFFFF](+2)[-]
            // followed by the text; otherwise it shows the plain level.
            if (IncreaseQuestSkillLv != 0)
            {
                SetIncreaseText(resultQuestLv, data.QuestSkillLv, IncreaseQuestSkillLv);
                resultQuestLv.text += "　" + "[FFFFFF]" + chara_info.QuestSkill.LevelUpText;
            }
            else
            {
                resultQuestLv.text = questFromLv.text;
            }
            // Reset only after the result label is built, so the quest preview returns to the
            // current level.
            IncreaseQuestSkillLv = 0;


            //オーバードライブスキル操作パネルの表示切替と、名前、レベルの初期化
            resultRegularNormalGO.SetActive(data.HasGvGRegularSkill);
            if (data.HasGvGRegularSkill)
            {
                //オーバードライブスキル名とスキルレベル
                regularName.text = data.GvGRegularSkill.Name;
                regularFromLv.text = data.GvGRegularSkillLv.ToString();
                regularLvMaxLv.text = regularFromLv.text + " MAX";
                regularNormalGO.SetActive(!chara_info.IsMaxRegularSkill);
                regularLvMaxGO.SetActive(chara_info.IsMaxRegularSkill);

                //オーバードライブスキル名とスキルレベル
                resultRegularName.text = regularName.text;
                if (IncreaseRegularSkillLv != 0)
                {
                    SetIncreaseText(resultRegularLv, data.GvGRegularSkillLv, IncreaseRegularSkillLv);
                    // The result uses the level-up text at the character's current level, while
                    // the editing preview in IncreaseRegularSkillLv uses the target level.
                    resultRegularLv.text += "　" + "[FFFFFF]" + chara_info.GvGRegularSkillLevelUpText(chara_info.GvGRegularSkillLv);
                }
                else
                {
                    resultRegularLv.text = regularFromLv.text;
                }
                resultRegularUseTp.text = data.GvGRegularSkillUseTP(0).ToString();
                resultRegularUseNum.text = data.GvGRegularSkillMaxUseNum(0).ToString();

                IncreaseRegularSkillLv = 0;
            }
            else
            {
                // Both branches reset the counter; without the skill, the setter marks the whole
                // regular track as なし and disables its buttons.
                IncreaseRegularSkillLv = 0;
            }

            //オーバードライブスキル操作パネルの表示切替と、名前、レベルの初期化
            resultSupportNormalGO.SetActive(data.HasGvGSupportSkill);
            if (data.HasGvGSupportSkill)
            {
                //オーバードライブスキル名とスキルレベル
                supportName.text = data.GvGSupportSkill.Name;
                supportFromLv.text = data.GvGSupportSkillLv.ToString();
                supportLvMaxLv.text = supportFromLv.text + " MAX";
                supportNormalGO.SetActive(!chara_info.IsMaxSupportSkill);
                supportLvMaxGO.SetActive(chara_info.IsMaxSupportSkill);

                //オーバードライブスキル名とスキルレベル
                resultSupportName.text = supportName.text;
                if (IncreaseSupportSkillLv != 0)
                {
                    SetIncreaseText(resultSupportLv, data.GvGSupportSkillLv, IncreaseSupportSkillLv);
                    // Mirrors the regular-skill result: the current support level, a white (+n)
                    // suffix and the level-up text at the current level.
                    resultSupportLv.text += "　" + "[FFFFFF]" + chara_info.GvGSupportSkillLevelUpText(chara_info.GvGSupportSkillLv);
                }
                else
                {
                    resultSupportLv.text = supportFromLv.text;
                }
                resultSupportUseTp.text = data.GvGSupportSkillUseTP(0).ToString();
                resultSupportUseNum.text = data.GvGSupportSkillMaxUseNum(0).ToString();

                IncreaseSupportSkillLv = 0;
            }
            else
            {
                IncreaseSupportSkillLv = 0;
            }
        }

        //星表示
        m_sprStar.spriteName = "icon_star0" + data.Rarity;
        // The width grows by 48 for each rarity step at a fixed height of 54, so rarity 3 gives
        // 144 by 54.
        m_sprStar.SetDimensions(48 * data.Rarity,54);
        m_sprStar.gameObject.SetActive(true);

        //必要なCP、ステータス表示変更などのUIの更新
        UpdateTotalCP();

        DebugUtils.Log("InitPanel:close");
    }

	/// <summary>
	/// キャラクターイラストのロード
	/// </summary>
	IEnumerator LoadCharaImage()
	{
        // Starts the texture load for this character; completion is polled below.
        fullSizeChar.LoadTexture(chara_info.CharId, 0);

        // Polls once per frame until the loader reports IsLoadComplete.
        while (true)
        {
			// 全身イラスト
			if (fullSizeChar.IsLoadComplete) break;
            
			yield return null;
		}
		// The effect image shows the loader's texture.
		eff_chara_image.mainTexture = fullSizeChar.CharTexture.mainTexture ;
		//テクスチャのメモリ使用量を減らす ↓
		yield return new WaitForEndOfFrame() ;
		GC.WaitForPendingFinalizers() ;
		GC.Collect() ;
		Resources.UnloadUnusedAssets() ;
		//テクスチャのメモリ使用量を減らす ↑
	}

	#endregion

	/// <summary>
	/// ボタンの状態を更新する
	/// </summary>
	void UpdateButtonState()
	{
		SetUIButtonState(execBtn);     // ビルドアップ
		SetUIButtonState(upLvBtn);     // キャラ進化
		SetUIButtonState(downLvBtn);   // キャラ逆進化
		SetUIButtonState(questUpBtn);  // クエストスキル進化
		SetUIButtonState(questDownBtn);// クエストスキル逆進化
		SetUIButtonState(regularUpBtn);     // オーバードライブスキル進化
		SetUIButtonState(regularDownBtn);   // オーバードライブスキル逆進化
		SetUIButtonState(supportUpBtn);     // オーバードライブスキル（補助）進化
		SetUIButtonState(supportDownBtn);   // オーバードライブスキル（補助）逆進化
	}

	/// <summary>
	/// ボタンの状態を更新する
	/// コライダのコンポーネントの状態を見てステートを変更
	/// 変更できるのはdisable/normal だけ
	/// </summary>
	/// <param name='btn'>
	/// Button.
	/// </param>
	void SetUIButtonState(UIButton btn)
	{
		// Collider state decides the look: a disabled collider forces Disabled, and an enabled one
		// restores Normal only from Disabled, leaving Hover and Pressed alone.
		if (!btn.GetComponent<Collider>().enabled)
		{
            btn.state = UIButtonColor.State.Disabled;
		}
        else if (btn.state == UIButtonColor.State.Disabled)
		{
			btn.state = UIButtonColor.State.Normal;
		}
	}

	#region サブメニューUI制御

	public void InitLvUpValue()
	{
		// Each assignment runs its setter, which clamps the value and updates labels and buttons;
		// chara_info must already be set.
		IncreaseLv = 0;
		IncreaseQuestSkillLv = 0;
		IncreaseRegularSkillLv = 0;
		IncreaseSupportSkillLv = 0;
	}

	/// <summary>
	/// キャラクレードアップに必要なコスト
	/// </summary>
	public int TotalLvUpCost {
		get {
			int totalCost = 0;
			// Only tracks with a positive pending increase add cost, each from the one-argument
			// NeedExp overload at the target level; e.g. Lv 10 with upLv 2 passes 12.
			if (IncreaseLv > 0) {
				totalCost += chara_info.NeedExp (chara_info.Lv + upLv);
			}
			if (IncreaseQuestSkillLv > 0) {
				totalCost += chara_info.QuestSkillNeedExp (chara_info.QuestSkillLv + questUpLv);
			}
			if(IncreaseRegularSkillLv > 0) {
				totalCost += chara_info.GvGRegularSkillNeedExp(chara_info.GvGRegularSkillLv + regularUpLv) ;
			}
			if(IncreaseSupportSkillLv > 0) {
				totalCost += chara_info.GvGSupportSkillNeedExp(chara_info.GvGSupportSkillLv + supportUpLv) ;
			}
			
			return totalCost;
		}
	}

	// 押したボタンをもとに加算数の値を増減する
	public void IncreaseValue(UIButton clicked)
	{
		// Buttons not listed change nothing; the setters clamp, so pressing minus at zero leaves
		// the value at zero.
		if (clicked == upLvBtn) {
            IncreaseLv++;
        }
		else if (clicked == downLvBtn) {
			IncreaseLv--;
		}
        else if (clicked == questUpBtn)
        {
            IncreaseQuestSkillLv++;
        }
        else if (clicked == questDownBtn)
		{
			IncreaseQuestSkillLv--;
		}
		else if (clicked == regularUpBtn)
		{
			IncreaseRegularSkillLv++;
		}
		else if (clicked == regularDownBtn)
		{
			IncreaseRegularSkillLv--;
		}
		else if (clicked == supportUpBtn)
		{
			IncreaseSupportSkillLv++;
		}
		else if (clicked == supportDownBtn)
		{
			IncreaseSupportSkillLv--;
		}
	}

	/// <summary>
	/// 　合計経験値を表示する
	/// </summary>
	private void UpdateTotalCP() {
        totalCP.text = TotalLvUpCost.ToString();
	    // Confirm needs a positive total that does not exceed the owned CP; e.g. CP 500 with a
	    // total of 600 leaves it disabled.
	    execBtn.GetComponent<Collider>().enabled = (TotalLvUpCost > 0 && TotalLvUpCost <= BaseSingleton<UserDataManager>.Instance.User.CP) ? true : false;
		// Self-assignments re-run the setters so each plus button checks the new total against CP;
		// the regular and support tracks run only when the character has that skill.
		IncreaseLv = IncreaseLv;
		IncreaseQuestSkillLv = IncreaseQuestSkillLv;
		if (chara_info.HasGvGRegularSkill) {
			IncreaseRegularSkillLv = IncreaseRegularSkillLv ;
		}
		if (chara_info.HasGvGSupportSkill) {
			IncreaseSupportSkillLv = IncreaseSupportSkillLv ;
		}
		UpdateRestCp ();
	}

	/// <summary>
	/// 残っているＣＰを更新する
	/// </summary>
	private void UpdateRestCp ()
	{
		// Owned CP minus the pending total, recomputed from TotalLvUpCost on each call.
		restCP.text = (BaseSingleton<UserDataManager>.Instance.User.CP - TotalLvUpCost).ToString ();
	}

	/// <summary>
	///　キャラクターレベルの増加値を取得、設定する
	/// </summary>
	public int IncreaseLv {
		get {
			return upLv;
		}
		set {
			// Caps the value at NowMaxLv minus Lv first, then floors it at 0: with Lv 10 and
			// NowMaxLv 12, a value of 5 becomes 2 with isMax true, and -1 becomes 0.
			upLv = value;
			bool isMax = (chara_info.Lv + upLv >= chara_info.NowMaxLv);
			if (isMax){
				upLv = chara_info.NowMaxLv - chara_info.Lv;
			}
			if (upLv < 0) {
				upLv = 0;
			}
					
			int level = chara_info.Lv + upLv;
			//成長ボタンとデクリメントボタンの表示制御
			int cost = chara_info.NeedExp (level, level + 1);
            // Plus stays enabled only below max and while the total plus one more step fits in CP;
            // TotalLvUpCost already counts the new upLv.
            upLvBtn.GetComponent<Collider>().enabled = (!isMax && ((TotalLvUpCost + cost) <= BaseSingleton<UserDataManager>.Instance.User.CP)) ? true : false;
            downLvBtn.GetComponent<Collider>().enabled = (upLv > 0) ? true : false;
	
			//成長に必要な経験値を表示
            nextLvCP.text = (isMax ? "---" : cost.ToString());
			
			// Gains are the difference between the build-up tables at the target and the current
			// level, added to the stored Hp and Attack.
			int increaseHp = chara_info.GetBuildUpHp (level) - chara_info.GetBuildUpHp (chara_info.Lv);
			int increaseAttack = chara_info.GetBuildUpAttack (level) - chara_info.GetBuildUpAttack(chara_info.Lv);
			if (upLv > 0) {
				SetIncreaseText(toLv, level, upLv, isMax);
				SetIncreaseText(toHp, chara_info.Hp + increaseHp, increaseHp);
				SetIncreaseText(toAtk, chara_info.Attack + increaseAttack, increaseAttack);
			} else {
				toLv.text = chara_info.Lv.ToString ();
				toHp.text = chara_info.Hp.ToString ();
				toAtk.text = chara_info.Attack.ToString ();
			}
		}
	}

	/// <summary>
	/// クエストスキルレベルの増加値を取得、設定する
	/// </summary>
	public int IncreaseQuestSkillLv {
		get {
			return questUpLv;
		}
		set {
			// Uses the same clamp and button rules as IncreaseLv, bounded by QuestSkill.MaxLevel.
			if (chara_info.HasQuestSkill) {
				questUpLv = value;
				bool isMax = (chara_info.QuestSkillLv + questUpLv >= chara_info.QuestSkill.MaxLevel);
				if (isMax) {
					questUpLv = chara_info.QuestSkill.MaxLevel - chara_info.QuestSkillLv;
				}
				if (questUpLv < 0) {
					questUpLv = 0;
				}
				
				int level = chara_info.QuestSkillLv + questUpLv;
				//成長ボタンとデクリメントボタンの表示制御
				int cost = chara_info.QuestSkillNeedExp (level, level + 1) ;
                questUpBtn.GetComponent<Collider>().enabled   = (!isMax && ((TotalLvUpCost + cost) <= BaseSingleton<UserDataManager>.Instance.User.CP)) ? true : false;
				questDownBtn.GetComponent<Collider>().enabled = (questUpLv > 0)  ? true : false;

				//成長に必要な経験値を表示
                questNextCP.text = (isMax ? "---" : cost.ToString());
	
				if (questUpLv > 0) {
					SetIncreaseText(questToLv, level, questUpLv, isMax);
					// The quest level-up text does not depend on the target level.
					questLvUpText.text = chara_info.QuestSkill.LevelUpText;
					questLvUpText.gameObject.SetActive (true);
				} else {
					questToLv.text = chara_info.QuestSkillLv.ToString();
					questLvUpText.text = string.Empty;
					questLvUpText.gameObject.SetActive (false);
				}
			} else {
				//クエストスキルを持っていない場合には操作を無効にする
				questUpLv = 0;
				questNormalGO.SetActive(false);
                questName.text = "なし";
                questNextCP.text = "---";
                questUpBtn.GetComponent<Collider>().enabled = false;
                questDownBtn.GetComponent<Collider>().enabled = false;
                resultQuestName.text = "なし";
			}
		}
	}
	
	/// <summary>
	/// Must Skill Level 
	/// </summary>
	public int IncreaseRegularSkillLv {
		get {
			return regularUpLv;
		}
		set {
			if (chara_info.HasGvGRegularSkill) {
				regularUpLv = value;
				// Uses the same clamp and button rules, bounded by GvGRegularSkill.MaxLevel; the
				// preview text is taken at the target level.
				bool isMax = (chara_info.GvGRegularSkillLv + regularUpLv >= chara_info.GvGRegularSkill.MaxLevel);
				if (isMax) {
					regularUpLv = chara_info.GvGRegularSkill.MaxLevel - chara_info.GvGRegularSkillLv;
				}
				if (regularUpLv < 0) {
					regularUpLv = 0;
				}
				
				int level = chara_info.GvGRegularSkillLv + regularUpLv;
				//成長ボタンとデクリメントボタンの表示制御
				int cost = chara_info.GvGRegularSkillNeedExp (level, level + 1) ;
                regularUpBtn.GetComponent<Collider>().enabled   = (!isMax && ((TotalLvUpCost + cost) <= BaseSingleton<UserDataManager>.Instance.User.CP)) ? true : false;
                regularDownBtn.GetComponent<Collider>().enabled = (regularUpLv > 0)  ? true : false;
				
				//成長に必要な経験値を表示
                regularNextCP.text = (isMax ? "---" : cost.ToString());
				
				if (regularUpLv > 0) {
					SetIncreaseText(regularToLv, level, regularUpLv, isMax);
					regularLvUpText.text = chara_info.GvGRegularSkillLevelUpText (chara_info.GvGRegularSkillLv + regularUpLv);
					regularLvUpText.gameObject.SetActive (true);
				} else {
					regularToLv.text = chara_info.GvGRegularSkillLv.ToString();
					regularLvUpText.text = string.Empty;
					regularLvUpText.gameObject.SetActive (false);
				}
			} else {
				//オーバードライブスキルを持っていない場合には操作を無効にする
				regularUpLv = 0;
				regularNormalGO.SetActive(false);
				regularName.text = "なし";
				regularNextCP.text = "---";
				regularUpBtn.GetComponent<Collider>().enabled = false;
				regularDownBtn.GetComponent<Collider>().enabled = false;
				resultRegularName.text = "なし";
			}
		}
	}


	/// <summary>
	/// Must Skill Level 
	/// </summary>
	public int IncreaseSupportSkillLv {
		get {
			return supportUpLv;
		}
		set {
			if (chara_info.HasGvGSupportSkill) {
				supportUpLv = value;
				// Uses the same rules as the regular track, bounded by GvGSupportSkill.MaxLevel.
				bool isMax = (chara_info.GvGSupportSkillLv + supportUpLv >= chara_info.GvGSupportSkill.MaxLevel);
				if (isMax) {
					supportUpLv = chara_info.GvGSupportSkill.MaxLevel - chara_info.GvGSupportSkillLv;
				}
				if (supportUpLv < 0) {
					supportUpLv = 0;
				}
				
				int level = chara_info.GvGSupportSkillLv + supportUpLv;
				//成長ボタンとデクリメントボタンの表示制御
				int cost = chara_info.GvGSupportSkillNeedExp (level, level + 1) ;
                supportUpBtn.GetComponent<Collider>().enabled   = (!isMax && ((TotalLvUpCost + cost) <= BaseSingleton<UserDataManager>.Instance.User.CP)) ? true : false;
                supportDownBtn.GetComponent<Collider>().enabled = (supportUpLv > 0)  ? true : false;
				
				//成長に必要な経験値を表示
                supportNextCP.text = (isMax ? "---" : cost.ToString());
				
				if (supportUpLv > 0) {
					SetIncreaseText(supportToLv, level, supportUpLv, isMax);
					supportLvUpText.text = chara_info.GvGSupportSkillLevelUpText (chara_info.GvGSupportSkillLv + supportUpLv);
					supportLvUpText.gameObject.SetActive (true);
				} else {
					supportToLv.text = chara_info.GvGSupportSkillLv.ToString();
					supportLvUpText.text = string.Empty;
					supportLvUpText.gameObject.SetActive (false);
				}
			} else {
				//オーバードライブスキル（補助）を持っていない場合には操作を無効にする
				supportUpLv = 0;
				supportNormalGO.SetActive(false);
				supportName.text = "なし";
				supportNextCP.text = "---";
                supportUpBtn.GetComponent<Collider>().enabled = false;
                supportDownBtn.GetComponent<Collider>().enabled = false;
				resultSupportName.text = "なし";
			}
		}
	}
    /// <summary>
    /// 値の上昇幅を文字列を登録
    /// </summary>
    /// <param name="label"></param>
    /// <param name="value"></param>
    /// <param name="increase"></param>
    /// <param name="isMax"></param>
    private void SetIncreaseText(UILabel label, int value, int increase, bool isMax = false)
    {
        // NGUI colour markup: the value keeps the label's colour, (+n) is white and [-] closes the
        // colour; e.g. 12, 2 and max give 12[FFFFFF](+2) MAX[-].
        string maxString = isMax ? " MAX[-]" : "[-]";
        label.text = string.Format("{0}[FFFFFF](+{1}){2}", value, increase, maxString);
    }

    void InitButtonMessage(int index, UIButton btn)
    {
        btnEventTrigger[index] = btn.gameObject.AddComponent<UIEventTrigger>();
        // NGUI binds these delegates by method name, so renaming OnPressButton or OnReleaseButton
        // breaks holding; the button is bound as the single parameter.
        EventDelegate ed_press = new EventDelegate(this, "OnPressButton");
        ed_press.parameters[0].obj = btn;
        EventDelegate ed_release = new EventDelegate(this, "OnReleaseButton");
        ed_release.parameters[0].obj = btn;
        btnEventTrigger[index].onPress.Add(ed_press);
        btnEventTrigger[index].onRelease.Add(ed_release);
    }

    void OnPressButton(UIButton btn)
    {
        if (btn == null)
        {
            Debug.LogError("called.");
        }
        isPressed = true;
        btnPressed = btn;
        // The first repeat fires 0.5 s after the press, measured in real time so that
        // Time.timeScale does not affect it.
        nextTime = Time.realtimeSinceStartup + 0.5f;
    }

    void OnReleaseButton(UIButton btn)
    {
        // A release from any button other than the held one is ignored.
        if (btnPressed != btn)
            return;

        isPressed = false;
        btnPressed = null;
    }

    void UpdateButtonPressed()
    {
        // Each repeat plays the select sound, steps the held button's counter and refreshes the CP
        // labels and buttons, at most once per frame.
        if(isPressed && nextTime < Time.realtimeSinceStartup)
        {
            if (btnPressed == null)
                OnReleaseButton(btnPressed);

            SoundManager.PlaySelectSound();
            IncreaseValue(btnPressed);
            UpdateTotalCP();

            // Stops repeating once the step has disabled this button's collider, e.g. at max level
            // or when CP runs out.
            var col = btnPressed.GetComponent<Collider>();
            if(col == null || col.enabled == false)
                OnReleaseButton(btnPressed);

            // Repeats after the first one come every 0.1 s.
            nextTime = Time.realtimeSinceStartup + 0.1f;
        }
    }
	#endregion
}
