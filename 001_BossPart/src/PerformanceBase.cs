using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Base for battle-scene performances: camera placement, cut-ins, chant effects and ship or
/// flagship reloads; subclasses drive the STEP flow and set is_finish.
/// </summary>
public class PerformanceBase : MonoBehaviour
{
	public enum PerformanceType
	{
		Attack,
		AttackWhole,
		Healing,
		HealingWhole,
		AbilityUpDown,
		AbilityUpDownWhole,
		UseItem,
		NONE
	}

	protected enum STEP
	{
		INIT,
		CUT_IN,
		SEQUENCE1,
		SEQUENCE2,
		SEQUENCE3,
		END
	}

	public delegate void CallbackDispNumber( PerformanceBase.PerformanceType type, int index, GameObject game_object, int disp_number );

	public delegate void CallbackDispNumberArray( PerformanceBase.PerformanceType type, int inde, GameObject[] game_object, int[] disp_number );

	public delegate void CallbackAttackDispNumber( PerformanceBase.PerformanceType type, int index, GameObject game_object, int disp_number, bool isMyUserAction, List<bool> list );

	public delegate void CallbackAttackDispNumberArray( PerformanceBase.PerformanceType type, int inde, GameObject[] game_object, int[] disp_number, bool isMyUserAction, List<bool> list );

	protected PerformanceBase.STEP step;

	protected bool is_finish;

	protected GameObject main_camera;

	private bool is_called_callback;

	private PerformanceBase.CallbackDispNumber callback_disp_number_func;

	private PerformanceBase.CallbackAttackDispNumber callback_attack_disp_number_func;

	private PerformanceBase.CallbackDispNumberArray callback_disp_number_array_func;

	private PerformanceBase.CallbackAttackDispNumberArray callback_attack_disp_number_array_func;

	private CutinAnim cutin_anim;

	private int chara_id;

	private string speech;

	private string player_name;

	private float mDelta;

	protected bool isShortCut;

	protected bool isShortCutWait;

	protected ShotPerformance shot_performance;

	protected DamagePerformance damage_performance;

	protected float timer;

	protected int index;

	protected string effect_id;

	protected GameObject effect_obj;

	protected Element.ELEMENT elem;

	private List<GameObject> skill_effect_object_list = new List<GameObject>();

	public void SetCallbackDispNumber( PerformanceBase.CallbackDispNumber func )
	{
		this.callback_disp_number_func = func;
	}

	public void SetAttackCallbackDispNumber( PerformanceBase.CallbackAttackDispNumber func )
	{
		this.callback_attack_disp_number_func = func;
	}

	/// <summary>
	/// Only one display callback fires per performance: is_called_callback is shared by all four
	/// forms, so after any one fires, the rest are ignored until a new instance starts.
	/// </summary>
	protected void CallbackDispNumberFunc( PerformanceBase.PerformanceType type, int index, GameObject game_object, int disp_number )
	{
		if ( this.callback_disp_number_func != null && !this.is_called_callback ) {
			this.callback_disp_number_func( type, index, game_object, disp_number );
			this.is_called_callback = true;
		}
	}

	protected void CallbackAttackDispNumberFunc( PerformanceBase.PerformanceType type, int index, GameObject game_object, int disp_number, bool isMyUserAction, List<bool> list = null )
	{
		if ( this.callback_attack_disp_number_func != null && !this.is_called_callback ) {
			this.callback_attack_disp_number_func( type, index, game_object, disp_number, isMyUserAction, list );
			this.is_called_callback = true;
		}
	}

	public void SetCallbackDispNumberArray( PerformanceBase.CallbackDispNumberArray func )
	{
		this.callback_disp_number_array_func = func;
	}

	public void SetAttackCallbackDispNumberArray( PerformanceBase.CallbackAttackDispNumberArray func )
	{
		this.callback_attack_disp_number_array_func = func;
	}

