/*
 * Runs an authorization-code sign-in and checks the returned state before exchanging the code for
 * a token. In the in-app browser route, SignInSSO opens the auth page and the answer comes back
 * through a deep link. In the desktop route, PrepareDesktopCopyLoginUrl builds a link and starts a
 * localhost HttpListener on a random port, and one request to it carries the answer. Both routes
 * end in HandleAuthResponse, which clears the desktop session and then reaches
 * loginController.CheckLoginResult. _state, _listenUri and _proxyRedirectUri are shared by both
 * routes and are reset together.
 */
using System;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Net.Sockets;

public class SSOController : UnityEngine.MonoBehaviour {
    private const string url = @"https://athena.skymavis.com/oauth2/auth?response_type=code&scope=openid+offline_access&client_id=";
    private const string redirectUrl = "https://www.game-site.example/auth/callback";
    /// <summary>
    /// Must equal the state in the callback; while it is empty, every callback fails the check.
    /// </summary>
    public string _state;
    public String _listenUri = "";
    public string _proxyRedirectUri = "";
    /// <summary>
    /// Holds the last listener request, kept so its query string can be read after the reply is
    /// written.
    /// </summary>
    public HttpListenerContext context;

  	public LoginController loginController;
    private HttpListener desktopHttpListener;
    /// <summary>
    /// True only when a link was built and its listener was running at the time.
    /// </summary>
    private bool hasPendingDesktopAuthSession;
    private string pendingDesktopAuthUrl = "";

    /// <summary>
    /// Each call makes a new state from a fresh GUID, so the answer to an earlier sign-in no longer
    /// matches.
    /// </summary>
    public void SignInSSO(UnityAction callbackAction) {
      SetupDeeplink();
      var uuid = Guid.NewGuid()
                   .ToString();
      Auth(uuid);
    }

    public void SetupDeeplink() {
        // Registered once, so repeated sign-ins handle a single deep link once.
        Application.deepLinkActivated -= HandleDeepLink;
        Application.deepLinkActivated += HandleDeepLink;
    }

    private void HandleDeepLink(string deepLink) {
        Debug.Log("Application.deepLinkActivated=" + deepLink);
        InAppBrowser.ClearCache();
        InAppBrowser.CloseBrowser();
        HandleAuthResponse(SSOUtil.ParseQueryString(deepLink));
    }

    private void OnDestroy() {
        Application.deepLinkActivated -= HandleDeepLink;
    }

    public void Auth(string uuid) {
        SetupProxyRedirect();
        _state = SSOUtil.GenerateState(uuid, _proxyRedirectUri);
        AuthState();
    }

    /// <summary>
    /// Returns the same link while the desktop session is still pending, so repeated calls neither
    /// open new ports nor invalidate a link already shown.
    /// </summary>
    public string PrepareDesktopCopyLoginUrl() {
        return EnsurePendingDesktopAuthSession(Guid.NewGuid().ToString());
    } 

    private void Listen() {
        if (string.IsNullOrEmpty(_listenUri)) {
            return;
        }

        if (IsDesktopHttpListenerActive()) {
            return;
        }

        // The listener serves one request: BeginGetContext is called once, and the handler closes
        // the listener after replying.
        desktopHttpListener = new HttpListener();
        desktopHttpListener.Prefixes.Add(_listenUri);
        desktopHttpListener.Start();
        var mainThreadContext = SynchronizationContext.Current;
        // The completion is marshalled with Send to the context captured above, so the handler can
        // touch Unity objects; this needs Listen to run on the main thread.
        desktopHttpListener.BeginGetContext(result => mainThreadContext.Send(HandleHttpListenerCallback, result), desktopHttpListener);
        if (!Application.runInBackground) {
            // Keep the game running while the user is in the browser, so the callback is handled
            // without blocking the main thread before the link is shown.
            Application.runInBackground = true;
        }
    }

    /// <summary>
    /// Replies to the browser with a fixed HTML page, closes the listener, and then passes the
    /// request's query parameters on as the auth response.
    /// </summary>
    private void HandleHttpListenerCallback(System.Object state) {
        var result = (IAsyncResult)state;
        var httpListener = (HttpListener)result.AsyncState;

        // A listener closed by ClearPendingDesktopAuthSession completes its pending call too.
        try {
            context = httpListener.EndGetContext(result);
        } catch (ObjectDisposedException) {
            return;
        }
        var response = context.Response;
        var responseString = "<html><head><style>body {background-color: #f2f5fa; display: flex; align-items: center; justify-content: center; height: 100vh;} .message-box { background-color: #ffffff; border: 1px solid #cccccc; padding: 20px; text-align: center; font-family: Arial, sans-serif;}</style></head><body><div class='message-box'><h1>Login Successful</h1><p>Please close the browser tab and return to Axie Quest.</p></div></body></html>.";
        var buffer = Encoding.UTF8.GetBytes(responseString);
        response.ContentLength64 = buffer.Length;
        var output = response.OutputStream;
        output.Write(buffer, 0, buffer.Length);
        output.Close();

        httpListener.Close();
        // Clears the field only if it still refers to this listener, so a newer session's listener
        // is kept.
        if (ReferenceEquals(desktopHttpListener, httpListener)) {
            desktopHttpListener = null;
        }
        HandleAuthResponse(context.Request.QueryString);
    }

