/*
 * Spins its object clockwise about the z axis, one full turn every instant seconds.
 */
using UnityEngine;

public class DownloadLoading : MonoBehaviour
{
    private float time = 0;
    public float instant = 1.0f;

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;

        Vector3 rotate = base.gameObject.transform.localEulerAngles;
        // For example, instant 1.0 and time 0.25 gives -90 degrees; time resets after passing
        // instant.
        rotate.z = -360.0f * time / instant;

        base.gameObject.transform.localEulerAngles = rotate;

        if (time > instant)
        {
            time = 0.0f;
        }
    }
}
