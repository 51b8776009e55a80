using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Awakening skill select controller.
/// </summary>
public class AwakeningSkillSelectController : BaseViewController
{
    /// <summary>
    /// Sort order.
    /// 降順昇順列挙型
    /// </summary>
    private enum SortOrder
    {
        High,
        Low
    }

    /// <summary>
    /// Sortの種類
    /// </summary>
    private enum SortType
    {
        SkillLv,
        Rarity
    }

    /// <summary>
    /// Filterテーブルの元データ
    /// </summary>
    private enum FilterType
    {
        All,
        Red,
        Green,
        Blue
    }

    /// <summary>
    /// The sort order.
    /// </summary>
    private SortOrder sortOrder;
    /// <summary>
    /// The filter type.
    /// </summary>
    private FilterType filterType = FilterType.All;
    /// <summary>
    /// The current sort button.
    /// </summary>
    private GameObject currentSortButton;
    /// <summary>
    /// The current filter button.
    /// </summary>
    private GameObject currentFilterButton;
    /// <summary>
    /// The selected skill panel.
    /// </summary>
    private GameObject selectedSkillPanel;
    /// <summary>
    /// The scroll view.
    /// </summary>
    private NguiScrollViewExtention scrollView;
    /// <summary>
    /// The sort type.
    /// </summary>
    private SortType sortType = SortType.Rarity;
    /// <summary>
    /// The chara identifier list.
    /// </summary>
    private List<int> charaIdList = new List<int>();
    /// <summary>
    /// EquipmentSkill用のDic
    /// </summary>
    private Dictionary<int, int> equipmentSkillDic = new Dictionary<int, int>();
    /// <summary>
    /// The party identifier.
    /// </summary>
    private int partyId;
    /// <summary>
    /// The position identifier.
    /// </summary>
    private int positionId;
    /// <summary>
    /// The in chara identifier.
    /// </summary>
    private int inCharaId;
    /// <summary>
    /// OnPressで使用
    /// </summary>
    private GuildBattlePartyPartyInfo partyInfo;
    /// <summary>
    /// The animator of the awakening skill select.
    /// </summary>
    private Animator animatorAwakeningSkillSelect;
    /// <summary>
    /// Whether an item can be selected.
    /// </summary>
    private bool canSelectItem;
    /// <summary>
    /// Whether a panel can be selected.
    /// </summary>
    private bool canSelectPanel;
    /// <summary>
    /// Whether connecting.
    /// </summary>
    private bool isConnect;
    /// <summary>
    /// The help popup.
    /// </summary>
    private GameObject helpPopup;
    /// <summary>
    /// The shift popup.
    /// </summary>
    private GameObject shiftPopup;
    /// <summary>
    /// The shift chara.
    /// </summary>
    private TUserChar[] shiftChara = new TUserChar[2];
    /// <summary>
    /// The shift panel.
    /// </summary>
    [SerializeField]
    private PanelAwakeningSkill[] shiftPanel = new PanelAwakeningSkill[2];

    /* Public Property - - - - - - - - - - */

    /// <summary>
    /// Gets or sets the party's EquipmentAwakening.
    /// </summary>
    /// <value>The chara identifier equipped at the current position.</value>
    public int EquipmentSkillId
    {
        get
        {
            // Throws KeyNotFoundException if positionId is not a key; keys are 1..child count of
            // AwakingSkillSelect, filled in OnEnable, and positionId is 0 until a slot is opened.
            return equipmentSkillDic[positionId];
        }
        set
        {
            equipmentSkillDic[positionId] = value;
        }
    }

    /* public method - - - - - - - - - */

    /// <summary>
    /// Get the skill position.
    /// </summary>
    /// <returns>The skill position.</returns>
    public int GetSkillPosition()
    {
        int childCount = transform.Find("MainPanel/AwakingSkillSelect").childCount;
        for (int skillPosition = 1; skillPosition <= childCount; skillPosition++)
        {
            // Slot objects must be named AwakingSkill_ followed by a two-digit number, such as
            // AwakingSkill_03; a slot whose name does not match throws.
            if (selectedSkillPanel.name == "AwakingSkill_" + FormatValue(skillPosition))
            {
                return skillPosition;
            }
        }
        throw new UnityException("No such skillPosition.");
    }

    /// <summary>
    /// Entries the back action.
    /// </summary>
    private void EntryBackAction()
    {
        CharManager.instance.specialAction = new System.Action(this.BackPage);
    }

    /// <summary>
    /// Backs the page.
    /// </summary>
    private void BackPage()
    {
        var anim = transform.Find("MainPanel").GetComponent<Animation>();
        StartCoroutine(BackPage(anim));
    }

