/*
 * After one INIT frame, places the camera at (0, 30, 90) looking at the origin on every frame in
 * which GvGManager reports no performance, until step becomes END and is_finish is set.
 */
using UnityEngine;

public class PerformanceSideCamera : PerformanceBase
{
	public override void Awake()
	{
		base.Awake();
		step = STEP.INIT;
	}

	public void Init()
	{
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Update()
	{
		switch( step )
		{
		case STEP.INIT:
			step = STEP.SEQUENCE1;
			break;
		case STEP.SEQUENCE1:
			if( GvGManager.instance.IsPerformance() )
			{
			}
			else
			{
		    	main_camera.transform.position = new Vector3(0, 30, 90);
				main_camera.transform.LookAt(Vector3.zero);
			}
			break;

		case STEP.END:
			is_finish = true;
			break;
		}
	}
}
