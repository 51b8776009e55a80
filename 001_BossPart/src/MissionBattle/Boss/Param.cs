/*
 * Declares an empty boss-part parameter class that holds no values.
 */
namespace MissionBattle.Boss {
	public class Param {
	}
}
