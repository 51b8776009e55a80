/*
 * Keeps a shared clock that SetSystemTimer sets and each Update then moves forward by the real
 * seconds elapsed, read from realtimeSinceStartup so timeScale does not affect it. Until it is
 * set, NOW stays at the time the class was initialized.
 */
using UnityEngine;
using System;

/// <summary>
/// 汎用タイマー
/// </summary>
public class SystemTimer : MonoBehaviour {
    static DateTime systemTimer = DateTime.Now;
    public static DateTime NOW { get { return systemTimer; } }

    float startTime;
    bool isInit = false;

    void Start()
    {
    
    }
    
    // Update is called once per frame
    void Update()
    {
        if(isInit == false)
        {
            return;
        }
        systemTimer = systemTimer.AddSeconds(Time.realtimeSinceStartup - startTime);
        startTime = Time.realtimeSinceStartup;
    }

    public void SetSystemTimer(DateTime time)
    {
        isInit = true;
        systemTimer = time;
        startTime = Time.realtimeSinceStartup;
    }
}