	protected void CallbackDispNumberArrayFunc( PerformanceBase.PerformanceType type, int index, GameObject[] game_object, int[] disp_number )
	{
		if ( this.callback_disp_number_array_func != null && !this.is_called_callback ) {
			this.callback_disp_number_array_func( type, index, game_object, disp_number );
			this.is_called_callback = true;
		}
	}

	protected void CallbackAttackDispNumberArrayFunc( PerformanceBase.PerformanceType type, int index, GameObject[] game_object, int[] disp_number, bool isMyUserAction, List<bool> list = null )
	{
		if ( this.callback_attack_disp_number_array_func != null && !this.is_called_callback ) {
			this.callback_attack_disp_number_array_func( type, index, game_object, disp_number, isMyUserAction, list );
			this.is_called_callback = true;
		}
	}

	/// <summary>
	/// ForceFinish runs before the fields are reset, so any shot, damage, cut-in or skill effects
	/// left on this object are destroyed first.
	/// </summary>
	public virtual void Awake()
	{
		if ( this.main_camera == null ) {
			this.main_camera = GuildCameraManager.Instance.main_camera;
		}
		this.ForceFinish();
		Resources.UnloadUnusedAssets();
		this.index = 0;
		this.timer = 0f;
		this.effect_id = string.Empty;
		this.effect_obj = null;
		this.elem = Element.ELEMENT.NOTHING;
		this.is_finish = false;
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public bool IsFinish()
	{
		return this.is_finish;
	}

	protected void SetTgtCamera( GameObject tgt )
	{
		Vector3 vector;
		Vector3 v;
		this.GetCameraCandidateSettingOpt( tgt, out vector, out v );
		this.main_camera.transform.position = vector;
		this.main_camera.transform.LookAt( v );
		SkyManager.Instance.SetSkyPosition( vector );
	}

	/// <summary>
	/// Moves cam_pos d units forward, then d units up or down and d units left or right at random;
	/// d is 25, or 40 for a flagship.
	/// </summary>
	protected void SetFocusCamera( GameObject tgt, bool is_capital, ref Vector3 cam_pos )
	{
		float d = 25f;
		if ( is_capital ) {
			d = 40f;
		}
		cam_pos += tgt.transform.forward * d;
		if ( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
			cam_pos += tgt.transform.up * d;
		}
		else {
			cam_pos -= tgt.transform.up * d;
		}
		if ( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
			cam_pos += tgt.transform.right * d;
		}
		else {
			cam_pos -= tgt.transform.right * d;
		}
	}

	/// <summary>
	/// True if pos lies inside the bounds of any ship on either side.
	/// </summary>
	protected bool IncludeShips( Vector3 pos )
	{
		List<GameObject> list = new List<GameObject>();
		list.AddRange( GuildShipManager.instance.my_guild_ship );
		list.AddRange( GuildShipManager.instance.rival_guild_ship );
		bool result = false;
		foreach ( GameObject current in list ) {
			GuildShipControl component = current.GetComponent<GuildShipControl>();
			if ( component.battle_ship_info.bounds.Contains( pos ) ) {
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Picks a camera spot looking at the ship's collision centre from a distance of 0.9 times its
	/// largest bounds axis, at least 8. A ship 20 long gives 18; one 5 long gives 8.
	/// </summary>
	private void GetCameraCandidateSetting( GameObject ship_obj, out Vector3 cam_pos, out Vector3 look_at )
	{
		GuildShipControl component = ship_obj.GetComponent<GuildShipControl>();
		float[] array = new float[3];
		array[0] = component.battle_ship_info.bounds.size.x;
		array[1] = component.battle_ship_info.bounds.size.y;
		array[2] = component.battle_ship_info.bounds.size.z;
		float num = Mathf.Max( array ) * 0.9f;
		if ( num < 8f ) {
			num = 8f;
		}
		cam_pos = component.GetCollisionCenter();
		Vector3 vector = ship_obj.transform.forward;
		float angle = 45f;
		// This axis is the forward vector with x and z swapped and y dropped, so the first turn
		// pitches the view by 30 to 50 degrees either way; the second turns it 30 to 60 degrees
		// around world up.
		Vector3 axis = new Vector3( vector.z, 0f, vector.x );
		if ( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
			angle = UnityEngine.Random.Range( 30f, 50f );
		}
		else {
			angle = UnityEngine.Random.Range( -50f, -30f );
		}
		Quaternion rotation = Quaternion.AngleAxis( angle, axis );
		vector = rotation * vector;
		if ( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
			angle = UnityEngine.Random.Range( 30f, 60f );
		}
		else {
			angle = UnityEngine.Random.Range( -60f, -30f );
		}
		Quaternion rotation2 = Quaternion.AngleAxis( angle, Vector3.up );
		vector = rotation2 * vector;
		cam_pos += vector * num;
		look_at = component.GetCollisionCenter();
	}

	/// <summary>
	/// Moves the real camera to the candidate pose to test it, then puts the old position and
	/// rotation back before returning, so the caller sees no change.
	/// </summary>
	private bool EraceObstacleShip( GameObject target, Vector3 cam_pos, Vector3 look_at )
	{
		bool result = false;
		Vector3 position = this.main_camera.transform.position;
		Quaternion rotation = this.main_camera.transform.rotation;
		this.main_camera.transform.position = cam_pos;
		this.main_camera.transform.LookAt( look_at );
		Camera component = this.main_camera.GetComponent<Camera>();
		Vector3 vector = GuildCameraManager.Instance.WorldToViewPoint( target.transform.position );
		List<GameObject> list = new List<GameObject>();
		list.AddRange( GuildShipManager.instance.my_guild_ship );
		list.AddRange( GuildShipManager.instance.rival_guild_ship );
		foreach ( GameObject current in list ) {
			Vector3 vector2 = GuildCameraManager.Instance.WorldToViewPoint( current.transform.position );
			// Ships at or behind the target's depth cannot block the view and are skipped.
			if ( vector2.z >= vector.z ) {
				continue;
			}
			GuildShipControl component2 = current.GetComponent<GuildShipControl>();
			// Half the bounds diagonal serves as the ship's radius when testing against the near
			// plane and when widening the screen test.
			float num = component2.battle_ship_info.bounds.size.magnitude * 0.5f;
			Vector3 vector3 = GuildCameraManager.Instance.WorldToViewPoint( current.transform.position + this.main_camera.transform.forward * num );
			if ( vector3.z < component.nearClipPlane ) {
				continue;
			}
			vector3 = GuildCameraManager.Instance.WorldToViewPoint( current.transform.position + this.main_camera.transform.right * num );
			Vector3 vector4 = vector3 - vector2;
			vector4.z = 0f;
			float num2 = vector4.magnitude;
			float num3 = 0.1f;
			// A ship blocks the view when its centre lies inside the viewport grown by its
			// on-screen radius, less a 0.1 margin per edge. With radius 0.2, x from -0.1 to 1.1
			// counts.
			if ( -num2 + num3 <= vector2.x && vector2.x <= 1f - num3 + num2 && -num2 + num3 <= vector2.y && vector2.y <= 1f - num3 + num2 ) {
				result = true;
				break;
			}
		}
		this.main_camera.transform.position = position;
		this.main_camera.transform.rotation = rotation;
		return result;
	}

	/// <summary>
	/// Tries up to five random poses; if every one is blocked, the last pose is used anyway.
	/// </summary>
	private void GetCameraCandidateSettingOpt( GameObject ship_obj, out Vector3 cam_pos, out Vector3 look_at )
	{
		int num = 0;
		bool flag = false;
		do {
			this.GetCameraCandidateSetting( ship_obj, out cam_pos, out look_at );
			flag = this.EraceObstacleShip( ship_obj, cam_pos, look_at );
			num++;
		}
		while ( flag && num <= 4 );
	}

	protected bool IsCapital( GameObject target )
	{
		GuildShipControl component = target.GetComponent<GuildShipControl>();
		// Exact type test: a subclass of CapitalInfo does not count as a flagship here.
		return component.battle_ship_info.GetType() == typeof( CapitalInfo );
	}

	protected void VanishCapitalParts( GameObject target )
	{
		GuildShipControl component = target.GetComponent<GuildShipControl>();
		if ( component.battle_ship_info.GetType() != typeof( CapitalInfo ) ) {
			return;
		}
		foreach ( GameObject current in component.break_parts_list ) {
			if ( current != null ) {
				UnityEngine.Object.Destroy( current );
			}
		}
	}

	protected void SetCutinInfo( int chara_id, string speech, string player_name )
	{
		this.chara_id = chara_id;
		this.speech = speech;
		this.player_name = player_name;
	}

	/// <summary>
	/// When shortcut is on, no cut-in is made; CutinAnimIsPlaying then waits a fixed 0.5 s if
	/// shortcut wait is also on, and otherwise reports at once that nothing is playing.
	/// </summary>
	protected void CutinAnimStart( int index, bool isShortCut, bool isShrtCutWait )
	{
		this.isShortCut = isShortCut;
		this.isShortCutWait = isShrtCutWait;
		if ( !this.isShortCut && this.cutin_anim == null ) {
			this.cutin_anim = base.gameObject.AddComponent<CutinAnim>();
			this.cutin_anim.Init( index, this.chara_id, this.speech, this.player_name );
		}
	}

	protected bool CutinAnimIsPlaying()
	{
		if ( this.isShortCutWait && this.isShortCut ) {
			this.mDelta += Time.deltaTime;
			if ( 0.5f <= this.mDelta ) {
				this.mDelta = 0f;
				return false;
			}
			return true;
		}
		return !(this.cutin_anim == null) && this.cutin_anim.IsPlaying();
	}

	protected void CutinAnimFinish()
	{
		if ( this.cutin_anim == null ) {
			return;
		}
		this.cutin_anim.Finish();
		UnityEngine.Object.Destroy( this.cutin_anim );
		this.cutin_anim = null;
	}

	/// <summary>
	/// Scales the effect by the ship's larger flat bounds axis over base_size; a ship 30 wide with
	/// base 15 gives scale 2. Bounds are recalculated first, so they are current.
	/// </summary>
	protected void ScalingEffect( GameObject inv_ship, GameObject effect_obj, float base_size = 15f )
	{
		ShipControlBase component = inv_ship.GetComponent<ShipControlBase>();
		component.battle_ship_info.CalcBounds();
		float num = Mathf.Max( component.battle_ship_info.bounds.size.x, component.battle_ship_info.bounds.size.z );
		ParticleScaling particleScaling = effect_obj.AddComponent<ParticleScaling>();
		particleScaling.scale = num / base_size;
	}

	/// <summary>
	/// Also called from Awake, so it must cope with fields that have not been set yet.
	/// </summary>
	public virtual void ForceFinish()
	{
		if ( this.shot_performance ) {
			UnityEngine.Object.Destroy( this.shot_performance );
		}
		if ( this.damage_performance ) {
			UnityEngine.Object.Destroy( this.damage_performance );
		}
		this.CutinAnimFinish();
		SkyManager.Instance.SetSkyPosition( Vector3.zero );
		for ( int i = 0; i < this.skill_effect_object_list.Count; i++ ) {
			GameObject gameObject = this.skill_effect_object_list[i];
			if ( gameObject ) {
				UnityEngine.Object.Destroy( gameObject );
			}
		}
		this.skill_effect_object_list.Clear();
	}

	protected string GetChantEffectName()
	{
		return "skill_c_startup_c01";
	}

	/// <summary>
	/// Needs an id of exactly five characters; the first letter selects the colour. Null, another
	/// length or another letter returns an empty name.
	/// </summary>
	protected string GetChantEffectName( string effId )
	{
		string result = string.Empty;
		if ( effId == null || effId.Length != 5 ) {
			return result;
		}
		string text = effId.Substring( 0, 1 );
		string text2 = text;
		switch ( text2 ) {
		case "r":
			result = "skill_c_startup_r01";
			break;
		case "g":
			result = "skill_c_startup_g01";
			break;
		case "b":
			result = "skill_c_startup_b01";
			break;
		}
		return result;
	}

	protected string GetChantEffectName( Element.ELEMENT elem )
	{
		string result = string.Empty;
		switch ( elem ) {
		case Element.ELEMENT.RED:
			result = "skill_c_startup_r01";
			break;
		case Element.ELEMENT.GREEN:
			result = "skill_c_startup_g01";
			break;
		case Element.ELEMENT.BLUE:
			result = "skill_c_startup_b01";
			break;
		default:
			result = this.GetChantEffectName();
			break;
		}
		return result;
	}

	/// <summary>
	/// The effect destroys itself once its particle lifetime has passed; the caller gets it back
	/// but does not need to clean it up.
	/// </summary>
	public virtual GameObject CreateChantEffect( GameObject ship, string prf_name )
	{
		GameObject prefab = EffectManager.Instance.LoadEffectPrefab( prf_name );
		GameObject gameObject = UnityEngine.Object.Instantiate( prefab );
		ShipControlBase component = ship.GetComponent<ShipControlBase>();
		gameObject.transform.position = component.GetCollisionCenter();
		float particleLifeTime = EffectManager.Instance.GetParticleLifeTime( gameObject );
		UnityEngine.Object.Destroy( gameObject, particleLifeTime );
		this.ScalingEffect( ship, gameObject, 15f );
		SoundManager.PlaySound( "se_1013", true );
		return gameObject;
	}

	/// <summary>
	/// Returns the ship to its stored rotation, and to its stored position only when initPos is
	/// set. Physics is turned off, and bounds are recalculated to match the new pose.
	/// </summary>
	public static void RelocationShip( GameObject ship, bool initPos = true )
	{
		GuildShipControl component = ship.GetComponent<GuildShipControl>();
		if ( initPos ) {
			ship.transform.position = component.initial_position;
		}
		ship.transform.rotation = component.initial_rotation;
		Rigidbody component2 = ship.GetComponent<Rigidbody>();
		component2.useGravity = false;
		component2.isKinematic = true;
		component.battle_ship_info.CalcBounds();
	}

	/// <summary>
	/// index 0 means the own side and any other value the rival side. If the ship is not in that
	/// side's list, nothing is reloaded and null is returned.
	/// </summary>
	public static GameObject ReloadShip( int index, GameObject ship, bool isInitPos = true )
	{
		int idx = -1;
		int count;
		if ( index == 0 ) {
			count = GuildShipManager.instance.my_guild_ship.Count;
			for ( int i = 0; i < count; i++ ) {
				if ( GuildShipManager.instance.my_guild_ship[i] == ship ) {
					idx = i;
					break;
				}
			}
		}
		else {
			count = GuildShipManager.instance.rival_guild_ship.Count;
			for ( int j = 0; j < count; j++ ) {
				if ( GuildShipManager.instance.rival_guild_ship[j] == ship ) {
					idx = j;
					break;
				}
			}
		}
		if ( idx == -1 ) {
			DebugUtils.Log( "error:ReloadShip" );
			return null;
		}
		return PerformanceBase.ReloadShipObject( index, idx, ship, isInitPos );
	}

	/// <summary>
	/// All state is read from the old control before ReloadPrefab, since ship is then replaced by
	/// the new obj_ship. The returned object replaces the old one in the manager's list.
	/// </summary>
	public static GameObject ReloadShipObject( int index, int idx, GameObject ship, bool isInitPos = true )
	{
		GuildShipControl component = ship.GetComponent<GuildShipControl>();
		BattleShipInfo battle_ship_info = component.battle_ship_info;
		Vector3 position = component.transform.position;
		Vector3 initial_position = component.initial_position;
		Quaternion initial_rotation = component.initial_rotation;
		Transform parent = component.transform.parent;
		// The old position is copied across first and overwritten by RelocationShip when isInitPos
		// is set. The side's facing, -90 or 90 degrees around up, is then applied last.
		component.battle_ship_info.ReloadPrefab( ship.layer, false );
		ship = battle_ship_info.obj_ship;
		GuildShipControl guildShipControl = ship.AddComponent<GuildShipControl>();
		guildShipControl.Init( index, battle_ship_info, 0f );
		guildShipControl.NowHP = component.NowHP;
		guildShipControl.MaxHP = component.MaxHP;
		guildShipControl.initial_position = initial_position;
		guildShipControl.initial_rotation = initial_rotation;
		guildShipControl.transform.parent = parent;
		ship.transform.position = position;
		PerformanceBase.RelocationShip( ship, isInitPos );
		Vector3 axis = Vector3.up;
		if ( index == 0 ) {
			Quaternion rotation = Quaternion.AngleAxis( -90f, axis );
			guildShipControl.battle_ship_info.obj_ship.transform.rotation = rotation;
			GuildShipManager.instance.my_guild_ship[idx] = guildShipControl.battle_ship_info.obj_ship;
		}
		else {
			Quaternion rotation2 = Quaternion.AngleAxis( 90f, axis );
			guildShipControl.battle_ship_info.obj_ship.transform.rotation = rotation2;
			GuildShipManager.instance.rival_guild_ship[idx] = guildShipControl.battle_ship_info.obj_ship;
		}
		return ship;
	}

	/// <summary>
	/// Waits for the ship manager to finish and for the flagship to exist, then swaps in a freshly
	/// loaded flagship that starts hidden. The rival side is also turned by -90 degrees here.
	/// </summary>
	private static IEnumerator ReloadCapitalCor( int index )
	{
		while ( !GuildShipManager.instance.IsFinish() ) {
			yield return null;
		}
		Vector3 axis = Vector3.up;
		Quaternion quat;
		CapitalInfo ci;
		Vector3 center;
		if ( index == 0 ) {
			quat = Quaternion.AngleAxis( -90f, axis );
			while ( GuildShipManager.instance.my_capital == null || GuildShipManager.instance.my_capital.gameObject == null ) {
				yield return null;
			}
			ci = GuildShipManager.instance.my_capital_info;
			center = GuildShipManager.instance.my_capital_center;
			UnityEngine.Object.Destroy( GuildShipManager.instance.my_capital.gameObject );
		}
		else {
			quat = Quaternion.AngleAxis( -90f, axis );
			while ( GuildShipManager.instance.rival_capital == null || GuildShipManager.instance.rival_capital.gameObject == null ) {
				yield return null;
			}
			ci = GuildShipManager.instance.rival_capital_info;
			center = GuildShipManager.instance.rival_capital_center;
			UnityEngine.Object.Destroy( GuildShipManager.instance.rival_capital.gameObject );
		}
		ci.LoadPrefab( 27 );
		GameObject go = ci.obj_ship;
		GuildShipControl gsc = go.AddComponent<GuildShipControl>();
		gsc.Init( 0, ci, 0, 0f );
		Rigidbody rb = ci.obj_ship.GetComponent<Rigidbody>();
		rb.isKinematic = true;
		go.transform.position = center;
		go.transform.rotation = quat;
		gsc.initial_position = go.transform.position;
		gsc.initial_rotation = go.transform.rotation;
		ci.CalcBounds();
		go.SetActive( false );
		if ( index == 0 ) {
			GuildShipManager.instance.my_capital = ci.obj_ship;
		}
		else {
			GuildShipManager.instance.rival_capital = ci.obj_ship;
		}
		// Resets every ship under the manager's parent to full opacity once the swap is done.
		ShipBaseScript[] ships = GuildShipManager.instance.parent.transform.GetComponentsInChildren<ShipBaseScript>();
		for ( int i = 0; i < ships.Length; i++ ) {
			ships[i].SetAlpha( 1f );
		}
		yield break;
	}

	/// <summary>
	/// Runs on the manager, so it keeps going even if this performance is destroyed.
	/// </summary>
	public static void ReloadCapital( int index )
	{
		GuildShipManager.instance.StartCoroutine( PerformanceBase.ReloadCapitalCor( index ) );
	}
}
