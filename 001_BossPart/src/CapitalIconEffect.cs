/*
 * Plays damage and danger animations on two capital icons in the top UI, where slot 0 is the own
 * guild and slot 1 is the rival. Awake finds both icons' Animation components and sets the static
 * instance. Other code calls SetDanger to set a slot's flag and PlayDamage to start a damage clip.
 * Each frame, Update matches the danger clip to the flag, but only while that slot's damage clip
 * is not playing.
 */
using UnityEngine;

public class CapitalIconEffect : MonoBehaviour
{
	public enum TYPE : int
	{
		DANGER = 0,
		DAMAGE,
	}

	class CapitalInfo
	{
		public Animation capital_anim = null;
		public bool is_danger = false;
	}
	/// <summary>
	/// Two entries indexed like the index arguments: 0 is own and 1 is rival.
	/// </summary>
	CapitalInfo[] capital_info = null;


	public static CapitalIconEffect instance { get; private set; }

	void Awake()
	{
		instance = this;

		capital_info = new CapitalInfo[2];
		capital_info[0] = new CapitalInfo();
		capital_info[1] = new CapitalInfo();

		GameObject capitalObj = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top/OwnGuildStatus/Capital Own");
		capital_info[0].capital_anim = capitalObj.GetComponent<Animation>();

		capitalObj = GameObject.Find(UIManager.UIFRAME_PATH + "MainPanel/Anchor Top/RivalGuildStatus/Capital Rival");
		capital_info[1].capital_anim = capitalObj.GetComponent<Animation>();
	}

	/// <summary>
	/// Any index other than 0 gives the rival suffix, so (1, DAMAGE) yields "capital_damage_rival".
	/// </summary>
	private string GetClipName( int index, TYPE type )
	{
		string index_string = string.Empty;
		if( index == 0 )
		{
			index_string = "own";
		}
		else
		{
			index_string = "rival";
		}

		string clip_name = string.Empty;
		switch( type )
		{
		case TYPE.DAMAGE:
			clip_name = "capital_damage_" + index_string;
			break;
		case TYPE.DANGER:
			clip_name = "capital_danger_" + index_string;
			break;
		}
		return clip_name;
	}

	public void SetDanger( int index, bool flag )
	{
		CapitalInfo info = capital_info[index];
		info.is_danger = flag;
	}

	public void PlayDamage( int index )
	{
		CapitalInfo info = capital_info[index];
		Animation anim = info.capital_anim;
		anim.Play( GetClipName(index,TYPE.DAMAGE) );
	}

	/// <summary>
	/// Stopping alone would leave the icon frozen mid-clip, so the state is enabled at time 0 and
	/// sampled to snap the icon to the first frame, then disabled again.
	/// </summary>
	private void Stop( int index, TYPE type )
	{
		CapitalInfo info = capital_info[index];
		Animation anim = info.capital_anim;
		string clip_name = GetClipName(index,type);
		anim.Stop(clip_name);
		AnimationState state = anim [clip_name];
		state.enabled = true;
		state.time = 0.0f;
		anim.Sample();
		state.enabled = false;
	}

	void Start()
	{
	}

	void Update()
	{
		for( int i = 0; i < 2; i++ )
		{
			CapitalInfo info = capital_info[i];

			string clip_damage_name = GetClipName(i,TYPE.DAMAGE);
			if( !info.capital_anim.IsPlaying(clip_damage_name) )
			{
				string clip_danger_name = GetClipName(i,TYPE.DANGER);
				if( info.is_danger )
				{
					// Restarts the danger clip whenever it has ended or was cut off by a damage
					// clip, for as long as the flag stays set.
					if( !info.capital_anim.IsPlaying(clip_danger_name) )
					{
						info.capital_anim.Play ( clip_danger_name );
					}
				}
				else
				{
					if( info.capital_anim.IsPlaying(clip_danger_name) )
					{
						Stop( i, TYPE.DANGER );
					}
				}
			}
		}
	}
}
