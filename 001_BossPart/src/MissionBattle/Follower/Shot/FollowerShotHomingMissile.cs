/*
 * Launches a volley of homing missiles from the ship this component sits on, one missile per entry
 * of the target_color array handed to Init. Init must run before Start, which splits the count
 * into an upper and a lower wave and stores each missile's launch delay, aim offset and ballistic
 * start velocity in row 0 or row 1 of the jagged arrays before switching to UPDATE. Update then
 * spawns each missile through FollowerPlayerShipControl.CreateHomingMissile once the shared timer
 * passes its delay. When every missile in both rows has gone, it destroys the temporary shot
 * points and removes this component.
 */
using UnityEngine;
using System.Collections.Generic;
using MissionBattle.Follower.Battle;

namespace MissionBattle.Follower.Shot
{
/// <summary>
/// プレイヤーのホーミングミサイル
/// </summary>
public class FollowerShotHomingMissile : MonoBehaviour
{
    /// <summary>
    /// 発射間隔
    /// </summary>
    const float SHOT_INTERVAL = 0.1f;

    /// <summary>
    /// 重力
    /// </summary>
    const float GRAVITY = -98f;

    /// <summary>
    /// INIT waits for Start, UPDATE fires missiles frame by frame, and END idles until the
    /// component is gone.
    /// </summary>
    enum STEP
    {
        INIT,
        UPDATE,
        END
    }
    STEP step;
    /// <summary>
    /// Passed to both wave setups.
    /// </summary>
    FollowerAttackObject.TYPE missile_type;
    /// <summary>
    /// Equals target_color.Length; drives the upper/lower split and the choice between the
    /// single-shot and multi-shot sounds.
    /// </summary>
    int bullet_num;
    GameObject target = null;
    /// <summary>
    /// Seconds since firing began, compared against each entry of shot_lag.
    /// </summary>
    float timer;

    MissileCamera mc = null;

    int ado_id = 0;     // UniqueIDの管理番号

    /// <summary>
    /// One color per missile, consumed in firing order through target_color_count.
    /// </summary>
    TargetMark.COLOR[] target_color;
    
    // シューティングプレイヤー用
    FollowerPlayerShipControl m_pShipCtrl = null;

    // 使用済みのターゲットの色の数
    int target_color_count = 0;

    // 2次元配列で使用する方が後々処理が簡単になると思ったので2次元配列で使用しています。
    float[][] shot_lag = new float[2][];         // ミサイルの発射遅延
    /// <summary>
    /// Row 0 is the upper wave and row 1 the lower wave in this and the neighbouring jagged arrays;
    /// within a row, index i refers to the same missile in every array.
    /// </summary>
    bool[][] is_shot = new bool[2][];            // ミサイルを発射したか？
    Vector3[][] shot_vel = new Vector3[2][];     // ミサイルの初速
    /// <summary>
    /// Only z is non-zero here: the random sideways shift of the aim point, which is handed on to
    /// CreateHomingMissile.
    /// </summary>
    Vector3[][] target_offset = new Vector3[2][]; // ミサイルのターゲットのオフセット

    /// <summary>
    /// Empty GameObjects marking launch positions, destroyed once the whole volley has fired.
    /// </summary>
    GameObject[][] shotPoint = new GameObject[2][];

    // Use this for initialization
    void Awake()
    {
        timer = 0;
        step = STEP.INIT;
    }
    public void Init(GameObject target, TargetMark.COLOR[] target_color, int ado_id)
    {
        this.target = target;
        this.missile_type = FollowerAttackObject.TYPE.MISSILE_HOMING;
        this.target_color = target_color;
        // Start reads bullet_num for the wave split, so Init has to be called before Start runs.
        bullet_num = target_color.Length;
        this.ado_id = ado_id;
    }

	// Use this for initialization
	void Start ()
	{
        // m_pShipCtrl must live on this same GameObject; Update spawns every missile through it.
        m_pShipCtrl = gameObject.GetComponent<FollowerPlayerShipControl>();

        int index = 0;
        // Splits the missiles across two waves, with the upper wave taking the extra one on an odd
        // count: 5 gives upper_num = 3 and lower_num = 2, 1 gives upper_num = 1 and lower_num = 0.
        int upper_num = (bullet_num + 1) / 2;      // 忘れないように、素数は1,0順で使用
        int lower_num = bullet_num - upper_num;

        // 上段
        ShotUpperMissile(index, target, missile_type, upper_num);
        // 下段 上段のTYPEを使用する
        ShotDownerMissile(index, target, missile_type, lower_num);
        // Update only starts counting and firing after both rows have been built here.
        step = STEP.UPDATE;
    }

