/*
 * Turns a named child each frame toward this object's Rigidbody travel direction, then toward a
 * camera if one was given; the child is searched for until it exists.
 */
using UnityEngine;

public class OrientedObject : MonoBehaviour {
	private Transform trans;
	private string object_name;
	private GameObject oriented_camera;
	
	private void Awake() {
		
	}

	public void Init(string object_name, GameObject oriented_camera = null) {
		this.object_name = object_name;
		this.oriented_camera = oriented_camera;
	}

	private void Start() {
		
	}

	private void Update() {
		if (trans == null) {
			trans = base.gameObject.transform.Find(object_name);
		}
		else {
			// 笳隶以ｦ也せ謠帙∴笳
			Rigidbody rb = base.gameObject.GetComponent<Rigidbody>();
			if (rb) {
				trans.LookAt(base.gameObject.transform.position + rb.velocity);
			}
			// This runs after the velocity turn, so a camera overrides it.
			if (oriented_camera) {
				trans.LookAt(oriented_camera.transform.position);
			}
		}
	}

}
