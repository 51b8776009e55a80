/*
 * Stretches the object's BoxCollider to the current screen resolution on Awake, keeping the
 * transform's local z as the collider depth.
 */
using UnityEngine;


public class TopTitle : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        //画像素材は元々1280*720なので変更される事を見越しておいたら合わせてくれるかと思っていたが、効果無いので根本から解決する

        Vector3 newSize = new Vector3(Screen.currentResolution.width, Screen.currentResolution.height, this.transform.localPosition.z);
        this.gameObject.GetComponent<BoxCollider>().size = newSize;
    }
}
