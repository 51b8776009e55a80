/*
 * Computes the damage that the player party deals to an enemy ship from the target mark colour,
 * the combo link count and the enemy's data. CalcDamage picks one of three routes: a single
 * character's damage when party data is passed, fever damage during a fever, and otherwise normal
 * damage. Both party routes add up each member's CalcCharaDamage, add a minimum of 4% of total
 * attack, scale by link count in CalcFinalDamage and subtract defence in CalcReducedDamage. The
 * element and skill coefficients and the parts skill categories 1 and 2 are multiplied into each
 * character's share.
 */
using UnityEngine;

public class QuestBattleDamageCalculator
{
	public static long CalcDamage( TargetMark.COLOR tmc, int link_num, EnemyShipInfo esi, BattlePartyData bpd = null, float atk_ratio=1.0f )
	{
		// ダメージの計算式は以下になります。（サーバからダウンロードしたマスタデータ(PlayerShipInfoクラスなど)を参照してください)
		// ベースダメージはプレイヤーの攻撃力
		if( bpd != null ){
			// キャラ攻撃
			return (long)CalcCharaDamage( tmc, link_num, esi.element, bpd, atk_ratio );
		} else {
			// This branch runs only when no party data is passed; a single character's damage
			// skips the minimum damage, the link scaling and the defence reduction.
			if( FeverGauge.Instance.IsFever() == true ){
				// フィーバー攻撃
				return CalcFeverDamage( link_num, esi, atk_ratio );
			} else {
				// 通常攻撃
				return CalcNormalDamage( tmc, link_num, esi, atk_ratio );
			}
		}
	}
	private static float CalcCharaDamage( TargetMark.COLOR tmc, int link_num, Element.ELEMENT enemy_elem, BattlePartyData bpd, float atk_ratio )
	{
		float dmg = 0.0f;

		// Evaluated before the colour check, so its activation rolls and fire-rate decay happen
		// even for characters that end up dealing no damage.
		float parts_skill_coef_0	= PartsSkillManager.Instance.Category1( Element.GetElement(bpd.Element) );

		float base_damage			= 0.0f;
		int char_color		= 0;
		switch (tmc)
		{
		case TargetMark.COLOR.RED:		char_color	= 1;	break;
		case TargetMark.COLOR.GREEN:	char_color	= 2;	break;
		case TargetMark.COLOR.BLUE:		char_color	= 3;	break;
		}

		// A character deals damage only when its element number matches the mark colour (1 red, 2
		// green, 3 blue) or when the mark is MAX, which is how fever attacks hit with every
		// member.
		if (bpd.Element == char_color || tmc == TargetMark.COLOR.MAX) {
			// 属性コンボ
			base_damage		= bpd.TotalAttack * atk_ratio * parts_skill_coef_0;
			// The product is truncated to a whole number here, before it is returned as a float.
			dmg	= (long)(base_damage
						 * GetSkillCoef( bpd )
						 * GetElementCoef( Element.GetElement( bpd.Element ), enemy_elem )
						 * PartsSkillManager.Instance.Category2()
						 );
		}
		return dmg;
	}
	private static long CalcNormalDamage( TargetMark.COLOR tmc, int link_num, EnemyShipInfo esi, float atk_ratio )
	{
		float dmg = 0.0f;
		GameWork			game_work	= BaseSingleton<GameWork>.Instance;
		BattlePartyData[]	bpd_ary		= game_work.quest_battle_work.battle_party_data;

		foreach( BattlePartyData bpd in bpd_ary ){
			if( bpd == null ){
				continue;
			}

			dmg += CalcCharaDamage( tmc, link_num, esi.element, bpd, atk_ratio );
		}

		dmg					+= CalcLowestDamage( );

		// 計算終了のタイミングですべてのLinkNum補正を加算する
		dmg					= CalcFinalDamage( dmg, link_num );
		
		// Normal attacks use the NORMAL defence type, and fever attacks use RUSH.
		dmg					= CalcReducedDamage( esi, EnemyShipInfo.DEFENSE_TYPE.NORMAL, dmg );
		return (long)dmg;
	}

