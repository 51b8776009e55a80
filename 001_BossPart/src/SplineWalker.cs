/*
 * Moves an enemy along a Bezier spline over its duration, flags it to escape after 60% of the
 * path, and queues a finish task once at the end. Init must run before the first Update, which
 * reads enemyControl and divides by duration. With lookForward, the ship slowly turns toward a
 * spline control point chosen from z bands set by SetPoint.
 */
using UnityEngine;
using MissionBattle.Follower;

public class SplineWalker : MonoBehaviour {
	
	public BezierSpline spline;
	public float duration;
	public bool lookForward;
	public SplineWalkerMode mode;

	private FollowerEnemyShipControl enemyControl;
	private Vector3 currentPoint = Vector3.zero;

	private float progress;
	private float startPoint;
	private float attackPoint;
	private float endPoint;
	private float controlPoint1;
	private float controlPoint2;
	private int currentIndex = 0;
	public bool IsFinished;

	private void Update () {

		// Init doubles the given duration, so the default 7 gives 14 seconds for the whole path.
		progress += Time.deltaTime / duration;
		if (progress > 1f) {
			MoveFinish();
		}
		else if (progress > 0.6f && ! enemyControl.IsEscape) {
			enemyControl.IsEscape = true;	
		}

		Vector3 position = spline.GetPoint(progress);
		transform.localPosition = position;
		
		if (lookForward) {
			int controlPointNum = 6; //到達前
			if (transform.position.z < startPoint && controlPoint1 < transform.position.z)
			{
				controlPointNum = 3; //離脱上
			}
			else if (transform.position.z < controlPoint1 && attackPoint < transform.position.z)
			{
				controlPointNum = 6; //通過直後
			}
			else if (transform.position.z < attackPoint && controlPoint2 < transform.position.z)
			{
				controlPointNum = 4; //到達後
			}
			else if (transform.position.z < controlPoint2 && endPoint < transform.position.z)
			{
				controlPointNum = 6; //到達直後
			}

			if (currentIndex != controlPointNum) {
				currentIndex = controlPointNum;
				currentPoint = spline.GetControlPoint(currentIndex);
			}
			// A Slerp factor of 0.01 per frame turns the ship gradually, and control points are
			// fetched again only when the band changes.
			transform.rotation =  Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(currentPoint - transform.position), 0.01f);
		}
	}

	public void Init (BezierSpline _spline, float _duration = 7f) {
		spline = _spline;
		duration = _duration * 2f;
		mode = SplineWalkerMode.Once;
		IsFinished = false;
		lookForward = true;
		enemyControl = GetComponent<FollowerEnemyShipControl>();
	}

	public void SetPoint (float start, float attack) {
		startPoint = start;
		attackPoint = attack;
		// The bands mirror about the attack z: start 100 and attack 40 give controlPoint1 70,
		// controlPoint2 10 and end -20.
		endPoint = attackPoint - (startPoint - attackPoint);
		controlPoint1 = (startPoint - attackPoint) / 2 + attackPoint;
		controlPoint2 = attackPoint - (startPoint - attackPoint) / 2;
	}

	public void MoveFinish() {
		if (IsFinished) {
			return;
		}
		progress = 1f;
		IsFinished = true;
		new EnemyMoveFinish(gameObject).AddTask();
	}
}
