/*
 * Holds references to a screen-frame light sprite, a flash sprite and an effects object, with no
 * behaviour.
 */
using UnityEngine;

namespace MissionBattle.UI
{
	public class MissionBattleImageEffectViewController : MonoBehaviour
	{
		public UISprite spriteScreenFrameLight;
		public UISprite spriteFlashImg;
		public GameObject objImageEffects1;
	}
}
