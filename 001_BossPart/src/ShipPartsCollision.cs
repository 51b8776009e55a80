using UnityEngine;

public class ShipPartsCollision : MonoBehaviour {
	bool first = true;		//Whether first run or not
	EnemyShipControl esc;
	BossPart.BossEnemyShipControl besc;

	//Method on Collision
	void OnCollisionEnter(Collision collision) {
		GameObject parent = gameObject;
		if (first) {
			//If at first run
			for (; parent != null; parent = parent.transform.parent.gameObject) {
				//Loop in parents
				//First set EnemyShipControl or non boss
				esc = parent.GetComponent<EnemyShipControl> ();
				// Nearest level wins; the non boss control is tried before the boss one.
				if (esc != null) {
					//If current Game Object has EnemyShipControl script and it's not null
					esc.OnCollisionEnter(collision);
					break;	//Stop searching
				}
				//Now BossPart.BossEnemyShipControl
				besc = parent.GetComponent<BossPart.BossEnemyShipControl>();
				if (besc != null) {
					//If current level has BossPart.BossEnemyShipControl script and it's not null
					besc.OnCollisionEnter(collision);
					break;	//Stop searching
				}
				//Exit when can't search in parents transform
				if (parent.transform.parent == null)
					break;
			}
			// Cleared even if no controller was found; later hits then go nowhere.
			first = false;
		} else {
			//If not first
			if (esc != null) {
				esc.OnCollisionEnter(collision);
			}
			// At most one is set, as the search stops at the first match.
			if (besc != null) {
				besc.OnCollisionEnter(collision);
			}
		}
	}
}
