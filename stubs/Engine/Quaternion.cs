// Stand-in for UnityEngine.Quaternion: a rotation handed on to transforms.
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }
}