    //=========================================================================
    // 弾の初速を求める
    //--
    // 引数	Vector3 shot_pos		発射開始位置
    //		Vector3 target_pos		狙撃ターゲット開始位置
    //		float gravity			重力初速
    // 戻り値	Vector3		計算した初速
    //=========================================================================
    Vector3 CalcShotVel(Vector3 shot_pos, Vector3 target_pos, float gravity)
    {
        // ターゲットの位置と狙撃位置の開始位置の差で方向を飛ばすのでXZの長さを短くして縦に飛ばさないようにする
        Vector3 dir_xz = target_pos - shot_pos;
        // Zeroing y keeps height out of the horizontal speed; the vertical part is solved
        // separately below.
        dir_xz.y = 0;

        // 狙撃位置のY高さを取得
        float shot_y = shot_pos.y;
        float target_y = target_pos.y;

        // ターゲットのXZの距離と発射までの射程距離を設定して移動距離を求める
        float distance = dir_xz.magnitude;
        // The flight time is fixed at one second, so a farther target gets a faster shot rather
        // than a longer flight.
        float time = 1.0f;
        // For example, a horizontal distance of 20 gives speed_xz = 20.
        float speed_xz = distance / time;
        Vector3 vel = dir_xz.normalized * speed_xz;

        float gravity_acceleration = gravity;
        // Solves target_y = shot_y + v·t + ½·g·t² for v. With shot_y 0, target_y 10 and gravity
        // −98 this gives (10 + 49) / 1 = 59 upward; with +98, as the lower wave passes, it gives
        // 10 − 49 = −39, a downward start. The missile only lands on the aim point if it actually
        // feels this same gravity, which Update applies through ConstantForce.
        float speed_y = (target_y - shot_y - 0.5f * gravity_acceleration * time * time) / time;
        vel.y = speed_y;
        return vel;
    }

    //=========================================================================
    // 第一発射ミサイルの上段
    //--
    // 引数	int                                         index	発射番号
    //		GameObject                                  target	ターゲット
    //		FollowerAttackObject.TYPE                   missile_type	パターン名
    //		int                                         shot_num	発射の予定数
    //=========================================================================
    void ShotUpperMissile(int index, GameObject target, FollowerAttackObject.TYPE missile_type, int shot_num)
    {
        // Both the launch position here and the firing in Update rely on this GameObject carrying
        // FollowerPlayerShipControl.
        FollowerPlayerShipControl plc = gameObject.GetComponent<FollowerPlayerShipControl>();
        Vector3 target_pos = Vector3.zero;

        // 初速の計算にターゲットの座標を使用する
        CapsuleCollider cc = null;
        // ターゲットのコンポーネント取得
        FollowerShipControlBase target_control = target.GetComponent<FollowerShipControlBase>();
        // If the target has no FollowerShipControlBase, target_pos stays at the origin and cc
        // stays null, so the shots get no spread.
        if(target_control != null)
        {
            // コリジョンの座標取得
            target_pos = target_control.GetCollisionCenter();
            // コリジョンのカプセルコライダー取得
            cc = target_control.shipInfo.hit_obj.GetComponent<CapsuleCollider>();
        }

        // 発射位置を作成
        GameObject[] shot_points = new GameObject[shot_num];
        // Every shot point starts at the ship's own collision center, so all missiles in the wave
        // leave from the same spot.
        Vector3 pos = plc.GetCollisionCenter();
        for (int i = 0; i < shot_points.Length; i++)
        {
            shot_points[i] = new GameObject("ShotPoint");
            Vector3 localpos = pos;
            shot_points[i].transform.position = localpos;
        }

        // Kept so that Update can read each launch position and destroy the objects at the end.
        shotPoint[0] = shot_points;

        // 発射で必要な情報を取得する為に初期化
        shot_lag[0] = new float[shot_points.Length];
        is_shot[0] = new bool[shot_points.Length];

        // ヌルチェック
        int collect = 0;
        // Every element was just created, so collect ends up equal to shot_num and the i < collect
        // test below always passes.
        for (int i = 0; i < shot_points.Length; i++)
        {
            if (shot_points[i] != null)
            {
                collect++;
            }
        }

        // 発射遅延の一時配列
        float[] temp = new float[collect];

        // 初速を取る為に正確な弾数を初期化
        shot_vel[0] = new Vector3[collect];
        // 初速を取る為に正確な弾数を初期化
        target_offset[0] = new Vector3[collect];

        for (int i = 0; i < shot_points.Length; i++)
        {
            if (i < collect)
            {
                // Base delays rise in 0.1 s steps: three missiles get 0, 0.1 and 0.2.
                temp[i] = SHOT_INTERVAL * i;

                // Each missile aims at its own shifted copy of the target center. The velocity
                // solve below uses GRAVITY (−98), the same downward pull that Update gives upper
                // missiles.
                Vector3 aim_pos = target_pos;
                // Half the capsule height minus the radius is the length of its straight middle
                // section on each side of the center; a height of 4 and a radius of 1 give a
                // spread of ±1 along z.
                float target_distanc = (cc != null) ? (cc.height * 0.5f - cc.radius) : 0f;

                float offset = target_distanc;
                // A spread of 0 becomes Random.Range(0, 0), which returns 0.
                float rand = Random.Range(-offset, offset);
                aim_pos.z += rand;
                // 飛行経路計算用に座標をずらしたのを保存
                target_offset[0][i] = Vector3.zero;
                target_offset[0][i].z = rand;

                // 進行方向への初速を計算
                shot_vel[0][i] = CalcShotVel(shot_points[i].transform.position, aim_pos, GRAVITY);
            }
            // 発射フラグ初期化
            is_shot[0][i] = false;
        }

        // 遅延シャッフル
        temp = ArrayUtil.ShuffleArray(temp);
        // The array returned by ArrayUtil.ShuffleArray is copied into shot_lag[0]; the lengths
        // agree because collect equals shot_points.Length.
        temp.CopyTo(shot_lag[0], 0);
    }

