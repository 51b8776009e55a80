/*
 * Fires two missile volleys, one from a ship's upper shot points and one from its lower ones, each
 * missile on an arc that reaches a random spot along the target's capsule in one second. Start
 * precomputes velocities and shuffled per-point delays, storing them at index 0 (upper) and index
 * 1 (lower) of the jagged arrays. Update spawns each missile through ShipControl.CreateBullet once
 * its delay passes. It also gives upper missiles a constant force of mass × -98 and lower ones
 * mass × +98, the same gravity each velocity was solved for.
 */
using UnityEngine;

public class ShotNormalMissile : MonoBehaviour {
	const float SHOT_INTERVAL = 0.1f;
	const float GRAVITY = -98;

	private int index = 0;
	private GameObject target = null;
	private AttackObject.TYPE missile_type = AttackObject.TYPE.MISSILE_NORMAL;

	private int bullet_num = 0;

	private float timer = 0;

	private MissileCamera mc = null;

	private STEP step = STEP.INIT;

	private float[][] shot_lag = new float[2][];
	private bool[][] is_shot = new bool[2][];
	private Vector3[][] shot_vel = new Vector3[2][];

	private int damage;

	private GameObject[][] shotPoint = new GameObject[2][];

	private enum STEP{
		INIT,
		UPDATE,
		END
	}

	void Awake(){
		timer = 0;
		step = STEP.INIT;
	}

	/// <summary>
	/// Init leaves step at INIT; Start sets UPDATE only after both volleys are prepared, so Update
	/// does nothing before then.
	/// </summary>
	public void Init(int index, GameObject target, AttackObject.TYPE missile_type, int damage){
		this.index = index;
		this.target = target;
		this.missile_type = missile_type;
		this.damage = damage;
	}

	void Start () {
		ShotUpperMissile(index, target, missile_type);
		ShotDownerMissile(index, target, missile_type);
		step = STEP.UPDATE;
	}

	/// <summary>
	/// Solves for the launch velocity that reaches target_pos after lightTime: the horizontal part
	/// is distance / t and the vertical part is (dy - 0.5·g·t²) / t. E.g. dy 0, g -98 and t 1 give
	/// a vertical speed of 49, and g +98 gives -49.
	/// </summary>
	Vector3 CalcShotVel(Vector3 shot_pos, Vector3 target_pos, float gravity){
		Vector3 horizontal = target_pos - shot_pos;
		horizontal.y = 0;

		float byPosY = shot_pos.y;
		float tgPosY = target_pos.y;

		float distance = horizontal.magnitude;
		float lightTime = 1f;
		
		float horizontalSpeed = distance / lightTime;

		Vector3 vel = horizontal.normalized;
		vel *= horizontalSpeed;
		
		float g = gravity;
		float vertical = ((tgPosY - byPosY) - ((0.5f) * g * (lightTime * lightTime))) / lightTime;
		vel.y = vertical;

		return vel;
	}

