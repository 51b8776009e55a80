/*
 * Counts scaled frame time upward from zero each Update; SetTargetTime restarts the count and sets
 * the threshold, and IsTime reports true once it is reached.
 */
using UnityEngine;

public class PassageTimer : MonoBehaviour
{
    public float now_time;
    public float target_time;

    public void SetTargetTime(float time)
    {
        now_time = 0.0f;
        target_time = time;
    }
    public bool IsTime()
    {
        if (now_time >= target_time)
        {
            return true;
        }
        return false;
    }

    void Awake()
    {
    }

	//! 開始
	void Start ()
	{
	}

	//! 更新
	void Update ()
	{
        now_time += Time.deltaTime;
	}
}
