/*
 * Controls a battle ship built on ShipControlBase: it tethers the ship to four spring-jointed
 * pins, spawns bullets and missiles, runs two timed skills, and guards HP with a kill-confirmation
 * invincibility. The firing methods add short-lived shooter components to this object, and those
 * components call back into CreateBullet or CreateHomingMissile for each projectile.
 * ShotTargetBullet queues the damage with AttackDamageManager and calls SetInvincible at that
 * point, so the invincible flag that ApplyDamage checks is settled before any projectile flies.
 * Update counts down the is_def0 and MOVE states that the skill methods start.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ShipControl : ShipControlBase
{
	/// <summary>
	/// Pins in the order front, back, left, right; null until Init runs, which BreakPin checks for.
	/// </summary>
	private GameObject[] spring;
    /// <summary>
    /// While true, ApplyDamage ignores every hit; set by SetInvincible and cleared by Init and
    /// InitAnnhilate.
    /// </summary>
    private bool invincible = false;
	/// <summary>
	/// Set once a queued attack is enough to destroy its target; while true, SetInvincible returns
	/// early and leaves both flags as they are.
	/// </summary>
	private bool isAnnihilate = false;


	private float shot_timer = 0;

    public bool IsAnnnhilate
    {
        get
        {
            return isAnnihilate;
        }
    }



    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int _index, BattleShipInfo _battle_ship_info, int bulletType, float _vector)
    {
        // Base initialisation must run first, because the pin lookup reads shipObject and the
        // collider and rigidbody come from battle_ship_info.
        Init(_index, _battle_ship_info, _vector);
		spring = new GameObject[4];
		// Pins are looked up by scene path under the ship's parent, so they must exist there as
		// FrontPin, BackPin, LeftPin and RightPin.
		string path = shipObject.transform.parent.gameObject.name;
		spring[0] = GameObject.Find(""+path+"/FrontPin");
		spring[1] = GameObject.Find(""+path+"/BackPin");
		spring[2] = GameObject.Find(""+path+"/LeftPin");
		spring[3] = GameObject.Find(""+path+"/RightPin");

		CapsuleCollider col = battle_ship_info.hit_obj.GetComponent<CapsuleCollider>();

		// Pins sit around the collision center: front and back at half the capsule height along z,
		// left and right at twice its radius along x; e.g. center (0,0,0), height 4, radius 1 puts
		// front at z=2, back at z=-2, left at x=-2, right at x=2.
		Vector3 center = GetCollisionCenter();
		float r = col.radius;
		float h = col.height;

		Vector3 pos = spring[0].transform.position;
		pos = center;
		pos.z = center.z + (h * 0.5f);
		spring[0].transform.position = pos;

		pos = spring[1].transform.position;
		pos = center;
		pos.z = center.z - (h * 0.5f);
		spring[1].transform.position = pos;

		pos = spring[2].transform.position;
		pos = center;
		pos.x = center.x - (r * 2.0f);
		spring[2].transform.position = pos;

		pos = spring[3].transform.position;
		pos = center;
		pos.x = center.x + (r * 2.0f);
		spring[3].transform.position = pos;


		// Every joint ties the ship's rigidbody to its pin with spring 300, damper 100 and
		// maxDistance 0, so the four together hold the ship near the center while letting it sway.
		for(int i = 0; i < spring.Length; i++)
		{
			SpringJoint sj = spring[i].GetComponent<SpringJoint>();
			sj.connectedBody = battle_ship_info.obj_ship.GetComponent<Rigidbody>();
			sj.spring = 300;
			sj.damper = 100;
			sj.maxDistance = 0;
		}

        // Clears any kill-confirmation state from an earlier use of this object.
        invincible = false;
        isAnnihilate = false;
    }

	/// <summary>
	/// Frees the ship: each existing pin joint is disconnected, then the rigidbody is made
	/// non-kinematic with gravity so it falls under physics.
	/// </summary>
	public override void BreakPin(){
		if(spring != null){
			for(int i = 0; i < spring.Length; i++)
			{
				if(spring[i] == null)
					continue;
				SpringJoint sj = spring[i].GetComponent<SpringJoint>();
				sj.connectedBody = null;
			}
		}
		Rigidbody rb = gameObject.GetComponent<Rigidbody>();
		rb.useGravity = true;
		rb.isKinematic = false;
	}

	/// <summary>
	/// 弾丸の作成
	/// </summary>
	public GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, AttackObject.TYPE type, GameObject[] ignore_object, bool is_upper, int ado_id){
		GameObject go = null;

		// Each type picks its prefab and behaviour component, and every new object is parented
		// under the shared attack object root.
		switch(type)
		{
		case AttackObject.TYPE.BULLET_NORMAL:
            // Bullets for the local player's index use the player prefab; any other index uses the
            // enemy prefab.
            if (index == BattleSceneManager.Instance.GetMyIndex())
            {
                go = Instantiate(AttackObjectManager.Instance.prefab_normal_bullet_player);
            }
            else
            {
                go = Instantiate(AttackObjectManager.Instance.prefab_normal_bullet_enemy);
            }
			go.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			NormalBullet nb = go.AddComponent<NormalBullet>();
			nb.Init(index, ignore_object);
			break;
		case AttackObject.TYPE.BULLET_RED:
			go = Instantiate(AttackObjectManager.Instance.prefab_bullet_magic);
			go.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			go.AddComponent<RedBullet>();
			break;
		case AttackObject.TYPE.BULLET_BLUE:
			go = Instantiate(AttackObjectManager.Instance.prefab_bullet_magic);
			go.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			go.AddComponent<BlueBullet>();
			break;
		case AttackObject.TYPE.BULLET_GREEN:
			go = Instantiate(AttackObjectManager.Instance.prefab_bullet_magic);
			go.transform.parent = AttackObjectManager.Instance.attack_object.transform;
			go.AddComponent<GreenBullet>();
			break;
        case AttackObject.TYPE.MISSILE_NORMAL:
            if (index == 0)
            {
                go = Instantiate(AttackObjectManager.Instance.prefab_normal_missile_player);
            }
            else
            {
                go = Instantiate(AttackObjectManager.Instance.prefab_normal_missile_enemy);
            }
            go.transform.parent = AttackObjectManager.Instance.attack_object.transform;
            NormalMissile nm = go.AddComponent<NormalMissile>();
            // is_upper and ado_id reach only missiles; ShotNormalMissile supplies its damage value
            // as ado_id.
            nm.Init(index, ignore_object, is_upper, ado_id);
            break;
        case AttackObject.TYPE.MISSILE_HOMING:
            break;
		default:
			break;
		}
        // Velocity is applied only when the prefab has a Rigidbody, and the object is then
        // registered with AttackObjectManager.
        go.transform.position = pos;
        Rigidbody rigidbody = go.GetComponent<Rigidbody>();
        if(rigidbody != null)
        {
            rigidbody.velocity = vel;
        }
        AttackObjectManager.Instance.Add(go);

		return(go);
	}


    /// <summary>
    /// 弾丸の作成
    /// </summary>
	public GameObject CreateHomingMissile(int index, Vector3 pos, Vector3 vel, Vector3 target_offset, int target_ship_id, bool is_upper, int ado_id, TargetMark.COLOR tmc){
        GameObject go = null;
        // For index 0, an inactive object already in AttackObjectList is reused if there is one,
        // with its collider and constant force turned back on; otherwise a new white missile is
        // instantiated.
        if (index == 0)
        {
            go = AttackObjectManager.Instance.AttackObjectList.Where(ao => ao != null).Where(go2 => go2.activeSelf == false).FirstOrDefault();
            if (go == null)
            {
                go = Instantiate(AttackObjectManager.Instance.prefab_normal_missile_white);
            }
            else
            {
                go.SetActive(true);
                go.GetComponent<SphereCollider>().enabled = true;
                go.GetComponent<ConstantForce>().enabled = true;
            }
            AttackObjectManager.SetAttackObjectColor(go, tmc);

            GameObject trail = null;
            // The trail is the fever effect while the fever gauge is active, and otherwise the
            // red, green or blue effect matching tmc.
            if (FeverGauge.Instance.IsFever())
            {
                trail = Instantiate(AttackObjectManager.Instance.prf_attack_effect_f);
            }
            else
            {
                switch (tmc)
                {
                    case TargetMark.COLOR.RED: trail = Instantiate(AttackObjectManager.Instance.prf_attack_effect_r); break;
                    case TargetMark.COLOR.GREEN: trail = Instantiate(AttackObjectManager.Instance.prf_attack_effect_g); break;
                    case TargetMark.COLOR.BLUE: trail = Instantiate(AttackObjectManager.Instance.prf_attack_effect_b); break;
                }
            }
            // The trail is attached at the missile's origin and set to autodestruct.
            trail.transform.parent = go.transform;
            trail.transform.localPosition = Vector3.zero;
            TrailRenderer tr = trail.GetComponent<TrailRenderer>();
            tr.autodestruct = true;
        }
        else
        {
            go = Instantiate(AttackObjectManager.Instance.prefab_normal_missile_enemy);
        }	
		go.transform.parent = AttackObjectManager.Instance.attack_object.transform;
        HomingMissile hm = go.AddComponent<HomingMissile>();
        // Holds this ship's hit object and every enemy ship except the target, and is passed to
        // HomingMissile.Init; e.g. with enemies A, B and C and target B it holds the own hit
        // object, A and C.
        List<GameObject> collision_objects = new List<GameObject>();
        collision_objects.Add(battle_ship_info.hit_obj);
        EnemyShip m_target_ship = BaseSingleton<EnemyShipManager2>.Instance.SearchEnemeyShip(target_ship_id);
        foreach (var es in BaseSingleton<EnemyShipManager2>.Instance.EnemyShipList)
        {
            if (m_target_ship.ship != es.ship)
            {
                collision_objects.Add(es.ship);
            }
        }
        hm.Init(index, collision_objects.ToArray(), target_ship_id, vel, target_offset, is_upper, ado_id);
        go.transform.position = pos;

        // A reused pooled object is already in the list, so only new objects are added, which
        // keeps each object registered once.
        if (!AttackObjectManager.Instance.AttackObjectList.Contains(go))
        {
            AttackObjectManager.Instance.Add(go);
        }
        return (go);
    }

	/// <summary>
	/// 弾撃ち（ナーフ）
	/// </summary>
	public void ShotBullet(int index, GameObject target, AttackObject.TYPE bullet_type, int bullet_num = 3){
        // No volley starts while the is_def0 skill is running.
        if (is_def0)
            return;
		ShotNormalBullet snb = gameObject.AddComponent<ShotNormalBullet>();
        snb.Init(index, target, bullet_type, bullet_num);
	}

	/// <summary>
	/// ミサイル撃ち（ナーフ）
	/// </summary>
	public void ShotMissile(int index, GameObject target, AttackObject.TYPE missile_type, float arrival_time){
        if (is_def0)
            return;
        // The integer Random.Range excludes its upper bound, so values 0 to 4 out of 0 to 9 give
        // an even chance of ShotNormalMissile (damage 0) or ShotNormalMissile2 (arrival_time).
        if (Random.Range(0, 10) < 5)
        {
            ShotNormalMissile snm = gameObject.AddComponent<ShotNormalMissile>();
            snm.Init(index, target, missile_type, 0);
        }
        else
        {
            ShotNormalMissile2 snm2 = gameObject.AddComponent<ShotNormalMissile2>();
            snm2.Init(index, target, missile_type, arrival_time);
        }
	}

    /// <summary>
    /// スキル
    /// </summary>
    public void MoveDef0(GameObject target)
    {
        // Starts the is_def0 state, which Update ends after 5 seconds; a call while it runs does
        // not restart the timer.
        if (is_def0)
            return;
        is_def0 = true;
    }

	/// <summary>
	/// スキル
	/// </summary>
	public void MoveDef1(GameObject target, int no_collision_index){
        // Only a ship in NORMAL status can start a dodge, so a call made during MOVE is ignored.
        if (status != STATUS.NORMAL)
            return;

        Animation ani = gameObject.GetComponent<Animation>();

        anim_offset = gameObject.transform.localPosition;
        // The clip depends on which side of this ship the target lies, as given by CheckSide:
        // positive plays kaihi, otherwise kaihi_R.
        int side = CheckSide(gameObject, target);

        if (side > 0)
        {
            ani.Play("kaihi");
        }
        else
        {
            ani.Play("kaihi_R");
        }
        
        // MOVE makes Update suppress the opposing side's shots until 5 seconds have passed.
        status = STATUS.MOVE;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Awake(){
		base.Awake();

        // The Animation component is created here with playAutomatically off, so the two dodge
        // clips play only when MoveDef1 starts them by name.
        Animation ani = gameObject.AddComponent<Animation>();
        if (ani != null)
        {
            ani.playAutomatically = false;

            AnimationClip animClip = AnimationManager.Instance.kaihi_l;
            ani.AddClip(animClip, "kaihi");

            animClip = AnimationManager.Instance.kaihi_r;
            ani.AddClip(animClip, "kaihi_R");
        }
	}

    private void Start()
    {
    }

    /// <summary>
    /// Tweenデリゲート呼び出し
    /// </summary>
    /// <param name="message"></param>
    private void StartHandler(string message)
    {
        DebugUtils.Log("StartHandler");
    }

    /// <summary>
    /// Tweenデリゲート呼び出し
    /// </summary>
    /// <param name="message"></param>
    private void CompleteHandler(string message)
    {
        DebugUtils.Log("CompleteHandler");
        // Puts the ship back in NORMAL without waiting for the 5 second timer in Update.
        status = STATUS.NORMAL;
    }
    
    /// <summary>
    /// 更新
    /// </summary>
    public override void Update()
    {
        base.Update();

        MoveUpDown();

        if (is_def0)
        {
            // def0_time accumulates frame time, and once it passes 5 seconds it is reset and the
            // skill ends.
            def0_time += Time.deltaTime;
            if (def0_time > 5.0f)
            {
                def0_time = 0;
                is_def0 = false;
            }
        }

        if (status == STATUS.MOVE)
        {
            BattleSceneManager bsm = BattleSceneManager.Instance;

            // ~index & 1 turns 0 into 1 and 1 into 0, so each frame of the dodge disables
            // colliders on the other side's normal bullets and missiles.
            int index = ~this.index & 1;
            bsm.attack_object_manager.SetColliderEnable(index, AttackObject.TYPE.BULLET_NORMAL, false);
            bsm.attack_object_manager.SetColliderEnable(index, AttackObject.TYPE.MISSILE_NORMAL, false);

            move_time += Time.deltaTime;
            // After 5 seconds in MOVE, the ship's own capsule collider is re-enabled and the timer
            // is reset for the next dodge.
            if (move_time > 5.0f)
            {
                CapsuleCollider cc = gameObject.GetComponent<CapsuleCollider>();
                cc.enabled = true;

                move_time = 0;
                status = STATUS.NORMAL;
            }
        }
    }

    /// <summary>
    /// 当たり判定
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
    }




    
    /// <summary>
    /// 敵にダメージを与える
    /// </summary>
    public bool ShotTargetBullet(int index, GameObject target, AttackObject.TYPE bullet_type, TargetMark.COLOR[] target_color, int bullet_num, int damage)
    {
        ShipControlBase sc = target.GetComponent<ShipControlBase>();
        Vector3 center = sc.GetCollisionCenter();

        // Nothing is queued when the target's collision center is off screen or under viewport
        // depth 0.3; e.g. a view x of 1.2 returns false.
        Vector3 view_pos = QuestCameraManager.Instance.WorldToViewPoint(center);
        if (view_pos.z < 0.3f || view_pos.x < 0 || view_pos.x > 1 || view_pos.y < 0 || view_pos.y > 1)
        {
            return false;
        }

        // The damage is registered first so that its index can be handed to the shooter component.
        AttackDamageObject add = new AttackDamageObject(damage, gameObject, target);
        int damage_index = AttackDamageManager.Instance.AddAttackDamageObject(add);

        EnemyShipControl esc = target.GetComponent<EnemyShipControl>();
        SetInvincible(damage, esc);

        // Other types fire through ShotPlayerTargetBullet with the first color only, while normal
        // missiles fire homing missiles at the enemy's ship_id with all colors.
        if (bullet_type != AttackObject.TYPE.MISSILE_NORMAL)
        {
            ShotPlayerTargetBullet sptb = gameObject.AddComponent<ShotPlayerTargetBullet>();
            sptb.Init(index, target, bullet_type, -1, target_color[0], 3, damage_index);
        }
        else
        {
            ShotHomingMissile shm = gameObject.AddComponent<ShotHomingMissile>();
            shm.Init(esc.ship_id, target_color, damage_index);
        }
        return true;
    }

    public override void ApplyDamage(long damage)
    {
        // A dead or invincible ship takes no damage at all.
        if (IsDead() || invincible)
            return;

        // Ratio and HP are read before the base class subtracts damage, so the drop across the
        // low-HP mark can be detected afterwards.
        float ratio = GetHpRatio();
        long prev_hp = NowHP;

        base.ApplyDamage(damage);

        GameWork gw = BaseSingleton<GameWork>.Instance;
        // A hit that would empty HP is undone: in the NORMAL tutorial type HP becomes the value
        // from PartsSkillManager.Category102, and in other types it becomes 1.
        if (NowHP <= 0)
        {
            if (gw.quest_battle_work.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.NORMAL)
            {
                NowHP = prev_hp;
                NowHP = (long)PartsSkillManager.Instance.Category102();  
            }
            else
            {
                NowHP = 1;
            }
        }

        float cur_ratio = GetHpRatio();
        // The warning sound plays only when HP crosses the 10% mark; e.g. 0.15 to 0.08 plays it,
        // but 0.08 to 0.05 does not.
        if (ratio > 0.1f && cur_ratio <= 0.1f  && NowHP > 0)
        {
            SoundManager.PlaySound("se_1034", true);
        }
    }

    private void SetInvincible(int damage, EnemyShipControl esc)
    {
        if (IsAnnnhilate)
            return;

        // With several enemies alive, only a hit that would finish the boss during a boss phase
        // with end condition 2 sets both flags, and any other hit clears them.
        if (BaseSingleton<EnemyShipManager2>.Instance.AlivalEnemyCount > 1)
        {
            if (BaseSingleton<BattlePhaseManager>.Instance.IsBossPhase && BaseSingleton<BattlePhaseManager>.Instance.CurrentBatlePhase.battle_end_condition == 2 && esc.IsBoss)
            {

                if (esc.NowHP <= damage)
                {
                    isAnnihilate = true;
                    invincible = true;
                }
                else
                {
                    isAnnihilate = false;
                    invincible = false;
                }
            }
            else
            {
                isAnnihilate = false;
                invincible = false;
            }
        }
        else
        {
            // With one enemy left, a hit that reaches its HP sets isAnnihilate, and invincibility
            // follows only for a boss; e.g. HP 50 and damage 60 on a non-boss gives isAnnihilate
            // true and invincible false.
            isAnnihilate = esc.NowHP <= damage;
            invincible = IsAnnnhilate && esc.IsBoss;
        }
    }

    /// <summary>
    /// Sets invincible directly and leaves isAnnihilate unchanged.
    /// </summary>
    public void SetInvincible(bool value)
    {
        invincible = value;
    }

    /// <summary>
    /// Clears both flags so that SetInvincible evaluates again on the next shot.
    /// </summary>
    public void InitAnnhilate()
    {
        isAnnihilate = false;
        invincible = false;
    }

}
