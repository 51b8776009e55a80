/*
 * Keeps a growing pool of SkillWindowUI children and fills it with the passive skills of either a
 * ship or a guild battle party. Each SetParam walks up to the larger of the skill count and the
 * pool size, reusing or creating windows in index order. It shows one window per skill, hides the
 * rest, and shows m_winNoSkill only when the list is empty. LoadPrefab must have run before any
 * window has to be created.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillWindowBaseUI : MonoBehaviour
{
	public GameObject	m_winNoSkill = null;

	private GameObject				prefab;
	private UIGrid					grid;
	private UIScrollView			scroll;
	private List< SkillWindowUI >	skillWindowList = new List< SkillWindowUI >();

	void OnEnable()
	{
		// The components are looked up once, on the first enable; every enable then re-lays the
		// grid and resets the scroll.
		if( grid == null || scroll == null )
		{
			grid		= this.GetComponent< UIGrid >();
			scroll		= this.GetComponent< UIScrollView >();
		}

		grid.Reposition();
		scroll.ResetPosition();
	}

	public void LoadPrefab()
	{
		if( prefab == null )
		{
			prefab = ResourceLoader.Load< GameObject >( "Prefabs/Crew/Prepare/SkillWindow00" );
		}
	}

	public void SetParam( TUserShip ship )
	{
		// 表示するパッシブスキルのリストを取得
		List< TUserShip.PassiveSkill > skillList = ship.PassiveSkillList;
		// Example: 3 skills and 5 pooled windows give count 5, so windows 0 to 2 are filled and
		// shown and windows 3 and 4 are hidden. With 6 skills, window 5 is created.
		int count = Mathf.Max( skillList.Count, skillWindowList.Count );

		for( int i = 0 ; i < count ; i++ )
		{
			// ウィンドウを取得
			SkillWindowUI win = GetSkillWindow( i );

			if( i < skillList.Count )
			{
				// 表示するスキルの情報をウィンドウにセットする
				win.SetParam( skillList[ i ] );
				win.gameObject.SetActive( true );
			}
			else
			{
				// 残りのウィンドウは非表示
				win.gameObject.SetActive( false );
			}
		}

		m_winNoSkill.SetActive( skillList.Count == 0 );
	}

	public void SetParam( GuildBattlePartyPartyInfo party )
	{
		// 表示するパッシブスキルのリストを取得
		List< GuildBattlePartyPassiveSkillInfo > skillList = party.PassiveSkillList;
		int count = Mathf.Max( skillList.Count, skillWindowList.Count );
		for( int i = 0 ; i < count ; i++ )
		{
			// ウィンドウを取得
			SkillWindowUI win = GetSkillWindow( i );
			if( i < skillList.Count )
			{
				// 表示するスキルの情報をウィンドウにセットする
				win.SetParam( skillList[ i ] );
				win.gameObject.SetActive( true );
			}
			else
			{
				// 残りのウィンドウは非表示
				win.gameObject.SetActive( false );
			}
		}

		m_winNoSkill.SetActive( skillList.Count == 0 );
	}

	// 指定される index のウインドウを返す
	private SkillWindowUI GetSkillWindow( int index )
	{
		// A window is created only when index reaches the pool size, which relies on callers
		// asking in ascending order from 0; the new window becomes a child of this object.
		if ( skillWindowList.Count <= index )
		{
			GameObject skillObject = NGUITools.AddChild( gameObject, prefab );
			SkillWindowUI skillWindow = skillObject.GetComponent< SkillWindowUI >();
			skillWindowList.Add( skillWindow );
			return skillWindow;
		}

		return skillWindowList[ index ];
	}
}
