/*
 * Shows one column of buff icons on the battle HUD for one owner: the player's own timed effects,
 * or a guild's stock-based effects. Init picks the row count and, for guild owners, wraps each
 * row's icon in a StackSkill. SetIconStatus then rebuilds every row from a SkillEffectInfo, packs
 * the entries this owner shows into rows from the top, and hides the rest. Update hides timed rows
 * once their end time passes on a clock shifted by SetAccessTime; until SetAccessTime runs,
 * diffTime is zero and the local clock is used as is. Stock rows run a coroutine that cycles
 * element sprites and counts every second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GvGStatusIcon : MonoBehaviour {
	private IconOwner owner;
	private int maxRows;
	/// <summary>
	/// Offset of the local clock from the access time given to SetAccessTime; DateTime.Now minus
	/// this value is the adjusted current time.
	/// </summary>
	private TimeSpan diffTime;
	private UIGrid iconGrid;
	/// <summary>
	/// Holds one IconTimer per row index; SetIconStatus rebuilds the list so its indices match the
	/// rows.
	/// </summary>
	private List<IconTimer> arTimer = new List<IconTimer>();
	/// <summary>
	/// Filled only for guild owners, one entry per row. The code that indexes it runs only for
	/// GUILD_OWN or for stock types, and only guild owners accept stock types.
	/// </summary>
	private List<StackSkill> arStackSkill = new List<StackSkill>();
	/// <summary>
	/// Cache of found icon objects keyed by row. Only successful lookups are stored, so a missing
	/// object is searched for again on every call.
	/// </summary>
	private Dictionary<int, GameObject> iconList = new Dictionary<int, GameObject>();

	public enum IconOwner
	{
		PRIVATE,
		GUILD_OWN,
		GUILD_RIVAL
	}

	public enum IconType
	{
		PROTECT		= 1,
		REDUCE		= 2,
		BOOST		= 3,
		RECOVER		= 4,
		STACK_WALL	= 11,	//通常/弱／強をストックで遷移するやつ
		AUTO_WALL	= 12,	//ソロ警備系
		AUTO_AGAIN	= 13,	//自動回復系
		STACK_BOOST	= 14	//通常/弱／強をストックで遷移するやつ
	};

	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
		for (int i = 0; i < this.arTimer.Count; i++) {
			if (this.arTimer[i].isTimer == false) {
				continue;
			}
			// Timed rows are hidden one frame early, because the test subtracts this frame's
			// deltaTime. Example: with diffTime 5 s and a local clock of 10:01:05, the adjusted
			// time is 10:01:00. An end time of 10:01:00.010 leaves 0.010 s, and with deltaTime
			// 0.016 the result is negative, so the row is hidden now. InvalidOn clears isTimer, so
			// each row is hidden only once.
			TimeSpan remainTime = (this.arTimer[i].remainTime - (System.DateTime.Now - this.diffTime));
			float nBefore = (float)remainTime.TotalSeconds - Time.deltaTime;
			if (nBefore <= 0 ) {
				this.InvalidOn(i);
			}
		}
	}

	/// <summary>
	/// PRIVATE gets 3 rows and guild owners get 4. For guild owners the StackSkill list is rebuilt
	/// on each Init. SetIconStatus(null) at the end leaves every row hidden with a fresh timer.
	/// </summary>
	public void Init(IconOwner _owner) {
		this.owner = _owner;
		switch (this.owner) {
		case IconOwner.PRIVATE:
			this.maxRows = 3;
			break;
		case IconOwner.GUILD_OWN:
		case IconOwner.GUILD_RIVAL:
			this.maxRows = 4;
			this.arStackSkill.Clear();
			for (int i = 0; i < this.maxRows; i++) {
				this.arStackSkill.Add(new StackSkill(GetIconGameObject(i)));
			}
			break;
		}
		this.SetIconStatus (null);
	}

	public void SetAccessTime(DateTime _accessTime) {
		// Example: an access time of 10:00:00 received when the local clock reads 10:00:05 gives a
		// diffTime of 5 s.
		this.diffTime = System.DateTime.Now - _accessTime;
	}

	public void SetIconStatus(SkillEffectInfo skillInfo) {
		// arTimer is rebuilt from scratch, and each row's IconTimer is added before SetIconTimer
		// or InvalidOn indexes it.
		this.arTimer.Clear();

		int nRow = 0;
		if (skillInfo != null) {
			for (int i = 0; i < skillInfo.arSt.Count; i++) {
				// 自分用かどうかを判定してrowを上からに合わせる
				bool bOwn = this.IsOwnIcon(skillInfo.arSt[i].type);
				if (bOwn == true) {
					// The timer must exist before this call, because SetIconTimer writes to
					// arTimer[nRow].
					this.arTimer.Add(new IconTimer());
					this.SetIconTimer(skillInfo, nRow, i);
					nRow++;
				}
			}
		}
		// 足りない分は非表示
		for (; nRow < this.maxRows; nRow++) {
			this.arTimer.Add(new IconTimer());
			this.InvalidOn(nRow);
		}
	}

	/// <summary>
	/// PRIVATE shows PROTECT, REDUCE and BOOST, and guild owners show the four stock types. No
	/// owner shows RECOVER. An unknown type is logged and rejected.
	/// </summary>
	private bool IsOwnIcon(int type) {
		switch ((IconType)type) {
		case IconType.PROTECT:	return(this.owner == IconOwner.PRIVATE);
		case IconType.REDUCE:	return(this.owner == IconOwner.PRIVATE);
		case IconType.BOOST:	return(this.owner == IconOwner.PRIVATE);
		case IconType.RECOVER:	return(false);
		case IconType.STACK_WALL:	return(this.owner == IconOwner.GUILD_OWN || this.owner == IconOwner.GUILD_RIVAL);
		case IconType.AUTO_WALL:	return(this.owner == IconOwner.GUILD_OWN || this.owner == IconOwner.GUILD_RIVAL);
		case IconType.AUTO_AGAIN:	return(this.owner == IconOwner.GUILD_OWN || this.owner == IconOwner.GUILD_RIVAL);
		case IconType.STACK_BOOST:	return(this.owner == IconOwner.GUILD_OWN || this.owner == IconOwner.GUILD_RIVAL);
		}
		Debug.LogError("未定義、追加必須="+type);
		return(false);
	}

	/// <summary>
	/// The row index becomes the numeric suffix of the icon's name under the owner's panel path.
	/// </summary>
	private GameObject GetIconGameObject(int index) {
		if (this.iconList.ContainsKey(index) == true) {
			return(this.iconList[index]);
		}
		GameObject iconObject = null;
		switch (this.owner) {
		case IconOwner.PRIVATE:		iconObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Bottom/OwnStatus/AssistIcon_Player/Icon" + index);break;
		case IconOwner.GUILD_OWN:	iconObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top/OwnGuildStatus/AssistIcon_All/Icon" + index);break;
		case IconOwner.GUILD_RIVAL:	iconObject = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top/RivalGuildStatus/AssistIcon_All/Icon" + index);break;
		}
		if (iconObject != null) {
			this.iconList.Add(index, iconObject);
		}
		return(iconObject);
	}

	/// <summary>
	/// The grid is the parent of the owner's icons and is cached after the first lookup.
	/// </summary>
	private UIGrid GetIconGrid() {
		if (this.iconGrid != null) {
			return(this.iconGrid);
		}
		switch (this.owner) {
		case IconOwner.PRIVATE:
			this.iconGrid = (GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Bottom/OwnStatus/AssistIcon_Player").GetComponent<UIGrid>());
			break;
		case IconOwner.GUILD_OWN:
			this.iconGrid = (GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top/OwnGuildStatus/AssistIcon_All").GetComponent<UIGrid>());
			break;
		case IconOwner.GUILD_RIVAL:
			this.iconGrid = (GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top/RivalGuildStatus/AssistIcon_All").GetComponent<UIGrid>());
			break;
		}
		return(this.iconGrid);
	}

	/// <summary>
	/// Row i is filled from skillInfo.arSt[entry].
	/// </summary>
	private void SetIconTimer(SkillEffectInfo skillInfo, int i, int entry) {
		GameObject iconObject = this.GetIconGameObject(i);
		iconObject.SetActive(true);
		// Timed types take their sprite from the type and element, and the entry's time string is
		// parsed into the row's end time. A parse failure logs the error and hides the row. Stock
		// types mark the row untimed and hand the stock to the row's StackSkill.
		switch ((IconType)skillInfo.arSt[entry].type) {
		case IconType.PROTECT:		// no break;
		case IconType.REDUCE:		// no break;
		case IconType.BOOST:{
			UISprite icon = iconObject.GetComponent<UISprite>();
			icon.spriteName = GetSpriteName((IconType)skillInfo.arSt[entry].type, skillInfo.arSt[entry].element);
			try {
				this.arTimer[i].remainTime = System.DateTime.Parse(skillInfo.arSt[entry].time);
				this.arTimer[i].isTimer = true;
			}
			catch (System.Exception e) {
				Debug.LogError(e.Message);
				this.InvalidOn(i);
				return;
			}
			}break;
		case IconType.STACK_WALL:	// no break;
		case IconType.AUTO_WALL:	// no break;
		case IconType.AUTO_AGAIN:	// no break;
		case IconType.STACK_BOOST:{
			this.arTimer[i].isTimer = false;

			this.arStackSkill[i].SetSkillEffectInfoSt(skillInfo.arSt[entry]);
			
			// Cycling runs only while the stock has at least one entry. An empty or null stock
			// stops a running coroutine and hides the icon. A coroutine already running is left
			// alone and reads the new stock at its next step.
			bool enableColor = false;
			if (skillInfo.arSt[entry].stock != null && skillInfo.arSt[entry].stock.Count > 0) {
				enableColor = true;
			}
			if (enableColor == false) {
				if (this.arStackSkill[i].coDisp != null) {
					this.StopCoroutine(this.arStackSkill[i].coDisp);
					this.arStackSkill[i].coDisp = null;
					this.arStackSkill[i].Fin();
				}
			}
			else {
				if (this.arStackSkill[i].coDisp == null) {
					this.arStackSkill[i].coDisp = this.arStackSkill[i].CoStackSkill();
					StartCoroutine(this.arStackSkill[i].coDisp);
				}
			}
			}break;
		// Unknown types hide the row and return without asking the grid to reposition.
		default:
			Debug.LogError("type:"+skillInfo.arSt[entry].type);
			iconObject.SetActive(false);
			return;
		}
		// Asks the UIGrid to lay out again so the visible icons close up any gaps.
		this.GetIconGrid().repositionNow = true;
	}

	/// <summary>
	/// Only for GUILD_OWN is the row's StackSkill finished here; PRIVATE has no StackSkill entries.
	/// </summary>
	private void InvalidOn(int i) {
		if (this.owner == IconOwner.GUILD_OWN) {
			this.arStackSkill[i].Fin();
		}
		this.arTimer[i].isTimer = false;
		GameObject iconObject = this.GetIconGameObject(i);
		if (iconObject != null) {
			iconObject.SetActive(false);
		}
		this.GetIconGrid().repositionNow = true;
	}

	/// <summary>
	/// Example: PROTECT with RED gives "StatusIcon_Providence_R". STACK_BOOST shares BOOST's
	/// prefix. RECOVER and unknown types log an error and return an empty name.
	/// </summary>
	private static string GetSpriteName(IconType type, int ele) {
		var ret = GetElementSignal(ele);
		switch (type) {
			case IconType.PROTECT:		return("StatusIcon_Providence_" + ret);
			case IconType.REDUCE:		return("StatusIcon_Danger_" + ret);
			case IconType.BOOST:		return("StatusIcon_Field_" + ret);
			case IconType.STACK_WALL:	return("StatusGroup_LowDamage_" + ret);
			case IconType.AUTO_WALL:	return("StatusGroup_DangerLowDamage_" + ret);
			case IconType.AUTO_AGAIN:	return("StatusGroup_DangerRecover_" + ret);
			case IconType.STACK_BOOST:	return("StatusIcon_Field_" + ret);
			default:					Debug.LogError("unknown type : "+type);break;	
		}
		return(string.Empty);
	}

	/// <summary>
	/// Elements other than the five listed fall back to "N".
	/// </summary>
	private static string GetElementSignal(int _ele) {
		switch((SkillEffectInfo.ELEMENT)_ele) {
		case SkillEffectInfo.ELEMENT.RED:	return("R");
		case SkillEffectInfo.ELEMENT.GREEN:	return("G");
		case SkillEffectInfo.ELEMENT.BLUE:	return("B");
		case SkillEffectInfo.ELEMENT.ALL:	return("A");
		case SkillEffectInfo.ELEMENT.NORMAL:return("N");
		}
		return("N");
	}

	/// <summary>
	/// remainTime holds the end time that Update compares with the adjusted clock. isTimer stays
	/// false until SetIconTimer parses a time, so Update ignores the value the constructor sets.
	/// </summary>
	private class IconTimer {
		public bool isTimer;
		public DateTime remainTime;

		public IconTimer() {
			this.isTimer = false;
			this.remainTime = System.DateTime.Now;
		}
	}

	/// <summary>
	/// Wraps one row's sprite and its child "Count" label. With a null object the constructor
	/// returns early and leaves icon and label null; Fin checks for that.
	/// </summary>
	private class StackSkill {
		public bool isEnable;
		public IEnumerator coDisp;
		private Dictionary<string, object> stack;
		private UISprite icon;
		private UILabel label;

		private int type;
		private SkillEffectInfo.ELEMENT nowEle;

		public StackSkill(GameObject obj) {
			if (obj == null) {
				return;
			}
			this.isEnable = false;
			this.nowEle = SkillEffectInfo.ELEMENT.NORMAL;
			this.icon = obj.GetComponent<UISprite>();
			this.label = obj.transform.FindChild("Count").GetComponent<UILabel>();
		}

		public void SetSkillEffectInfoSt(SkillEffectInfo.St info) {
			this.stack = info.stock;
			this.type = info.type;
		}

		/// <summary>
		/// Runs until stopped with StopCoroutine. Each second it moves to the next element, then
		/// sets the sprite and label. Counts above 9 show "9+", and a count of exactly 1 shows no
		/// number.
		/// </summary>
		public IEnumerator CoStackSkill() {
			this.isEnable = true;
			this.nowEle = SkillEffectInfo.ELEMENT.NORMAL;
			this.icon.gameObject.SetActive(true);
			while (true) {
				this.nowEle = this.GetNextElement(this.nowEle);
				this.icon.spriteName = GetSpriteName((IconType)this.type, (int)this.nowEle);
				
				int nCnt = this.GetStackCount(this.nowEle);
				string strCnt = nCnt.ToString();
				if (nCnt > 9) {
					strCnt = "9+";
				}
				if (nCnt == 1) {
					strCnt = string.Empty;
				}
				this.SetText(strCnt);
				yield return new WaitForSeconds(1);
			}
		}

		public void Fin() {
			if (this.label != null) {
				this.label.text = string.Empty;
			}
			if (this.icon != null) {
				this.icon.gameObject.SetActive(false);
			}
			this.isEnable = false;
		}

		private void SetText(string str) {
			this.label.text = str;
		}

		/// <summary>
		/// With a single key, that key's element is returned whatever its count. Otherwise the
		/// method takes the enum value after ele in Enum.GetValues order, or NORMAL when ele is
		/// last. If that element has no stock, its key is removed from the dictionary handed in by
		/// SetSkillEffectInfoSt, and the search repeats from that element.
		/// </summary>
		private SkillEffectInfo.ELEMENT GetNextElement(SkillEffectInfo.ELEMENT ele) {
			if (this.stack.Count == 1) {
				String[] arKeys = new String[this.stack.Keys.Count];
				this.stack.Keys.CopyTo(arKeys, 0);
				return(this.GetElement(arKeys[0]));
			}
			SkillEffectInfo.ELEMENT nextEle = SkillEffectInfo.ELEMENT.NORMAL;
			bool isBreak = false;
			foreach (SkillEffectInfo.ELEMENT e in Enum.GetValues(typeof(SkillEffectInfo.ELEMENT))) {
				if (isBreak == true) {
					nextEle = e;
					break;
				}
				if (e == ele) {
					isBreak = true;
				}
			}
			if (this.GetStackCount(nextEle) > 0) {
				return(nextEle);
			}
			// 無ければ削除して再検索
			this.stack.Remove(this.GetKey(nextEle));
			return(this.GetNextElement(nextEle));
		}

		private int GetStackCount(SkillEffectInfo.ELEMENT ele) {
			string key = this.GetKey(ele);
			if (this.stack.ContainsKey(key) == true) {
				return(this.stack.GetObject<int>(key));
			}
			// 無いは0
			return(0);
		}

		/// <summary>
		/// GetKey and GetElement map elements and stock keys in both directions; any other element
		/// or key maps to "99" or ALL.
		/// </summary>
		private string GetKey(SkillEffectInfo.ELEMENT ele) {
			switch (ele) {
			case SkillEffectInfo.ELEMENT.NORMAL:	return("0");
			case SkillEffectInfo.ELEMENT.RED:		return("1");
			case SkillEffectInfo.ELEMENT.GREEN:		return("2");
			case SkillEffectInfo.ELEMENT.BLUE:		return("3");
			}
			return("99");	// ALL
		}

		private SkillEffectInfo.ELEMENT GetElement(string ele) {
			switch (ele) {
			case "0":	return(SkillEffectInfo.ELEMENT.NORMAL);
			case "1":	return(SkillEffectInfo.ELEMENT.RED);
			case "2":	return(SkillEffectInfo.ELEMENT.GREEN);
			case "3":	return(SkillEffectInfo.ELEMENT.BLUE);
			}
			return(SkillEffectInfo.ELEMENT.ALL);	// ALL
		}
	}
}
