/*
 * Holds a player ship's attack value, which defaults to 1000.
 */
using UnityEngine;


public class PlayerShipInfo {
	public PlayerShipInfo() {
		attack	= 1000;
	}

	public long attack;
}
