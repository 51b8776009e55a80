using UnityEngine;

/// <summary>
/// キャラ・チュートリアル・マネージャー。
/// </summary>
public class CharTutorialManager : MonoBehaviour {

}
