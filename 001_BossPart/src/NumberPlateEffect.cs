/*
 * Receives iTween's per-frame callbacks on a digit: it sets the tweened color on the UISprite and
 * adds the tweened offset to the local position captured at Start.
 */
using UnityEngine;

public class NumberPlateEffect : MonoBehaviour
{
    private Vector3 init_pos;

    void Awake()
    {

    }

    void Start()
    {
        init_pos = this.gameObject.transform.localPosition;
    }

    void Update()
    {

    }

    private void UpdateColor(Color col)
    {
        UISprite spr = this.gameObject.GetComponent<UISprite>();
        spr.color = col;
    }

    private void UpdatePosition(Vector3 offset)
    {
        this.gameObject.transform.localPosition = this.init_pos + offset;
    }
}
