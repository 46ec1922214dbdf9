// Stand-in for UnityEngine.Vector3: a position handed on to transforms.
namespace UnityEngine
{
    public struct Vector3
    {
    }
}
