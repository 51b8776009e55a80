/*
 * Exposes one inspector-assigned GameObject for the boss target marks.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class BossTargetMarksViewController : MonoBehaviour
	{
		public UnityEngine.GameObject objTargetMarks;
	}
}
