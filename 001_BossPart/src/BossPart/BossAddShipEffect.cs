/*
 * Scatters repeated particle effects over a set of ship objects for a fixed time, then removes
 * itself. Init loads the effect prefab and adds one PassageTimer per ship to this GameObject, each
 * armed with a random delay, so Init must run before the first Update. Each frame AddEffect counts
 * a shared time budget down. Whenever a ship's timer fires, it spawns the effect at a random point
 * inside that ship's bounds and schedules the effect's destruction after its particle lifetime. It
 * then re-arms that timer and may play a sound chosen by the effect name.
 */
using UnityEngine;

namespace BossPart
{
    public class BossAddShipEffect : MonoBehaviour
    {
        enum STEP{
            INIT = 0,	// 初期化
            UPDATE,		// 更新中
            END,		// 終了
        }
        
        // 追加エフェクトのプレハブ
        private GameObject add_effect_prf;
        // 追加エフェクトのタイマー
        private float add_effect_timer = 0f;
        // 追加エフェクトの時間管理用クラス
        private PassageTimer[] passage_timer;
        // 追加エフェクトの対象オブジェクト
        private GameObject[] ship_obj;
        // 付与エフェクトの名前
        private string add_effect_prf_name;
        // 付与エフェクトの間隔
        private float interval;
        // 鳴らすSEの回数
        private int se_call_cnt;
        // 付与したオブジェクトからのカメラ
        private GameObject oriented_camera;

        void Awake()
        {
        }

        public void Init(string add_effect_prf_name, GameObject[] ship_obj, float add_effect_timer, float interval = 1.5f, GameObject oriented_camera = null)
        {
            add_effect_prf = BossEffectManager.Instance.LoadEffectPrefab(add_effect_prf_name);
            this.ship_obj = ship_obj;
            this.interval = interval;
            this.add_effect_prf_name = add_effect_prf_name;
            this.oriented_camera = oriented_camera;

            this.add_effect_timer = add_effect_timer;

            // 時間管理用クラスの登録
            passage_timer = new PassageTimer[ship_obj.Length];
            // There is one timer per ship, matched to ship_obj by index. Each starts at a random
            // delay between 0 and interval, so the ships do not flash together; with the default
            // 1.5, every ship's first effect lands within the first 1.5 seconds.
            for (int i = 0; i < passage_timer.Length; i++)
            {
                // The timers are components on this GameObject, not on the ships.
                passage_timer[i] = base.gameObject.AddComponent<PassageTimer>();
                passage_timer[i].SetTargetTime(UnityEngine.Random.Range(0.0f, interval));
            }
        }

        // Use this for initialization
        void Start()
        {
        }
        
        // Update is called once per frame
        void Update()
        {
            AddEffect();
        }

        private void AddEffect()
        {
            // This is the remaining total time shared by all ships, not a per-ship countdown.
            add_effect_timer -= Time.deltaTime;
            // タイマーが終了したらエフェクトの追加を終了する
            if (add_effect_timer <= 0.0f)
            {
                add_effect_timer = 0.0f;
                for (int i = 0; i < passage_timer.Length; i++)
                {
                    // Destroy(this) removes only this component, so the PassageTimer components
                    // added in Init have to be destroyed separately or they would stay on the
                    // GameObject.
                    Destroy(passage_timer[i]);
                }
                Destroy(this);
                return;
            }

            // roop_cnt advances in step with the foreach, so passage_timer[roop_cnt] belongs to
            // the current ship; it is incremented for every ship, whether or not that ship's timer
            // fired.
            int roop_cnt = 0;
            foreach (GameObject obj in ship_obj)
            {
                // オブジェクトごとの時間管理用クラスの確認
                if(passage_timer[roop_cnt].IsTime())
                {
                    // エフェクトの生成
                    GameObject effect = GameObject.Instantiate(add_effect_prf) as GameObject;
                    // オブジェクトからランダムな位置を決定する
                    BossShipControlBase control = obj.GetComponent<BossShipControlBase>();
                    // CalcBounds is called before bounds is read, so the spawn point uses freshly
                    // computed bounds.
                    control.battle_ship_info.CalcBounds();
                    Vector3 extents = control.battle_ship_info.bounds.extents;
                    // The starting Vector3.one values are all overwritten on the next three lines.
                    Vector3 random_extents = Vector3.one;
                    // Each axis gets an offset within plus or minus its extent, keeping the point
                    // inside the box; extents (2,1,4) give x in [-2,2], y in [-1,1] and z in
                    // [-4,4] around the center.
                    random_extents.x = Random.Range(-extents.x, extents.x);
                    random_extents.y = Random.Range(-extents.y, extents.y);
                    random_extents.z = Random.Range(-extents.z, extents.z);
                    effect.transform.position = control.battle_ship_info.bounds.center + random_extents;

                    // The effect object destroys itself after the particle lifetime reported by
                    // BossEffectManager, so spawned effects do not accumulate.
                    float time = BossEffectManager.Instance.GetParticleLifeTime(effect );
                    TimerObjectDestroyer timer_object = effect.AddComponent<TimerObjectDestroyer>();
                    timer_object.Set(time);
                    // The timer is re-armed with a fresh random delay, so with the default 1.5 a
                    // ship gets an effect about every 0.75 seconds on average.
                    passage_timer[roop_cnt].SetTargetTime(Random.Range(0.0f,interval));
                    // 付与エフェクトのSEの鳴らし方
                    switch(add_effect_prf_name)
                    {
                        case "skill_c_ra01hit":
                            SoundManager.PlaySound("se_1020", true);
                            break;
                        case "skill_c_ga01hit":
                            SoundManager.PlaySound("se_1022", true);
                            break;
                        case "skill_c_ga03":
                            // se_call_cnt starts at 0 and counts only this case, so the sound
                            // plays on the 1st, 6th, 11th spawn and so on (counts 0, 5, 10).
                            if (se_call_cnt % 5 == 0)
                            {
                                SoundManager.PlaySound("se_1005", true);
                            }
                            se_call_cnt++;
                            break;
                        // 氷塊攻撃に指定の方向以外からテクスチャが見れないようにする
                        case "skill_c_ba00":
                            // This uses the camera given to Init, which defaults to null.
                            OrientedObject oo = effect.AddComponent<OrientedObject>();
                            oo.Init("ice", oriented_camera);
                            break;
                        default:
                            break;
                    }
                }
                roop_cnt ++;
            }
        }
    }
}