    public void SetupProxyRedirect() {
        // Passed to GenerateState for the in-app browser route; the desktop route uses a localhost
        // callback instead.
        _proxyRedirectUri = "axiequest://auth/callback";
    }

  	private void AuthState() {
     	OpenAuthUrl(BuildAuthUrl());
  	}

    public void HandleAuthUrl(string url) {
        var uri = new Uri(url);
        NameValueCollection queryParameters = HttpUtility.ParseQueryString(uri.Query);
        HandleAuthResponse(queryParameters);
    }

    /// <summary>
    /// Every outcome clears the desktop session and reaches CheckLoginResult. An error parameter,
    /// or a missing or mismatched state, skips the token exchange. Only a matching state sends the
    /// code to GetTokenAccount, with Callback to run afterwards.
    /// </summary>
    private void HandleAuthResponse(NameValueCollection parameters) {
        string error = parameters.Get("error");
        if (error != null) {
            ClearPendingDesktopAuthSession();
            Callback();
            return;
        }

        string state = parameters.Get("state");
        if (!string.IsNullOrEmpty(state) && state.Equals(_state)) {
            string code = parameters.Get("code");
            // Runs after the comparison because it empties _state; a second delivery of the same
            // answer then fails the check.
            ClearPendingDesktopAuthSession();
            APIHelper.GetTokenAccount(code, Callback);
        } else {
            ClearPendingDesktopAuthSession();
            Callback();
        }
    }
  
    public void Callback() {
      loginController.CheckLoginResult();
    }


    private string BuildAuthUrl() {
      var sso = "YOUR_SSO_CLIENT_ID";
      // Falls back to the placeholder client id when the session helper returns null.
      if (AxieSessionHelper.GetSSOClient() != null) {
        sso = AxieSessionHelper.GetSSOClient();
      }
      return url + sso + "&redirect_uri=" + redirectUrl + "&state=" + _state;
    }

    private void OpenAuthUrl(string authUrl) {
        if (string.IsNullOrEmpty(authUrl)) {
            return;
        }

        var options = new InAppBrowser.DisplayOptions();
        var edgeInsets = new InAppBrowser.EdgeInsets(10, 10, 50, 50);
        options.insets = edgeInsets;
        options.setLoadWithOverviewMode = true; // Android specific
        options.shouldStickToLandscape = true; // iOS specific
        InAppBrowser.OpenURL(authUrl, options);
    }

    /// <summary>
    /// A live pending session is reused as is. Otherwise earlier state and any dead listener are
    /// cleared before a free port is chosen. For example, port 50123 gives a listen prefix ending
    /// in :50123/, and the redirect stored in the state is that prefix plus auth/callback.
    /// </summary>
    private string EnsurePendingDesktopAuthSession(string uuid) {
        if (HasPendingDesktopAuthSession()) {
            return pendingDesktopAuthUrl;
        }

        ClearPendingDesktopAuthSession();
        _listenUri = string.Format("http://localhost:{0}/", SSOUtil.GetRandomUnusedPort());
        _proxyRedirectUri = _listenUri + "auth/callback";
        _state = SSOUtil.GenerateState(uuid, _proxyRedirectUri);
        pendingDesktopAuthUrl = BuildAuthUrl();
        Listen();
        // Set only if the listener is actually running, so otherwise the next call builds a new
        // session.
        hasPendingDesktopAuthSession = !string.IsNullOrEmpty(pendingDesktopAuthUrl) && IsDesktopHttpListenerActive();
        return pendingDesktopAuthUrl; 
    } 

    private bool HasPendingDesktopAuthSession() {
        return hasPendingDesktopAuthSession && !string.IsNullOrEmpty(pendingDesktopAuthUrl) && !string.IsNullOrEmpty(_state) && IsDesktopHttpListenerActive();
    }

    /// <summary>
    /// A listener that has already been closed can throw on IsListening; that case counts as
    /// inactive.
    /// </summary>
    private bool IsDesktopHttpListenerActive() {
        if (desktopHttpListener == null) {
            return false;
        }

        try {
            return desktopHttpListener.IsListening;
        } catch (ObjectDisposedException) {
            return false;
        }
    }

    /// <summary>
    /// Called after every auth response as well, so both routes leave no pending state, listener or
    /// port behind.
    /// </summary>
    private void ClearPendingDesktopAuthSession() {
        if (desktopHttpListener != null) {
            try {
                desktopHttpListener.Close();
            } catch (ObjectDisposedException) {
            }
            desktopHttpListener = null;
        }

        pendingDesktopAuthUrl = "";
        hasPendingDesktopAuthSession = false;
        _listenUri = "";
        _proxyRedirectUri = "";
        _state = "";
    }
}
