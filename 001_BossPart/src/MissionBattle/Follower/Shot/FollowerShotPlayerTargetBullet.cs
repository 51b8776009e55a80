/*
 * Fires a single bullet from this ship at a target, then removes itself. Init stores the shot
 * parameters and switches to UPDATE. Start aims at the target's collision center and derives one
 * start velocity. The first Update after that builds the bullet through CreateBullet from the
 * ship's current collision center and destroys this component. CreateBullet picks the prefab and
 * behaviour component by FollowerAttackObject.TYPE and index, then places the object and sets its
 * Rigidbody velocity.
 */
using UnityEngine;
using System.Linq;
using MissionBattle.Follower.Battle;

namespace MissionBattle.Follower.Shot
{


/// <summary>
/// プレイヤー側のターゲット弾
/// </summary>
public class FollowerShotPlayerTargetBullet : MonoBehaviour
{
    /// <summary>
    /// 発射間隔
    /// </summary>
    const float SHOT_INTERVAL = 0.0f;

    enum STEP
    {
        INIT,
        UPDATE,
        END
    }
    /// <summary>
    /// In CreateBullet, 0 selects player-side prefabs and pooling, and any other value selects
    /// enemy-side ones.
    /// </summary>
    int index;
    GameObject target = null;
    FollowerAttackObject.TYPE bullet_type;

    float timer;
    STEP step;

    // 発射位置保存用
    GameObject[] shotPoint;
    float[] shot_lag;         // 発射遅延
    bool[] is_shot;           // 発射フラグ
    Vector3 shot_vel;      // 初速保存用

    /// <summary>
    /// Forwarded to the bullet's Init as the ID of the firing ship.
    /// </summary>
    int ship_id = 0;

    /// <summary>
    /// Used for the bullet's color and, outside fever, to choose the red (0), green (1) or blue (2)
    /// effect.
    /// </summary>
    int element = 0;

    int ado_id = 0;     // UniqueIDの管理番号

    /// <summary>
    /// Cached in Start; Update reads the firing position and the ship's hit object from it.
    /// </summary>
    FollowerShipControlBase m_pShipCtrlBase;

    // Use this for initialization
    void Awake()
    {
        timer = 0;
        step = STEP.INIT;
    }

    public void Init(int index, GameObject target, FollowerAttackObject.TYPE bullet_type, int ship_id, int element, int bullet_num, int ado_id)
    {
        this.index = index;
        this.target = target;
        this.bullet_type = bullet_type;
        this.ship_id = ship_id;
        this.element = element;
        this.ado_id = ado_id;

        // Without this call step stays INIT and Update never fires.
        step = STEP.UPDATE;
    }

	// Use this for initialization
	void Start ()
    {
        // ターゲットのコンポーネント取得
        FollowerShipControlBase target_control = target.GetComponent<FollowerShipControlBase>();
        // コリジョンの座標取得してローカルに保存
        Vector3 target_pos = target_control.GetCollisionCenter();

        FollowerShipControlBase my_control = gameObject.GetComponent<FollowerShipControlBase>();
        m_pShipCtrlBase = my_control;
        // コリジョンの座標取得してローカルに保存
        Vector3 my_pos = my_control.GetCollisionCenter();
        // Serves two roles: the offset added to each axis of the aim point, and the flight time in
        // seconds.
        float cal_power = 0.2f;
        // 離陸考慮してオフセット分を座標に追加する
        target_pos = target_pos + Vector3.one * cal_power;

        // 進行方向ベクトルから初速を求める
        Vector3 dir = target_pos - my_pos;
        float length = dir.magnitude;
        // The speed is chosen so the straight path takes 0.2 s: a distance of 10 gives a speed of
        // 50.
        float speed = length / cal_power;
        Vector3 vel = dir.normalized * speed;
        // 初速を保存
        shot_vel = vel;

        shot_lag = new float[1];
        float[] temp = new float[1];
        temp = ArrayUtil.ShuffleArray(temp);
        temp.CopyTo(shot_lag, 0);
    }

	// Update is called once per frame
    void Update()
    {
        // Read each frame, so the bullet leaves from where the ship is at firing time, while
        // shot_vel was aimed from its position in Start.
        Vector3 my_pos = m_pShipCtrlBase.GetCollisionCenter();

        switch(step)
        {
            case STEP.INIT:
                break;

            case STEP.UPDATE:
                // 発射開始したのでタイマー更新
                timer += Time.deltaTime;

                // Listing the ship's own hit object in the ignore list lets the bullet pass
                // through its shooter.
                GameObject[] ignore = new GameObject[1];
                ignore[0] = m_pShipCtrlBase.shipInfo.hit_obj;
                // This shot always uses is_upper false and the color MAX.
                CreateBullet(index, my_pos, shot_vel, bullet_type, ignore, ship_id, false, TargetBulletBase.TARGET_COLOR.MAX, ado_id);

                // 発射したので終了
                Destroy(this);
                // The component is only removed at the end of the frame; END keeps any later call
                // idle.
                step = STEP.END;
                break;

            case STEP.END:
                break;
        }
    }

