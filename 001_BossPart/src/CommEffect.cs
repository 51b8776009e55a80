/*
 * Spins two scene objects, found by name at Start, about the world up axis every frame, applying
 * one shared angle on top of the rotation each had at Start.
 */
using UnityEngine;

public class CommEffect : MonoBehaviour {
	
	private GameObject cube00;
	private GameObject cube01;
	
	private Quaternion org_rot00;
	private Quaternion org_rot01;
	
	private float angle;
	
	void Awake () {

	}
	
	void Start () {

		cube00 = GameObject.Find("Cube00");
		org_rot00 = cube00.transform.rotation;
		cube01 = GameObject.Find ("Cube01");
		org_rot01 = cube01.transform.rotation;		
	}

	void Update () {
		RotateCube ();
	}
	
	// objを軸にしてローテ
	private void RotateCube 
	(
	) 
	{	
		Vector3 axis = Vector3.up;
		
		Quaternion rot = Quaternion.AngleAxis (angle, axis);
		
		angle += Time.deltaTime * 120;
		// The angle advances 120 degrees per second and wraps into [-180, 180), so 181 becomes
		// -179; rot uses the angle from before this step.
		if (angle >= 180) {
			angle -= 360;
		}
		
		cube00.transform.rotation = rot * org_rot00;
		cube01.transform.rotation = rot * org_rot01;
	}
}