    /// <summary>
    /// Backs the page.
    /// </summary>
    /// <returns>The page.</returns>
    /// <param name="anim">Animatino.</param>
    private IEnumerator BackPage(Animation anim)
    {
        anim.Play("Myself_FadeOut");
        // positionId stays 0 until a slot is opened, and there is no slot animator parameter for
        // 0.
        if (positionId != 0)
        {
            animatorAwakeningSkillSelect.SetBool("AwakeningSkillSelect_Touch" + this.FormatValue(positionId), false);
        }

        // Waits until both the fade-out and the slot animator's current state have finished before
        // leaving the page, so it does not cut off a close animation.
        while (anim.isPlaying || animatorAwakeningSkillSelect.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return null;
        }
        CharManager.instance.OnBack();
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        scrollView = transform.Find("PopUpPanel/Popup_AwakingSkillList/AwakingSkillList/ScrollView").GetComponent<NguiScrollViewExtention>();
        animatorAwakeningSkillSelect = gameObject.GetComponent<Animator>();
        helpPopup = transform.Find("PopUpPanel/Popup_Help").gameObject;
        shiftPopup = transform.Find("PopUpPanel/Popup_AwakingSkillShift").gameObject;
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        helpPopup.SetActive(false);

        bool hasExistGetEntryActor = false;
        canSelectPanel = true;
        EntryBackAction();

        /* TUserCharを取得 */
        foreach (KeyValuePair<int, TUserChar> userChar in BaseSingleton<UserDataManager>.Instance.UserChars)
        {
            /* GVG専用の覚醒スキルが装備可能なキャラクターが手持ちに存在するかを確認 */
            if (userChar.Value.HasGvgAwakeningSkill)
            {
                hasExistGetEntryActor = true;
                break;
            }
        }

        if (hasExistGetEntryActor)
        {
            transform.Find("MainPanel/AwakingSkillSelect").gameObject.SetActive(true);
            transform.Find("MainPanel/Popup_Warning").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("MainPanel/AwakingSkillSelect").gameObject.SetActive(false);
            transform.Find("MainPanel/Popup_Warning").gameObject.SetActive(true);
            // Nothing else is set up when no owned character has a GvG awakening skill: no party,
            // slots or scroll view.
            return;
        }

        /* 遷移時の引数が無い場合はJoin時のPartyIdを使用 */
        if (PageMoveArgs.Length > 0)
        {
            partyId = (int)PageMoveArgs[0];
        }
        else
        {
            partyId = GuildBattlePartyUI.Instance.SelectedPartyId;
        }

        /* 今の自分が選択しているPartyを表示 */
        partyInfo = GuildBattlePartyUI.Instance.UserInfo.PartyInfo[partyId];

        /* PartyのEquipmentSkill置き換え用のDic初期化 */
        equipmentSkillDic.Clear();
        int skillCount = transform.Find("MainPanel/AwakingSkillSelect").childCount;
        for (int position = 1; position <= skillCount; position++)
        {
            equipmentSkillDic.Add(position, 0);
        }

        // AwakeningMemberId can be null for a party with no awakening members; every slot then
        // stays 0 (empty).
        if (partyInfo.AwakeningMemberId != null)
        {
            foreach (var awakening in partyInfo.AwakeningMemberId)
            {
                // A key outside 1..child count is added as a new entry; InitEquipmentSkill would
                // then look for a slot object that is not there.
                equipmentSkillDic[awakening.Key] = awakening.Value;
            }
        }

        /* 装備中のスキルをセット */
        InitEquipmentSkill();

        /// ScrollViewの初期化
        UIButton button = scrollView.ItemPrefab.GetComponent<UIButton>();
        EventDelegate.Set(button.onClick, OnPressItem);
        scrollView.Initialize();
        scrollView.OnChangeViewItem = OnChangeViewItem;
    }

    /// <summary>
    /// Inits the equipment skill.
    /// </summary>
    private void InitEquipmentSkill()
    {
        foreach (var equipment in equipmentSkillDic)
        {
            string skillTransformName = "MainPanel/AwakingSkillSelect/AwakingSkill_" + FormatValue(equipment.Key);
            /// 空室
            if (equipment.Value <= 0)
            {
                transform.Find(skillTransformName + "/Empty").gameObject.SetActive(true);
                transform.Find(skillTransformName + "/Panel_AwakeningSkill").gameObject.SetActive(false);
            }
            else
            {
                TUserChar charaInfo;

                transform.Find(skillTransformName + "/Empty").gameObject.SetActive(false);
                transform.Find(skillTransformName + "/Panel_AwakeningSkill").gameObject.SetActive(true);

                var item = transform.Find(skillTransformName + "/Panel_AwakeningSkill").GetComponent<PanelAwakeningSkill>();

                charaInfo = BaseSingleton<UserDataManager>.Instance.GetUserChar(equipment.Value);
                SetItemData(item, charaInfo);
            }
        }
    }