    //=========================================================================
    // 第二発射ミサイルの下段
    //--
    // 引数	int                                         index	発射番号
    //		GameObject                                  target	ターゲット
    //		FollowerAttackObject.TYPE                   missile_type	パターン名
    //		int                                         shot_num	発射の予定数
    //=========================================================================
    void ShotDownerMissile(int index, GameObject target, FollowerAttackObject.TYPE missile_type, int shot_num)
    {
        // Mirrors ShotUpperMissile but fills row 1, and solves the start velocity with −GRAVITY
        // (+98). That upward pull matches the force Update applies to lower missiles, which gives
        // these missiles a downward launch as traced in CalcShotVel.
        FollowerPlayerShipControl plc = gameObject.GetComponent<FollowerPlayerShipControl>();
        Vector3 target_pos = Vector3.zero;

        // 初速の計算にターゲットの座標を使用する
        CapsuleCollider cc = null;
        // ターゲットのコンポーネント取得
        FollowerShipControlBase target_control = target.GetComponent<FollowerShipControlBase>();
        if(target_control != null)
        {
            // コリジョンの座標取得
            target_pos = target_control.GetCollisionCenter();
            // コリジョンのカプセルコライダー取得
            cc = target_control.shipInfo.hit_obj.GetComponent<CapsuleCollider>();
        }

        // 発射位置を作成
        GameObject[] shot_points = new GameObject[shot_num];
        Vector3 pos = plc.GetCollisionCenter();
        for (int i = 0; i < shot_points.Length; i++)
        {
            shot_points[i] = new GameObject("ShotPoint");
            Vector3 localpos = pos;
            shot_points[i].transform.position = localpos;
        }

        // shot_num is 0 when only one missile is fired; row 1 then holds empty arrays and the
        // lower loop in Update does nothing.
        shotPoint[1] = shot_points;

        // 発射で必要な情報を取得する為に初期化
        shot_lag[1] = new float[shot_points.Length];
        is_shot[1] = new bool[shot_points.Length];

        // ヌルチェック
        int collect = 0;
        for (int i = 0; i < shot_points.Length; i++)
        {
            if (shot_points[i] != null)
            {
                collect++;
            }
        }

        // 発射遅延の一時配列
        float[] temp = new float[collect];

        // 初速を取る為に正確な弾数を初期化
        shot_vel[1] = new Vector3[collect];
        // 初速を取る為に正確な弾数を初期化
        target_offset[1] = new Vector3[collect];

        for (int i = 0; i < shot_points.Length; i++)
        {
            if (i < collect)
            {
                // Delays restart from 0 for this wave, so the first lower missile can fire on the
                // same frame as the first upper one.
                temp[i] = SHOT_INTERVAL * i;

                Vector3 aim_pos = target_pos;
                float target_distanc = (cc != null) ? (cc.height * 0.5f - cc.radius) : 0f;

                float offset = target_distanc;
                float rand = Random.Range(-offset, offset);
                aim_pos.z += rand;

                // 飛行経路計算用に座標をずらしたのを保存
                target_offset[1][i] = Vector3.zero;
                target_offset[1][i].z = rand;

                // 進行方向への初速を計算
                shot_vel[1][i] = CalcShotVel(shot_points[i].transform.position, aim_pos, -GRAVITY);
            }
            // 発射フラグ初期化
            is_shot[1][i] = false;
        }

        // 遅延シャッフル
        temp = ArrayUtil.ShuffleArray(temp);
        temp.CopyTo(shot_lag[1], 0);
    }

