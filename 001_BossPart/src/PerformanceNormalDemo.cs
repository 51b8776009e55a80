/*
 * Runs an idle battle demo: a camera drifts around the fleet while bullets and explosions spawn
 * from random ships of both guilds. Awake builds pools of inactive bullets, one per strength grade
 * per side. Unless paused, Update moves the camera and calls CheckShot and CheckExplosion, whose
 * spawn rates scale with the ship count in GuildShipManager. CreateBulle reuses pooled bullets
 * round-robin and tints them by strength. ApplyNowHp separately syncs a ship's HP, and when HP
 * rises it rebuilds the ship object and swaps it into the manager's list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PerformanceNormalDemo : MonoBehaviour {

	private const int BULLET_GRADE = 5;
	private const int BULLET_MAX   = 5;
	private const float BULLET_LIFE_TIME = 1.5f;

	private GuildShipManager guild_ship_manager;
	private GameObject main_camera = null;

	private float angle            = 0.0f;
	private float angle_y          = 0.0f;
	private float check_time       = 0.0f;
	private float explosion_time   = 0.0f;
	private GameObject bullet      = null;

	private GameObject[] prf_my_bullet    = null;
	private GameObject[] prf_rival_bullet = null;
	private GameObject[] prf_gvg_attack   = null;

	/// <summary>
	/// Indexed first by grade from ChangeGrade, then by pool slot. Each list holds BULLET_MAX
	/// reusable bullets.
	/// </summary>
	private List<GameObject>[] my_bullet_list    = new List<GameObject>[BULLET_GRADE];  // 前衛
	private List<GameObject>[] rival_bullet_list = new List<GameObject>[BULLET_GRADE];  // 前衛

	/// <summary>
	/// Next pool slot to reuse for each grade, cycling from 0 to BULLET_MAX-1.
	/// </summary>
	private int[] my_bullet_count    = new int[BULLET_GRADE];
	private int[] rival_bullet_count = new int[BULLET_GRADE];

	public bool is_attack_pause   = false;
	public bool is_camera_pause   = false;

	/// <summary>
	/// Write-only switch that pauses or resumes camera motion and attacks together.
	/// </summary>
	public bool Pause
	{
		set
		{
			is_attack_pause   = value;
			is_camera_pause   = value;
		}
	}

	void Awake()
	{
		guild_ship_manager = GuildShipManager.instance;
		main_camera = GameObject.Find("Main Camera");

		bullet = new GameObject();
		bullet.name = "Bullet";

		prf_my_bullet = new GameObject[BULLET_GRADE];
		for( int i = 0; i < BULLET_GRADE; i++ )
		{
			// Every grade loads the same bullet prefab; the grades differ only in the attached
			// effect, gvg_attack00 to gvg_attack04.
			prf_my_bullet[i] = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletWhite");
		}
		prf_rival_bullet = new GameObject[BULLET_GRADE];
		for( int i = 0; i < BULLET_GRADE; i++ )
		{
			prf_rival_bullet[i] = ResourceLoader.Load<GameObject>("Prefabs/AttackObject/BulletWhite");
		}
		prf_gvg_attack = new GameObject[BULLET_GRADE];
		for( int i = 0; i < BULLET_GRADE; i++ )
		{
			prf_gvg_attack[i] = EffectManager.Instance.LoadEffectPrefab( "gvg_attack" + i.ToString("d2") );
		}

		GameObject effect_obj = null;
		GameObject bullet_obj = null;
		for( int i = 0; i < BULLET_GRADE; i++ )
		{
			my_bullet_list[i] = new List<GameObject>();
			for( int j = 0; j < BULLET_MAX; j++ )
			{
				bullet_obj = Instantiate(prf_my_bullet[i]);
				bullet_obj.transform.parent = bullet.transform;
				// Pooled bullets are parked far away and deactivated until CreateBulle fires them.
				bullet_obj.transform.position = new Vector3(1000.0f,1000.0f,1000.0f);
				BulletTimer timer = bullet_obj.AddComponent<BulletTimer>();
				timer.timer = BULLET_LIFE_TIME;
				bullet_obj.SetActive(false);

				// The grade's attack effect is a child at the bullet's origin, so it is reused
				// along with the bullet.
				effect_obj = Instantiate(prf_gvg_attack[i]);
				effect_obj.transform.parent = bullet_obj.transform;
				effect_obj.transform.localPosition = Vector3.zero;

				my_bullet_list[i].Add(bullet_obj);
			}
		}
		for( int i = 0; i < BULLET_GRADE; i++ )
		{
			rival_bullet_list[i] = new List<GameObject>();
			for( int j = 0; j < BULLET_MAX; j++ )
			{
				bullet_obj = Instantiate(prf_rival_bullet[i]);
				bullet_obj.transform.parent = bullet.transform;
				bullet_obj.transform.position = new Vector3(1000.0f,1000.0f,1000.0f);
				BulletTimer timer = bullet_obj.AddComponent<BulletTimer>();
				timer.timer = BULLET_LIFE_TIME;
				bullet_obj.SetActive(false);

				effect_obj = Instantiate(prf_gvg_attack[i]);
				effect_obj.transform.parent = bullet_obj.transform;
				effect_obj.transform.localPosition = Vector3.zero;

				rival_bullet_list[i].Add(bullet_obj);
			}
		}

		// Random start angles make the camera path begin at a different point each run.
		angle = Random.Range(-180.0f,180.0f);
		angle_y = Random.Range(-180.0f,180.0f);
	}

	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		if( !is_camera_pause )
		{
			MoveCamera();
		}
		if( !is_attack_pause )
		{
			UpdateShotDemo();
		}
	}

	/// <summary>
	/// Wraps one step past a limit back into range: 185 becomes -175 and -190 becomes 170.
	/// </summary>
	float ClampAngle(float angle)
	{
		if( angle >= 180f) { angle -= 360f; }
		if( angle <= -180f) { angle += 360f; }
		return angle;
	}

	/// <summary>
	/// Maps strength in 0.2-wide bands to grades 0 to 4. For example, 0.5 gives 2, 0.8 and above
	/// give 4, and negative values give 0, so the result always indexes the pools.
	/// </summary>
	public static int ChangeGrade( float strength )
	{
		if( strength < 0.2f )
		{
			return 0;
		}
		else if( strength < 0.4f )
		{
			return 1;
		}
		else if( strength < 0.6f )
		{
			return 2;
		}
		else if( strength < 0.8f )
		{
			return 3;
		}
		else
		{
			return 4;
		}
	}

	void MoveCamera()
	{
		//360°回転
		angle += 0.2f * Time.deltaTime;
		angle_y += 10f * Time.deltaTime;
		angle = ClampAngle(angle);
		angle_y = ClampAngle(angle_y);

		Vector3 pos = Vector3.zero;
		float radius = 60f;
		// angle is passed to Mathf.Sin unconverted, while angle_y is converted from degrees.
		// teiten swings between -55 and 55 degrees, placing the camera on an ellipse of radius 60
		// on x and 30 on z.
		float teiten = Mathf.Sin(angle) * 55f;
		pos.x = radius * Mathf.Cos(teiten * Mathf.Deg2Rad);
		pos.z = radius * Mathf.Sin(teiten * Mathf.Deg2Rad) * 0.5f;

		// Height oscillates between -20 and 20 as angle_y advances 10 degrees per second.
		pos.y = 20f * Mathf.Cos(angle_y * Mathf.Deg2Rad);
		main_camera.transform.position = pos;

		//原点を見る
		Vector3 forcus = Vector3.zero;
		// Aims at a point at x = -30 with the camera's z mirrored.
		forcus.x = -30f;
		forcus.z = -pos.z;
		main_camera.transform.LookAt(forcus);
	}

	void CheckShot()
	{
		// 自分軍・敵軍合わせて最 大500隻(デフォルト)

		int total_num = guild_ship_manager.my_guild_ship.Count + guild_ship_manager.rival_guild_ship.Count;
		// The fire interval is 0.2 / (ships / 100) seconds, so 100 ships fire every 0.2 s and 500
		// ships every 0.04 s. With no ships, div is zero, the threshold becomes infinite and
		// nothing fires.
		float div = (float)total_num * 0.01f;

		check_time += Time.deltaTime;
		if( check_time > (0.2f/div) )
		{
			GameObject ship = null;
			int index = 0;
			GuildShipControl control = null;
			if( guild_ship_manager.my_guild_ship.Count > 0 )
			{
				// Each tick fires at most one bullet per side, from a random ship that is not
				// dead. Own bullets fly toward -x on layer 25, and rival bullets fly toward +x on
				// layer 26.
				index = Random.Range(0,guild_ship_manager.my_guild_ship.Count);
				ship = guild_ship_manager.my_guild_ship[index];
				control = ship.GetComponent<GuildShipControl>();
				if( !control.IsDead() )
				{
					Vector3 vel = Vector3.zero;
					vel.x = -100f;

					int grade = ChangeGrade( control.battle_ship_info.strength );
					CreateBulle( 0, grade, ship.transform.position, vel, control.battle_ship_info.strength, 25 );
				}
			}
			if( guild_ship_manager.rival_guild_ship.Count > 0 )
			{
				index = Random.Range(0,guild_ship_manager.rival_guild_ship.Count);
				ship = guild_ship_manager.rival_guild_ship[index];
				control = ship.GetComponent<GuildShipControl>();
				if( !control.IsDead() )
				{
					Vector3 vel = Vector3.zero;
					vel.x = 100f;

					int grade = ChangeGrade( control.battle_ship_info.strength );
					CreateBulle( 1, grade, ship.transform.position, vel, control.battle_ship_info.strength, 26 );
				}
			}

			check_time = 0f;
		}
	}

	void CheckExplosion()
	{
		// 自分軍・敵軍合わせて最 大500隻(デフォルト)
		Vector3 pos          = Vector3.zero;

		int total_num = guild_ship_manager.my_guild_ship.Count + guild_ship_manager.rival_guild_ship.Count;
		float div = (float)total_num * 0.01f;

		explosion_time += Time.deltaTime;
		// Uses the same scaling as CheckShot with a 0.5 s base, so 100 ships give one burst every
		// 0.5 s.
		if( explosion_time > (0.5f/div) )
		{
			explosion_time = 0f;
			GameObject ship = null;
			int index               = 0;
			pos = Vector3.zero;
			// Picks own or rival with even odds. If the chosen side is empty, nothing explodes
			// this tick, even when the other side has ships.
			if( Random.Range(0,10) < 5 )
			{
				if( guild_ship_manager.my_guild_ship.Count > 0 )
				{
					index = Random.Range(0,guild_ship_manager.my_guild_ship.Count);
					ship  = guild_ship_manager.my_guild_ship[index];
				}
			}
			else
			{
				if( guild_ship_manager.rival_guild_ship.Count > 0 )
				{
					index = Random.Range(0,guild_ship_manager.rival_guild_ship.Count);
					ship  = guild_ship_manager.rival_guild_ship[index];
				}
			}

			if( ship != null )
			{
				pos = ship.transform.position;
				Vector3 item_pos = pos;

				for(int i = 0; i < Random.Range(1,5); i++)
				{
					// Each explosion lands within 5 units of the ship on every axis, plays a sound
					// at its spot, and is destroyed after its particle lifetime.
					GameObject exp = Instantiate(EffectManager.Instance.prefab_explosion);
					item_pos.x = pos.x + Random.Range(-5.0f,5.0f);
					item_pos.y = pos.y + Random.Range(-5.0f,5.0f);
					item_pos.z = pos.z + Random.Range(-5.0f,5.0f);
					exp.transform.position = item_pos;
					exp.transform.parent = EffectManager.Instance.effect_object.transform;
					float life = EffectManager.Instance.GetParticleLifeTime(exp);
					TimerObjectDestroyer timer = exp.AddComponent<TimerObjectDestroyer>();
					timer.Set(life);

					SoundManager.Play3DSound( "se_1009", item_pos );
				}
			}
		}
	}

	void UpdateShotDemo()
	{
		CheckShot();
		CheckExplosion();
	}

	private Color ConvertHSV2RGB(float H, float S, float V)
	{
		// H arrives as a 0 to 1 fraction and becomes degrees here. From CreateBulle, strength 0.5
		// gives H = 101.5, which selects case 1.
		H *= 255;
		S *= 255;
		V *= 255;
		
		Color c = Color.white;//戻り値用
		int S1 = (int)System.Math.Truncate((H)/(60d))%6;//場合分けの基準
		float d = H/60f - (int)(H/60d);//色相の位置
		float v1 = V*(1-S);//V水準
		float v2 = V*(1-d*S);//上昇変動値
		float v3 = V*(1-(1-d)*S);//下降変動値
		
		switch(S1)
		{
		case 0://0≦H<60
			c = FromRGB(V,v3,v1);
			break;
		case 1://60≦H<120
			c = FromRGB(v2,V,v1);
			break;
		case 2://120≦H<180
			c = FromRGB(v1,V,v3);
			break;
		case 3://180≦H<240
			c = FromRGB(v1,v2,V);
			break;
		case 4://240≦H<300
			c = FromRGB(v3,v1,V);
			break;
		case 5://300≦H<360
			c = FromRGB(V,v1,v2);
			break;
		}
		return c;
	}

	private Color FromRGB(float fr, float fg, float fb) {
		// Channels are clamped before the byte cast so out-of-range values saturate instead of
		// wrapping.
		fr    = Mathf.Clamp(fr, 0, 255);
		fg    = Mathf.Clamp(fg, 0, 255);
		fb    = Mathf.Clamp(fb, 0, 255);
		Color32 cIn = new Color32((byte)fr, (byte)fg, (byte)fb, (byte)255);
		return (Color)cIn;
	}

	void CreateBulle( int index, int grade, Vector3 pos, Vector3 vel, float strength, int layer_no )
	{
		GameObject bullet_obj = null;
		if( index == 0 )
		{
			// Takes the next slot in round-robin order, so a sixth shot of one grade relaunches
			// the oldest bullet. grade must be between 0 and 4.
			bullet_obj = my_bullet_list[grade][my_bullet_count[grade]];
			my_bullet_count[grade] = (my_bullet_count[grade]+1)%BULLET_MAX;
		}
		else
		{
			bullet_obj = rival_bullet_list[grade][rival_bullet_count[grade]];
			rival_bullet_count[grade] = (rival_bullet_count[grade]+1)%BULLET_MAX;
		}

		strength = Mathf.Clamp01(strength);
		// Strength is clamped first, so the hue stays between 0 degrees (strength 1) and 203
		// degrees (strength 0).
		Color color = ConvertHSV2RGB( 203f*(1-strength)/255.0f, 1f, 1f );
		
		MeshRenderer bullet_rend = bullet_obj.GetComponent<MeshRenderer>();
		bullet_rend.material.SetColor("_TintColor", color);

		TrailRenderer line_rend = bullet_obj.GetComponent<TrailRenderer>();
		line_rend.material.SetColor("_TintColor", color);

		bullet_obj.transform.position = pos;
		bullet_obj.layer              = layer_no;

		bullet_obj.SetActive(true);

		BulletTimer timer = bullet_obj.GetComponent<BulletTimer>();
		// Gives the reused bullet a fresh BULLET_LIFE_TIME.
		timer.timer = BULLET_LIFE_TIME;
		
		Rigidbody obj_rigid = bullet_obj.GetComponent<Rigidbody>();
		obj_rigid.velocity = vel;
		obj_rigid.collisionDetectionMode = CollisionDetectionMode.Discrete;
		
		Collider obj_collider = bullet_obj.GetComponent<Collider>();
		// Demo bullets fly with their collider disabled, so they never collide.
		obj_collider.enabled = false;

		SoundManager.Play3DSound( "se_1009", pos );
	}

	public void ApplyNowHp( int index, GameObject ship, int now_hp )
	{
		GuildShipControl control = ship.GetComponent<GuildShipControl>();
		// A lower HP is applied directly, a higher one goes through the rebuild below, and an
		// equal value changes nothing.
		if( control.NowHP > now_hp )
		{
			control.NowHP = now_hp;
		}
		if( control.NowHP < now_hp )
		{
			// A dead ship is first returned to its initial pose, made kinematic, and has its
			// bounds recomputed.
			if( control.IsDead() )
			{
				ship.transform.position = control.initial_position;
				ship.transform.rotation = control.initial_rotation;
				
				Rigidbody rigid_body = ship.GetComponent<Rigidbody>();
				rigid_body.useGravity = false;
				rigid_body.isKinematic = true;

				control.battle_ship_info.CalcBounds();
			}

			control.NowHP = now_hp;

			// 結晶化を解除
			int ship_array_index = -1;
			// Finds the ship's slot in its side's list. The ship must be in that list, because the
			// slot is used below to store the rebuilt object.
			if( index == 0 )
			{
				for( int j = 0; j < GuildShipManager.instance.my_guild_ship.Count;j++ )
				{
					if( GuildShipManager.instance.my_guild_ship[j] == ship )
					{
						ship_array_index = j;
						break;
					}
				}
			}
			else
			{
				for( int j = 0; j < GuildShipManager.instance.rival_guild_ship.Count;j++ )
				{
					if( GuildShipManager.instance.rival_guild_ship[j] == ship )
					{
						ship_array_index = j;
						break;
					}
				}
			}

			BattleShipInfo battle_ship_info = control.battle_ship_info;
			// Reloading the prefab yields a new ship object. A new GuildShipControl is added to it
			// and initialised from the same info, and the manager's list entry is replaced with
			// the new object.
			control.battle_ship_info.ReloadPrefab(ship.layer, true);
			ship = battle_ship_info.obj_ship;

			Rigidbody rigid = control.battle_ship_info.obj_ship.GetComponent<Rigidbody>();
			rigid.useGravity = false;
			rigid.isKinematic = true;

			control = ship.AddComponent<GuildShipControl>();

			control.Init( index, battle_ship_info, 0f );

			if( index == 0 )
			{
				GuildShipManager.instance.my_guild_ship[ship_array_index] = control.battle_ship_info.obj_ship;
			}
			else
			{
				GuildShipManager.instance.rival_guild_ship[ship_array_index] = control.battle_ship_info.obj_ship;
			}
		}
	}

	void OnDestroy()
	{
		// Drops the prefab references; the pooled instances stay under the Bullet object.
		for( int i = 0; i < prf_my_bullet.Length; i++ )
		{
			prf_my_bullet[i] = null;
		}
		for( int i = 0; i < prf_rival_bullet.Length; i++ )
		{
			prf_rival_bullet[i] = null;
		}
	}
}