	//--------------------------------------------------------------------------------
	//  フィーバー攻撃専用の計算処理
	//--------------------------------------------------------------------------------
	private static long CalcFeverDamage( int link_num, EnemyShipInfo esi, float atk_ratio ){
		float dmg = 0.0f;
		GameWork			game_work	= BaseSingleton<GameWork>.Instance;
		BattlePartyData[]	bpd_ary		= game_work.quest_battle_work.battle_party_data;
		
		foreach( BattlePartyData bpd in bpd_ary ){
			if( bpd == null ){
				continue;
			}
			
			dmg += CalcCharaDamage( TargetMark.COLOR.MAX, link_num, esi.element, bpd, atk_ratio );
		}
		
		dmg					+= CalcLowestDamage( );
		
		// 計算終了のタイミングですべてのLinkNum補正を加算する
		dmg					= CalcFinalDamage( dmg, link_num );
		
		dmg					= CalcReducedDamage( esi, EnemyShipInfo.DEFENSE_TYPE.RUSH, dmg );
		return (long)dmg;
	}


	private static float CalcLowestDamage( )
	{
		GameWork			game_work	= BaseSingleton<GameWork>.Instance;
		BattlePartyData[]	bpd_ary		= game_work.quest_battle_work.battle_party_data;
		
		//--------------------------------------------------------------------------------
		//  コンボ時の最低保証ダメージ判定
		//--------------------------------------------------------------------------------
		int		bpd_ary_size		= bpd_ary.Length;
		float	combo_lowest_damage	= 0.0f;
		for( int i = 0 ; i < bpd_ary_size ; ++i ){
			if( bpd_ary[i] != null ){
				// For example, members with attack 1000 and 500 guarantee 40 + 20 = 60 before the
				// link scaling.
				combo_lowest_damage	+= bpd_ary[i].TotalAttack * 0.04f;
			}
		}
		
		return combo_lowest_damage;
	}


	// 最終的なダメージの計算
	public static float CalcReducedDamage( EnemyShipInfo esi, EnemyShipInfo.DEFENSE_TYPE attack, float damage ) { 
		int def	= 0;

		if( (int)esi.defense_type == 0 ){
			def	= esi.defense;
		} else {
			// For a non-zero defence type, defence counts only when the name of that type contains
			// the name of the attack's type.
			if( esi.defense_type.ToString().Contains( attack.ToString() ) ){
				def	= esi.defense;
			}
		}

		def	= Mathf.Max( def, 0 );

		// Negative defence is treated as 0, and at least 1 damage always remains; for example, 66
		// damage against defence 100 gives 1.
		return Mathf.Max( damage - def, 1 );
	}
	private static float CalcFinalDamage( float dmg, int link_num ) {
		// For example, dmg 100 with link_num 5 gives 500 + 4^1.5 (8) × 100 × 0.2 = 660, which is
		// then scaled to 66; a single link gives 10.
		float temp	= dmg * link_num + Mathf.Pow( link_num - 1, 1.5f ) * dmg * 0.2f;
		float damge	= temp * 0.1f;
		return damge;
	}
	
	# region 有利不利
	public static float GetElementCoef( Element.ELEMENT self_elem, Element.ELEMENT enemy_elem )
	{
		float coef = 1.0f;
		// The same element, ALL or MAX on the attacking side always gives a neutral 1.
		if( self_elem == enemy_elem || self_elem == Element.ELEMENT.ALL || self_elem == Element.ELEMENT.MAX){
			return coef;
		}

		switch( self_elem ){
		// The three elements form a cycle in which red beats green, green beats blue and blue
		// beats red for double damage; any other pairing halves the damage.
		case Element.ELEMENT.RED:	coef	= (enemy_elem == Element.ELEMENT.GREEN ? 2.0f : 0.5f);	break;
		case Element.ELEMENT.GREEN:	coef	= (enemy_elem == Element.ELEMENT.BLUE  ? 2.0f : 0.5f);	break;
		case Element.ELEMENT.BLUE:	coef	= (enemy_elem == Element.ELEMENT.RED   ? 2.0f : 0.5f);	break;
		default: DebugUtils.Assert( false ); break;
		}
		
		return coef;
	}

	#endregion

	// 攻撃スキル判定
	public static float GetSkillCoef( BattlePartyData battle_party_data ) {
		float			coef	= 1.0f;
		QuestSkillManager mgr	=  QuestSkillManager.Instance;

		// A matching attack-up buff replaces the coefficient with its rate rather than adding to
		// it, and it applies only while turns remain.
		if( 0 < mgr.attack_up.turn ){
			if( mgr.attack_up.element == Element.GetElement( battle_party_data.Element ) || mgr.attack_up.element == Element.ELEMENT.ALL ){
				coef = mgr.attack_up.rate;
			}
		}

		return coef;
	}
}
