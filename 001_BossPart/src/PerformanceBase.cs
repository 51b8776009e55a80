/*
 * Base component for battle performances, giving derived classes shared services and protected
 * state (step, timer, index, effect data). It passes display numbers to a registered callback at
 * most once per component. It places the main camera around a target ship, retrying when other
 * ships block the view, and it runs and tears down a cut-in animation. It also builds chant
 * effects scaled to the ship. Static helpers rebuild ship objects from their battle info and write
 * the new objects back into the ship manager's lists; ForceFinish, which Awake runs first,
 * destroys leftover shot, damage, cut-in and skill effect objects.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class PerformanceBase : MonoBehaviour
{
	/// <summary>
	/// Kind of performance, passed as the first argument to each display-number callback.
	/// </summary>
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

	/// <summary>
	/// Phases kept in the protected step field for derived classes; this class declares the field
	/// but never advances it.
	/// </summary>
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

	/// <summary>
	/// Shared by all four callback helpers: once any one of them fires, none of them fires again
	/// for the life of this component, because Awake and ForceFinish leave it unchanged.
	/// </summary>
	private bool is_called_callback;

	private PerformanceBase.CallbackDispNumber callback_disp_number_func;

	private PerformanceBase.CallbackAttackDispNumber callback_attack_disp_number_func;

	private PerformanceBase.CallbackDispNumberArray callback_disp_number_array_func;

	private PerformanceBase.CallbackAttackDispNumberArray callback_attack_disp_number_array_func;

	private CutinAnim cutin_anim;

	private int chara_id;

	private string speech;

	private string player_name;

	/// <summary>
	/// Frame time accumulated by CutinAnimIsPlaying during a shortcut wait; it goes back to zero
	/// each time it reaches 0.5 seconds.
	/// </summary>
	private float mDelta;

	/// <summary>
	/// Set by CutinAnimStart; while true, no CutinAnim component is created.
	/// </summary>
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
	/// Fires only if a function is registered and no callback has fired yet. With no function
	/// registered the call is dropped and the flag stays false, so a later call can still fire.
	/// </summary>
	protected void CallbackDispNumberFunc( PerformanceBase.PerformanceType type, int index, GameObject game_object, int disp_number )
	{
		if ( this.callback_disp_number_func != null && !this.is_called_callback ) {
			this.callback_disp_number_func( type, index, game_object, disp_number );
			this.is_called_callback = true;
		}
	}

	/// <summary>
	/// Same once-only rule as CallbackDispNumberFunc; list defaults to null and is passed through
	/// unchanged.
	/// </summary>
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
	/// The camera is taken from the guild camera manager only when it is not already set, and
	/// leftovers are cleared before the per-performance fields are reset.
	/// </summary>
	public virtual void Awake()
	{
		if ( this.main_camera == null ) {
			this.main_camera = GuildCameraManager.Instance.main_camera;
		}
		// Runs before the resets; besides destroying spawned objects, it ends any cut-in and moves
		// the sky back to the origin.
		this.ForceFinish();
		// Starts an asynchronous unload of assets that are no longer referenced.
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

	/// <summary>
	/// Places the main camera at a candidate point around tgt, aims it at tgt's collision center
	/// and moves the sky to the same camera position.
	/// </summary>
	protected void SetTgtCamera( GameObject tgt )
	{
		Vector3 cam_pos;
		Vector3 look_at;
		this.GetCameraCandidateSettingOpt( tgt, out cam_pos, out look_at );
		this.main_camera.transform.position = cam_pos;
		this.main_camera.transform.LookAt( look_at );
		SkyManager.Instance.SetSkyPosition( cam_pos );
	}

	/// <summary>
	/// Offsets cam_pos by d along tgt's forward axis, plus d along a randomly signed up axis and a
	/// randomly signed right axis. With is_capital false, d is 25, so the offset is forward*25 ±
	/// up*25 ± right*25, about 43 units for unit axes.
	/// </summary>
	protected void SetFocusCamera( GameObject tgt, bool is_capital, ref Vector3 cam_pos )
	{
		float d = 25f;
		if ( is_capital ) {
			d = 40f;
		}
		cam_pos += tgt.transform.forward * d;
		// Random.Range with int bounds excludes the maximum, so each sign is a 50/50 choice
		// between 0 and 1.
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
	/// Returns true when pos lies inside the bounds of any ship on either side, stopping at the
	/// first hit; empty lists give false.
	/// </summary>
	protected bool IncludeShips( Vector3 pos )
	{
		List<GameObject> ships = new List<GameObject>();
		ships.AddRange( GuildShipManager.instance.my_guild_ship );
		ships.AddRange( GuildShipManager.instance.rival_guild_ship );
		bool result = false;
		foreach ( GameObject ship in ships ) {
			GuildShipControl ship_control = ship.GetComponent<GuildShipControl>();
			if ( ship_control.battle_ship_info.bounds.Contains( pos ) ) {
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Builds one random camera placement: the distance is 0.9 times the largest bounds dimension,
	/// with a floor of 8. Bounds of 20×6×10 give 18; bounds of 4×2×5 give 4.5, which is raised to
	/// 8.
	/// </summary>
	private void GetCameraCandidateSetting( GameObject ship_obj, out Vector3 cam_pos, out Vector3 look_at )
	{
		GuildShipControl ship_control = ship_obj.GetComponent<GuildShipControl>();
		float[] bounds_size = new float[3];
		bounds_size[0] = ship_control.battle_ship_info.bounds.size.x;
		bounds_size[1] = ship_control.battle_ship_info.bounds.size.y;
		bounds_size[2] = ship_control.battle_ship_info.bounds.size.z;
		float distance = Mathf.Max( bounds_size ) * 0.9f;
		if ( distance < 8f ) {
			distance = 8f;
		}
		cam_pos = ship_control.GetCollisionCenter();
		Vector3 direction = ship_obj.transform.forward;
		float angle = 45f;
		// Tilt axis built from the forward direction's z and x with y set to zero; the first
		// rotation tips the direction by 30 to 50 degrees either way about it.
		Vector3 axis = new Vector3( direction.z, 0f, direction.x );
		if ( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
			angle = UnityEngine.Random.Range( 30f, 50f );
		}
		else {
			angle = UnityEngine.Random.Range( -50f, -30f );
		}
		direction = Quaternion.AngleAxis( angle, axis ) * direction;
		if ( UnityEngine.Random.Range( 0, 2 ) == 0 ) {
			angle = UnityEngine.Random.Range( 30f, 60f );
		}
		else {
			angle = UnityEngine.Random.Range( -60f, -30f );
		}
		// A second random turn of 30 to 60 degrees either way around world up, after which the
		// camera is pushed out from the collision center along the result.
		direction = Quaternion.AngleAxis( angle, Vector3.up ) * direction;
		cam_pos += direction * distance;
		look_at = ship_control.GetCollisionCenter();
	}

	/// <summary>
	/// Reports whether any ship nearer than the target would appear on screen from the candidate
	/// placement. The camera is moved there so the view conversions use the candidate, then its
	/// position and rotation are restored before returning.
	/// </summary>
	private bool EraceObstacleShip( GameObject target, Vector3 cam_pos, Vector3 look_at )
	{
		bool result = false;
		Vector3 position = this.main_camera.transform.position;
		Quaternion rotation = this.main_camera.transform.rotation;
		this.main_camera.transform.position = cam_pos;
		this.main_camera.transform.LookAt( look_at );
		Camera cam = this.main_camera.GetComponent<Camera>();
		Vector3 target_view_pos = GuildCameraManager.Instance.WorldToViewPoint( target.transform.position );
		List<GameObject> ships = new List<GameObject>();
		ships.AddRange( GuildShipManager.instance.my_guild_ship );
		ships.AddRange( GuildShipManager.instance.rival_guild_ship );
		foreach ( GameObject ship in ships ) {
			Vector3 ship_view_pos = GuildCameraManager.Instance.WorldToViewPoint( ship.transform.position );
			// Ships at the target's depth or farther are ignored, and that includes the target
			// itself when it is in the lists.
			if ( ship_view_pos.z >= target_view_pos.z ) {
				continue;
			}
			GuildShipControl ship_control = ship.GetComponent<GuildShipControl>();
			float radius = ship_control.battle_ship_info.bounds.size.magnitude * 0.5f;
			Vector3 offset_view_pos = GuildCameraManager.Instance.WorldToViewPoint( ship.transform.position + this.main_camera.transform.forward * radius );
			// Skips a ship when even the point one bounding radius beyond its center, along the
			// camera forward, has a depth below the near clip plane.
			if ( offset_view_pos.z < cam.nearClipPlane ) {
				continue;
			}
			// Projected radius: the on-screen distance between the ship center and a point one
			// radius to the camera's right, ignoring depth.
			offset_view_pos = GuildCameraManager.Instance.WorldToViewPoint( ship.transform.position + this.main_camera.transform.right * radius );
			Vector3 screen_offset = offset_view_pos - ship_view_pos;
			screen_offset.z = 0f;
			float screen_radius = screen_offset.magnitude;
			float margin = 0.1f;
			// Blocked when the ship center falls in the 0 to 1 range widened by the screen radius
			// and narrowed by the 0.1 margin. With screen_radius 0.2, both x and y must lie
			// between -0.1 and 1.1.
			if ( -screen_radius + margin <= ship_view_pos.x && ship_view_pos.x <= 1f - margin + screen_radius && -screen_radius + margin <= ship_view_pos.y && ship_view_pos.y <= 1f - margin + screen_radius ) {
				result = true;
				break;
			}
		}
		this.main_camera.transform.position = position;
		this.main_camera.transform.rotation = rotation;
		return result;
	}

	/// <summary>
	/// Retries random placements while the view is blocked, at most five attempts in total; if all
	/// five are blocked, the last candidate is kept.
	/// </summary>
	private void GetCameraCandidateSettingOpt( GameObject ship_obj, out Vector3 cam_pos, out Vector3 look_at )
	{
		int tries = 0;
		bool is_blocked = false;
		do {
			this.GetCameraCandidateSetting( ship_obj, out cam_pos, out look_at );
			is_blocked = this.EraceObstacleShip( ship_obj, cam_pos, look_at );
			tries++;
		}
		while ( is_blocked && tries <= 4 );
	}

	/// <summary>
	/// Uses an exact type comparison, so a subclass of CapitalInfo does not count as capital.
	/// </summary>
	protected bool IsCapital( GameObject target )
	{
		GuildShipControl ship_control = target.GetComponent<GuildShipControl>();
		return ship_control.battle_ship_info.GetType() == typeof( CapitalInfo );
	}

	/// <summary>
	/// Destroys each remaining break part, but only on a CapitalInfo ship. Entries already
	/// destroyed are skipped, and the list itself is not cleared.
	/// </summary>
	protected void VanishCapitalParts( GameObject target )
	{
		GuildShipControl ship_control = target.GetComponent<GuildShipControl>();
		if ( ship_control.battle_ship_info.GetType() != typeof( CapitalInfo ) ) {
			return;
		}
		foreach ( GameObject part in ship_control.break_parts_list ) {
			if ( part != null ) {
				UnityEngine.Object.Destroy( part );
			}
		}
	}

	/// <summary>
	/// Stores the data that CutinAnimStart passes to CutinAnim.Init, so this must be called before
	/// it.
	/// </summary>
	protected void SetCutinInfo( int chara_id, string speech, string player_name )
	{
		this.chara_id = chara_id;
		this.speech = speech;
		this.player_name = player_name;
	}

	/// <summary>
	/// Records both shortcut flags and, unless shortcut is on, adds a CutinAnim once; a call made
	/// while one already exists does not restart it.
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

	/// <summary>
	/// With both shortcut flags set, reports playing until about half a second of frame time has
	/// built up, then returns false once and resets the counter. Otherwise it reflects the
	/// CutinAnim, giving false when none was created.
	/// </summary>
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

	/// <summary>
	/// Nulling the field lets CutinAnimStart create a fresh component later; a repeated call
	/// returns at once.
	/// </summary>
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
	/// After recalculating the bounds, scales the effect by the ship's larger horizontal size
	/// divided by base_size. A ship 30 wide and 20 deep with the default 15 gets a scale of 2.
	/// </summary>
	protected void ScalingEffect( GameObject inv_ship, GameObject effect_obj, float base_size = 15f )
	{
		ShipControlBase ship_control = inv_ship.GetComponent<ShipControlBase>();
		ship_control.battle_ship_info.CalcBounds();
		float size = Mathf.Max( ship_control.battle_ship_info.bounds.size.x, ship_control.battle_ship_info.bounds.size.z );
		ParticleScaling particleScaling = effect_obj.AddComponent<ParticleScaling>();
		particleScaling.scale = size / base_size;
	}

	/// <summary>
	/// Objects are tested with Unity's implicit bool, so ones already destroyed are skipped.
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
		// Puts the sky back at the origin, undoing the move made by SetTgtCamera.
		SkyManager.Instance.SetSkyPosition( Vector3.zero );
		for ( int i = 0; i < this.skill_effect_object_list.Count; i++ ) {
			GameObject skill_effect = this.skill_effect_object_list[i];
			if ( skill_effect ) {
				UnityEngine.Object.Destroy( skill_effect );
			}
		}
		this.skill_effect_object_list.Clear();
	}

	protected string GetChantEffectName()
	{
		return "skill_c_startup_c01";
	}

	/// <summary>
	/// Picks a chant effect from the first letter of a five-character id. Null, any other length or
	/// an unlisted first letter returns an empty string; an id starting with b gives the same name
	/// the element overload gives for BLUE.
	/// </summary>
	protected string GetChantEffectName( string effId )
	{
		string result = string.Empty;
		if ( effId == null || effId.Length != 5 ) {
			return result;
		}
		string letter = effId.Substring( 0, 1 );
		switch ( letter ) {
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

	/// <summary>
	/// Unlike the id overload, elements outside the three listed fall back to the default chant
	/// effect instead of an empty string.
	/// </summary>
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
	/// The returned effect is already scheduled for destruction after its particle lifetime,
	/// whatever the caller does with it.
	/// </summary>
	public virtual GameObject CreateChantEffect( GameObject ship, string prf_name )
	{
		GameObject prefab = EffectManager.Instance.LoadEffectPrefab( prf_name );
		GameObject effect = UnityEngine.Object.Instantiate( prefab );
		ShipControlBase ship_control = ship.GetComponent<ShipControlBase>();
		effect.transform.position = ship_control.GetCollisionCenter();
		float particleLifeTime = EffectManager.Instance.GetParticleLifeTime( effect );
		UnityEngine.Object.Destroy( effect, particleLifeTime );
		this.ScalingEffect( ship, effect, 15f );
		SoundManager.PlaySound( "se_1013", true );
		return effect;
	}

	/// <summary>
	/// Restores the stored rotation, and the stored position when initPos is true. It then makes
	/// the rigidbody kinematic without gravity, so physics no longer moves it, and recomputes the
	/// bounds for the new pose.
	/// </summary>
	public static void RelocationShip( GameObject ship, bool initPos = true )
	{
		GuildShipControl ship_control = ship.GetComponent<GuildShipControl>();
		if ( initPos ) {
			ship.transform.position = ship_control.initial_position;
		}
		ship.transform.rotation = ship_control.initial_rotation;
		Rigidbody rb = ship.GetComponent<Rigidbody>();
		rb.useGravity = false;
		rb.isKinematic = true;
		ship_control.battle_ship_info.CalcBounds();
	}

	/// <summary>
	/// index picks the side: 0 searches the own list, any other value the rival list. Logs and
	/// returns null when ship is not in that list; otherwise returns the rebuilt object.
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
	/// HP, initial pose, parent and current position are read from the old control before
	/// ReloadPrefab runs; battle_ship_info.obj_ship is then read as the new ship object.
	/// </summary>
	public static GameObject ReloadShipObject( int index, int idx, GameObject ship, bool isInitPos = true )
	{
		GuildShipControl old_control = ship.GetComponent<GuildShipControl>();
		BattleShipInfo battle_ship_info = old_control.battle_ship_info;
		Vector3 position = old_control.transform.position;
		Vector3 initial_position = old_control.initial_position;
		Quaternion initial_rotation = old_control.initial_rotation;
		Transform parent = old_control.transform.parent;
		old_control.battle_ship_info.ReloadPrefab( ship.layer, false );
		ship = battle_ship_info.obj_ship;
		GuildShipControl guildShipControl = ship.AddComponent<GuildShipControl>();
		guildShipControl.Init( index, battle_ship_info, 0f );
		guildShipControl.NowHP = old_control.NowHP;
		guildShipControl.MaxHP = old_control.MaxHP;
		guildShipControl.initial_position = initial_position;
		guildShipControl.initial_rotation = initial_rotation;
		guildShipControl.transform.parent = parent;
		ship.transform.position = position;
		// When isInitPos is true, the position copied just above is replaced by the initial
		// position.
		PerformanceBase.RelocationShip( ship, isInitPos );
		Vector3 axis = Vector3.up;
		// The final rotation is fixed per side (-90 degrees about up for index 0, 90 otherwise)
		// and replaces the rotation set by RelocationShip; slot idx in the manager's list then
		// points at the new object.
		if ( index == 0 ) {
			guildShipControl.battle_ship_info.obj_ship.transform.rotation = Quaternion.AngleAxis( -90f, axis );
			GuildShipManager.instance.my_guild_ship[idx] = guildShipControl.battle_ship_info.obj_ship;
		}
		else {
			guildShipControl.battle_ship_info.obj_ship.transform.rotation = Quaternion.AngleAxis( 90f, axis );
			GuildShipManager.instance.rival_guild_ship[idx] = guildShipControl.battle_ship_info.obj_ship;
		}
		return ship;
	}

	/// <summary>
	/// Waits for the ship manager to finish and for the flagship to exist, then swaps in a freshly
	/// loaded flagship that starts hidden. The own side is turned by -90 degrees, the rival by 90.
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
			quat = Quaternion.AngleAxis( 90f, axis );
			while ( GuildShipManager.instance.rival_capital == null || GuildShipManager.instance.rival_capital.gameObject == null ) {
				yield return null;
			}
			ci = GuildShipManager.instance.rival_capital_info;
			center = GuildShipManager.instance.rival_capital_center;
			UnityEngine.Object.Destroy( GuildShipManager.instance.rival_capital.gameObject );
		}
		// Loads on the layer for the side; the new object is kinematic, placed at the stored
		// center and rotation, and that pose becomes its initial pose.
		ci.LoadPrefab( index == 0 ? AttackObject.PLAYER_SHIP_LAYER : AttackObject.ENEMY_SHIP_LAYER );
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
		// Once the swap is done, every ship script under the manager's parent is set to full
		// opacity.
		ShipBaseScript[] ships = GuildShipManager.instance.parent.transform.GetComponentsInChildren<ShipBaseScript>();
		for ( int i = 0; i < ships.Length; i++ ) {
			ships[i].SetAlpha( 1f );
		}
		yield break;
	}

	/// <summary>
	/// The static coroutine runs on the ship manager as its host; this returns at once while the
	/// reload completes over later frames.
	/// </summary>
	public static void ReloadCapital( int index )
	{
		GuildShipManager.instance.StartCoroutine( PerformanceBase.ReloadCapitalCor( index ) );
	}
}
