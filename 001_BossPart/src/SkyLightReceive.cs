using UnityEngine;

/// <summary>
/// Marker on a combined ship mesh: the object receives the stage's sky light.
/// </summary>
public class SkyLightReceive : MonoBehaviour
{
}
