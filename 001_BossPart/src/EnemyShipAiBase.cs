/*
 * Moves an enemy ship between slots of a 3×3 (column, row) × near/far grid laid out in front of
 * the main camera, and controls its target markers and obstacle shots. Start caches managers and
 * components, so it must run before Update or any helper uses them. Each frame Update runs a small
 * state machine. In MOVE, once more than three seconds have passed, it picks a random slot from
 * ListUpMoveTarget, which leaves out slots other ships hold and slots beyond them.
 * CalcMoveTargetPosition turns the slot into a world point through the viewport, and the per-axis
 * acceleration-limited Move steers toward it while SetRoll banks the ship. UpdateMarkerRank raises
 * or lowers marker_rank, which swaps the pattern table AppearTarget draws from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnemyShipAiBase : MonoBehaviour
{
	/// <summary>
	/// States of Update: INIT runs once and hands over to MOVE on the next frame; the END case does
	/// nothing.
	/// </summary>
	private enum STEP : int {
		INIT = 0,
		MOVE,
		END,
	};

	/// <summary>
	/// Grid column; MAX is the column count and serves as a loop bound, not as a position.
	/// </summary>
	public enum TARGET_X : int {
		LEFT = 0,
		CENTER,
		RIGHT,
		MAX,
	};
	public enum TARGET_Y : int {
		UP = 0,
		CENTER,
		DOWN,
		MAX,
	};
	/// <summary>
	/// Depth layer; NEAR has only LEFT and RIGHT columns, FAR has all three.
	/// </summary>
	public enum TARGET_Z : int {
		NEAR = 0,
		FAR,
		MAX,
	};

	/// <summary>
	/// World point that the collision centre is steered toward; MOVE recomputes it every frame.
	/// </summary>
	private Vector3 arrival_point = Vector3.zero;
	/// <summary>
	/// Per-axis speed caps in units per second, applied by the one-dimensional Move.
	/// </summary>
	private Vector3 max_velocity = new Vector3(25.0f, 25.0f, 25.0f);
	/// <summary>
	/// Per-axis acceleration, used both to speed up and to brake, and in the braking-distance
	/// estimate.
	/// </summary>
	private Vector3 max_accel = new Vector3(15.0f, 30.0f, 30.0f);
	private EnemyShipAiBase.STEP base_step = STEP.INIT;
	/// <summary>
	/// Seconds since the last slot pick; reset to zero after each pick.
	/// </summary>
	private float wait_timer = 0.0f;

	/// <summary>
	/// Per-axis velocity carried between frames, so every Move call continues from the previous
	/// frame's speed.
	/// </summary>
	private Vector3 now_velocity = new Vector3();

	public class AttackTurnInfo
	{
		public int first_attack_turn;
		public int attack_turn;
		public int now_attack_turn;
		/// <summary>
		/// Copied into shot_obst_time by ResetShotObstTime.
		/// </summary>
		public int attack_interval;
		/// <summary>
		/// IsShotObstCondition fires when Random.Range(0, 100) is below this value, so 0 never
		/// fires and 100 always fires.
		/// </summary>
		public int attack_rate;//0~100
		public float attack_speed;

		public AttackTurnInfo(){
			this.first_attack_turn = 1;
			this.attack_turn = 1;
			this.now_attack_turn = 1;
			this.attack_interval = 5;
			this.attack_rate = 50;
			this.attack_speed = 1.0f;
		}
	}
	public AttackTurnInfo attack_turn_info{ get; private set;}
	/// <summary>
	/// Kept within 0..10 by UpdateMarkerRank; SwitchPatternRank maps 0 to 3 onto their own tables
	/// and every rank from 4 up onto one shared table.
	/// </summary>
	protected int marker_rank;
	/// <summary>
	/// Counts of good and poor link results since the last rank change; both reset whenever the
	/// rank moves.
	/// </summary>
	int rank_up_cond = 0;
	int rank_down_cond = 0;
	public ShipMarker ship_marker;
	protected int swipe_count = 0;

	protected UnityEngine.Vector3 MaxVelocity
	{
		get { return max_velocity; }
		set { max_velocity = value; }
	}
	protected UnityEngine.Vector3 MaxAccel
	{
		get { return max_accel; }
		set { max_accel = value; }
	}
	protected readonly float TARGET_APPEAR_NORMAL_TIME = 0.5f;
	protected readonly float TARGET_APPEAR_RUSH_TIME = 0.2f;
	protected float wait_appear = 0.0f;     //! 敵艦編隊のスワイプ演出の間隔
	protected float target_appear_time = 0.0f;     //! 敵艦編隊のスワイプ演出の間隔
	protected float shot_obst_time = 0.0f;
	protected float shot_obst_timer = 0.0f;

	protected ShotTargetBullet shot_obstacle_bullet = null;

	protected bool is_coming_in = false;    // ステージ登場中

	public class MoveTarget
	{
		public TARGET_X tx;
		public TARGET_Y ty;
		public TARGET_Z tz;

		/// <summary>
		/// A non-MoveTarget argument makes the cast throw, and null makes a.tx throw; either
		/// exception is logged and false is returned.
		/// </summary>
		public override bool Equals(object b)
		{
			try {
				MoveTarget a = (MoveTarget)b;
				if ((this.tx == a.tx) && (this.ty == a.ty) && (this.tz == a.tz)) {
					return true;
				}
			} catch (Exception e) {
				UnityEngine.Debug.LogError(e.Message);
			}
			return false;
		}
		/// <summary>
		/// Constant, so values that Equals treats as equal get equal hashes.
		/// </summary>
		public override int GetHashCode()
		{
			return 0;
		}
		/// <summary>
		/// NEAR with CENTER is logged as an error, but the values are still stored; the list
		/// builders skip that combination before calling Set.
		/// </summary>
		public void Set(TARGET_X tx, TARGET_Y ty, TARGET_Z tz)
		{
			this.tx = tx;
			this.ty = ty;
			this.tz = tz;
			if (tz == TARGET_Z.NEAR && tx == TARGET_X.CENTER) {
				DebugUtils.LogError("setting error");
			}
		}
		/// <summary>
		/// Both operands are dereferenced, so neither may be null.
		/// </summary>
		public static bool operator ==(MoveTarget a, MoveTarget b)
		{
			if ((a.tx == b.tx) && (a.ty == b.ty) && (a.tz == b.tz)) {
				return true;
			}
			return false;
		}
		public static bool operator !=(MoveTarget a, MoveTarget b)
		{
			if ((a.tx == b.tx) && (a.ty == b.ty) && (a.tz == b.tz)) {
				return false;
			}
			return true;
		}
	};

	/// <summary>
	/// Current slot; other ships read this reference in their ListUpMoveTarget to avoid it.
	/// </summary>
	protected MoveTarget move_target;

	/// <summary>
	/// Array of patterns for the current rank; AppearTarget picks one entry at random.
	/// </summary>
	private int[][][] pattern_rank;

	protected CameraWorkManager m_pCameraWorkMng;
	protected QuestCameraManager m_pQuestCameraMng;
	protected EnemyShipControl m_pEnemyShipCtrl;
	protected EnemyShipManager2 m_pEnemyShipMng2;
	protected GameWork m_pGameWork;
	protected QuestBattleWork m_pBattleWork;
	protected Camera m_pMainCamera;
	protected ShipControlBase m_pShipCtrlBase;
	protected QuestBattleManager m_pBattleMng;

	/// <summary>
	/// Default start is LEFT/CENTER/NEAR at rank 0, with the default attack settings and the rank-0
	/// table.
	/// </summary>
	public virtual void Awake()
	{
		move_target = new MoveTarget();
		move_target.tx = TARGET_X.LEFT;
		move_target.ty = TARGET_Y.CENTER;
		move_target.tz = TARGET_Z.NEAR;
		marker_rank = 0;
		//--------------------------------
		this.attack_turn_info = new AttackTurnInfo();


		this.pattern_rank = TargetPattern.pattern_rank_03;
	}
	/// <summary>
	/// Replaces the default attack settings created in Awake and restarts the shot interval from
	/// the new value.
	/// </summary>
	public virtual void Init(EnemyShipAiBase.AttackTurnInfo attack_turn_info, int swipe_count)
	{
		this.attack_turn_info = attack_turn_info;

		this.swipe_count = swipe_count;
		ResetShotObstTime();
		return;
	}

	/// <summary>
	/// m_pBattleWork is read from the GameWork singleton, so GameWork must exist when this runs.
	/// </summary>
	public virtual void Start()
	{
		m_pQuestCameraMng = QuestCameraManager.Instance;
		m_pBattleMng = QuestBattleManager.Instance;
		m_pCameraWorkMng = BaseSingleton<CameraWorkManager>.Instance;
		m_pEnemyShipMng2 = BaseSingleton<EnemyShipManager2>.Instance;
		m_pGameWork = BaseSingleton<GameWork>.Instance;
		m_pBattleWork = m_pGameWork.quest_battle_work;
		m_pMainCamera = QuestCameraManager.Instance.cam_main;
		m_pEnemyShipCtrl = base.gameObject.GetComponent<EnemyShipControl>();
		m_pShipCtrlBase = base.gameObject.GetComponent<ShipControlBase>();
	}

	// 定点座標
	private Vector3 DecideArrivalPoint()
	{
		// Point straight ahead of the camera: 18 units away for side approaches, 50 for front or
		// back. Any other direction asserts and returns the zero vector.
		Camera pCamera = m_pMainCamera;
		Vector3 ret = Vector3.zero;

		QuestCameraManager.DIRECTION dir = m_pCameraWorkMng.AppearDirection;
		switch (dir) {
		case QuestCameraManager.DIRECTION.RIGHT:
		case QuestCameraManager.DIRECTION.LEFT:
			ret = pCamera.transform.forward * 18 + pCamera.transform.position;
			break;
		case QuestCameraManager.DIRECTION.FRONT:
		case QuestCameraManager.DIRECTION.BACK:
			ret = pCamera.transform.forward * 50 + pCamera.transform.position;
			break;
		default:
			DebugUtils.Assert(false);
			break;
		}
		return ret;
	}
	// 横移動したらローリングする
	private void SetRoll(float vel_x, float max_vx, bool is_smooth)
	{
		// Banks in proportion to lateral speed. vel_x only decides whether to bank; the angle
		// comes from now_velocity.x. Example with max_vx 25 and now_velocity.x 12.5: x = 0.5, y =
		// 0.75, degree = −37.5. At full speed the result is −50, and moving left gives a positive
		// angle.
		float epsilon = 0.001f;
		// 機体の向いている方向
		Vector3 direction = this.gameObject.transform.forward;
		// ロール角度
		float degree = 0.0f;
		// 水平方向に移動してるときにロールさせる
		if (Mathf.Abs(vel_x) > epsilon) {
			float max_degree = 50.0f;
			float x = 1.0f - Mathf.Abs(now_velocity.x) / max_vx;
			float y = 1.0f - x * x;
			if (now_velocity.x > 0.0f) {
				degree = -max_degree * y;
			} else {
				degree = max_degree * y;
			}
			if (Mathf.Abs(now_velocity.x) < epsilon) {
				degree = 0.0f;
			}
		}

		// ローリング開始
		Quaternion from = this.gameObject.transform.rotation;
		Quaternion to = Quaternion.AngleAxis(degree, direction);
		float RotSpeed = 6.0f;
		// The step is clamped so that a long frame cannot overshoot the slerp. At 60 fps t is
		// about 0.1, so each frame closes roughly a tenth of the remaining angle.
		float t = Time.deltaTime * RotSpeed;
		if (t > 1.0f) {
			t = 1.0f;
		}
		if (is_smooth) {
			this.gameObject.transform.rotation = Quaternion.Slerp(from, to, t);
		} else {
			this.gameObject.transform.rotation = to;
		}
	}
	/// <summary>
	/// 1次元移動
	/// </summary>
	/// <param name="my_pos"> 自分の位置 </param>
	/// <param name="now_velocity"> 現在の速度 </param>
	/// <param name="arrival_point"> 到着地点 </param>
	/// <param name="max_velocity"> 最大速度 </param>
	/// <param name="max_accel"> 最大加速度 </param>
	/// <param name="epsilon"> 微小値 </param>
	private void Move(ref float my_pos, ref float now_velocity, float arrival_point,
		float max_velocity, float max_accel, float epsilon)
	{
		// Signed gap to the target on this one axis; its sign chooses the direction of
		// acceleration.
		float ez = arrival_point - my_pos;
		// 到着地点に居る時
		if (Mathf.Abs(ez) < epsilon) {
			my_pos = arrival_point;
			now_velocity = 0.0f;
			return;
		}

		float sign = 1.0f;
		if (ez < 0.0f) {
			sign = -1.0f;
		}

		// 減速時に到着地点を通り過ぎる距離
		// 時間
		float t = Mathf.Abs(now_velocity) / max_accel;
		// 距離
		float over_t = ((Mathf.Abs(now_velocity) + max_accel * 0.5f * t) * t);
		// 目的地点に未到着
		if (Mathf.Abs(ez) > Mathf.Abs(over_t)) {
			// Accelerates only while the gap exceeds over_t. Example with speed 10 and
			// acceleration 15: t ≈ 0.667 and over_t = (10 + 5)·0.667 = 10, so braking starts once
			// 10 units or less remain.
			now_velocity += sign * max_accel * Time.deltaTime;
			if (Mathf.Abs(now_velocity) > max_velocity) {
				now_velocity = sign * max_velocity;
			}
		} else {
			// Braking follows the sign of the velocity rather than the target direction, and it
			// stops at zero instead of reversing within the same frame.
			if (now_velocity >= 0.0f) {
				now_velocity -= max_accel * Time.deltaTime;
				if (now_velocity < 0.0f) {
					now_velocity = 0.0f;
				}
			} else {
				now_velocity += max_accel * Time.deltaTime;
				if (now_velocity > 0.0f) {
					now_velocity = 0.0f;
				}
			}
		}

		my_pos += (now_velocity + max_accel * 0.5f * Time.deltaTime) * Time.deltaTime;

		float remaining = arrival_point - my_pos;

		// 到着地点を通り過ぎた時、または微小値以内の時は目的を完了させる
		if ((remaining * ez <= 0.0f) || (Mathf.Abs(remaining) <= epsilon)) {
			my_pos = arrival_point;
			now_velocity = 0.0f;
		}
	}
	/// <summary>
	/// Steers the collision centre, not the transform pivot, onto arrival_point. offset keeps the
	/// pivot-to-centre distance so the transform can be placed afterwards. is_direct teleports and
	/// leaves velocity and roll untouched.
	/// </summary>
	protected void Move(Vector3 arrival_point, bool is_direct = false)
	{
		Vector3 my_pos = m_pEnemyShipCtrl.GetCollisionCenter();
		Vector3 offset = my_pos - this.gameObject.transform.position;

		if (is_direct) {
			this.gameObject.transform.position = arrival_point - offset;
			return;
		}

		// Each axis runs on its own and can arrive at a different time; an axis already at its
		// target reports zero velocity.
		Move(ref my_pos.x, ref this.now_velocity.x, arrival_point.x, this.max_velocity.x, this.max_accel.x, 0.005f);
		Move(ref my_pos.y, ref this.now_velocity.y, arrival_point.y, this.max_velocity.y, this.max_accel.y, 0.005f);
		Move(ref my_pos.z, ref this.now_velocity.z, arrival_point.z, this.max_velocity.z, this.max_accel.z, 0.005f);

		// XYのうちnow_velocity.xが一番遅く到着点に着くのでロール目標値は.xにした
		if (Mathf.Abs(my_pos.x - arrival_point.x) < 0.01f) {	// 0.01fは経験上問題ない値
			SetRoll(0.0f, max_velocity.x, true);
		} else {
			SetRoll(now_velocity.x, max_velocity.x, true);
		}
		this.gameObject.transform.position = my_pos - offset;
	}

	/// <summary>
	/// Fresh instance, so later edits to the copy change neither move_target nor entries in the
	/// lists.
	/// </summary>
	private static MoveTarget CopyMoveTarget(MoveTarget src)
	{
		MoveTarget mt = new MoveTarget();
		mt.tx = src.tx;
		mt.ty = src.ty;
		mt.tz = src.tz;
		return mt;
	}

	/// <summary>
	/// True when another ship holds the slot or an earlier scan marked it unreachable. It is passed
	/// to RemoveAll, so it reads lists filled earlier in the same call.
	/// </summary>
	private bool CheckMoveTarget(MoveTarget mt)
	{
		for (int i = 0; i < this.other_ship_target.Count; i++) {
			if (mt == this.other_ship_target[i]) {
				return true;
			}
		}
		for (int i = 0; i < this.cant_select_target.Count; i++) {
			if (mt == this.cant_select_target[i]) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns candidate slots. With fewer than two ships no other targets are gathered, so only
	/// the fixed grid rules apply. From 15 grid slots (6 near, 9 far), it removes slots held by
	/// other ships and slots lying past them along this ship's row or column.
	/// </summary>
	protected List<MoveTarget> ListUpMoveTarget()
	{
		List<MoveTarget> target_list = new List<MoveTarget>();
		// 自分のID取得
		int self_id = this.m_pEnemyShipCtrl.ship_id;
		// 船リスト
		List<EnemyShip> ship_list = m_pEnemyShipMng2.EnemyShipList;
		// ターゲットリスト
		this.other_ship_target.Clear();
		this.cant_select_target.Clear();
		if (ship_list.Count >= 2) {
			foreach (EnemyShip ship in ship_list) {
				if (ship.ship_id != self_id) {
					EnemyShipAiBase ai = ship.ship.GetComponent<EnemyShipAiBase>();
					// The other ship's live move_target reference is stored, not a copy.
					this.other_ship_target.Add(ai.move_target);
				}
			}
		}

		// 存在出来ない場所
		// 右、左
		MoveTarget tempMoveTarget = CopyMoveTarget(move_target);
		MoveTarget temptemp = tempMoveTarget;
		bool bp = true;

		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		// Scanning right from this ship's own column at its own row and depth: once a held slot is
		// met, it and every slot further along are marked. Example: own LEFT with another ship at
		// CENTER marks CENTER and RIGHT.
		for (int n = (int)tempMoveTarget.tx; n < (int)TARGET_X.MAX; n++) {
			temptemp.tx = (TARGET_X)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		// The same scan leftward; the starting column is revisited, so a held own slot is marked
		// again.
		for (int n = (int)tempMoveTarget.tx; n >= 0; n--) {
			temptemp.tx = (TARGET_X)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		// 上、下
		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		// Vertical scans work the same way, varying only the row.
		for (int n = (int)tempMoveTarget.ty; n < (int)TARGET_Y.MAX; n++) {
			temptemp.ty = (TARGET_Y)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		for (int n = (int)tempMoveTarget.ty; n >= 0; n--) {
			temptemp.ty = (TARGET_Y)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		// 移動目標地点リストアップ
		for (int k = 0; k < (int)TARGET_Z.MAX; k++) {
			// Builds the full grid in depth, row, column order before filtering.
			for (int i = 0; i < (int)TARGET_Y.MAX; i++) {
				for (int j = 0; j < (int)TARGET_X.MAX; j++) {
					MoveTarget mt = new MoveTarget();
					if ((k == (int)TARGET_Z.NEAR) && (j == (int)TARGET_X.CENTER)) {
						continue;
					}
					mt.Set((TARGET_X)j, (TARGET_Y)i, (TARGET_Z)k);
					target_list.Add(mt);
				}
			}
		}

		// The current slot stays a candidate unless another ship holds it, so a pick may keep the
		// ship where it is.
		target_list.RemoveAll(CheckMoveTarget);
		return target_list;
	}

	/// <summary>
	/// Applies the same blocking rules to a smaller grid: near slots only in the UP and DOWN rows
	/// of LEFT and RIGHT (4), far slots only in the CENTER row (3), for 7 before filtering.
	/// </summary>
	protected List<MoveTarget> ListUpMoveLimitedTarget()
	{
		List<MoveTarget> target_list = new List<MoveTarget>();
		// 自分のID取得
		int self_id = this.m_pEnemyShipCtrl.ship_id;
		// 船リスト
		List<EnemyShip> ship_list = m_pEnemyShipMng2.EnemyShipList;
		// ターゲットリスト
		this.other_ship_target.Clear();
		this.cant_select_target.Clear();
		if (ship_list.Count >= 2) {
			foreach (EnemyShip ship in ship_list) {
				if (ship.ship_id != self_id) {
					EnemyShipAiBase ai = ship.ship.GetComponent<EnemyShipAiBase>();
					this.other_ship_target.Add(ai.move_target);
				}
			}
		}

		// 存在出来ない場所
		// 右、左
		MoveTarget tempMoveTarget = CopyMoveTarget(move_target);
		MoveTarget temptemp = tempMoveTarget;
		bool bp = true;

		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		for (int n = (int)tempMoveTarget.tx; n < (int)TARGET_X.MAX; n++) {
			temptemp.tx = (TARGET_X)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		for (int n = (int)tempMoveTarget.tx; n >= 0; n--) {
			temptemp.tx = (TARGET_X)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		// 上、下
		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		for (int n = (int)tempMoveTarget.ty; n < (int)TARGET_Y.MAX; n++) {
			temptemp.ty = (TARGET_Y)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		bp = true;
		temptemp = CopyMoveTarget(tempMoveTarget);
		for (int n = (int)tempMoveTarget.ty; n >= 0; n--) {
			temptemp.ty = (TARGET_Y)n;
			if (CheckMoveTarget(temptemp)) {
				bp = false;
			}
			if (bp == false) {
				cant_select_target.Add(CopyMoveTarget(temptemp));
			}
		}

		// 移動目標地点リストアップ
		for (int k = 0; k < (int)TARGET_Z.MAX; k++) {
			for (int i = 0; i < (int)TARGET_Y.MAX; i++) {
				for (int j = 0; j < (int)TARGET_X.MAX; j++) {
					MoveTarget mt = new MoveTarget();
					if ((k == (int)TARGET_Z.NEAR) && (j == (int)TARGET_X.CENTER)) {
						continue;
					}
					if ((k == (int)TARGET_Z.NEAR) && (i == (int)TARGET_Y.CENTER)) {
						continue;
					}
					if (k == (int)TARGET_Z.FAR) {
						if ((i == (int)TARGET_Y.UP) || (i == (int)TARGET_Y.DOWN)) {
							continue;
						}
					}
					mt.Set((TARGET_X)j, (TARGET_Y)i, (TARGET_Z)k);
					target_list.Add(mt);
				}
			}
		}

		target_list.RemoveAll(CheckMoveTarget);
		return target_list;
	}

	/**
	 * ボスのベースZを計算
	 * カメラの出現位置からボスの中心までのZの距離
	 **/
	protected void CalcBossBaseZ(QuestCameraManager.DIRECTION dir, ref float near_z, ref float far_z)
	{
		// Side approaches only: near is 0.75 times depth times m00 and far is depth times m00.
		// Other directions assert and leave both refs unchanged.
		Camera pCamera = m_pMainCamera;
		ShipControlBase base_ship = m_pShipCtrlBase;
		// Bounds are recomputed before the size is read, so the result reflects the ship's current
		// mesh.
		base_ship.battle_ship_info.CalcBounds();
		float depth = base_ship.battle_ship_info.bounds.size.z;
		// m00 grows as the horizontal field of view narrows, which pushes the slots further away.
		// Example: depth 10 and m00 1 give near 7.5 and far 10.
		float projection_00 = pCamera.projectionMatrix.m00;

		switch (dir) {
		case QuestCameraManager.DIRECTION.RIGHT:
		case QuestCameraManager.DIRECTION.LEFT:
			near_z = 1.5f * depth * 0.5f * projection_00;
			far_z = 1.0f * depth * projection_00;
			break;
		default:
			DebugUtils.Assert(false);
			break;
		}
	}

	/**
	 * ベースZを計算
	 * カメラの出現位置から敵（ボス）の中心までのZの距離
	 **/
	protected void CalcBaseZ(ref float near_z, ref float far_z)
	{
		// Fetched lazily so this works even if Start has not yet cached the manager.
		if (m_pCameraWorkMng == null) {
			m_pCameraWorkMng = BaseSingleton<CameraWorkManager>.Instance;
		}
		QuestCameraManager.DIRECTION dir = m_pCameraWorkMng.AppearDirection;

		CalcBaseZ(dir, ref near_z, ref far_z);
	}

	/**
	 * ベースZを計算
	 * カメラの出現位置から敵（ボス）の中心までのZの距離
	 **/
	protected void CalcBaseZ(
		QuestCameraManager.DIRECTION dir,
		ref float near_z,
		ref float far_z)
	{
		Camera pCamera = m_pMainCamera;
		ShipControlBase base_ship = m_pShipCtrlBase;
		float depth;
		float projection_00;

		base_ship.battle_ship_info.CalcBounds();
		depth = base_ship.battle_ship_info.bounds.size.z;
		projection_00 = pCamera.projectionMatrix.m00;

		// Distances scale with ship depth and m00. Example: FRONT with depth 8 and m00 1.2 gives
		// near 19.2 and far 28.8.
		switch (dir) {
		case QuestCameraManager.DIRECTION.RIGHT:
		case QuestCameraManager.DIRECTION.LEFT:
			near_z = 1.0f * depth * projection_00;
			far_z = 1.5f * depth * projection_00;
			break;
		case QuestCameraManager.DIRECTION.FRONT:
		case QuestCameraManager.DIRECTION.BACK:
			near_z = 2.0f * depth * projection_00;
			far_z = 3.0f * depth * projection_00;
			break;
		case QuestCameraManager.DIRECTION.FRONT_UP:
		case QuestCameraManager.DIRECTION.FRONT_DOWN:
			near_z = 1.5f * depth * projection_00;
			far_z = 2.5f * depth * projection_00;
			break;
		case QuestCameraManager.DIRECTION.BACK_UP:
		case QuestCameraManager.DIRECTION.BACK_DOWN:
			near_z = 1.5f * depth * projection_00;
			far_z = 2.5f * depth * projection_00;
			break;
		// An unknown direction asserts and leaves near_z and far_z as the caller passed them.
		default:
			DebugUtils.Assert(false);
			break;
		}
	}

	/// <summary>
	/// Phase of the vertical bob in degrees, wrapped into (−180, 180].
	/// </summary>
	private float angle = 0.0f;

	protected float MoveUpDownOffsetY()
	{
		float ampuritude = 0.3f;
		float wavelength = 13.0f;	//一往復する時間[単位：秒]

		// 360/13 ≈ 27.7 degrees per second: one full sine cycle every 13 seconds with amplitude
		// 0.3. The phase advances on every call, so two calls in one frame double the rate.
		angle += 360.0f / wavelength * Time.deltaTime;

		// Wrapping by 360 keeps the value bounded without changing the sine.
		if (angle > 180.0f) {
			angle -= 360.0f;
		}
		float offset = Mathf.Sin(angle * Mathf.Deg2Rad) * ampuritude;
		return offset;
	}

	/// <summary>
	/// Slot coordinates are viewport fractions, where (0, 0) is bottom-left and 1 is the opposite
	/// edge, plus a z that is the distance from the camera. Near slots use quarter columns and far
	/// slots use sixths.
	/// </summary>
	protected Vector3 CalcMoveTargetPosition(MoveTarget mt)
	{
		Vector3 ret = Vector3.zero;
		Camera camera = m_pMainCamera;
		float near_z = 0.0f;
		float far_z = 0.0f;

		this.CalcBaseZ(ref near_z, ref far_z);
		Vector3 src_point = Vector3.zero;

		float near_x_left = 0.25f;
		float near_x_right = 0.75f;
		float near_y_up = 0.6666f;
		float near_y_center = 0.5f;
		float near_y_down = 0.3333f;

		float far_x_left = 0.1666f;
		float far_x_center = 0.5f;
		float far_x_right = 0.8333f;
		float far_y_up = 0.6666f;
		float far_y_center = 0.5f;
		float far_y_down = 0.3333f;
		if (mt.tz == TARGET_Z.NEAR) {
			switch (mt.tx) {
			case TARGET_X.LEFT:
				src_point.x = near_x_left;
				break;
			case TARGET_X.RIGHT:
				src_point.x = near_x_right;
				break;
			}
			switch (mt.ty) {
			case TARGET_Y.UP:
				src_point.y = near_y_up;
				break;
			case TARGET_Y.CENTER:
				src_point.y = near_y_center;
				break;
			case TARGET_Y.DOWN:
				src_point.y = near_y_down;
				break;
			}
			src_point.z = near_z;
		} else {
			switch (mt.tx) {
			case TARGET_X.LEFT:
				src_point.x = far_x_left;
				break;
			case TARGET_X.CENTER:
				src_point.x = far_x_center;
				break;
			case TARGET_X.RIGHT:
				src_point.x = far_x_right;
				break;
			}
			switch (mt.ty) {
			case TARGET_Y.UP:
				src_point.y = far_y_up;
				break;
			case TARGET_Y.CENTER:
				src_point.y = far_y_center;
				break;
			case TARGET_Y.DOWN:
				src_point.y = far_y_down;
				break;
			}
			src_point.z = far_z;
		}

		ret = camera.ViewportToWorldPoint(src_point);
		// The bob is added after conversion, so it is in world units and independent of depth.
		ret.y += MoveUpDownOffsetY();

		return ret;
	}

	private void Update()
	{
		switch (base_step) {
		case STEP.INIT:
			arrival_point = DecideArrivalPoint();

			base_step = STEP.MOVE;
			break;
		case STEP.MOVE:
			this.wait_timer += Time.deltaTime;
			// Holds the slot for just over three seconds between picks.
			if (this.wait_timer > 3f) {
				List<MoveTarget> list = this.ListUpMoveTarget();
				int n = UnityEngine.Random.Range(0, list.Count);
				MoveTarget mt = list[n];
				move_target = mt;
				DebugUtils.Log(move_target);
				this.wait_timer = 0f;
			}
			// Recomputed every frame so the goal follows camera movement and the bob.
			arrival_point = CalcMoveTargetPosition(this.move_target);
			Move(arrival_point);
			break;
		case STEP.END:
			break;
		}
	}

	/// <summary>
	/// Base behaviour never reports completion; subclasses override it.
	/// </summary>
	public virtual bool IsFinish()
	{
		return false;
	}
	public virtual bool IsFinishShot()
	{
		return false;
	}

	/// <summary>
	/// Does nothing if the ship is dead or already carries a marker, so a ship holds at most one
	/// ShipMarker at a time.
	/// </summary>
	protected void AppearTarget(int[][] pattern)
	{
		if (m_pEnemyShipCtrl.IsDead()) {
			return;
		}
		if (ship_marker != null) {
			return;
		}

		ship_marker = base.gameObject.AddComponent<ShipMarker>();
		ship_marker.Init(base.gameObject, pattern, swipe_count);
		SoundManager.PlaySound("se_target_appeard", true);
	}
	protected void AppearTarget()
	{
		int[][] pattern = null;
		int nMaxRank = 0;

		nMaxRank = pattern_rank.Length;

		// Uniform pick from whichever table the current rank selected.
		pattern = pattern_rank[UnityEngine.Random.Range(0, nMaxRank)];

		AppearTarget(pattern);
	}

	private void SwitchPatternRank()
	{
		switch (marker_rank) {
		case 0:
			// At rank 0, the tutorial's first scene uses a separate table.
			if (m_pBattleWork.tutorial_type == QuestBattleWork.TUTORIAL_TYPE.SCENE_1) {
				pattern_rank = TargetPattern.pattern_tutorial_rank_03;
			} else {
				pattern_rank = TargetPattern.pattern_rank_03;
			}

			break;
		case 1:
			pattern_rank = TargetPattern.pattern_rank_05;
			break;
		case 2:
			pattern_rank = TargetPattern.pattern_rank_06;
			break;
		case 3:
			pattern_rank = TargetPattern.pattern_rank_07;
			break;
		default:
			pattern_rank = TargetPattern.pattern_rank_09;
			break;
		}
	}

	/// <summary>
	/// Lowers the marker's remaining swipes, floored at 0; without a marker nothing happens.
	/// </summary>
	public void DecreaseSwipeCount(int count)
	{
		if (ship_marker == null) {
			return;
		}

		ship_marker.swipe_count -= count;
		if (ship_marker.swipe_count < 0) {
			ship_marker.swipe_count = 0;
		}
	}

	/// <summary>
	/// A link count of 1 or less counts as poor, 3 or more as good, and 2 as neither. One good
	/// result raises the rank at once, and three poor results lower it. Example at rank 2 with
	/// calls 1, 1, 5: down reaches 2, then up reaches 1, so the rank becomes 3 and both counters
	/// reset.
	/// </summary>
	public void UpdateMarkerRank(int link_cnt)
	{
		if (link_cnt <= 1) {
			rank_down_cond++;
		} else if (link_cnt >= 3) {
			rank_up_cond++;
		}

		if (rank_down_cond >= 3) {
			marker_rank -= 1;
			if (marker_rank < 0)
				marker_rank = 0;
			rank_down_cond = 0;
			rank_up_cond = 0;
		}

		if (rank_up_cond >= 1) {
			marker_rank += 1;
			if (marker_rank > 10)
				marker_rank = 10;
			rank_down_cond = 0;
			rank_up_cond = 0;
		}

		// The table is reassigned on every call, even when the rank did not change.
		SwitchPatternRank();
		return;
	}

	protected void ShotObstacleBullet()
	{
		if (m_pEnemyShipCtrl.IsDead()) {
			return;
		}

		//! 攻撃タイミングか
		if (!IsShotObstCondition()) {
			return;
		}

		// Registering the attack with the player ship as target yields the unique_id that is
		// handed to the bullet.
		GameObject target = m_pBattleMng.player_ship;

		int unique_id = AttackDamageManager.Instance.AddAttackDamageObject(new AttackDamageObject(0L, base.gameObject, target));
		// Bosses fire three bullets, other ships one.
		int bullet_count = (m_pEnemyShipCtrl.IsBoss == true) ? 3 : 1;
		shot_obstacle_bullet = m_pEnemyShipCtrl.ShotTargetBullet(
										2,
										target,
										AttackObject.TYPE.BULLET_NORMAL,
										TargetBulletBase.TARGET_COLOR.BLACK,
										bullet_count,
										unique_id,
										"jammer_loop",
										this.attack_turn_info.attack_speed
								   );
		return;
	}

	protected bool IsShotObstCondition()
	{
		// Example: attack_rate 50 accepts the draws 0 to 49, giving a 50% chance.
		int random = UnityEngine.Random.Range(0, 100);

		if (random < attack_turn_info.attack_rate) {
			return true;
		}
		return false;
	}

	protected void ResetShotObstTime()
	{
		this.shot_obst_time = this.attack_turn_info.attack_interval;
		this.shot_obst_timer = 0f;
	}

	/// <summary>
	/// ステージ上下段演出かどうか
	/// </summary>
	/// <returns>The coming in stage.</returns>
	public virtual bool IsComingInStage()
	{
		/// 演出モード
		return is_coming_in;
	}

	/// <summary>
	/// 後退させる.
	/// </summary>
	public virtual void Escape(Vector3[] arrivalScreenPos)
	{
	}

	/// <summary>
	/// Reused across calls and cleared at the start of each list build, so their contents reflect
	/// only the latest build.
	/// </summary>
	private List<MoveTarget> other_ship_target = new List<MoveTarget>();
	private List<MoveTarget> cant_select_target = new List<MoveTarget>();
}
