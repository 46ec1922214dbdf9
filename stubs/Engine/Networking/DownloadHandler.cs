// Stand-in for UnityEngine.Networking.DownloadHandler: the reply's body as text.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text;
    }
}
