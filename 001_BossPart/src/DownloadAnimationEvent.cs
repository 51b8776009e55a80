/*
 * Forwards the OnFinish and OnTextureChange animation events to targetObject, which runs
 * same-named methods on its components through SendMessage.
 */
using UnityEngine;

public class DownloadAnimationEvent : MonoBehaviour
{
    [SerializeField]
    private GameObject targetObject;

    public void OnFinish()
    {
        targetObject.SendMessage( "OnFinish" );
    }

    public void OnTextureChange()
    {
        targetObject.SendMessage( "OnTextureChange" );
    }
}