	void ShotUpperMissile(int index, GameObject target, AttackObject.TYPE missile_type){
		ShipControl sc = gameObject.GetComponent<ShipControl>();
		Vector3 target_center = Vector3.zero;
		CapsuleCollider cc = null;
		// The target may be a ShipControl or an EnemyShipControl; if it has both, the enemy values
		// win because they are read last.
		ShipControl tgt = target.GetComponent<ShipControl>();
		if (tgt != null) {
			target_center = tgt.GetCollisionCenter ();
			cc = tgt.GetComponent<CapsuleCollider> ();
		}
		EnemyShipControl etgt = target.GetComponent<EnemyShipControl>();
		if (etgt != null) {
			target_center = etgt.GetCollisionCenter ();
			cc = etgt.GetComponent<CapsuleCollider> ();
		}

		GameObject[] shotPoint = sc.battle_ship_info.MineShipSetting.GetShotPoints (ShipShotPoint.ShotPointU);
		this.shotPoint [0] = shotPoint;
		shot_lag [0] = new float[shotPoint.Length];
		is_shot [0] = new bool[shotPoint.Length];

		int count = 0;
		for(int i = 0; i < shotPoint.Length; i++){
			if (shotPoint[i] != null) {
				count++;
			}
		}

		float[] tmp_lag = new float[count];
		shot_vel [0] = new Vector3[shotPoint.Length];
		for(int i = 0; i < shotPoint.Length; i++)
		{
			if (i < count) {
				tmp_lag [i] = SHOT_INTERVAL * i;
			}
			if (shotPoint [i] != null) {
	            Vector3 pos = target_center;
	            // The aim shifts along z by a random amount within the capsule's straight section,
	            // half the height minus the radius; e.g. height 10 and radius 2 give -3 to 3.
	            float height = cc.height * 0.5f - cc.radius;
	            float rnd = Random.Range(-height, height);
	            pos.z += rnd;

	            // Each non-null point gets its own velocity at its own index.
	            shot_vel [0] [i] = CalcShotVel (shotPoint [i].transform.position, pos, GRAVITY);
			}
            is_shot [0] [i] = false;
        }
		// The shuffled delays 0, 0.1, 0.2 and so on go only to non-null points, in index order
		// through k.
		tmp_lag = ArrayUtil.ShuffleArray(tmp_lag);
		for(int i = 0, k = 0; i < shotPoint.Length; i++){
			if (shotPoint [i] != null) {
				shot_lag [0] [i] = tmp_lag [k++];
			}
		}

	}
	void ShotDownerMissile(int index, GameObject target, AttackObject.TYPE missile_type){
		ShipControl sc = gameObject.GetComponent<ShipControl>();

		Vector3 target_center = Vector3.zero;
		CapsuleCollider cc = null;
		ShipControl tgt = target.GetComponent<ShipControl>();
		if (tgt != null) {
			target_center = tgt.GetCollisionCenter ();
			cc = tgt.GetComponent<CapsuleCollider> ();
		}
		EnemyShipControl etgt = target.GetComponent<EnemyShipControl>();
		if (etgt != null) {
			target_center = etgt.GetCollisionCenter ();
			cc = etgt.GetComponent<CapsuleCollider> ();
		}

		GameObject[] shotPoint = sc.battle_ship_info.MineShipSetting.GetShotPoints (ShipShotPoint.ShotPointD);
		this.shotPoint[1] = shotPoint;
		shot_lag[1] = new float[shotPoint.Length];
		is_shot [1] = new bool[shotPoint.Length];


		int count = 0;
		for(int i = 0; i < shotPoint.Length; i++){
			if (shotPoint[i] != null) {
				count++;
			}
		}

		float[] tmp_lag = new float[count];
		shot_vel [1] = new Vector3[shotPoint.Length];
		for(int i = 0; i < shotPoint.Length; i++)
		{
			if (i < count) {
				tmp_lag [i] = SHOT_INTERVAL * i;
			}
			if (shotPoint [i] != null) {
				Vector3 pos = target_center;
				float height = cc.height * 0.5f - cc.radius;
				float rnd = Random.Range(-height, height);
				pos.z += rnd;

				// Positive gravity here matches the upward force that lower missiles receive in
				// Update.
				shot_vel [1] [i] = CalcShotVel (shotPoint [i].transform.position, pos, -GRAVITY);
			}
			is_shot [1] [i] = false;
		}
		tmp_lag = ArrayUtil.ShuffleArray(tmp_lag);
		for(int i = 0, k = 0; i < shotPoint.Length; i++){
			if (shotPoint [i] != null) {
				shot_lag [1] [i] = tmp_lag [k++];
			}
		}
	}

	void Update () {
        ShipControl sc = gameObject.GetComponent<ShipControl>();
        switch(step){
		case STEP.INIT:
			break;
		case STEP.UPDATE:
			timer += Time.deltaTime;

			bool all_shot = true;
			Vector3 missile_vel = new Vector3 (0f, 0f, 0f);
			// Upper missiles pass is_upper true and the damage value as ado_id.
			for (int i = 0; i < is_shot [0].Length; i++) {
				if (!is_shot [0] [i] && timer >= shot_lag [0] [i]) {
					if (shotPoint [0] [i] != null) {
						GameObject[] ignore_object = new GameObject[1];
						ignore_object [0] = gameObject;
						GameObject missile = sc.CreateBullet (index, shotPoint [0] [i].transform.position, shot_vel [0] [i], missile_type, ignore_object, true, damage);
						Rigidbody r = missile.GetComponent<Rigidbody> ();
						ConstantForce cf = missile.GetComponent<ConstantForce> ();
						missile_vel.y = r.mass * GRAVITY;
						cf.force = missile_vel;
						if (mc != null) {
							mc.RegistUpperMissile (missile);
						}
					}
					is_shot [0] [i] = true;
				}
				if (!is_shot [0] [i])
					all_shot = false;
			}
			// Lower missiles repeat the same steps with is_upper false and the force reversed.
			for (int i = 0; i < is_shot [1].Length; i++) {
				if (!is_shot [1] [i] && timer >= shot_lag [1] [i]) {
					if (shotPoint [1] [i] != null) {
						GameObject[] ignore_object = new GameObject[1];
						ignore_object [0] = gameObject;
						GameObject missile = sc.CreateBullet (index, shotPoint [1] [i].transform.position, shot_vel [1] [i], missile_type, ignore_object, false, damage);
						Rigidbody r = missile.GetComponent<Rigidbody> ();
						ConstantForce cf = missile.GetComponent<ConstantForce> ();
						missile_vel.y = r.mass * -GRAVITY;
						cf.force = missile_vel;
					}
					is_shot [1] [i] = true;
				}
				if (!is_shot [1] [i])
					all_shot = false;
			}
			// The component removes itself only once every point in both volleys is marked.
			if (all_shot) {
				Destroy (this);
				step = STEP.END;
			}
			break;
		case STEP.END:
			break;
		}
	}
}
