/*
 * Rebuilds the ship's parts under a new base name through SetStandardPartsName while keeping its
 * place in the scene, then recomputes bounds and reapplies the shader.
 */
using UnityEngine;

public class CapitalInfo : BattleShipInfo
{
    public CapitalInfo()
    {
    }
    
    /// <summary>
    /// プレハブ再読み込み（主に外観変更による）
    /// </summary>
    public void ReloadPrefab(string base_capital_name)
    {
        Vector3 org_pos = obj_ship.transform.position;
        Quaternion org_rot = obj_ship.transform.rotation;
        Transform org_parent = obj_ship.transform.parent;
        
        SetStandardPartsName(base_capital_name);
        
        // The parent is restored before the world position and rotation, so the final pose matches
        // the recorded one.
        obj_ship.transform.parent = org_parent;
        obj_ship.transform.position = org_pos;
        obj_ship.transform.rotation = org_rot;
        
        CalcBounds();
        ShipUtility.ChangeShader(obj_ship);
    }
}
