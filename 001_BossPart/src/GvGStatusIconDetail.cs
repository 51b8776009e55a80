/*
 * Fills a detail window that lists every guild stock effect per element. Init clones icon0 into 20
 * slots under one grid. These are used as four groups of five: one group per stock type, and one
 * slot per element key in arElementList. UpdateIconList fills a group for each stock-type entry in
 * order and fills leftover groups with an empty stock so their slots hide. It then sizes and
 * scales the window and its collider from the number of visible icons. Init must run before
 * UpdateIconList, and its flag makes repeat calls harmless.
 */
using System.Collections.Generic;
using UnityEngine;

public class GvGStatusIconDetail : MonoBehaviour {
    private const int WINDOW_SPRITE_WIDTH_MARGIN = 28;
    private const int WINDOW_SPRITE_HEIGHT_MARGIN = 27;
    /// <summary>
    /// Slots per group, equal to the number of element keys.
    /// </summary>
    private const int GROUP_COUNT = 5;
    private const int GROUP_COLUMN = 2;
    /// <summary>
    /// At this many visible icons or more, the grid shrinks to ScalingSize.
    /// </summary>
    private const int ScalingIconCount = 9;
    private const float ScalingSize = 0.7f;
    
    [SerializeField]
    private UIGrid icon_group;
    
    [SerializeField]
    private UISprite icon0;

    [SerializeField]
    private UISprite windowSprite;

    [SerializeField]
    private BoxCollider openTriggerCollider;

    [SerializeField]
    private GameObject iconCanOpen;

	private bool isInitialize;

    /// <summary>
    /// Stock keys in slot order within a group; these are the same keys StackSkill uses in
    /// GvGStatusIcon.
    /// </summary>
    private readonly string[] arElementList = new string[] {"0", "1", "2", "3", "99"};
    private List<UISprite> arIconList = new List<UISprite>();

    private void Awake() {
        Init();
    }
    public void Init() {
		if (this.isInitialize) {
			return;
		}

        arIconList.Add(icon0);
        // icon0 plus 19 clones gives 20 slots, enough for four groups of GROUP_COUNT.
        for (var j = 1; j < 20; j++) {
            var tmpGameObj = GameObject.Instantiate(icon0.gameObject);
            tmpGameObj.name = "icon"+j;
           	tmpGameObj.transform.SetParent(icon_group.transform);
            
            tmpGameObj.transform.localScale = Vector3.one;
            tmpGameObj.SetActive(false);
            arIconList.Add(tmpGameObj.GetComponent<UISprite>());
        }
        icon_group.Reposition();
		this.isInitialize = true;
    }
    
    private bool IsOwnIcon(int type) {
        switch ((GvGStatusIcon.IconType)type) {
        case GvGStatusIcon.IconType.STACK_WALL:	return(true);
        case GvGStatusIcon.IconType.AUTO_WALL:	return(true);
        case GvGStatusIcon.IconType.AUTO_AGAIN:	return(true);
        case GvGStatusIcon.IconType.STACK_BOOST:return(true);
        }
        return(false);
    }
    /// <summary>
    /// Group index maps to slots index*5 through index*5+4, and the method returns how many slots
    /// it left visible. If the slot list is too short, it logs and returns 0, and any slots already
    /// set in this group stay as they are. A stored count is read by parsing its ToString text.
    /// </summary>
    private int SetIconStatus(int index, SkillEffectInfo.St info) {
		int count = 0;

        string spriteName = GetSpriteName(info.type);
        for (int i = 0; i < arElementList.Length; i++) {
            if (arIconList.Count <= index * GROUP_COUNT + i) {
                Debug.LogError("critical error..."+index);
                return 0;
            }
            UISprite icon = arIconList[index * GROUP_COUNT + i];
            icon.spriteName = spriteName;

            UILabel cntLabel = icon.gameObject.transform.FindChild("Count").GetComponent<UILabel>();
            cntLabel.text = string.Empty;
            // Example: a STACK_WALL stock of {"0":3,"2":12,"99":1} shows StatusGroup_LowDamage_N
            // with "3", StatusGroup_LowDamage_G with "9+" and StatusGroup_LowDamage_A with no
            // number. The red and blue slots are hidden.
            if (info.stock.ContainsKey(arElementList[i]) == true) {
                int cnt = int.Parse(info.stock[arElementList[i]].ToString());
                if (cnt <= 0) {
					icon.gameObject.SetActive(false);
                } else {
                    icon.gameObject.SetActive(true);
                    icon.spriteName = spriteName + GetElementSignal(arElementList[i]);
                    string outText = cnt.ToString();
                    if (cnt > 9) {
                        outText = "9+";
                    }
                    else if (cnt == 1) {
                        outText = string.Empty;
                    }
                    cntLabel.text = outText;
					count++;
                }
            }
            else {
                icon.gameObject.SetActive(false);
            }
        }
		return(count);
    }