    /// <summary>
    /// Opens the popup award skill list.
    /// </summary>
    private void OpenPopUp()
    {
        if (!canSelectPanel)
        {
            return;
        }
        // Blocks a second slot from opening until ClosePopup sets this back to true.
        canSelectPanel = false;
        canSelectItem = true;

        // The pressed button is a child of the slot object, so its parent is the AwakingSkill_NN
        // panel whose name GetSkillPosition reads.
        selectedSkillPanel = UIButton.current.gameObject.transform.parent.gameObject;

        if (UIButton.current.gameObject.GetComponent<PanelAwakeningSkill>() != null)
        {
            shiftChara[0] = UIButton.current.gameObject.GetComponent<PanelAwakeningSkill>().CharaInfo;
        }
        else
        {
            shiftChara[0] = null;
        }

        positionId = GetSkillPosition();

        // Each time a slot opens, sort and filter go back to rarity, descending, all colours, and
        // the button highlights match.
        filterType = FilterType.All;
        sortType = SortType.Rarity;
        sortOrder = SortOrder.High;

        InitFilterColor();
        InitSortColor();

        SetScrollViewItem();
        UpdateScrollViewItem();

        // openアニメーション
        animatorAwakeningSkillSelect.SetBool("AwakeningSkillSelect_Touch" + this.FormatValue(positionId), true);

        UIScrollView scroll = scrollView.gameObject.GetComponent<UIScrollView>();
        RepositionScrollView(scroll);
    }

    /// <summary>
    /// Closes the popup award skill list.
    /// </summary>
    public void ClosePopup()
    {
        animatorAwakeningSkillSelect.SetBool("AwakeningSkillSelect_Touch" + this.FormatValue(positionId), false);
        canSelectPanel = true;
    }

    /// <summary>
    /// Updates the scroll view item.
    /// </summary>
    private void UpdateScrollViewItem()
    {
        scrollView.ItemDataList.Clear();

        /* 装備中のスキルを除外する */
        foreach (var equipment in equipmentSkillDic)
        {
            if (equipment.Value != 0)
            {
                // Equipped characters are taken out of the selectable list, so one character never
                // sits in two slots. Id 0 marks an empty slot and is skipped.
                charaIdList.Remove(equipment.Value);
            }
        }

        foreach (int charaId in charaIdList)
        {
            scrollView.ItemDataList.Add(BaseSingleton<UserDataManager>.Instance.UserChars[charaId]);
        }

        /* 交代時一人目にSpaceの作成 */
        if (EquipmentSkillId != 0)
        {
            // Slot already has a character, so row 0 is a null entry that shows as an empty panel;
            // choosing it sends inCharaId 0 and clears the slot. The check keeps a second null
            // from being inserted when the list is rebuilt.
            if (scrollView.ItemDataList.Count == 0 || scrollView.ItemDataList[0] != null)
            {
                scrollView.ItemDataList.Insert(0, null);
            }
        }

        scrollView.UpdateScrollArea(true);
        //スクロールするエリアを上部に合わせる処理
        var boxCollider = scrollView.transform.Find("Grid").GetComponent<BoxCollider>();
        // Puts the Grid collider's centre at half its width and minus half its height, so the drag
        // area hangs down from the top-left. For a 600x900 collider the centre becomes (300,
        // -450).
        boxCollider.center = new Vector3(boxCollider.size.x / 2, -boxCollider.size.y / 2);
    }

    /// <summary>
    /// Repositions the scroll view to top.
    /// </summary>
    private void RepositionScrollView(UIScrollView scrollView)
    {
        scrollView.SetDragAmount(0, 0, false);
    }

