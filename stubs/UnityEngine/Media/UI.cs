// Stand-in for the Unity engine: the uGUI widgets the debug tools use (UnityEngine.UI, UnityEngine.EventSystems), keeping their values.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; } = true;
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic { }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Empty here, so it routes no pointer or keyboard input to widgets, unlike Unity's
    /// EventSystem, which dispatches input to UI elements.
    /// </summary>
    public class EventSystem : MonoBehaviour { }
}
