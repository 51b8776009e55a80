using UnityEngine;

public class BattleShipInfo : BattleShipBaseScript {
	/// <summary>
	/// Logs the object name only.
	/// </summary>
	public void ReloadPrefab(int layer,bool isSeting = true){
		Debug.Log ("ReloadPrefab : " + this.gameObject.name);
	}
}