	// Update is called once per frame
    void Update()
    {
        // Passed to CreateHomingMissile as the shot index for every missile.
        int index = 0;

        switch (step)
        {
            case STEP.INIT:
                break;

            case STEP.UPDATE:
                // 発射開始したのでタイマー更新
                timer += Time.deltaTime;

                // Any missile still waiting in either row clears this, so the volley only ends
                // once both loops find every flag set.
                bool is_end = true;
                Vector3 gravity = new Vector3(0.0f, 0.0f, 0.0f);
                // 2次元配列を考慮して[0]
                for (int i = 0; i < is_shot[0].Length; i++)
                {
                    // Each missile fires at most once, on the first frame the timer reaches its
                    // delay; a long frame can release several at once.
                    if (!is_shot[0][i] && (timer >= shot_lag[0][i]))
                    {
                        if (shotPoint[0][i] != null)
                        {
                            // 進路決定用ターゲットポストを取得
                            TargetMark.COLOR color = target_color[target_color_count];
                            // Upper missiles due on a frame take their colors before lower ones.
                            // At most bullet_num colors are used in total, which stays within
                            // target_color.
                            target_color_count++;

                            GameObject m = m_pShipCtrl.CreateHomingMissile(index, shotPoint[0][i].transform.position, shot_vel[0][i], target_offset[0][i], target, true, ado_id, color);
                            Rigidbody r = m.GetComponent<Rigidbody>();
                            ConstantForce cf = m.GetComponent<ConstantForce>();
                            // A ConstantForce of mass × GRAVITY gives an acceleration of exactly
                            // GRAVITY whatever the mass, which is the value CalcShotVel assumed
                            // for the upper wave.
                            gravity.y = r.mass * GRAVITY;
                            cf.force = gravity;
                            if (mc != null)
                            {
                                mc.RegistUpperMissile(m);
                            }

                            // With several missiles each launch plays the volley sound; a lone
                            // missile plays a different one.
                            if(bullet_num > 1)
                            {
                                SoundManager.Play3DSound("se_1015", shotPoint[0][i].transform.position, true);
                            }
                            else
                            {
                                SoundManager.Play3DSound("se_1031", shotPoint[0][i].transform.position, true);
                            }
                        }
                        // Set even when the shot point is null, so a missing point cannot hold up
                        // the end of the volley.
                        is_shot[0][i] = true;
                    }
                    if (!is_shot[0][i])
                    {
                        is_end = false;
                    }
                }

                for (int i = 0; i < is_shot[1].Length; i++)
                {
                    if (!is_shot[1][i] && (timer >= shot_lag[1][i]))
                    {
                        if (shotPoint[1][i] != null)
                        {
                            // 進路決定用ターゲットポストを取得
                            TargetMark.COLOR color = target_color[target_color_count];
                            target_color_count++;

                            GameObject m = m_pShipCtrl.CreateHomingMissile(index, shotPoint[1][i].transform.position, shot_vel[1][i], target_offset[1][i], target, false, ado_id, color);
                            Rigidbody r = m.GetComponent<Rigidbody>();
                            ConstantForce cf = m.GetComponent<ConstantForce>();
                            // An upward acceleration of 98, matching the −GRAVITY that CalcShotVel
                            // used for the lower wave.
                            gravity.y = r.mass * -GRAVITY;
                            cf.force = gravity;

                            if (bullet_num > 1)
                            {
                                SoundManager.Play3DSound("se_1035", shotPoint[1][i].transform.position, true);
                            }
                            else
                            {
                                SoundManager.Play3DSound("se_1031", shotPoint[1][i].transform.position, true);
                            }
                        }
                        is_shot[1][i] = true;
                    }
                    if (!is_shot[1][i])
                    {
                        is_end = false;
                    }
                }

                // 弾の発射位置オブジェクトが何時までも消えないのでここで削除を命令
                if (is_end)
                {
                    // Both rows exist once Start has run, even if one of them is empty.
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < shotPoint[i].Length; j++)
                        {
                            Destroy(shotPoint[i][j]);
                        }
                    }
                    // 全部発射したので自分を削除して終了する
                    Destroy(this);
                    // Destroy(this) removes only this component, at the end of the frame, and
                    // leaves the ship in place; END leaves any later call idle.
                    step = STEP.END;
                }
                break;

            case STEP.END:
                break;
        }
    }
}
}
