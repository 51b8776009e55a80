/*
 * Turns the parts skills stored in the quest battle work into battle modifiers, with one public
 * method per skill category. Each category method walks the whole parts_skill_info_list, keeps
 * entries with its own category id, and asks IsSkillOk for a random roll plus an HP or fever
 * condition. Every skill that then changes the result has its fire_rate lowered by UpdateFireRate,
 * so its later activations get rarer. Start must run before any category method, because they read
 * the battle manager and work cached there. Categories 1 to 202 return multipliers, caps or added
 * amounts for the caller, while 301 and 302 heal the player ship directly.
 */
using UnityEngine;

//--------------------------------------------------------------------------------
//  戦闘部品スキル.
//--------------------------------------------------------------------------------
public class PartsSkillManager : MonoBehaviour
{
	//================================================================================
	//  定数・変数
	//================================================================================
	private static PartsSkillManager instance = null;
	private QuestBattleManager	m_pBattleMng	= null;
	private QuestBattleWork 	m_pBattleWork	= null;
	
	public static PartsSkillManager Instance { get { return instance; } }
	
	private void Awake()
	{
		instance = this;
	}
	//--------------------------------------------------------------------------------
	//  初期化処理.
	//--------------------------------------------------------------------------------
	private void Start()
	{
		// Both references are looked up once here, so calling a category method before Start would
		// dereference null.
		m_pBattleMng	= QuestBattleManager.Instance;
		GameWork		game_work	= BaseSingleton<GameWork>.Instance;
		m_pBattleWork	= game_work.quest_battle_work;
	}
	
	//--------------------------------------------------------------------------------
	//  連射レート更新処理
	//--------------------------------------------------------------------------------
	private void UpdateFireRate( PartsSkillInfo psi )
	{
		// The chance is stored as a percentage and decays with each use; for example, fire_rate 50
		// with fire_rate_2 20 becomes 30, then 10, then stays at the floor of 1.
		psi.fire_rate -= psi.fire_rate_2;
		if( psi.fire_rate < 1 ){
			psi.fire_rate = 1;
		}
	}
	
	//--------------------------------------------------------------------------------
	//  発動条件 CheckFunc
	//--------------------------------------------------------------------------------
	private bool IsSkillOk( PartsSkillInfo psi )
	{
		// 発動チェック
		int rnd = UnityEngine.Random.Range( 0, 100 );
		// Range(0, 100) yields 0 to 99, and the roll passes when it is at most fire_rate:
		// fire_rate 100 always passes, and the floor of 1 still passes on 0 or 1, a 2% chance.
		if( rnd > psi.fire_rate ){
			return false;
		}
		
		// 条件チェック
		if( psi.condition_id == 0 ){
			// A skill with condition 0 never activates, even after a passing roll.
			return false;
		}
		
		ShipControl player_ship_control	= m_pBattleMng.player_ship.GetComponent<ShipControl>();
		// condition_value is a percentage of HP; for example, 30 becomes 0.3, and both bounds
		// count as met.
		float hp_ratio	= player_ship_control.GetHpRatio();
		
		if( psi.condition_id == 1 ){		// HP値上回っている
			if( hp_ratio >= psi.condition_value * 0.01f ){
				return true;
			}
		} else if( psi.condition_id == 2 ){	// HP値下回っている
			if( hp_ratio <= psi.condition_value * 0.01f ){
				return true;
			}
		} else if( psi.condition_id == 3 ){	// フィーバー状態になっている
			if( FeverGauge.Instance.IsFever() == true ){
				return true;
			}
		}
		
		// Any condition id other than 1, 2 or 3 also ends here and blocks the skill.
		return false;
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー１：指定属性の攻撃で、攻撃力アップ
	//--------------------------------------------------------------------------------
	public float Category1( Element.ELEMENT player_elem )
	{
		// Bonuses add up rather than multiply; for example, two matching skills of 20 and 10 give
		// 1.3.
		float result = 1.0f;		// 乗算する値なので、デフォルト値は「1」です
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 1 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			// 攻撃力アップ判定
			Element.ELEMENT psi_elem = Element.GetElement( psi.skill_rate_3 );
			// An element value of 0 or ALL applies to any attacker element; otherwise the skill
			// counts only for the same element.
			if( (int)psi_elem == 0 || psi_elem == Element.ELEMENT.ALL || psi_elem == player_elem ){
				result += psi.skill_rate_2 * 0.01f;
				UpdateFireRate( psi );
			}
		}
		
		return result;
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー２：フィーバー時の攻撃力アップ
	//--------------------------------------------------------------------------------
	public float Category2()
	{
		float result = 1.0f;		// 乗算する値なので、デフォルト値は「1」です
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 2 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			// Unlike Category1, no element filter applies here, so every passing category-2 skill
			// adds its skill_rate_1 percent.
			result += psi.skill_rate_1 * 0.01f;
			UpdateFireRate( psi );
		}
		
		return result;
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー101：指定属性からの攻撃ダメージ減少
	//--------------------------------------------------------------------------------
	public float Category101( Element.ELEMENT elem )
	{
		// The multiplier starts at 1 and shrinks by each applicable skill's skill_rate_1 percent.
		float result = 1.0f;		// 乗算する値なので、デフォルト値は「1」です
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 101 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			// ダメージ減少判定
			if( psi.skill_rate_2 != (int)elem && psi.skill_rate_2 != 99 ){	// 99は特殊値で、属性問わず
				continue;
			}
			
			// A reduction is applied only while it is smaller than the remaining multiplier; for
			// example, 30 then 80 gives 1.0 to 0.7, and the 80 is then skipped because 0.7 is not
			// above 0.8.
			if( result > psi.skill_rate_1 * 0.01f ){
				result -= psi.skill_rate_1 * 0.01f;
				if( result < 0.0f ){
					result = 0.0f;
				}
				UpdateFireRate( psi );
			}
		}
		
		return result;
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー102：最大ダメージ値を減少
	//--------------------------------------------------------------------------------
	public float Category102()
	{
		// Only the largest skill_rate_1 among the passing skills is kept, and only the skill that
		// raises the maximum has its fire rate lowered.
		float result = 0.0f;		// 最大ダメージ値なので、デフォルト値は「0」です
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 102 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			if( result < psi.skill_rate_1 ){
				result = psi.skill_rate_1;
				UpdateFireRate( psi );
			}
		}
		
		return result;
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー103：場に存在する敵機数を減少
	//--------------------------------------------------------------------------------
	public float Category103()
	{
		// The smallest skill_rate_1 wins; float.MaxValue comes back unchanged when no category-103
		// skill activates.
		float result = float.MaxValue;		// 敵機数を減少なので、デフォルト値は「float.MaxValue」
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 103 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			if( result > psi.skill_rate_1 ){
				result = psi.skill_rate_1;
				UpdateFireRate( psi );
			}
		}
		
		return result;
	}

