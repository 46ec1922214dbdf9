// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation: done when the reply is in.
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity, this stub has no webRequest property or completed event.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task sending;

        internal UnityWebRequestAsyncOperation(Task sending)
        {
            this.sending = sending;
        }

        public override bool isDone
        {
            get { return sending.IsCompleted; }
        }
    }
}
