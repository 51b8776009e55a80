// Stand-in for the Unity engine: the component shortcuts of the rendering and animation area.
namespace UnityEngine
{
    public partial class Component
    {
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
    }

    public sealed partial class GameObject
    {
        public Animation animation => GetComponent<Animation>();
    }
}
