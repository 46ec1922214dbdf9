// Stand-in for the in-app browser plug-in: there is no embedded browser, so it prints the URL it
// would open.
using System;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public EdgeInsets insets;
        public bool setLoadWithOverviewMode;
        public bool shouldStickToLandscape;
    }

    public struct EdgeInsets
    {
        public EdgeInsets(int top, int bottom, int left, int right)
        {
        }
    }

    public static void OpenURL(string url, DisplayOptions displayOptions)
    {
        Console.WriteLine("InAppBrowser.OpenURL: " + url);
    }

    public static void ClearCache()
    {
    }

    public static void CloseBrowser()
    {
    }
}