	//=========================================================================
	// 弾作成
    //--
	// 引数	Vector3           pos          　　   作成位置
	//		Vector3           vel          　　   初速
	//		Follower.Battle.FollowerAttackObject.TYPE type              弾の種類
	//		GameObject[]      ignore_object　　   無視するオブジェクト配列
	//		int               ship_id      　　   ターゲットのID
	//		bool              is_upper     　　   上ミサイルかどうか
	//		TargetBulletBase.TARGET_COLOR  target_color   ターゲットの色
	//=========================================================================
	GameObject CreateBullet(int index, Vector3 pos, Vector3 vel, FollowerAttackObject.TYPE type, GameObject[] ignore_object, int ship_id, bool is_upper, TargetBulletBase.TARGET_COLOR target_color, int ado_id)
    {
		Debug.Log ("*****************************************CreateBullet:" + type);
        GameObject attack_obj = null;
        FollowerAttackObjectManager aows = FollowerAttackObjectManager.Instance;

        switch (type)
        {
            case FollowerAttackObject.TYPE.BULLET_NORMAL:
                
                // Index 0 is the player's shot and reuses a pooled object when one exists; any
                // other index builds an enemy bullet.
                if(index == 0)
                {
                    // 1発目はプール領域から取得する

                    // プール中から非アクティブを探して取得
                    attack_obj = aows.AttackObjectList.Where(go => go != null && !go.activeSelf).FirstOrDefault();
                    if(attack_obj == null)
                    {
                        // nullだったら新規作成
                        attack_obj = Instantiate(aows.prefab_normal_bullet_white) as GameObject;
                    }
                    else    // nullじゃなかったらSetActiveしてコンポーネント再利用すればいいんじゃね
                    {
                        // A reused object comes back with its SphereCollider on and its
                        // ConstantForce off, so state from its last use does not carry over.
                        attack_obj.SetActive(true);
                        attack_obj.GetComponent<SphereCollider>().enabled = true;
                        attack_obj.GetComponent<ConstantForce>().enabled = false;
                    }

                    // 属性色をセット
                    FollowerAttackObjectManager.SetAttackObjectColor(attack_obj, element);
                    
                    GameObject effect = null;
                    // Fever overrides the element and always uses the fever effect.
                    if(FeverGauge.Instance && FeverGauge.Instance.IsFever())
                    {
                        effect = Instantiate(aows.prf_attack_effect_f) as GameObject;
                    }
                    else
                    {
                        switch(element)
                        {
                            case 0:
                                effect = Instantiate(aows.prf_attack_effect_r) as GameObject;
                                break;

                            case 1:
                                effect = Instantiate(aows.prf_attack_effect_g) as GameObject;
                                break;

                            case 2:
                                effect = Instantiate(aows.prf_attack_effect_b) as GameObject;
                                break;
                        }
                    }

                    // The effect is parented at the bullet's origin so it moves with it.
                    effect.transform.parent = attack_obj.transform;
                    effect.transform.localPosition = Vector3.zero;
                    FollowerPlayerNormalBullet npnb = attack_obj.AddComponent<FollowerPlayerNormalBullet>();
                    npnb.Init(index, ignore_object, ship_id, target_color, ado_id);

                    // The Contains check keeps a reused pooled object from being registered twice.
                    if(!aows.AttackObjectList.Contains(attack_obj))
                    {
                        aows.Add(attack_obj);
                    }

                    SoundManager.Play3DSound("se_1031", pos);
                }
                else
                {
                    // 相手の弾生成
                    attack_obj = Instantiate(aows.prefab_normal_bullet_enemy) as GameObject;
                    // This enemy bullet is a FollowerTargetBulletBase, whose Start later reads the
                    // velocity set at the end of this method as its base speed.
                    FollowerTargetNormalBullet cnb = attack_obj.AddComponent<FollowerTargetNormalBullet>();
                    cnb.Init(index, ignore_object, ship_id, target_color, ado_id);
                }
                break;

            case FollowerAttackObject.TYPE.BULLET_RED:
                // The three colored bullets share one prefab and differ only in the component
                // added; each is parented under the manager's attack_object.
                attack_obj = Instantiate(aows.prefab_bullet_magic) as GameObject;
                attack_obj.transform.parent = aows.attack_object.transform;
                RedBullet rb = attack_obj.AddComponent<RedBullet>();
                rb.Init(index, ignore_object, ship_id, target_color, ado_id);
                break;

            case FollowerAttackObject.TYPE.BULLET_BLUE:
                attack_obj = Instantiate(aows.prefab_bullet_magic) as GameObject;
                attack_obj.transform.parent = aows.attack_object.transform;
                BlueBullet bb = attack_obj.AddComponent<BlueBullet>();
                bb.Init(index, ignore_object, ship_id, target_color, ado_id);
                break;

            case FollowerAttackObject.TYPE.BULLET_GREEN:
                attack_obj = Instantiate(aows.prefab_bullet_magic) as GameObject;
                attack_obj.transform.parent = aows.attack_object.transform;
                GreenBullet gb = attack_obj.AddComponent<GreenBullet>();
                gb.Init(index, ignore_object, ship_id, target_color, ado_id);
                break;

            case FollowerAttackObject.TYPE.MISSILE_NORMAL:
                // index again chooses between the player and enemy prefab; is_upper is passed on
                // only to NormalMissile.
                if(index == 0)
                {
                    attack_obj = Instantiate(aows.prefab_normal_missile_player) as GameObject;
                }
                else
                {
                    attack_obj = Instantiate(aows.prefab_normal_missile_enemy) as GameObject;
                }
                attack_obj.transform.parent = aows.attack_object.transform;
                NormalMissile nm = attack_obj.AddComponent<NormalMissile>();
                nm.Init(index, ignore_object, is_upper, ado_id);
                break;
            default:
                break;
        }
        // attack_obj is only assigned in the listed cases, so a type that falls to default reaches this
        // line with attack_obj still null.
        attack_obj.transform.position = pos;
        // Position and velocity are set after the component's Init, and the velocity only if the
        // object carries a Rigidbody.
        Rigidbody rigid = attack_obj.GetComponent<Rigidbody>();
        if (rigid != null)
        {
            rigid.velocity = vel;
        }
        return attack_obj;
    }
}
}
