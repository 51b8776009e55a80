using UnityEngine;

public class BattleShipInfo : BattleShipBaseScript {
	// Guild battle offense of the ship; grades its shots.
	public float strength;

	/// <summary>
	/// The loaded hull's part joints per location, as its ShipDataSetting places them.
	/// </summary>
	public GameObject[][] jnt_parts {
		get {
			GameObject[][] joints = new GameObject[(int)ShipPartsLocation.MAX][];
			for (int i = 0; i < joints.Length; i++) {
				joints[i] = new GameObject[MineShipSetting == null ? 0 : MineShipSetting.GetLocationCount(i)];
				for (int j = 0; j < joints[i].Length; j++) {
					joints[i][j] = MineShipSetting.GetPartsLocation((ShipPartsLocation)i, j);
				}
			}
			return joints;
		}
	}

	/// <summary>
	/// Logs the object name only.
	/// </summary>
	public void ReloadPrefab(int layer,bool isSeting = true){
		Debug.Log ("ReloadPrefab : " + this.gameObject.name);
	}
}
