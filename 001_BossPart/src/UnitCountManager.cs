/*
 * Shows a row of unit icons for the own and rival guilds, each with life, down, buff and recovery
 * markers, plus a danger icon per side. Awake builds both panels from prefabs under the top
 * anchor; Init clones the template icon once per member and records the totals, after which
 * UpdateUnit can be called with fresh member lists. Icons are named "n_icon_unit" so that the
 * member at sorted index n writes to the icon with that number.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitCountManager : MonoBehaviour
{
    // ユニットの状態表示を複数用意しても意味がないのでここでまとめてしまう
    private struct Status
    {
        public static readonly string SprLifeFull = "UnitIcon_LifeFull";
        public static readonly string SprLifeHalf = "UnitIcon_LifeHalf";
        public static readonly string SprLifeLow = "UnitIcon_LifeLow";
        public static readonly string SprLifeNormal = "UnitIcon_LifeNormal";
        public static readonly string SprLifeStuck = "UnitIcon_LifeStuck";

        public static readonly string SprBuff = "UnitIcon_StateBuf";
        public static readonly string SprDebuff = "UnitIcon_StateDebuf";
        public static readonly string SprDefault = "UnitIcon_StateDefault";
    }

    private GameObject ownUnitsObject;
    private GameObject rivalUnitsObject;
    private UISprite ownDangerSprite;
    private UISprite rivalDangerSprite;
    private UIGrid ownGrid;
    private UIGrid rivalGrid;
    private GameObject ownUnit;
    private GameObject rivalUnit;
    private int ownTotalCount;
    private int rivalTotalCount;
    /// <summary>
    /// User whose entry SortByIDAscWithoutMyself moves to the first icon.
    /// </summary>
    private int m_userID;

	void Awake()
    {
        // どうやらcanvasの直下に置くとちゃんと描画をしてくれないようなので
        var anchorTopObj = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top");
        var ownStatusObj = anchorTopObj.transform.FindChild("OwnGuildStatus");
        var rivalStatusObj = anchorTopObj.transform.FindChild("RivalGuildStatus");
        var ownUnitsPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/gvg_unit_blu");
        var rivalUnitsPrefab = ResourceLoader.Load<GameObject>("Prefabs/GuildBattle/UI/gvg_unit_red");
        ownUnitsObject = (GameObject)GameObject.Instantiate(ownUnitsPrefab);
        rivalUnitsObject = (GameObject)GameObject.Instantiate(rivalUnitsPrefab);
        ownUnitsObject.transform.parent = ownStatusObj;
        ownUnitsObject.transform.localPosition = ownUnitsPrefab.transform.localPosition;
        ownUnitsObject.transform.localScale = Vector3.one;
        rivalUnitsObject.transform.parent = rivalStatusObj;
        rivalUnitsObject.transform.localPosition = rivalUnitsPrefab.transform.localPosition;
        rivalUnitsObject.transform.localScale = Vector3.one;
        ownDangerSprite = ownUnitsObject.transform.FindChild("icon_danger").GetComponent<UISprite>();
        rivalDangerSprite = rivalUnitsObject.transform.FindChild("icon_danger").GetComponent<UISprite>();
        ownGrid = ownUnitsObject.transform.FindChild("unit_glid").GetComponent<UIGrid>();
        rivalGrid = rivalUnitsObject.transform.FindChild("unit_glid").GetComponent<UIGrid>();
        // The grids order their children by name, which are the numbered names set in Init and
        // AddUnits.
        ownGrid.sorting = UIGrid.Sorting.Alphabetic;
        rivalGrid.sorting = UIGrid.Sorting.Alphabetic;
        // The prefab's existing icon serves as the template and stays in the grid as icon 0.
        ownUnit = ownGrid.transform.FindChild("icon_unit").gameObject;
        rivalUnit = rivalGrid.transform.FindChild("icon_unit").gameObject;
    }

    /// <summary>
    /// 必要な数だけユニット一覧に項目を追加する
    /// </summary>
    /// <param name="members">プレイヤー一覧</param>
    /// <param name="baseGrid">ユニット数カウントシステムにセットされているGrid</param>
    /// <param name="baseUnit">Prefabで追加したユニットのGameObject</param>
    /// <returns>ユニットの数</returns>
    private int AddUnits(List<GvG.MemberStatus> members, UIGrid baseGrid, GameObject baseUnit)
    {
        // すでにユニットが追加されたときは無視する
        if (baseGrid.transform.childCount == members.Count)
        {
            return members.Count;
        }
        // Starts at 1 because the template is icon 0; for 4 members this adds 1_, 2_ and
        // 3_icon_unit.
        for (int n = 1; n < members.Count; n++)
        {
            GameObject unit = (GameObject)UnityEngine.Object.Instantiate(baseUnit);
            unit.name = n + "_icon_unit";
            unit.transform.parent = baseGrid.transform;
            unit.transform.localPosition = Vector3.zero;
            // ここで調整しないと調整前の1.3倍に拡大されてしまう
            // (Instantiateしたときに、親：Gridのscaleがなぜか反映されてしまっているっぽい)
            unit.transform.localScale = baseUnit.transform.localScale;
        }
        return members.Count;
    }

    public void Init(List<GvG.MemberStatus> ownMembers, List<GvG.MemberStatus> rivalMembers, int userID)
    {
        m_userID = userID;
        ownUnit.name = "0_icon_unit";
        rivalUnit.name = "0_icon_unit";
        // These totals set the danger threshold in UpdateUnit.
        ownTotalCount = AddUnits(ownMembers, ownGrid, ownUnit);
        rivalTotalCount = AddUnits(rivalMembers, rivalGrid, rivalUnit);
        ownUnitsObject.SetActive(true);
        rivalUnitsObject.SetActive(true);
        UpdateUnit(ownMembers, rivalMembers);
    }

    private void SortByIDAscWithoutMyself(ref List<GvG.MemberStatus> members)
    {
        // Sorts the caller's list in place by ascending userID, then moves the m_userID entry to
        // index 0 by swaps so the rest keep their order; IDs 3, 7, 5 with m_userID 7 end as 7, 3,
        // 5.
        members.Sort((a, b) =>
        {
            return a.userID - b.userID;
        });
        for (int i = 0; i < members.Count; i++)
        {
            if (members[i].userID == m_userID)
            {
                GvG.MemberStatus temp;
                if (i == 0)
                {
                    return;
                }
                for (int j = i; j > 0; j--)
                {
                    temp = members[j];
                    members[j] = members[j - 1];
                    members[j - 1] = temp;
                }
                return;
            }
        }
    }

    /// <summary>
    ///  ユニットを更新する
    /// </summary>        
    /// <param name="members">プレイヤーの一覧</param>
    /// <param name="baseGrid">ユニット数カウントシステムにセットされているGrid</param>
    /// <returns>生存ユニットの数</returns>
    private int UpdateUnits(List<GvG.MemberStatus> members, UIGrid baseGrid)
    {
        // The caller's list is reordered here, and index i then maps to the icon named i.
        SortByIDAscWithoutMyself(ref members);
        int zeroHPCount = 0;
        for (int i = 0; i < members.Count; i++)
        {
            var member = members[i];
            // An index with no matching icon, as when there are more members than Init cloned for,
            // is skipped.
            var unitObj = baseGrid.transform.FindChild(i + "_icon_unit");
            if (unitObj == null)
            {
                continue;
            }
            var lifeObj = unitObj.FindChild("Life");
            if (lifeObj == null || lifeObj.gameObject == null)
            {
                continue;
            }
            var lifeObjSpr = lifeObj.gameObject.GetComponent<UISprite>();
            if (lifeObjSpr == null)
            {
                continue;
            }
            // Example: hp 45 of maxHP 100 gives 45, which is above 30 and selects the half sprite;
            // maxHP 0 gives 0.
            float curHPPercent = member.maxHP != 0 ? member.hp * 100 / member.maxHP : 0;
            if (curHPPercent >= 100)
            {
                lifeObjSpr.spriteName = Status.SprLifeFull;
            }
            else if (curHPPercent > 50)
            {
                lifeObjSpr.spriteName = Status.SprLifeNormal;
            }
            else if (curHPPercent > 30)
            {
                lifeObjSpr.spriteName = Status.SprLifeHalf;
            }
            else if (curHPPercent > 0 || member.hp != 0)
            {
                // 0 < curHPPercent <= 30 or member.hp > 0 or
                // (HPが減っている && (curHPPercent <= 0 || member.hp == 0)
                //  == (HPが減っている && maxHPが通信失敗で0 ||  HPが0))
                lifeObjSpr.spriteName = Status.SprLifeLow;
            }
            else
            {
                zeroHPCount++;
                lifeObjSpr.spriteName = Status.SprLifeStuck;
            }
            // A missing child object skips the remaining markers for this member, but the life
            // sprite and down count above are already applied.
            var downStateObj = unitObj.FindChild("Dim_DownState");
            if (downStateObj == null || downStateObj.gameObject == null)
            {
                continue;
            }
            // The dim overlay is shown whenever hp is 0 or below.
            if (member.hp <= 0)
            {
                downStateObj.gameObject.SetActive(true);
            }
            else
            {
                downStateObj.gameObject.SetActive(false);
            }
            var bufDebufObj = unitObj.FindChild("Buf_Debuf");
            if (bufDebufObj == null || bufDebufObj.gameObject == null)
            {
                continue;
            }
            var bufDebufObjSpr = bufDebufObj.gameObject.GetComponent<UISprite>();
            if (bufDebufObjSpr == null)
            {
                continue;
            }
            // The buff marker is made visible in every case; only its sprite follows the sign of
            // increaseOffense.
            if (member.increaseOffense > 0)
            {
                bufDebufObjSpr.spriteName = Status.SprBuff;
                bufDebufObj.gameObject.SetActive(true);
            }
            else if (member.increaseOffense < 0)
            {
                bufDebufObjSpr.spriteName = Status.SprDebuff;
                bufDebufObj.gameObject.SetActive(true);
            }
            else
            {
                bufDebufObjSpr.spriteName = Status.SprDefault;
                bufDebufObj.gameObject.SetActive(true);
            }

            var reserveStateObj = unitObj.FindChild("TimeRecover");
            if (reserveStateObj == null || reserveStateObj.gameObject == null)
            {
                continue;
            }
            var reserveStateSpr = reserveStateObj.gameObject.GetComponent<UISprite>();
            if (reserveStateSpr == null)
            {
                continue;
            }
            // TimeRecover is visible only while member.recover is set.
            if (member.recover)
            {
                reserveStateObj.gameObject.SetActive(true);
            }
            else
            {
                reserveStateObj.gameObject.SetActive(false);
            }
        }
        // Lays the grid out again in name order after the updates.
        baseGrid.Reposition();
        // Members counted as hp 0 are left out, so this is the number still standing.
        return members.Count - zeroHPCount;
    }

    public void UpdateUnit(List<GvG.MemberStatus> ownMembers, List<GvG.MemberStatus> rivalMembers)
    {
        int count = UpdateUnits(ownMembers, ownGrid);
        // Danger shows when the standing count falls to 30% of the Init total or fewer; with 10
        // members it appears at 3 standing.
        ownDangerSprite.enabled = (count <= (float)ownTotalCount * 0.3);
        count = UpdateUnits(rivalMembers, rivalGrid);
        rivalDangerSprite.enabled = (count <= (float)rivalTotalCount * 0.3);
    }
}