    /// <summary>
    /// Sets the item data.
    /// </summary>
    private void SetItemData(PanelAwakeningSkill item, TUserChar charaInfo)
    {
        if (charaInfo == null)
        {
            item.CharaMain.SetActive(false);
            item.Empty.SetActive(true);
            item.CharaInfo = null;
            return;
        }
        else
        {
            item.Empty.SetActive(false);
            item.CharaMain.SetActive(true);
        }

        item.CharaInfo = charaInfo;

        item.TextureCharaIcon.mainTexture = ResourceLoader.Load<Texture2D>(GetCharaIconPath(charaInfo));

        switch (charaInfo.ElementInitial)
        {
            case "r":
                item.SpriteBackground.color = ColorDefine.MissionPartyFormationElementRed;
                break;
            case "g":
                item.SpriteBackground.color = ColorDefine.MissionPartyFormationElementGreen;
                break;
            case "b":
                item.SpriteBackground.color = ColorDefine.MissionPartyFormationElementBlue;
                break;
            default:
                break;
        }
        item.SpriteElement.spriteName = "type_icon_" + charaInfo.ElementInitial;

        item.SpritePotential.spriteName = "PotentialIcon_Lv" + FormatValue(charaInfo.PotentialLv);

        // A character without a GvG skill still shows its icon and element, but the skill labels
        // keep their old text.
        if (charaInfo.GvgAwakeningSkill == null)
        {
            return;
        }

        item.LabelSkillName.text = charaInfo.GvgAwakeningSkill.Name;
        // PotentialLv is shown as the skill level plus one, so PotentialLv 0 shows as "1/MaxLv".
        // The same +1 level is used for the times below.
        item.LabelSkillLv.text = (charaInfo.PotentialLv + 1).ToString() + "/" + charaInfo.GvgAwakeningSkill.MaxLv.ToString();
        /// 発動に必要な時間型がintだったので小数は出さない
        item.LabelExecuteTime.text = charaInfo.GvgAwakeningSkill.GetExecuteTime(charaInfo.PotentialLv + 1).ToString() + "秒";
        /// 即発はなく0が返ってくる
        if (charaInfo.GvgAwakeningSkill.GetEffectedTime(charaInfo.PotentialLv + 1) == 0)
        {
            item.LabelEffectedTime.text = "--";
        }
        else
        {
            item.LabelEffectedTime.text = charaInfo.GvgAwakeningSkill.GetEffectedTime(charaInfo.PotentialLv + 1).ToString() + "秒";
        }
        item.LabelDescription.text = charaInfo.GvgAwakeningSkill.Description;
    }

    /// <summary>
    /// Opens the shift popup.
    /// </summary>
    private IEnumerator OpenShiftPopup()
    {
        string spritePath = "Empty/Text_Number";
        for (int index = 0; index < shiftPanel.Length; index++)
        {
            // Either side of the swap may be empty; the empty panel then shows the slot number.
            if (shiftChara[0] == null)
            {
                UISprite textAvenir = shiftPanel[index].transform.Find(spritePath).GetComponent<UISprite>();
                textAvenir.spriteName = "Text_Avenir" + FormatValue(positionId);
            }
            else if (shiftChara[1] == null)
            {
                UISprite textAvenir = shiftPanel[index].transform.Find(spritePath).GetComponent<UISprite>();
                textAvenir.spriteName = "Text_Avenir" + FormatValue(positionId);
            }

            SetItemData(shiftPanel[index], shiftChara[index]);
        }

        // If the shift popup is still active, probably from a close animation still running, this
        // waits until CloseWindowAnim turns it off before showing it again.
        while (shiftPopup.activeSelf)
        {
            yield return null;
        }
        shiftPopup.SetActive(true);
    }

    /// <summary>
    /// Closes the shift popup.
    /// </summary>
    private void CloseShiftPopup()
    {
        StartCoroutine(CloseWindowAnim(shiftPopup, "Myself_GvGShift_Close"));
    }

