using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Result row for a powered-up character; it currently behaves like the base row.
/// </summary>
public class GachaResultLimitBreakListView : GachaResultListView
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public override void UpdateInfo(GachaCharaUtil.Pair<int, GachaResultModel.GachaResultDetail> result)
    {
        base.UpdateInfo(result);
    }
}
