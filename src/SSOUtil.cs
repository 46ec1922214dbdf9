/*
 * Sign-in helpers: encode a state value, pick a free loopback port and read a callback URL's
 * query.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

public static class SSOUtil
{
    /// <summary>
    /// A URL-safe state that carries the session's uuid and its redirect URI.
    /// </summary>
    public static string GenerateState(string uuid, string redirectUri)
    {
        // The result is Base64url without padding: '+' and '/' become '-' and '_', and trailing
        // '=' are dropped.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(uuid + "|" + redirectUri)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    public static int GetRandomUnusedPort()
    {
        // Port 0 lets the OS choose a free port; after Stop, the port is only likely to be free.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        return port;
    }

    public static NameValueCollection ParseQueryString(string url)
    {
        return HttpUtility.ParseQueryString(new Uri(url).Query);
    }
}