    /// <summary>
    /// Https the connect coroutine.
    /// </summary>
    /// <returns>The connect coroutine.</returns>
    private IEnumerator HttpConnectCor()
    {
        BaseSingleton<Loading>.Instance.SetActive(true);

        GuildBattlePartyPartyInfo partyInfo = CharManager.instance.GuildBattlePartyUserInfo.PartyInfo[partyId];
        // Changes the party data kept by CharManager before the request is sent, so it is already
        // changed even if the request does not finish.
        partyInfo.SetAwakeningChar(inCharaId, positionId);

        bool isFinished = false;

        // Only the success callback sets isFinished; the failure callback does nothing, so on
        // failure the wait loop below never ends and the loading screen stays up.
        BaseSingleton<GameApiManager>.Instance.GvgSetAwakeningParty(partyInfo, (result) =>
        {
            isFinished = true;
        },
        (result) =>
        {
        }
        );

        while (true)
        {
            if (isFinished)
            {
                break;
            }

            yield return null;
        }

        // The slot display and selectable list are updated only after the server answers.
        yield return PotentialSuccessRoutine();
        BaseSingleton<Loading>.Instance.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Http connect.
    /// </summary>
    private void HttpConnect()
    {
        StartCoroutine(HttpConnectCor());
    }

    /// <summary>
    /// Potential success routine.
    /// </summary>
    /// <returns>The success routine.</returns>
    private IEnumerator PotentialSuccessRoutine()
    {
        // Waits for master data to finish loading, because SetItemData reads skill data such as
        // names and times.
        while (!MasterDataManager.Instance.LoadComplete)
        {
            yield return null;
        }

        PanelAwakeningSkill selectedPanel = selectedSkillPanel.transform.Find("Panel_AwakeningSkill").gameObject.GetComponent<PanelAwakeningSkill>();

        if (inCharaId == 0)
        {
            RemoveChara();
        }
        else
        {
            TUserChar charaInfo = BaseSingleton<UserDataManager>.Instance.UserChars[inCharaId];
            SetChara(selectedPanel, charaInfo);
        }

        var anim = shiftPopup.GetComponent<Animation>();
        // Waits for the shift popup's close animation to end before the slot animation is
        // reversed, so the two do not overlap.
        while (anim.IsPlaying("Myself_GvGShift_Close"))
        {
            yield return null;
        }

        ClosePopup();

        // Clears the guard set in OnConnect so a later confirm can send again.
        isConnect = false;
        BaseSingleton<Loading>.Instance.SetActive(false);
    }

    /// <summary>
    /// Connects error.
    /// </summary>
    /// <param name="error">Error.</param>
    private void ConnectError(string error)
    {
        BaseSingleton<Loading>.Instance.SetActive(false);
        // Turns the back action on again after a failed request.
        CharManager.instance.IsBackEnabled = true;
    }

    /// <summary>
    /// Sets the chara.
    /// </summary>
    /// <param name="selectedPanel">Selected panel.</param>
    /// <param name="charaInfo">Chara info.</param>
    private void SetChara(PanelAwakeningSkill selectedPanel, TUserChar charaInfo)
    {
        selectedSkillPanel.transform.Find("Empty").gameObject.SetActive(false);
        selectedSkillPanel.transform.Find("Panel_AwakeningSkill").gameObject.SetActive(true);

        SetItemData(selectedPanel, charaInfo);

        if (EquipmentSkillId != 0)
        {
            // The character leaving the slot goes back into the selectable list before the new one
            // is removed from it, so a swap moves exactly one id in and one id out.
            charaIdList.Add(EquipmentSkillId);
        }

        // Removing an id that is not in the list does nothing, so this is harmless when the
        // character came from a list that had already dropped it.
        charaIdList.Remove(selectedPanel.CharaInfo.CharId);
        // Writes to equipmentSkillDic[positionId], so positionId must still name the slot that was
        // opened.
        EquipmentSkillId = selectedPanel.CharaInfo.CharId;
    }

    /// <summary>
    /// Removes the chara.
    /// </summary>
    private void RemoveChara()
    {
        selectedSkillPanel.transform.Find("Empty").gameObject.SetActive(true);
        selectedSkillPanel.transform.Find("Panel_AwakeningSkill").gameObject.SetActive(false);

        // Called only when the slot had a character, so its id returns to the list and the slot is
        // then marked empty with 0.
        charaIdList.Add(EquipmentSkillId);
        EquipmentSkillId = 0;
    }

    /// <summary>
    /// Closes the window animation.
    /// </summary>
    /// <returns>The window animation.</returns>
    /// <param name="closeObj">Close object.</param>
    /// <param name="animName">Animation name.</param>
    private IEnumerator CloseWindowAnim(GameObject closeObj, string animName)
    {
        var anim = closeObj.GetComponent<Animation>();
        anim.Play(animName);

        while (anim.isPlaying)
        {
            yield return null;
        }

        closeObj.SetActive(false);
    }

    /// <summary>
    /// Sets the scroll view item.
    /// </summary>
    private void SetScrollViewItem()
    {
        // A leading 0 here would be read as a character id; it is dropped before the list is
        // rebuilt from UserChars below.
        if (charaIdList.Count != 0 && charaIdList[0] == 0)
        {
            charaIdList.Remove(0);
        }

        Func<KeyValuePair<int, TUserChar>, object> sortFunc = null;
        Func<KeyValuePair<int, TUserChar>, bool> filterFunc = null;

        switch (sortType)
        {
            case SortType.Rarity:
                sortFunc = pair => pair.Value.Rarity;
                break;
            case SortType.SkillLv:
                sortFunc = pair => pair.Value.PotentialLv;
                break;
            default:
                throw new UnityException("unknown sort category. clicked button is something wrong.");
        }

        switch (filterType)
        {
            case FilterType.All:
                /* Element > 0は非アクティブさせるために(アクティブダンジョンでのみ利用可能な為使用しない) */
                filterFunc = pair => pair.Value.Element > 0 && pair.Value.HasGvgAwakeningSkill;
                break;
            case FilterType.Red:
                filterFunc = pair => pair.Value.Element == TUserChar.Elements.Red && pair.Value.HasGvgAwakeningSkill;
                break;
            case FilterType.Green:
                filterFunc = pair => pair.Value.Element == TUserChar.Elements.Green && pair.Value.HasGvgAwakeningSkill;
                break;
            case FilterType.Blue:
                filterFunc = pair => pair.Value.Element == TUserChar.Elements.Blue && pair.Value.HasGvgAwakeningSkill;
                break;

            default:
                throw new UnityException("unknown filter color. clicked button is something wrong.");
        }

        if (sortOrder == SortOrder.High)
        {
            charaIdList = BaseSingleton<UserDataManager>.Instance.UserChars.Where(filterFunc).OrderByComparison((p1, p2) =>
            {
                // メインソート（降順）
                int keyComp = ((int)sortFunc(p2)).CompareTo((int)sortFunc(p1));
                if (keyComp != 0) return keyComp;

                // レアリティ（降順）
                int rarityComp = p2.Value.Rarity.CompareTo(p1.Value.Rarity);
                if (rarityComp != 0) return rarityComp;

                // キャラID（降順）
                return p2.Value.CharId.CompareTo(p1.Value.CharId);
            }).Select(p => p.Key).ToList();
        }
        else
        {
            charaIdList = BaseSingleton<UserDataManager>.Instance.UserChars.Where(filterFunc).OrderByComparison((p1, p2) =>
            {
                // メインソート（昇順）
                int keyComp = ((int)sortFunc(p1)).CompareTo((int)sortFunc(p2));
                if (keyComp != 0) return keyComp;

                // レアリティ（降順）
                int rarityComp = p2.Value.Rarity.CompareTo(p1.Value.Rarity);
                if (rarityComp != 0) return rarityComp;

                // キャラID（降順）
                return p2.Value.CharId.CompareTo(p1.Value.CharId);
            }).Select(p => p.Key).ToList();
        }
    }

    /// <summary>
    /// Resets the color of the button.
    /// </summary>
    /// <param name="button">Button.</param>
    private void ResetButtonColor(GameObject button)
    {
        if (button == null)
        {
            return;
        }
        var background = button.transform.Find("Background").GetComponent<UISprite>();
        background.color = new Color(1f, 1f, 1f);
    }

    /// <summary>
    /// Inits the sort color.
    /// </summary>
    private void InitSortColor()
    {
        ResetButtonColor(currentSortButton);
        GameObject button = transform.Find("PopUpPanel/Window_Sort/Black_base/Button_Rank_high").gameObject;
        SetSortColor(button);
    }

    /// <summary>
    /// Sets the color of the sort.
    /// </summary>
    /// <param name="selectButton">Select button.</param>
    private void SetSortColor(GameObject selectButton)
    {
        ResetButtonColor(currentSortButton);
        var background = selectButton.transform.Find("Background").GetComponent<UISprite>();
        background.color = new Color(0.2f, 1f, 1f);
        currentSortButton = selectButton;
    }

    /// <summary>
    /// Closes the window sort.
    /// </summary>
    private void CloseSortPanel()
    {
        var sortWindow = transform.Find("PopUpPanel/Window_Sort").gameObject;
        StartCoroutine(CloseWindowAnim(sortWindow, "window_close"));
    }

    /// <summary>
    /// Presses the sort button.
    /// </summary>
    /// <param name="selectButton">Select button.</param>
    /// <param name="type">Type.</param>
    /// <param name="order">Order.</param>
    private void PressSortButton(GameObject selectButton, SortType type, SortOrder order)
    {
        var anim = transform.Find("PopUpPanel/Window_Sort").GetComponent<Animation>();
        // Ignored while the sort window animates, so the list is not rebuilt while it opens or
        // closes.
        if (anim.isPlaying)
        {
            return;
        }

        SoundManager.PlaySound("se_0002");

        sortType = type;
        sortOrder = order;

        SetScrollViewItem();
        UpdateScrollViewItem();
        SetSortColor(selectButton);
    }

    /// <summary>
    /// Inits the filter color.
    /// </summary>
    private void InitFilterColor()
    {
        ResetButtonColor(currentFilterButton);
        GameObject button = transform.Find("PopUpPanel/Window_Filter/Black_base/Button_All_Sort").gameObject;
        SetFilterColor(button);
    }

    /// <summary>
    /// Sets the color of the filter.
    /// </summary>
    /// <param name="selectButton">Select button.</param>
    private void SetFilterColor(GameObject selectButton)
    {
        ResetButtonColor(currentFilterButton);
        var background = selectButton.transform.Find("Background").GetComponent<UISprite>();
        background.color = new Color(0.2f, 1f, 1f);
        currentFilterButton = selectButton;
    }

    /// <summary>
    /// Closes the window filter.
    /// </summary>
    private void CloseFilterPanel()
    {
        var filterWindow = transform.Find("PopUpPanel/Window_Filter").gameObject;
        StartCoroutine(CloseWindowAnim(filterWindow, "window_close"));
    }

    /// <summary>
    /// Presses the filter button.
    /// </summary>
    /// <param name="selectButton">Select button.</param>
    /// <param name="type">Type.</param>
    private void PressFilterButton(GameObject selectButton, FilterType type)
    {
        var anim = transform.Find("PopUpPanel/Window_Filter").GetComponent<Animation>();
        // Ignored while the filter window animates, as with sort.
        if (anim.isPlaying)
        {
            return;
        }

        SoundManager.PlaySound("se_0002");

        filterType = type;

        SetScrollViewItem();
        UpdateScrollViewItem();
        SetFilterColor(selectButton);
    }

    /// <summary>
    /// Gets the chara icon path.
    /// </summary>
    /// <returns>The chara icon path.</returns>
    /// <param name="charaInfo">Chara info.</param>
    public string GetCharaIconPath(TUserChar charaInfo)
    {
        return AssetBundlePath.GetCharacterTexturePath(AssetBundlePath.CharacterTextureType.Icon, charaInfo.CharId);
    }

    /// <summary>
    /// Formats the value.
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="value">Value.</param>
    private string FormatValue(int value)
    {
        // Pads to at least two digits: 3 becomes "03" and 12 stays "12". Slot, sprite and animator
        // names all use this form.
        return string.Format("{0:D2}", value);
    }

    /// <summary>
    /// Raises the open popup event.
    /// </summary>
    public void OnOpenPopup()
    {
        SoundManager.PlaySelectSound();
        OpenPopUp();
    }

    /// <summary>
    /// Raises the close popup award skill list event.
    /// </summary>
    public void OnClosePopupAwakingSkillList()
    {
        SoundManager.PlayCancelSound();

        if (canSelectItem == true)
        {
            //コントローラーに戻る処理
            if (animatorAwakeningSkillSelect.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                canSelectItem = false;
                ClosePopup();
            }
        }
    }

    /// <summary>
    /// Called when pressed item.
    /// </summary>
    public void OnPressItem()
    {
        if (!canSelectItem)
        {
            return;
        }
        // Cleared at once so a second tap cannot start another selection; it is set back to true
        // only when the shift popup is cancelled.
        canSelectItem = false;

        SoundManager.PlaySelectSound();

        if (UIButton.current.gameObject.GetComponent<PanelAwakeningSkill>() != null)
        {
            shiftChara[1] = UIButton.current.gameObject.GetComponent<PanelAwakeningSkill>().CharaInfo;
        }
        else
        {
            shiftChara[1] = null;
        }

        if (shiftChara[1] == null)
        {
            /// 空のSkillPanelを選択したときはinCharaId == 0にして通信
            inCharaId = 0;
            HttpConnect();
            return;
        }

        inCharaId = shiftChara[1].CharId;
        StartCoroutine(OpenShiftPopup());
    }

    /// <summary>
    /// Raises the connect event.
    /// </summary>
    public void OnConnect()
    {
        if (isConnect)
        {
            return;
        }

        var anim = shiftPopup.GetComponent<Animation>();
        // Ignored while the open animation plays; after that, isConnect keeps a second tap from
        // sending twice.
        if (!anim.IsPlaying("Myself_GvGShift_Open"))
        {
            SoundManager.PlaySound("se_0002");
            CloseShiftPopup();
            HttpConnect();
            isConnect = true;
        }
    }

    /// <summary>
    /// Raises the close shift popup event.
    /// </summary>
    public void OnCloseShiftPopup()
    {
        var anim = shiftPopup.GetComponent<Animation>();
        if (!anim.IsPlaying("Myself_GvGShift_Open"))
        {
            SoundManager.PlayCancelSound();
            // Cancelling the swap lets the player choose from the list again.
            canSelectItem = true;
            CloseShiftPopup();
        }
    }

    /// <summary>
    /// Raises the open help event.
    /// </summary>
    public void OnOpenHelp()
    {
        SoundManager.PlaySelectSound();
        UIScrollView scroll = helpPopup.transform.Find("About_AwakeningSkill/ScrollView").GetComponent<UIScrollView>();
        RepositionScrollView(scroll);
        helpPopup.SetActive(true);
    }

    /// <summary>
    /// Raises the close help event.
    /// </summary>
    public void OnCloseHelp()
    {
        SoundManager.PlayCancelSound();
        StartCoroutine(CloseWindowAnim(helpPopup, "Climb_PopupWindow_Close"));
    }

    /// <summary>
    /// Raises the change view item event.
    /// </summary>
    /// <param name="item">Item.</param>
    private void OnChangeViewItem(NguiScrollViewExtention.ItemInfo item)
    {
        int layer = LayerMask.NameToLayer("Top");
        /// 空室だった場合
        if (item.ItemGameObject.layer != layer)
        {
            item.ItemGameObject.layer = layer;
            NGUITools.SetChildLayer(item.ItemGameObject.transform, LayerMask.NameToLayer("Top"));
        }

        // The entry is null for the empty row at index 0, and SetItemData then shows the empty
        // state.
        TUserChar charaInfo = scrollView.ItemDataList[item.ItemListIndex] as TUserChar;
        PanelAwakeningSkill itemObj = item.ItemGameObject.GetComponent<PanelAwakeningSkill>();

        SetItemData(itemObj, charaInfo);
    }

    /// <summary>
    /// Raises the open sort event.
    /// </summary>
    public void OnOpenSort()
    {
        SoundManager.PlaySelectSound();
        transform.Find("PopUpPanel/Window_Sort").gameObject.SetActive(true);
    }

    /// <summary>
    /// Raises the close sort event.
    /// </summary>
    public void OnCloseSort()
    {
        var anim = transform.Find("PopUpPanel/Window_Sort").GetComponent<Animation>();
        if (!anim.IsPlaying("window_open"))
        {
            SoundManager.PlayCancelSound();
            CloseSortPanel();
        }
    }

    /// <summary>
    /// Raises the sort type rarity high event.
    /// </summary>
    public void OnSortTypeRarityHigh()
    {
        PressSortButton(UIButton.current.gameObject, SortType.Rarity, SortOrder.High);
    }

    /// <summary>
    /// Raises the sort type rarity low event.
    /// </summary>
    public void OnSortTypeRarityLow()
    {
        PressSortButton(UIButton.current.gameObject, SortType.Rarity, SortOrder.Low);
    }

    /// <summary>
    /// Raises the sort type skill lv high event.
    /// </summary>
    public void OnSortTypeSkillLvHigh()
    {
        PressSortButton(UIButton.current.gameObject, SortType.SkillLv, SortOrder.High);
    }

    /// <summary>
    /// Raises the sort type skill lv low event.
    /// </summary>
    public void OnSortTypeSkillLvLow()
    {
        PressSortButton(UIButton.current.gameObject, SortType.SkillLv, SortOrder.Low);
    }

    /// <summary>
    /// Raises the open filter event.
    /// </summary>
    public void OnOpenFilter()
    {
        SoundManager.PlaySelectSound();
        transform.Find("PopUpPanel/Window_Filter").gameObject.SetActive(true);
    }

    /// <summary>
    /// Raises the close filter event.
    /// </summary>
    public void OnCloseFilter()
    {
        var anim = transform.Find("PopUpPanel/Window_Filter").GetComponent<Animation>();
        if (!anim.IsPlaying("window_open"))
        {
            SoundManager.PlayCancelSound();
            CloseFilterPanel();
        }
    }

    /// <summary>
    /// Raises the filter all event.
    /// </summary>
    public void OnFilterAll()
    {
        PressFilterButton(UIButton.current.gameObject, FilterType.All);
    }

    /// <summary>
    /// Raises the filter red event.
    /// </summary>
    public void OnFilterRed()
    {
        PressFilterButton(UIButton.current.gameObject, FilterType.Red);
    }

    /// <summary>
    /// Raises the filter green event.
    /// </summary>
    public void OnFilterGreen()
    {
        PressFilterButton(UIButton.current.gameObject, FilterType.Green);
    }

    /// <summary>
    /// Raises the filter blue event.
    /// </summary>
    public void OnFilterBlue()
    {
        PressFilterButton(UIButton.current.gameObject, FilterType.Blue);
    }
}
