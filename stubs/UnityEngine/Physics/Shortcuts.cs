// Stand-in for the Unity engine: the component shortcuts of the physics and camera area.
namespace UnityEngine
{
    public partial class Component
    {
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Camera camera => GetComponent<Camera>();
        public ConstantForce constantForce => GetComponent<ConstantForce>();
    }
}
