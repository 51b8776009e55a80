/*
 * Keeps the ship and capital data for both guilds in a guild battle, and loads, places and fades
 * in their models. One of SetShipData, SetTutorialShipData or DummyShipData first fills the
 * ShipInfo lists and both capital infos, adding every info component to one shared holder object.
 * LoadStart then runs the LoadShip coroutine and starts the Update state machine. The coroutine
 * places each loaded ship at random without overlap and adds it to the object and alpha lists.
 * Update walks those lists to fade in the own side and then the rival side, and ends in STEP.END,
 * where IsFinish and IsModelLoaded become true. Later calls refresh HP from field status and look
 * ships up by user ID or object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildShipManager : MonoBehaviour {

	/// <summary>
	/// Update's phases. Only the two guild fade-in steps and END do work, and ReSetShipData jumps
	/// straight to END.
	/// </summary>
	enum STEP{
		INIT,
		MY_GUILD_IN,
		RIVAL_GUILD_IN,
		MY_CAPITAL_IN,
		RIVAL_CAPITAL_IN,
		END
	};
	GameObject main_camera;
	/// <summary>
	/// Set in Awake to the most recently awakened manager; nothing here clears it.
	/// </summary>
	public static GuildShipManager instance{ get; private set;}
	
	[HideInInspector]
	public	GameObject	parent;
	/// <summary>
	/// Holds every BattleShipInfo and CapitalInfo component made by the Set and Dummy methods;
	/// components are added on each call and none are removed here.
	/// </summary>
	GameObject	ship_info_obj;
	public GameObject my_ship = null;
	[HideInInspector]
	public bool isShipLoadEnd = false;
	/// <summary>
	/// Counts own ships whose model failed to load in setInitGuild. Update adds it to the faded-in
	/// count so that a missing model does not stall the MY_GUILD_IN step.
	/// </summary>
	int	my_guild_ship_error=0;
	int	rival_guild_ship_error=0;
	public	List<ShipInfo>	my_guild_ship_info = new List<ShipInfo>();
	/// <summary>
	/// Loaded own ship objects in load order. my_guild_ship_alpha holds the fade value at the same
	/// index, and both lists grow only in setInitGuild.
	/// </summary>
	public	List<GameObject>	my_guild_ship = new List<GameObject>();
	List<float>	my_guild_ship_alpha = new List<float>();
	/// <summary>
	/// LoadShip places own ships around (+30,0,0) using its own literal values, not this field.
	/// </summary>
	public	readonly	Vector3	my_guild_center = new Vector3(30f,0f,0f);
	public	List<ShipInfo>	rival_guild_ship_info = new List<ShipInfo>();
	public	List<GameObject>	rival_guild_ship = new List<GameObject>();
	List<float>	rival_guild_ship_alpha = new List<float>();
	public	readonly	Vector3	rival_guild_center = new Vector3(-30f,0f,0f);
	public	CapitalInfo	my_capital_info = null;
	public	GameObject	my_capital = null;
	public	readonly	Vector3	my_capital_center = new Vector3(180f,0f,0f);
	public	CapitalInfo	rival_capital_info = null;
	public	GameObject	rival_capital = null;
	public	readonly	Vector3	rival_capital_center = new Vector3(-180f,0f,0f);
	bool	is_model_loaded = false;
	bool	is_finish=false;
	/// <summary>
	/// When left empty, DummyShipData picks a random ship part name for each ship; otherwise every
	/// dummy ship uses this name.
	/// </summary>
	string	fix_ship_name = string.Empty;
	STEP	step = STEP.INIT;
	void	Awake(){
		instance = this;
		parent = new GameObject( "GuildShip" );
		ship_info_obj = new GameObject( "GuildShipInfo" );
		is_model_loaded = false;
		is_finish = false;
		step = STEP.INIT;
	}
	
	/// <summary>
	/// Builds one ShipInfo per regular member on each side. The ship is named after its first body
	/// part ID before UpdateBattleShipInfo fills it, and HP and strength are then overwritten with
	/// the live member values. Both capitals use the capital000 parts, with HP taken from field
	/// status. Entries are appended, so calling this twice duplicates every user.
	/// </summary>
	public void SetShipData( GvG.GvGFieldStatus fieldStatus ){
		GvG.GuildStatus	own_guild;
		GvG.GuildStatus	rival_guild;
		own_guild = fieldStatus.ownGuildStatus;
		rival_guild = fieldStatus.rivalGuildStatus;
	
		foreach( var data in own_guild.GetRegularMembers() ){
			BattleShipInfo bsi = ship_info_obj.AddComponent<BattleShipInfo>();
			bsi.ShipName = data.shipData.BodyPartsIDs[0];
			bsi = data.shipData.UpdateBattleShipInfo(bsi);
			bsi.now_hp = data.hp;
			bsi.max_hp = data.maxHP;
			bsi.strength = data.offense;
			ShipInfo	shipInfo = new ShipInfo();
			shipInfo.userID = data.userID;
			shipInfo.bsi = bsi;
			my_guild_ship_info.Add( shipInfo );
		}
		foreach( var data in rival_guild.GetRegularMembers() ){
			BattleShipInfo bsi = ship_info_obj.AddComponent<BattleShipInfo>();
			bsi.ShipName = data.shipData.BodyPartsIDs[0];
			bsi = data.shipData.UpdateBattleShipInfo(bsi);
			bsi.now_hp = data.hp;
			bsi.max_hp = data.maxHP;
			bsi.strength = data.offense;
			ShipInfo	shipInfo = new ShipInfo();
			shipInfo.userID = data.userID;
			shipInfo.bsi = bsi;
			rival_guild_ship_info.Add( shipInfo );
		}

		{
			my_capital_info = ship_info_obj.AddComponent<CapitalInfo>();
			CapitalInfo      ci = my_capital_info;
			ci.SetStandardPartsName("capital000");
			ci.now_hp = fieldStatus.ownGuildStatus.capitalStatus.hp;
			ci.max_hp = fieldStatus.ownGuildStatus.capitalStatus.maxHP;
		}

		{
			rival_capital_info = ship_info_obj.AddComponent<CapitalInfo>();
			CapitalInfo      ci = rival_capital_info;
			ci.SetStandardPartsName("capital000");
			ci.now_hp = fieldStatus.rivalGuildStatus.capitalStatus.hp;
			ci.max_hp = fieldStatus.rivalGuildStatus.capitalStatus.maxHP;
		}
	}

	/// <summary>
	/// 両ギルドのshipと旗艦のHPをMaxに戻す　userIDは入れ替わったりしない前提
	/// </summary>
	/// <param name="fieldStatus">Field status.</param>
	public void ReSetShipData( GvG.GvGFieldStatus fieldStatus ){
		var own_guild = fieldStatus.ownGuildStatus;
		var rival_guild = fieldStatus.rivalGuildStatus;
		
		foreach( var data in own_guild.GetRegularMembers() ){
			foreach( var shipInfo in my_guild_ship_info ){
				if( shipInfo.userID == data.userID )
				{
					// The member status in fieldStatus is written too, so the caller's data and
					// the info stay in step. A user ID that matches several entries updates all of
					// them.
					data.hp = data.maxHP;
					shipInfo.bsi.now_hp = data.maxHP;
					shipInfo.bsi.max_hp = data.maxHP;
					shipInfo.bsi.strength = data.offense;
				}
			}
		}
		foreach( var data in rival_guild.GetRegularMembers() ){			
			foreach( var shipInfo in rival_guild_ship_info ){
				if( shipInfo.userID == data.userID )
				{
					data.hp = data.maxHP;
					shipInfo.bsi.now_hp = data.maxHP;
					shipInfo.bsi.max_hp = data.maxHP;
					shipInfo.bsi.strength = data.offense;
				}
			}
		}

		if( my_capital_info != null ){
			fieldStatus.ownGuildStatus.capitalStatus.hp = fieldStatus.ownGuildStatus.capitalStatus.maxHP;
			my_capital_info.now_hp = fieldStatus.ownGuildStatus.capitalStatus.maxHP;
			my_capital_info.max_hp = fieldStatus.ownGuildStatus.capitalStatus.maxHP;
		}
		if( rival_capital_info != null ){
			fieldStatus.rivalGuildStatus.capitalStatus.hp = fieldStatus.rivalGuildStatus.capitalStatus.maxHP;
			rival_capital_info.now_hp = fieldStatus.rivalGuildStatus.capitalStatus.maxHP;
			rival_capital_info.max_hp = fieldStatus.rivalGuildStatus.capitalStatus.maxHP;
		}
		
		// Forces the state machine to END, so Update sets both finished flags on the next frame
		// without any fade.
		step = STEP.END;
	}

	/// <summary>
	/// Refreshes HP and strength per user by pairing each member with every same-side info entry of
	/// equal user ID. Unlike UpdateShipHp, it never matches across sides.
	/// </summary>
	public	void	setDefData( GvG.GvGFieldStatus fieldStatus ){
		GvG.GuildStatus	own_guild;
		GvG.GuildStatus	rival_guild;
		own_guild = fieldStatus.ownGuildStatus;
		rival_guild = fieldStatus.rivalGuildStatus;
		
		foreach( var data in own_guild.GetRegularMembers() ){
			foreach( var shipInfo in my_guild_ship_info ){
				if( shipInfo.userID == data.userID )
				{
					setDefData(shipInfo,data);
				}
			}
		}
		foreach( var data in rival_guild.GetRegularMembers() ){			
			foreach( var shipInfo in rival_guild_ship_info ){
				if( shipInfo.userID == data.userID )
				{
					setDefData(shipInfo,data);				
				}
			}
		}
	}

	/// <summary>
	/// Both guilds' ship objects are searched; a ship whose model never loaded is skipped.
	/// </summary>
	public void UpdateShipHp( GvG.GvGFieldStatus fieldStatus){
		GvG.GuildStatus	own_guild;
		GvG.GuildStatus	rival_guild;
		own_guild = fieldStatus.ownGuildStatus;
		rival_guild = fieldStatus.rivalGuildStatus;

		// Both sides are pooled, so a member is matched against every info entry on either side.
		// Only the GuildShipControl HP is set, not the BattleShipInfo values.
		var dataList = new List<GvG.MemberStatus>();
		dataList.AddRange(own_guild.GetRegularMembers());
		dataList.AddRange(rival_guild.GetRegularMembers());

		var infoList = new List<ShipInfo>(my_guild_ship_info);
		infoList.AddRange(rival_guild_ship_info);

		foreach( var data in dataList ){
			foreach( var shipInfo in infoList ){
				if( shipInfo.userID == data.userID )
				{
					if( shipInfo.bsi.obj_ship == null ) continue;
					var ctr = shipInfo.bsi.obj_ship.GetComponent<GuildShipControl>();
					if(ctr==null) continue;
					ctr.NowHP = data.hp;
				}
			}
		}
	}

	/// <summary>
	/// Copies member HP, max HP and offense into the ship info. At zero or below, for example hp
	/// -5, BreakPin is called on the loaded ship's control. With no ship object the HP is still
	/// copied, but nothing is broken.
	/// </summary>
	public	void	setDefData( ShipInfo shipInfo, GvG.MemberStatus member ){
		shipInfo.bsi.now_hp = member.hp;
		shipInfo.bsi.max_hp = member.maxHP;
		shipInfo.bsi.strength = member.offense;
		
		if(shipInfo.bsi.now_hp <= 0)
		{
			if(shipInfo.bsi.obj_ship != null){
				var ship = shipInfo.bsi.obj_ship.GetComponent<GuildShipControl>();
				ship.BreakPin();
			}
		}
	}

	/// <summary>
	/// Same layout as SetShipData, but HP and strength come from the given member lists and capital
	/// statuses instead of field status.
	/// </summary>
	public void SetTutorialShipData( List<GvG.MemberStatus> ownMembers, List<GvG.MemberStatus> rivalMembers, GvG.CapitalStatus ownCapitalStatus, GvG.CapitalStatus rivalCapitalStatus){
		foreach( var data in ownMembers ){
			BattleShipInfo bsi = ship_info_obj.AddComponent<BattleShipInfo>();
			// User ID 0 always gets ship000. Every other ship draws an integer from 0 to 29,
			// formatted to three digits, so 7 gives ship007.
			if( data.userID == 0 )
			{
				bsi.SetStandardPartsName("ship000");
			}
			else
			{
				bsi.SetStandardPartsName("ship" + Random.Range(0,30).ToString("d3"));
			}
			bsi.now_hp = data.hp;
			bsi.max_hp = data.maxHP;
			bsi.strength = data.offense;
			ShipInfo	shipInfo = new ShipInfo();
			shipInfo.userID = data.userID;
			shipInfo.bsi = bsi;
			my_guild_ship_info.Add( shipInfo );
		}
		foreach( var data in rivalMembers ){
			BattleShipInfo bsi = ship_info_obj.AddComponent<BattleShipInfo>();
			bsi.SetStandardPartsName("ship" + Random.Range(0,30).ToString("d3"));
			bsi.now_hp = data.hp;
			bsi.max_hp = data.maxHP;
			bsi.strength = data.offense;
			ShipInfo	shipInfo = new ShipInfo();
			shipInfo.userID = data.userID;
			shipInfo.bsi = bsi;
			rival_guild_ship_info.Add( shipInfo );
		}
		
		{
			my_capital_info = ship_info_obj.AddComponent<CapitalInfo>();
			CapitalInfo      ci = my_capital_info;
			ci.SetStandardPartsName("capital000");
			ci.now_hp = ownCapitalStatus.hp;
			ci.max_hp = ownCapitalStatus.maxHP;
		}
		
		{
			rival_capital_info = ship_info_obj.AddComponent<CapitalInfo>();
			CapitalInfo      ci = rival_capital_info;
			ci.SetStandardPartsName("capital000");
			ci.now_hp = rivalCapitalStatus.hp;
			ci.max_hp = rivalCapitalStatus.maxHP;
		}
	}
	
	/// <summary>
	/// Builds ten own ships with user IDs 0 to 9 and ten rival ships with IDs 10 to 19, taking HP
	/// from DebugConfig.
	/// </summary>
	public	void	DummyShipData(){
		for( int i = 0; i < 10; i++ ){
			BattleShipInfo	bsi = ship_info_obj.AddComponent<BattleShipInfo>();
			ShipInfo	shipInfo = new ShipInfo();
			shipInfo.userID = i;
			shipInfo.bsi = bsi;
			my_guild_ship_info.Add( shipInfo );
			if( fix_ship_name == string.Empty )
			{
				bsi.SetStandardPartsName("ship" + Random.Range(0,30).ToString("d3"));	
			}
			else
			{
				bsi.SetStandardPartsName(fix_ship_name);
			}
			bsi.now_hp = DebugConfig.GuildBattleSetting.guild_ship_now_hp;
			bsi.max_hp = DebugConfig.GuildBattleSetting.guild_ship_max_hp;
			bsi.strength = Random.Range( 0, 1 );
		}
		for( int i = 0; i < 10; i++ ){
			BattleShipInfo	bsi = ship_info_obj.AddComponent<BattleShipInfo>();
			ShipInfo	shipInfo = new ShipInfo();
			shipInfo.userID = 10 + i;
			shipInfo.bsi = bsi;
			rival_guild_ship_info.Add( shipInfo );
			if( fix_ship_name == string.Empty )
			{
				bsi.SetStandardPartsName("ship" + Random.Range(0,30).ToString("d3"));	
			}
			else
			{
				bsi.SetStandardPartsName(fix_ship_name);
			}
			bsi.now_hp = DebugConfig.GuildBattleSetting.guild_ship_now_hp;
			bsi.max_hp = DebugConfig.GuildBattleSetting.guild_ship_max_hp;
			bsi.strength = Random.Range( 0, 1 );
		}
		
		{
			my_capital_info = ship_info_obj.AddComponent<CapitalInfo>();
			CapitalInfo      ci = my_capital_info;
			ci.SetStandardPartsName("capital000");
			ci.now_hp = DebugConfig.GuildBattleSetting.guild_capital_now_hp;
			ci.max_hp = DebugConfig.GuildBattleSetting.guild_capital_max_hp;
		}

		{
			rival_capital_info = ship_info_obj.AddComponent<CapitalInfo>();
			CapitalInfo      ci = rival_capital_info;
			ci.SetStandardPartsName("capital000");
			ci.now_hp = DebugConfig.GuildBattleSetting.guild_capital_now_hp;
			ci.max_hp = DebugConfig.GuildBattleSetting.guild_capital_max_hp;
		}

	}
	/// <summary>
	/// Only resets the step and the finish flag; the info lists, object lists and is_model_loaded
	/// stay as they are.
	/// </summary>
	public	void	ClearShips(){
		is_finish = false;
		step = STEP.INIT;
	}
	/// <summary>
	/// StartCoroutine runs LoadShip up to its first yield before returning. The step is therefore
	/// set after the player's ship, and possibly the first guild ship, are already loaded. Update
	/// then fades in whatever the coroutine has added so far.
	/// </summary>
	public	void	LoadStart(){
		StartCoroutine(LoadShip());
		step = STEP.MY_GUILD_IN;
	}
	
	/// <summary>
	/// Reloads every loaded ship object and both capitals through PerformanceBase, then restarts
	/// the fade sequence from the own guild.
	/// </summary>
	public	void	objReset() {
		objResetStart();
		step = STEP.MY_GUILD_IN;
	}
	/// <summary>
	/// Guild index 0 is own and 1 is rival. The per-side index follows the order of the loaded
	/// object lists. ReloadShipObject puts each new object into its list, so the loops walk copies.
	/// </summary>
	private void	objResetStart(){
		int		index;
		index = 0;
		foreach( GameObject go in my_guild_ship.ToArray() ){
			PerformanceBase.ReloadShipObject( 0, index, go, true );
			index++;
		}
		index = 0;
		foreach( GameObject go in rival_guild_ship.ToArray() ){
			PerformanceBase.ReloadShipObject( 1, index, go, true );
			index++;
		}
		PerformanceBase.ReloadCapital(0);
		PerformanceBase.ReloadCapital(1);
	}
	
	/// <summary>
	/// Loads the player's ship, then each own and each rival guild ship, then both capitals. Every
	/// object is first moved to (1000,1000,1000). For guild ships, one frame is yielded before
	/// setInitGuild places it. Own ships face -90 degrees about the y axis and rival ships 90
	/// degrees. isShipLoadEnd is set only after all loads.
	/// </summary>
	private	IEnumerator	LoadShip(){
		Vector3		pos = Vector3.zero;
		Vector3	init_pos = new Vector3( 1000, 1000, 1000 );
		Vector3	axis = Vector3.up;
		Quaternion	quat = Quaternion.AngleAxis( 0f, axis );
		Vector3	base_pos = Vector3.zero;
		// Bounds of ships already placed on the current side. The list is cleared before each
		// side, so own and rival ships are only checked against their own side.
		List<Bounds>	bounds = new List<Bounds>();
		// Half-size of the random placement box. x, y and z each vary by up to 20 around the
		// side's base position, so own ships get x between 10 and 50.
		Vector3	area = new Vector3(20f,20f,20f);
		
		//　自機
		{
			// The player's own ship comes from GameWork, not from the info lists. It gets no place
			// in the fade lists and stays at the far-off start position.
			BattleShipInfo	bsi = GameWork.Instance.my_ship_info;
			bsi.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
			if(bsi.obj_ship!=null)
			{
				bsi.obj_ship.transform.position = init_pos;
				GameObject go = bsi.obj_ship;
				go.transform.parent = parent.transform;
				var gsc = go.AddComponent<GuildShipControl>();
				gsc.Init(0, bsi, 0);
				Rigidbody rb = go.GetComponent<Rigidbody>();
				// Made kinematic so physics does not move the ship; this line expects the prefab
				// to carry a Rigidbody.
				rb.isKinematic = true;
			}
			my_ship = bsi.obj_ship;
		}

		base_pos.x = +30f;
		base_pos.y = 0f;
		base_pos.z = 0f;
		bounds.Clear();
		quat = Quaternion.AngleAxis( -90f, axis );
		foreach( var shipInfo in my_guild_ship_info ){
			BattleShipInfo	bsi = shipInfo.bsi;
			bsi.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
			if(bsi.obj_ship!=null){
				bsi.obj_ship.transform.position = init_pos;
				yield return null;
			}
			// Called even when the load failed, so that setInitGuild can count the failure.
			setInitGuild( 0, bsi, pos, area, base_pos, quat, bounds );
		}
		
		base_pos.x = -30f;
		base_pos.y = 0f;
		base_pos.z = 0f;
		bounds.Clear();
		quat = Quaternion.AngleAxis( 90f, axis );
		foreach( var shipInfo in rival_guild_ship_info ){
			BattleShipInfo	bsi = shipInfo.bsi;
			bsi.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);
			if(bsi.obj_ship!=null){
				bsi.obj_ship.transform.position = init_pos;
				yield return null;
			}
			setInitGuild( 1, bsi, pos, area, base_pos, quat, bounds );
		}

		quat = Quaternion.AngleAxis( -90f, axis );
		{
			// Capitals go to fixed centers instead of random spots and are left inactive. Their
			// bounds are not added to the ship bounds list.
			CapitalInfo	ci = my_capital_info;
			ci.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
			if(ci.obj_ship!=null)
			{
				ci.obj_ship.transform.position = init_pos;
				GameObject go = ci.obj_ship;
				my_capital = ci.obj_ship;
				var gsc = go.AddComponent<GuildShipControl>();
				gsc.Init(0, ci, 0);
				Rigidbody rb = ci.obj_ship.GetComponent<Rigidbody>();
				rb.isKinematic = true;
				go.transform.position = my_capital_center;
				go.transform.rotation = quat;
				gsc.initial_position = go.transform.position;
				gsc.initial_rotation = go.transform.rotation;
				ci.CalcBounds();
				go.SetActive(false);
			}
		}
		quat = Quaternion.AngleAxis( 90f, axis );
		{
			CapitalInfo	ci = rival_capital_info;
			ci.LoadPrefab(AttackObject.ENEMY_SHIP_LAYER);
			if(ci.obj_ship!=null){
				ci.obj_ship.transform.position = init_pos;
				GameObject go = ci.obj_ship;
				rival_capital = ci.obj_ship;
				var gsc = go.AddComponent<GuildShipControl>();
				gsc.Init(1, ci, 0);
				Rigidbody rb = ci.obj_ship.GetComponent<Rigidbody>();
				rb.isKinematic = true;
				go.transform.position = rival_capital_center;
				go.transform.rotation = quat;
				gsc.initial_position = go.transform.position;
				gsc.initial_rotation = go.transform.rotation;
				ci.CalcBounds();
				go.SetActive(false);
			}
		}
		
		isShipLoadEnd = true;
		yield return null;
	}
	/// <summary>
	/// pos is a copy, so random positions chosen here do not change the caller's value.
	/// </summary>
	private	void	setInitGuild( int guildIndex, BattleShipInfo bsi, Vector3  pos, Vector3 area, Vector3 base_pos, Quaternion quat, List<Bounds> bounds ){
		GameObject go = bsi.obj_ship;
		// A failed load is counted per side and gets no object or alpha entry, which keeps the
		// object and alpha lists the same length.
		if( go == null ){
			if( guildIndex == 0 ){
				my_guild_ship_error++;
			}else{
				rival_guild_ship_error++;
			}
			return;
		}
		go.transform.parent = parent.transform;
		var gsc = go.AddComponent<GuildShipControl>();
		// Each guild ship is given its guild index as the first Init argument, as the capitals
		// are.
		gsc.Init(guildIndex, bsi, 0);
		Rigidbody rb = go.GetComponent<Rigidbody>();
		rb.isKinematic = true;
		int	error_count=0;
		// Tries random spots until the ship's bounds touch no earlier ship on this side. After 11
		// overlapping tries it gives up and keeps the last spot, even if that spot overlaps.
		for (;;) {
			pos.x = Random.Range( -area.x, area.x ) + base_pos.x;
			pos.y = Random.Range( -area.y, area.y ) + base_pos.y;
			pos.z = Random.Range( -area.z, area.z ) + base_pos.z;
			go.transform.position = pos;
			go.transform.rotation = quat;
			bsi.CalcBounds();
			bool is_intersects=false;
			for( int k = 0; k < bounds.Count; k++ ){
				if( bounds[k].Intersects( bsi.bounds ) ){
					is_intersects = true;
					break;
				}
			}
			if( is_intersects == false ){
				break;
			}
			error_count++;
			if( error_count > 10 ){
				break;
			}
		}
		// The chosen spot and rotation become the control's initial pose, and the up-and-down
		// motion starts from there.
		go.transform.position = pos;
		go.transform.rotation = quat;
		gsc.initial_position = pos;
		gsc.initial_rotation = quat;
		gsc.StartMoveUpDown(pos);
		if( guildIndex == 0 ){
			my_guild_ship.Add( go );
			my_guild_ship_alpha.Add( 0 );
		}else{
			rival_guild_ship.Add( go );
			rival_guild_ship_alpha.Add( 0 );
		}
		// Starts fully transparent; Update raises the alpha at the matching list index.
		bsi.SetAlpha( 0 );
		Bounds	ship_bounds;
		ship_bounds = new Bounds();
		// Stored so that later ships on this side avoid this box.
		ship_bounds.SetMinMax( bsi.bounds.min, bsi.bounds.max );
		bounds.Add( ship_bounds );
	}
	

	// Use this for initialization
	void Start () {
		// Found by name. Update moves it during the fade steps, so the scene needs an object with
		// this name.
		main_camera = GameObject.Find("Main Camera");
	}
	
	// Update is called once per frame
	void Update () {
		switch( step ){
		case STEP.INIT:
			break;
		case STEP.MY_GUILD_IN:
			// The camera is placed at (-10,30,0), looking at the own guild center (30,0,0), on
			// every frame of this step.
			main_camera.transform.position = new Vector3(-10f,30f,0f);
			main_camera.transform.LookAt(new Vector3(30f,0f,0f));
			int		count;
			count=0;
			for( int i = 0; i < my_guild_ship.Count; i++ )
			{
				// Alpha grows by the frame time, so each ship fades in over about one second. Once
				// above 1 it is clamped, and because the next frame pushes it past 1 again, every
				// finished ship is counted on each frame.
				my_guild_ship_alpha[i] += Time.deltaTime;
				if(my_guild_ship_alpha[i]>1f)
				{
					my_guild_ship_alpha[i] = 1f;
					count++;
				}
				my_guild_ship[i].GetComponent<GuildShipControl>().battle_ship_info.SetAlpha(my_guild_ship_alpha[i]);
			}
			// Moves on when faded ships plus failed loads reach the number of info entries; with
			// 10 entries and 2 failed loads, 8 faded ships are enough. Ships the coroutine has not
			// yet added keep the count short, so this step also waits for loading.
			if( count+my_guild_ship_error >= my_guild_ship_info.Count ){
				Resources.UnloadUnusedAssets();
				step = STEP.RIVAL_GUILD_IN;
			}
			break;
		case STEP.RIVAL_GUILD_IN:
			// Same as the own step, but viewed from (10,30,0) toward the rival center, and it ends
			// in END.
			main_camera.transform.position = new Vector3(10f,30f,0f);
			main_camera.transform.LookAt(new Vector3(-30f,0f,0f));
			count=0;
			for( int i = 0; i < rival_guild_ship.Count; i++ )
			{
				rival_guild_ship_alpha[i] += Time.deltaTime;
				if(rival_guild_ship_alpha[i]>1f)
				{
					rival_guild_ship_alpha[i] = 1f;
					count++;
				}
				rival_guild_ship[i].GetComponent<GuildShipControl>().battle_ship_info.SetAlpha(rival_guild_ship_alpha[i]);
			}
			if( count+rival_guild_ship_error >= rival_guild_ship_info.Count ){
				Resources.UnloadUnusedAssets();
				step = STEP.END;
			}
			break;
		case STEP.MY_CAPITAL_IN:
			break;
		case STEP.RIVAL_CAPITAL_IN:
			break;
		// Sets both flags on each frame while in END.
		case STEP.END:
			is_model_loaded = true;
			is_finish = true;
			break;
		}
	}
	public bool IsModelLoaded(){
		return is_model_loaded;
	}

	public bool IsFinish(){
		return is_finish;
	}

	/// <summary>
	/// Based on the loaded object, so an own member whose model failed to load reports false.
	/// </summary>
	public bool IsOwnGuildMember( int userID ){
		if( GetMyGuildShipObjectByUserID(userID) == null )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Matches the ship against each info entry's object; returns -1 when not found.
	/// </summary>
	public	int		GetMyGuildUserIDByGameObject( GameObject ship )
	{
		for( int i = 0; i < my_guild_ship_info.Count; i++ )
		{
			var data = my_guild_ship_info[i];
			if( ship != null && ship == data.bsi.obj_ship )
			{
				return data.userID;
			}
		}
		return -1;
	}

	public	int		GetRivalGuildUserIDByGameObject( GameObject ship )
	{
		for( int i = 0; i < rival_guild_ship_info.Count; i++ )
		{
			var data = rival_guild_ship_info[i];
			if( ship != null && ship == data.bsi.obj_ship )
			{
				return data.userID;
			}
		}
		return -1;
	}

	/// <summary>
	/// The own side is tried first; -1 from both means the object is not a ship in either list.
	/// </summary>
	public	int		GetUserIDByGameObject( GameObject ship )
	{
		int userID;

		userID = GetMyGuildUserIDByGameObject( ship );
		if( userID == -1 ){
			userID = GetRivalGuildUserIDByGameObject( ship );
		}
		return userID;
	}

	public GameObject GetMyGuildShipObjectByUserID( int userID )
	{
		for( int i = 0; i < my_guild_ship_info.Count; i++ )
		{
			var data = my_guild_ship_info[i];
			if( userID == data.userID )
			{
				// The object comes from the info entry, so it is null if this ship's load failed.
				return data.bsi.obj_ship;
			}
		}
		return null;
	}

	public GameObject GetRivalGuildShipObjectByUserID( int userID )
	{
		for( int i = 0; i < rival_guild_ship_info.Count; i++ )
		{
			var data = rival_guild_ship_info[i];
			if( userID == data.userID )
			{
				return data.bsi.obj_ship;
			}
		}
		return null;
	}

	/// <summary>
	/// The own side is tried first; returns null when neither side has a loaded object for the ID.
	/// </summary>
	public GameObject GetShipObjectByUserID( int userID )
	{
		GameObject ship;
		
		ship = GetMyGuildShipObjectByUserID( userID );
		if( ship != null)
		{
			return ship;
		}
		return GetRivalGuildShipObjectByUserID( userID );
	}

	public GameObject	GetCapitalObjectByGuildIndex( int index )
	{
		if( index == 0 ){
			return rival_capital;
		}
		return my_capital;
	}
	/// <summary>
	/// Reference compare, so a null argument matches while the capital is still unloaded.
	/// </summary>
	public bool IsOwnCapital(GameObject ship) {
		return ship == my_capital;
	}
	public bool IsRivalCapital(GameObject ship) {
		return ship == rival_capital;
	}
	public bool IsCapital(GameObject ship) {
		return IsOwnCapital(ship) || IsRivalCapital(ship);
	}
	/// <summary>
	/// The side is 0 for own and 1 otherwise. A dead ship (HP 0 or less) is relocated before its HP
	/// is reset to max, because the check needs the old HP. The position read at the start is set
	/// again after ReloadShip.
	/// </summary>
	public void	WakeUpReload( int userID ){
		int	guildIndex = IsOwnGuildMember(userID)?0:1;
		var	obj_ship = GetShipObjectByUserID(userID);
		if(obj_ship!=null)
		{
			var pos = obj_ship.transform.position;
			var ship = obj_ship.GetComponent<GuildShipControl>();
			if(ship.NowHP <= 0)
			{
				PerformanceBase.RelocationShip(obj_ship);
			}
			ship.NowHP = ship.MaxHP;
			PerformanceBase.ReloadShip( guildIndex, obj_ship , false);
			obj_ship.transform.position = pos;
		}
		
	}

	/// <summary>
	/// Looks up the player's ship by the GvG user ID, and falls back to my_ship when no own guild
	/// entry has a loaded object.
	/// </summary>
	private	bool	IsMyShipAlive()
	{
		var ship_obj = GetMyGuildShipObjectByUserID( GvGManager.instance.ownStatus.userID );
		if(ship_obj==null)
		{
			ship_obj = my_ship;
		}
		var ship = ship_obj.GetComponent<GuildShipControl>();
		return (!ship.IsDead());
	}

	/// <summary>
	/// Starts at a random index and walks forward with wrap-around, returning the first ship that
	/// is not dead, or -1 if all are dead. With 4 ships and a start of 2, it checks 2, 3, 0, 1. An
	/// empty list returns -1.
	/// </summary>
	private int	SelectAliveShip( List<GameObject> list ){
		int	selectedIndex = -1;
		int	index = Random.Range(0,list.Count);
		for(int k=0;k<list.Count;k++)
		{
			var ship = list[index].GetComponent<GuildShipControl>();
			if(!ship.IsDead())
			{
				selectedIndex = index;
				break;
			}
			index++;
			index = index % list.Count;
		}
		return selectedIndex;
	}
	/// <summary>
	/// Pairs a user ID with its BattleShipInfo; every lookup in the manager scans these lists for
	/// the ID or for the info's object.
	/// </summary>
	public	class	ShipInfo{
		public	int	userID;
		public	BattleShipInfo bsi;
	}
}
