/*
 * Highlights the chosen sort button in the status sort popup, with one button per category and
 * direction. SetSortParam turns the previously chosen button back to white, tints the new one, and
 * stores category and order for the next call.
 */
using UnityEngine;

public class StatusSortPopupUI : MonoBehaviour {

	public  UISprite  m_sprButtonATK_high;
	public  UISprite  m_sprButtonATK_low;
	public  UISprite  m_sprButtonCOST_high;
	public  UISprite  m_sprButtonCOST_low;
	public  UISprite  m_sprButtonHP_high;
	public  UISprite  m_sprButtonHP_low;
	public  UISprite  m_sprButtonLv_high;
	public  UISprite  m_sprButtonLv_low;
	public  UISprite  m_sprButtonRank_high;
	public  UISprite  m_sprButtonRank_low;
	[SerializeField]
	private  UISprite  m_sprButtonPlus_high;
	[SerializeField]
	private  UISprite  m_sprButtonPlus_low;
	[SerializeField]
	private  UISprite  m_sprButtonLimitBreak_high;
	[SerializeField]
	private  UISprite  m_sprButtonLimitBreak_low;
	[SerializeField]
	private  UISprite  m_sprButtonPotential_high;
	[SerializeField]
	private  UISprite  m_sprButtonPotential_low;

	/// <summary>
	/// Null until the first call; a null category matches no case, so the first reset changes
	/// nothing.
	/// </summary>
	private  string  m_categoryMem;
	private  string  m_orderMem;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	//------------------------------------
	// 選択されたボタンをわかりやすくする。
	//------------------------------------
	public void SetSortParam(string category, string order){
		//改変前を白に
		changeButtonColor(m_categoryMem, m_orderMem, new Color(1.0f, 1.0f, 1.0f));

		//改変後を選択色に
		changeButtonColor(category, order, new Color(0.2f, 1.0f, 1.0f));

		//メンバ変数に記憶

		m_categoryMem = category;
		m_orderMem    = order;
	}

	//------------------------------------
	// ボタンの色を変える処理
	//------------------------------------
	private void changeButtonColor(string category, string order, Color color) {

		// Any order other than exactly "high" selects the low button: both ("HP", "low") and
		// ("HP", "HIGH") tint m_sprButtonHP_low. Unknown categories change nothing.
		switch(category) {
			//ATK
			case "ATK": 
			// order is read only after a category has matched.
			if(order.Equals("high")) { m_sprButtonATK_high.color  = color;
			}else{                     m_sprButtonATK_low.color   = color;
			}
			break;
			
			//COST
			case "COST":
			if(order.Equals("high")) { m_sprButtonCOST_high.color = color;
			}else{                     m_sprButtonCOST_low.color  = color;
			}
			break;
			
			//HP
			case "HP":
			if(order.Equals("high")) { m_sprButtonHP_high.color   = color;
			}else{                     m_sprButtonHP_low.color    = color;
			}
			break;
			
			//Lv
			case "Lv":
			if(order.Equals("high")) { m_sprButtonLv_high.color   = color;
			}else{                     m_sprButtonLv_low.color    = color;
			}
			break;
			
			//Rank
			case "Rank":
			if(order.Equals("high")) { m_sprButtonRank_high.color = color;
			}else{                     m_sprButtonRank_low.color  = color;
			}
			break;
			
			//Plus
			case "Plus":
			if(order.Equals("high")) { m_sprButtonPlus_high.color = color;
			}else{                     m_sprButtonPlus_low.color  = color;
			}
			break;
			
			//LimitBreak
			case "LimitBreak":
			if(order.Equals("high")) { m_sprButtonLimitBreak_high.color = color;
			}else{                     m_sprButtonLimitBreak_low.color  = color;
			}
			break;
			
			//Potential
			case "Potential":
			if(order.Equals("high")) { m_sprButtonPotential_high.color = color;
			}else{                     m_sprButtonPotential_low.color  = color;
			}
			break;
		}
	}
}
