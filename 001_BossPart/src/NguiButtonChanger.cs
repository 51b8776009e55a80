/*
 * Base class for button effects. When its flag is enabled and a target object is set, a hover or
 * press event records the real time, marks an animation as running and sets its direction, and
 * subclasses read these in Update. OnClick makes the same checks but starts no animation.
 */
using UnityEngine;
using System.Xml.Serialization;

public class NguiButtonChanger : MonoBehaviour
{

    [SerializeField]
    protected GameObject targetObject;
    [SerializeField]
    protected bool isHover;
    [SerializeField]
    protected bool isPress;
    [SerializeField]
    protected bool isClick;

    /// <summary>
    /// A real-time stamp that ignores Time.timeScale; subclasses measure progress from it.
    /// </summary>
    protected float frameTime;
    protected bool isAnimation;

    [SerializeField]
    protected float time = 0.2f;

    protected bool isStart = true;

    void OnHover(bool isOver)
    {
        if (!isHover)
        {
            return;
        }
        if (targetObject == null)
        {
            return;
        }
        isAnimation = true;
        // True fades toward the end state, and false fades back to the start.
        isStart = isOver;
        frameTime = Time.realtimeSinceStartup;
    }
    public void OnPress(bool pressed)
    {
        if (!isPress)
        {
            return;
        }
        if (targetObject == null)
        {
            return;
        }
        isAnimation = true;
        isStart = pressed;
        frameTime = Time.realtimeSinceStartup;
    }
    public void OnClick()
    {
        if (!isClick)
        {
            return;
        }
        if (targetObject == null)
        {
            return;
        }

    }

}
