/*
 * Shows one challenge entry. setView turns a bonus type code into a reward label, sets the number
 * and icon sprites, and for a cleared entry shows a dark overlay and disables the button.
 * OnListButton passes the stored achievement type to ChallengeManager.instance.ChangeNextScene
 * unless the entry is cleared.
 */
using UnityEngine;

public class ChallengeListView : MonoBehaviour {

	/// <summary>
	/// テキスト
	/// </summary>
	public UILabel label_message;
	public UILabel label_name;

	/// <summary>
	/// 番号画像
	/// </summary>
	public UISprite sprite_number;

	/// <summary>
	/// アイコン画像
	/// </summary>
	public UISprite sprite_icon;

	/// <summary>
	/// クリアしたかどうかのtrue時に表示するオブジェクト
	/// </summary>
	public GameObject object_black;

	enum BonusType : int{
		BONUS_CP = 0,
		BONUS_GAHCA_PT,
		BONUS_G,
		BONUS_CRYSTAL,
		BONUS_EMBLEM,
		BONUS_ITEM,
	}

	/// <summary>
	/// Starts as BONUS_CP (0), and setView keeps its previous value when the type code is not
	/// recognised.
	/// </summary>
	BonusType bonusType;

	string nextSceneName;

	int achievement_type;

	bool isClear;

	void Awake()
	{

	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setView(int type, string message, string name, int iconNumber, string itemName, int achievement_type, bool isClear){
		string bonus = string.Empty;

		// Recognised codes are 1, 11, 12, 13, 14 and 15. Any other code leaves bonus empty and
		// bonusType unchanged, so a fresh view shows an empty CP reward.
		if (type == 1) {
			bonusType = BonusType.BONUS_ITEM;
			bonus = "特別紹介状×1";
		}
		if (type == 11) {
			bonusType = BonusType.BONUS_G;
			bonus = name + "G";
		}
		if (type == 12) {
			bonusType = BonusType.BONUS_GAHCA_PT;
			bonus = name + "紹介Pt";
		}
		if (type == 13) {
			bonusType = BonusType.BONUS_CP;
			bonus = name + "CP";
		}
		if (type == 14) {
			bonusType = BonusType.BONUS_CRYSTAL;
			bonus = name;
		}
		if (type == 15) {
			bonusType = BonusType.BONUS_EMBLEM;
			bonus = name;
		}

		// For type 11 with name "500", the label becomes "[abe4ff]獲得G:[ffffff]500G".
		label_message.text = message;
		if (bonusType == BonusType.BONUS_CP) {
			label_name.text = "[abe4ff]獲得CP:[ffffff]" + bonus;
		} else if (bonusType == BonusType.BONUS_CRYSTAL) {
			label_name.text = "[abe4ff]獲得クリスタル:[ffffff]" + bonus;
		} else if (bonusType == BonusType.BONUS_EMBLEM) {
			label_name.text = "[abe4ff]獲得エンブレム:[ffffff]" + bonus;
		} else if (bonusType == BonusType.BONUS_G) {
			label_name.text = "[abe4ff]獲得G:[ffffff]" + bonus;
		} else if (bonusType == BonusType.BONUS_GAHCA_PT) {
			label_name.text = "[abe4ff]獲得紹介Pt:[ffffff]" + bonus;
		} else if (bonusType == BonusType.BONUS_ITEM) {
			label_name.text = "[abe4ff]獲得アイテム:[ffffff]" + bonus;
		} else {
			label_name.text = "[abe4ff]獲得アイテム:" + bonus;
		}

		// Example: iconNumber 3 selects sprite "text_3".
		sprite_number.spriteName = "text_" + iconNumber;
		sprite_icon.spriteName = itemName;

		// A cleared entry is blocked twice: the UIButton is disabled, and OnListButton also checks
		// the stored isClear flag.
		if (isClear) {
			object_black.SetActive (true);
			transform.GetComponent<UIButton> ().enabled = false;
		} else {
			object_black.SetActive (false);
			transform.GetComponent<UIButton> ().enabled = true;
		}

		this.achievement_type = achievement_type;
		this.isClear = isClear;
	}

	public void OnListButton(){
		if (this.isClear) {
			return;
		}
		Debug.Log ("called OnListButton...");

		Challenge.ChallengeManager.instance.ChangeNextScene (achievement_type);
	}
}
