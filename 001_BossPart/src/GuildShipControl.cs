/*
 * Drives a guild battle ship: it reacts to HP changes, sinks the ship with a looping explosion,
 * and spawns the components that fire bullets, missiles and effects. Awake adds two animation
 * clips and creates one explosion object kept under a shared ExplosionLoops root. Update keeps
 * that object on the ship's position, and OnDestroy removes it. Each volley is delegated by adding
 * a new shot component to this object and calling its Init.
 */
using UnityEngine;

public class GuildShipControl : ShipControlBase {
  private bool isExploding = false;
  private GameObject explosionObj;
  private float shot_timer = 0.0f;

  public override long NowHP {
    get {
      return base.NowHP;
    }
    set {
      // Any HP write above zero stops running iTween motion and snaps the ship back to
      // initial_position and initial_rotation, undoing a sink in progress. Zero or below starts
      // the sink.
      base.NowHP = value;
      if (NowHP <= 0) {
        BreakPin();
      } else {
        iTween.Stop(this.gameObject);
        this.gameObject.transform.position = initial_position;
        this.gameObject.transform.rotation = initial_rotation;
      }
    }
  }

  public void Init(int _index, BattleShipInfo _battle_ship_info, int bulletType, float _vector) {
    Init(_index, _battle_ship_info, _vector);
  }

  // オーバーライド
  public override void BreakPin() {
    // 旗艦（BOSS船）は沈まないままで
    if (battle_ship_info.GetType() == typeof(CapitalInfo)) {
      return;
    }

    PlayExplotion(battle_ship_info.obj_ship, 15.0f);
    // The explosion and the descent both last 15 seconds, lowering the ship to y -160.
    iTween.MoveTo(this.gameObject, iTween.Hash("y", -160.0f, "time", 15.0f, "easeType", iTween.EaseType.easeInSine));

    // 下方向の当たり判定OFF
    Collider[] childCollides = this.gameObject.GetComponentsInChildren<Collider>();
    foreach (Collider col in childCollides) {
      // Only the first collider object named Deck is moved to layer 0.
      if (col.gameObject.name == "Deck") {
        col.gameObject.layer = 0;
        break;
      }
    }
  }

  protected override void PlayExplotion(GameObject parts, float time = 6.0f) {
    // Calls made while an explosion is running are ignored. The flag clears when the timer
    // callback hides the object after time seconds.
    if (isExploding) {
      return;
    }

    explosionObj.SetActive(true);

    ParticleSystem particalsys = explosionObj.GetComponent<ParticleSystem>();
    if (particalsys != null) {
      particalsys.Play();
    }

    foreach (var particle in explosionObj.GetComponentsInChildren<ParticleSystem>()) {
      particle.Play();
    }

    isExploding = true;

    // タイマー
    CoroutineExtensions.WaitThenCallbackRoutine(this, time, () => {
      explosionObj.SetActive(false);
      isExploding = false;
    });
  }

  // ホーミングミサイル生成
  public GameObject CreateHomingMissile(int index, Vector3 pos, Vector3 vel, Vector3 target_offset, int target_ship_id, bool is_upper, int damage) {
    GameObject missileObj = null;
    // Index 0 uses the player missile prefab; every other index uses the enemy one.
    if (index == 0) {
      missileObj = GameObject.Instantiate(AttackObjectManager.Instance.prefab_normal_missile_player) as GameObject;
    } else {
      missileObj = GameObject.Instantiate(AttackObjectManager.Instance.prefab_normal_missile_enemy) as GameObject;
    }
    missileObj.transform.parent = AttackObjectManager.Instance.attack_object.transform;
    var homingMissile = missileObj.AddComponent<HomingMissile>();
    // The own ship's hit_obj is passed as the object to ignore.
    homingMissile.Init(index, new GameObject[]{battle_ship_info.hit_obj}, target_ship_id, vel, target_offset, is_upper, damage);
    missileObj.transform.position = pos;
    AttackObjectManager.Instance.Add(missileObj);

    return missileObj;
  }

  public void ShotBullet(int index, GameObject target, AttackObject.TYPE bullet_type, int bullet_num = 3) {
    if (is_def0) {
      return;
    }

    ShotNormalBullet shotBullet = base.gameObject.AddComponent<ShotNormalBullet>();
    shotBullet.Init (index, target, bullet_type, bullet_num);
  }

  // ミサイルかロケット発射
  public void ShotMissile(int index, GameObject target, AttackObject.TYPE missile_type, float arrival_time) {
    if (is_def0) {
      return;
    }

    // Random.Range with int bounds returns 0 to 9, so each missile kind is chosen on 5 of 10
    // outcomes. The first kind receives 0 instead of arrival_time.
    if (UnityEngine.Random.Range(0, 10) < 5) {
      ShotNormalMissile shotMissile = base.gameObject.AddComponent<ShotNormalMissile>();
      shotMissile.Init (index, target, missile_type, 0);
    } else {
      ShotNormalMissile2 shotMissile = base.gameObject.AddComponent<ShotNormalMissile2>();
      shotMissile.Init(index, target, missile_type, arrival_time);
    }
  }

