/*
 * Scatters copies of one particle effect over a set of ships for a fixed time, then removes
 * itself. Init loads the prefab and adds one PassageTimer per ship to this GameObject, each first
 * armed with a random delay in [0, interval). Each frame AddEffect counts the remaining time down.
 * Every ship whose timer fires gets a new effect at a point inside its bounds, destroyed after its
 * particle lifetime, and that ship's timer is rearmed. Init must run before the first Update,
 * because passage_timer is only assigned there.
 */
using UnityEngine;

public class AddShipEffect : MonoBehaviour {

	private GameObject add_effect_prf;

	private float add_effect_timer;
	private enum STEP : int {
		INIT = 0,
		UPDATE,
		END,
	}

	private PassageTimer[] passage_timer;
	private GameObject[] ship_obj;

	private string add_effect_prf_name;

	private float interval; // 次作成するまでの時間

	private int se_call_cnt;

	private GameObject oriented_camera;

	void Awake() {

	}

	public void Init(string add_effect_prf_name, GameObject[] ship_obj, float add_effect_timer, float interval = 1.5f, GameObject oriented_camera = null) {
		add_effect_prf = EffectManager.Instance.LoadEffectPrefab(add_effect_prf_name);
		this.ship_obj = ship_obj;
		this.interval = interval;
		this.add_effect_prf_name = add_effect_prf_name;
		this.oriented_camera = oriented_camera;

		this.add_effect_timer = add_effect_timer;

		// passage_timer[k] belongs to ship_obj[k]; AddEffect walks both arrays with one shared
		// counter.
		passage_timer = new PassageTimer[ship_obj.Length];
		for (int i=0; i<passage_timer.Length; i++) {
			passage_timer[i] = gameObject.AddComponent<PassageTimer>();
			passage_timer[i].SetTargetTime(Random.Range(0f,interval));
		}
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		AddEffect();

	}

	private void AddEffect() {

		add_effect_timer -= Time.deltaTime;

		if (add_effect_timer <= 0f) {
			add_effect_timer = 0f;
			// The timers were added to the shared GameObject, so they are destroyed here together
			// with this component.
			for (int j=0; j<passage_timer.Length; j++) {
				Destroy(passage_timer[j]);
			}
			Destroy(this);
			return;
		}

		int i=0;
		foreach(GameObject ship in ship_obj) {
			if (passage_timer[i].IsTime()) {
				GameObject ef = Object.Instantiate(add_effect_prf) as GameObject;

				ShipControlBase ssc = ship.GetComponent<ShipControlBase>();
				ssc.battle_ship_info.CalcBounds();
				Vector3 size = ssc.battle_ship_info.bounds.extents;
				// Each axis is drawn within plus or minus its extent, which keeps the point inside
				// the bounds box; extents (2,1,4) give x in [-2,2] and z in [-4,4].
				Vector3 offset = Vector3.one;
				offset.x = Random.Range(-size.x,size.x);
				offset.y = Random.Range(-size.y,size.y);
				offset.z = Random.Range(-size.z,size.z);
				ef.transform.position = ssc.battle_ship_info.bounds.center + offset;

				float effect_destroy_time = EffectManager.Instance.GetParticleLifeTime(ef);
				TimerObjectDestroyer tod = ef.AddComponent<TimerObjectDestroyer>();
				tod.Set(effect_destroy_time);

				passage_timer[i].SetTargetTime(Random.Range(0f,interval));

				switch(add_effect_prf_name) {
				case "skill_c_ra01hit":
					SoundManager.PlaySound("se_1020", true);
					break;
				case "skill_c_ga01hit":
					SoundManager.PlaySound("se_1022", true);
					break;
				case "skill_c_ga03":
					// se_call_cnt is shared by all ships, so this sound plays only on spawn counts
					// 0, 5, 10 and so on.
					if (se_call_cnt % 5 == 0) {
						SoundManager.PlaySound("se_1005", true);
					}
					se_call_cnt++;
					break;
				case "skill_c_ba00":
					OrientedObject oo = ef.AddComponent<OrientedObject>();
					oo.Init("ice", oriented_camera);
					break;
				}
			}
			i++;
		}
	}
}
