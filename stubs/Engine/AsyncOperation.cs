// Stand-in for UnityEngine.AsyncOperation: a coroutine that yields one waits until it is done.
namespace UnityEngine
{
    public abstract class AsyncOperation
    {
        public abstract bool isDone { get; }
    }
}
