/*
 * An empty MonoBehaviour; attaching it adds no behaviour.
 */
using UnityEngine;

namespace MissionBattle.UI
{
    public class BossCutInViewController : MonoBehaviour
    {
    }
    
}