  public override void Awake() {
    base.Awake();
    Animation anim = this.gameObject.GetComponent<Animation>();
    if (anim == null) {
      anim = this.gameObject.AddComponent<Animation>();
    }
    if (anim != null) {
      anim.playAutomatically = false;

      // 保管
      var anim_clip = AnimationManager.Instance.kaihi_l;
      anim.AddClip(anim_clip, "kaihi");
      anim_clip = AnimationManager.Instance.kaihi_r;
      anim.AddClip(anim_clip, "kaihi_R");
    }

    explosionObj = GameObject.Instantiate(EffectManager.Instance.prefab_explosive_loop) as GameObject;
    explosionObj.SetActive(false);
    isExploding = false;

    // The leading slash limits the search to root objects; the container is created only when
    // absent and is then shared by every ship's explosion object.
    GameObject explosions = GameObject.Find("/ExplosionLoops");
    if (explosions == null) {
      explosions = new GameObject("ExplosionLoops");
    }
    explosionObj.transform.parent = explosions.transform;
  }

  // Use this for initialization
  void Start() {
  }

  void OnDestroy() {
    if (explosionObj != null) {
      explosionObj.SetActive(false);
      GameObject.Destroy(explosionObj);
    }
  }

  void StartHandler (string message)
  {
    DebugUtils.Log("StartHandler");
  }
  void CompleteHandler (string message)
  {
    DebugUtils.Log("CompleteHandler");
    status = ShipControlBase.STATUS.NORMAL;
  }

  public void StartMoveUpDown(Vector3 base_pos) {
    // Sets the position that the NowHP setter restores on a positive HP write.
    initial_position = base_pos;
  }

  // Update is called once per frame
  public override void Update() {
    base.Update();

    if (battle_ship_info != null && battle_ship_info.obj_ship != null) {
      // Once the ship object falls below y -300, its rigidbody is made kinematic without gravity
      // so it stops falling.
      if (battle_ship_info.obj_ship.transform.position.y < -300f) {
        Rigidbody rigidbody = battle_ship_info.obj_ship.GetComponent<Rigidbody>();
        if (rigidbody != null) {
          rigidbody.useGravity = false;
          rigidbody.isKinematic = true;
        }
      }
    }

    // 爆発エフェクトの位置を合わせる
    if (explosionObj.activeSelf) {
      if (explosionObj.transform.position != this.transform.position) {
        explosionObj.transform.position = this.transform.position;
      }
    }
  }

  void OnCollisionEnter(Collision collision) {
  }
  
  public ShotPerformance ShotPerformance(int index, string effect_id) {
    ShotPerformance shotPerf = this.gameObject.AddComponent<ShotPerformance>();
    shotPerf.Init(index, effect_id);
    return shotPerf;
  }

  public DamagePerformance DamagePerformance(int index, GameObject attack_ship, GameObject damage_ship, string effect_id) {
    DamagePerformance damagePerf = this.gameObject.AddComponent<DamagePerformance>();
    damagePerf.Init(index, attack_ship, damage_ship, effect_id);
    return damagePerf;
  }

  public bool ShotTargetBullet(int index, GameObject target, AttackObject.TYPE bullet_type, TargetBulletBase.TARGET_COLOR target_color, int bullet_num, int damage) {
    var diff = target.transform.position - this.gameObject.transform.position;
    var dist = diff.magnitude;
    var right = Vector3.right;
    // dot is the cosine of the angle between the target direction and world right. Below cos 45° ≈
    // 0.707, no shot is made. For example, diff (3,4,0) gives 0.6 and returns false, while diff
    // (4,3,0) gives 0.8 and fires.
    var dot = Vector3.Dot(right, diff)/dist;
    var gosa_rad = Mathf.Cos(45f*Mathf.Deg2Rad); // 多少ならいいかな…
    if (Mathf.Abs(dot) < gosa_rad) {
      // 横にいる時は攻撃しない
      return false;
    }

    if (bullet_type != AttackObject.TYPE.MISSILE_NORMAL) {
      ShotPlayerBullet shotBullet = this.gameObject.AddComponent<ShotPlayerBullet>();
      shotBullet.Init (index, target, bullet_type, -1, target_color, 3, damage);
    } else {
      ShotHomingMissile shotMissile = this.gameObject.AddComponent<ShotHomingMissile>();
      // The homing missile is aimed by ship_id, so the target must carry an EnemyShipControl.
      EnemyShipControl esc = target.GetComponent<EnemyShipControl>();
      shotMissile.Init(esc.ship_id, new TargetMark.COLOR[]{TargetMark.COLOR.BLACK}, damage);
    }

    return true;
  }
}