	//--------------------------------------------------------------------------------
	//  カテゴリー201：ダメージ最低保障を増やす
	//--------------------------------------------------------------------------------
	public float Category201()
	{
		// Every passing skill adds its full skill_rate_1, with no percentage scaling.
		float result = 0.0f;		// 加算する値なので、デフォルト値は「0」です
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 201 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			result += psi.skill_rate_1;
			UpdateFireRate( psi );
		}
		
		return result;
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー202：属性不利を受けても一定ダメージを保障する
	//--------------------------------------------------------------------------------
	public float Category202()
	{
		float result = 0.0f;		// 加算する値なので、デフォルト値は「0」です
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 202 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			result += psi.skill_rate_1;
			UpdateFireRate( psi );
		}
		
		return result;
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー301：設定条件で必須コンボ成功なら、余剰ダメージの一部をHPに置き換え回復
	//--------------------------------------------------------------------------------
	public void Category301( int link_num )
	{	
		// Sums the heal percentages of all passing skills whose combo threshold skill_rate_2 is
		// reached by link_num.
		float result = 0.0f;		// 加算する値なので、デフォルト値は「0」です
		
		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 301 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			if( link_num < psi.skill_rate_2 ){
				continue;
			}

			result += psi.skill_rate_1 * 0.01f;
			UpdateFireRate( psi );
		}
		
		// プレイヤー機をHP回復する
		ShipControl psc = m_pBattleMng.player_ship.GetComponent<ShipControl>();
		// The heal is a fraction of MaxHP, truncated to long; for example, MaxHP 5000 with skills
		// of 10 and 5 gives 0.15 and adds 750. A total of 0 still runs this step and adds nothing.
		psc.NowHP += (long)(psc.MaxHP * result);
		
		if( psc.NowHP > psc.MaxHP ){
			psc.NowHP = psc.MaxHP;
		}
	}
	
	//--------------------------------------------------------------------------------
	//  カテゴリー302：設定スコア到達時に機体を回復
	//--------------------------------------------------------------------------------
	private bool		is_use_skill_302	= false;		// 1回しか発動しない
	public void Category302()
	{	
		// Once a heal has happened, later calls return at once for the rest of this component's
		// life.
		if( is_use_skill_302 == true ){
			// 1回しか発動しない
			return;
		}
		
		float result = 0.0f;		// 加算する値なので、デフォルト値は「0」です

		// The score is read once and compared against each skill's threshold in skill_rate_2.
		long score = BaseSingleton<ScoreBoard>.Instance.GetScore();

		foreach( PartsSkillInfo psi in m_pBattleWork.parts_skill_info_list ){
			if( psi.skill_category_id != 302 ){
				continue;
			}
			
			if( IsSkillOk( psi ) == false ){
				continue;
			}
			
			if( score < psi.skill_rate_2 ){
				continue;
			}

			result += psi.skill_rate_1 * 0.01f;
			UpdateFireRate( psi );
		}

		// The flag is set only when some skill healed, so calls made before the score threshold is
		// reached, or after a failed roll, can still trigger it later.
		if( result > 0.0f ){
			is_use_skill_302	= true;
		}
		
		// プレイヤー機をHP回復する
		ShipControl psc = m_pBattleMng.player_ship.GetComponent<ShipControl>();
		psc.NowHP += (long)(psc.MaxHP * result);
		
		if( psc.NowHP > psc.MaxHP ){
			psc.NowHP = psc.MaxHP;
		}
	}
}
