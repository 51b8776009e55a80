/*
 * Declares an empty mission battle parameter class with only a parameterless constructor.
 */
namespace MissionBattle {
	public class Param {
		public Param() {
		}
	}
}
