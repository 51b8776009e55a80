using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// OK is wired to BackToTop when the component starts.
/// </summary>
public class ButtonAction : MonoBehaviour
{
    public UIButton Introduce;
    public UIButton OK;

	// Use this for initialization
	void Start () {
        EventDelegate.Set(this.OK.onClick, this.BackToTop);
	}
	
	// Update is called once per frame
	void Update () {
	}

    void BackToTop()
    {
    }
}
