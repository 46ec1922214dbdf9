// Stand-in for UnityEngine.Quaternion: a rotation handed on to transforms.
namespace UnityEngine
{
    public struct Quaternion
    {
    }
}