    private string GetSpriteName(int type) {
        switch (type) {
            case (int)GvGStatusIcon.IconType.STACK_WALL:	return("StatusGroup_LowDamage");
            case (int)GvGStatusIcon.IconType.AUTO_WALL:		return("StatusGroup_DangerLowDamage");
            case (int)GvGStatusIcon.IconType.AUTO_AGAIN:	return("StatusGroup_DangerRecover");
            case (int)GvGStatusIcon.IconType.STACK_BOOST:	return("StatusIcon_Field");
            default:			Debug.LogError("unknown type : "+type);break;	
        }
        return string.Empty;
    }

    /// <summary>
    /// Keys other than the four listed, including "0", get "_N".
    /// </summary>
    private string GetElementSignal(string ele) {
        switch(ele) {
        case "1":	return("_R");
        case "2":	return("_G");
        case "3":	return("_B");
        case "99":	return("_A");
        }
        return("_N");
    }
    
    public void UpdateIconList(SkillEffectInfo skillInfo) {
        if (skillInfo == null) {
        	return;
        }
        var index = 0;
        //足し算する
        int count = 0;
        // Tracks which stock types received a group, so the rest can be blanked afterwards.
        var eachList = new Dictionary<int, bool>
        {
            {(int)GvGStatusIcon.IconType.STACK_WALL, false},
            {(int)GvGStatusIcon.IconType.AUTO_WALL, false},
            {(int)GvGStatusIcon.IconType.AUTO_AGAIN, false},
            {(int)GvGStatusIcon.IconType.STACK_BOOST, false},
        };
        for (var i = 0; i < skillInfo.arSt.Count; i++) {
            var type = skillInfo.arSt[i].type;
            if (IsOwnIcon(type) == true) {
				// Each stock-type entry takes the next group. A repeated type takes another group,
				// and more than four groups hits the guard in SetIconStatus.
				count += this.SetIconStatus(index, skillInfo.arSt[i]);
                eachList[type] = true;
                index++;
            }
        }
        //5つでない場合に、まだ余っていたら空のアイコンを入力する
        foreach (var pair in eachList) {
            if (pair.Value == false) {
                // A stock of {"0":0} hides the group's NORMAL slot, and with no other keys it
                // hides every other slot too. The return value is not added to count.
                var st = new SkillEffectInfo.St();
                st.type = pair.Key;
                st.stock = new Dictionary<string, object>();
                st.stock.Add("0", 0);
                SetIconStatus(index, st);
                index++;
            }
        }
        // The open indicator and its trigger are active only when at least one icon is visible.
        this.iconCanOpen.SetActive(count > 0);
        this.openTriggerCollider.enabled = count > 0;
        
        //アイコン表示数によって、画像サイズを可変するやつ--------------
        int maxCol = count;
        if (maxCol < GROUP_COUNT) {//5
        	maxCol = GROUP_COUNT;
        }
        else if (10 < maxCol) {
        	maxCol = 10;
        }
        int colCount = (count - 1) / 10 + 1;	//10ずつで折り返す事が出来る

		var scKeisu = ScalingIconCount <= count ? ScalingSize : 1.0f; 
		this.icon_group.transform.localScale = new Vector3(scKeisu, scKeisu, scKeisu);

		this.windowSprite.width = (int)(maxCol * this.icon_group.cellWidth * scKeisu) + WINDOW_SPRITE_WIDTH_MARGIN;
        this.windowSprite.height = (int)(colCount * this.icon_group.cellHeight * scKeisu) + WINDOW_SPRITE_HEIGHT_MARGIN;
 
        if (ScalingIconCount <= count) {
       		this.windowSprite.width += 10;
        }
        
        var objSpBoxCol = this.windowSprite.GetComponent<BoxCollider>();
        // Keeps the window's collider matched to the resized sprite.
        objSpBoxCol.center = this.windowSprite.localCenter;
        objSpBoxCol.size = new Vector2(this.windowSprite.width, this.windowSprite.height);
        
        this.icon_group.repositionNow = true;
    }
}
