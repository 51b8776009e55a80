using UnityEngine;

public class PanelMenuIconUI : MonoBehaviour
{

    /// <summary>
    /// Holds a string set in the inspector; this class reads nothing from it.
    /// </summary>
    public string m_buttonURL;

    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
    }
}
