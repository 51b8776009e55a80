/*
 * Fires one volley of straight bullets at a target from a ship's right or left shot points,
 * staggered in time. The ship adds this component and calls Init at once, so the fields and the
 * UPDATE step are set before Unity runs Start, which computes one shared velocity and the shuffled
 * per-point delays. Update then calls ShipControl.CreateBullet for each point whose delay has
 * passed, and it destroys the component once every point is done.
 */
using UnityEngine;

public class ShotNormalBullet : MonoBehaviour {

	const float SHOT_INTERVAL = 0.2f;


	private int index = 0;
	private GameObject target = null;
	private AttackObject.TYPE bullet_type = AttackObject.TYPE.BULLET_NORMAL;

	private float timer = 0;
	private STEP step = STEP.INIT;

	private GameObject[] shotPoint;
	private float[] shot_lag;
	private bool[] is_shot;

	private Vector3 shot_vel;

    private NormalBulletCamera nbc = null;
    private NormalBulletCamera2 nbc2 = null;

    private enum STEP{
		INIT,
		UPDATE,
		END
	}

	void Awake(){
		timer = 0;
		step = STEP.INIT;
	}

	public void Init(int index, GameObject target, AttackObject.TYPE bullet_type, int bullet_num = 3){
		this.index = index;
		this.target = target;
		this.bullet_type = bullet_type;
		step = STEP.UPDATE;


	}

	void Start () {
        // Only the local player's volley starts the normal bullet camera, which is told about each
        // shot in Update.
        if (index == BattleSceneManager.Instance.GetMyIndex())
        {
            nbc = null;
            nbc2 = null;
            nbc = CameraManager.Instance.StartNormalBulletCamera(gameObject, target);
        }

		ShipControl sc = gameObject.GetComponent<ShipControl>();

		BattleSceneManager bsm = BattleSceneManager.Instance;

        int side = ShipControlBase.CheckSide(gameObject, target);

        //ターゲットの位置を調べる
        CapsuleCollider ccol = target.GetComponent<CapsuleCollider>();
        Vector3 tgtPos = target.transform.position + ccol.center;

        // カメラが向いている側
        if (side > 0)
        {
			shotPoint = sc.battle_ship_info.MineShipSetting.GetShotPoints (ShipShotPoint.ShotPointR);


        }
        else
        {
			shotPoint = sc.battle_ship_info.MineShipSetting.GetShotPoints (ShipShotPoint.ShotPointL);


        }

		
		Vector3 fromPos = Vector3.zero;
		int count = 0;
		for(int i = 0; i < shotPoint.Length; i++){
			if (shotPoint [i] != null) {
				fromPos += shotPoint [i].transform.position;
				count++;
			}
		}
		// All bullets share one velocity, aimed from the average position of the non-null shot
		// points.
		fromPos /= count;
		
		//バレット射出位置とタゲの位置関係で射出ベクトルを作る
		Vector3 fromToTgtPosVec = tgtPos - fromPos;

		float distance = fromToTgtPosVec.magnitude;
		float lightTime = 0.4f;
		// Speed is set so that bullets cover the distance in 0.4 s; a target 20 units away gives a
		// speed of 50.
		float speed = distance / lightTime;
		
		//射出向きを算出するため、ベクトルを正規化
		Vector3 vel = fromToTgtPosVec.normalized;
		//正規化された射出向きベクトルを射出スピードで補正
		vel *= speed;
		
		//高速移動物体対応として、射出物（バレット）の初速ベクトルにステージのスピードベクトルを足しておく必要がある
		vel += bsm.stage_velocity;
        shot_vel = vel;

        shot_lag = new float[shotPoint.Length];
        is_shot = new bool[shotPoint.Length];

        // The delays are 0, 0.2, 0.4 s and so on, one per point, then shuffled so the firing order
        // varies; e.g. three points fire 0.2 s apart in random order.
        float[] tmp_lag = new float[count];
        for (int i = 0; i < shotPoint.Length; i++)
        {
        	if (i < count) {
	            tmp_lag [i] = SHOT_INTERVAL * i;
        	}
            is_shot [i] = false;
        }
        tmp_lag = ArrayUtil.ShuffleArray(tmp_lag);
        tmp_lag.CopyTo(shot_lag, 0);
	}

	void Update () {
        ShipControl sc = gameObject.GetComponent<ShipControl>();
        switch(step){
		case STEP.INIT:
			break;
		case STEP.UPDATE:
            timer += Time.deltaTime;

            bool all_shot = true;
			// A point fires at most once, a null point is marked done without firing, and the
			// component removes itself once every point is marked.
			for(int i = 0; i < is_shot.Length; i++){
				if (!is_shot [i] && timer >= shot_lag [i]) {
				
	                if (shotPoint [i] != null)
	                {
						GameObject[] ignore_object = new GameObject[1];
						ignore_object[0] = gameObject;
						sc.CreateBullet(index, shotPoint [i].transform.position, shot_vel, bullet_type, ignore_object, false, 0);
						if (nbc != null)
							nbc.Shot();
						if (nbc2 != null)
							nbc2.Shot();
					}
		            is_shot [i] = true;
				}
				if (!is_shot [i])
					all_shot = false;
			}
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
