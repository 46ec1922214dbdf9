// Stand-in for UnityEngine.Vector3: a position handed on to transforms.
namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
    }
}
