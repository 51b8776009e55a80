/*
 * Test harness that, on Start, builds the named ship through LoadShipManager and starts the sky
 * manager with skyNumber.
 */
using UnityEngine;

public class TestScript01 : MonoBehaviour
{
	[SerializeField]
	private global::MissionBattle.Follower.LoadShipManager loadShip;
	
	[SerializeField]
	private global::MissionBattle.Follower.BattleSkyManager skyManager;

	public int skyNumber;
	
	public string shipName = string.Empty;
	
	
	void Start()
	{
		this.InitLoadShipManager();
		this.InitSkyManager();
	}
	
	void InitLoadShipManager()
	{
		Debug.Log("InitLoadShipManager");
		// SetStandardPartsName must run before LoadPrefab. The ship is then placed at the
		// manager's origin with gravity off.
		this.loadShip.SetStandardPartsName( this.shipName );
		GameObject obj_ship = this.loadShip.LoadPrefab(AttackObject.PLAYER_SHIP_LAYER);
		obj_ship.transform.parent = this.loadShip.gameObject.transform;
		obj_ship.transform.localPosition = Vector3.zero;
		obj_ship.GetComponent<Rigidbody>().useGravity = false;
	}
	
	void InitSkyManager()
	{
		Debug.Log("InitSkyManager");
		this.skyManager.PATH_NUMBER = this.skyNumber;
		this.skyManager.Init();
	}
}
