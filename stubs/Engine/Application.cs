// Stand-in for UnityEngine.Application: player settings, the browser and deep links. The host sets
// the settings and hands deep links in through ActivateDeepLink, as the OS would.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string version = "";
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static string absoluteURL = "";
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        public static event Action<string> deepLinkActivated;

        public static void OpenURL(string url)
        {
            Console.WriteLine("Application.OpenURL: " + url);
        }

        public static void ActivateDeepLink(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }
    }
}
