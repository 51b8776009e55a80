// Stand-in for the Unity engine: LayerMask (a fixed layer table).
namespace UnityEngine
{
    public struct LayerMask
    {
        // The engine's builtin layers 0..7, then the layers the game asks for, from 8 up.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "NGUI Layer", "Top" };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return System.Array.IndexOf(names, layerName);
        }
    }
}
