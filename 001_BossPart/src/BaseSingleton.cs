/*
 * Generic singleton base: Instance finds the first scene object of type T and caches it, and Awake
 * removes any duplicate. IsTutorial caches GameWork's quest battle work on first use.
 */
using UnityEngine;

/// <summary>
/// シングルトンクラス.
/// </summary>
public class BaseSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	/// <summary>
	/// 唯一のインスタンス.
	/// </summary>
	protected static T instance = null;
	
	/// <summary>
	/// 唯一のインスタンスを取得.
	/// </summary>
	public static T Instance
	{
		get
		{
			if( instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
			}
			
			if(instance == null)
			{
				DebugUtils.LogWarning("Can not find " + typeof(T).Name +" in game objects!!");
			}
			return instance;
		}
	}
	
	/// <summary>
	/// 唯一のインスタンスを取得(Instanceと同じ).
	/// </summary>
	public static T Get()
	{
		return Instance;
	}
	
	/// <summary>
	/// 生存開始時.
	/// </summary>
	protected virtual void Awake ()
	{
		if (BaseSingleton<T>.Instance != this)
		{
			// Destroy(this) removes only this component, leaving its GameObject alive.
			Destroy(this);
		}
	}

	private QuestBattleWork m_pBattleWork;

	protected bool IsTutorial
	{
		get
		{
			if( null == m_pBattleWork ) m_pBattleWork = GameWork.Instance.quest_battle_work;
			return m_pBattleWork.tutorial_type != QuestBattleWork.TUTORIAL_TYPE.NORMAL;
		}
	}

}
