// Stand-in for UnityEngine.Animation: an animation that can be enabled; nothing is drawn.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
    }
}
