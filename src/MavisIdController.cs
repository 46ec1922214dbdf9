using System;
using System.Net;
using System.Threading;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


#if UNITY_EDITOR
    using UnityEditor;
#endif

public class MavisIdController : MonoBehaviour
{
    const string               url = "https://athena.skymavis.com/oauth2/auth?response_type=code&scope=openid+offline_access&client_id=";
    public string               _state;
    public string               _listenUri = "";
    public string _proxyRedirectUri = "";
    const string redirectUrl = "https://www.game-login.example/auth/callback";

    public HttpListenerContext context;

    public LoginController loginController;

    public void SignInSSO(UnityAction callbackAction)
    {
        string uuid = Guid.NewGuid().ToString();
        Auth(uuid);
    }

    public void Auth(string uuid)
    {
        SetupProxyRedirect();
        _state = SSOUtil.GenerateState(uuid, _proxyRedirectUri);
        AuthState();
        Listen();
    }

    public void ListenFragment()
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + 9898 + "/auth/callback/");
        listener.Start();

        SynchronizationContext mainThreadContext = SynchronizationContext.Current;
        listener.BeginGetContext((IAsyncResult result) =>
        {
            mainThreadContext.Send(HandleHttpListenerCallbackFragment, result);
        }, listener);

        if (!Application.runInBackground)
            Application.runInBackground = true;
    }

    public void ListenQuery()
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://localhost:" + 8989 + "/auth/callback/");
        listener.Start();

        SynchronizationContext mainThreadContext = SynchronizationContext.Current;
        listener.BeginGetContext((IAsyncResult result) =>
        {
            mainThreadContext.Send(HandleHttpListenerCallbackQuery, result);
        }, listener);

        if (!Application.runInBackground)
            Application.runInBackground = true;
    }


    void HandleHttpListenerCallbackFragment(System.Object state)
    {
        IAsyncResult result = (IAsyncResult)state;
        HttpListener listener = (HttpListener)result.AsyncState;
        context = listener.EndGetContext(result);

        HttpListenerResponse response = context.Response;

        string responseString = @"
			<html><body>
			<script>
			const hash = window.location.hash.substr(1);
			const params = new URLSearchParams(hash);
			if(params.get('access_token')) {
			console.log('abc');
			window.location = ""http://localhost:8989/auth/callback?"" + hash;
			}
			</script>
			</body></html>";
        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
        response.ContentLength64 = buffer.Length;
        System.IO.Stream output = response.OutputStream;
        output.Write(buffer, 0, buffer.Length);
        output.Close();
        listener.Close();

        Debug.Log(context.Request.Url);
        Debug.Log(context.Request.RawUrl);
        Debug.Log(Application.absoluteURL);
    }


    void HandleHttpListenerCallbackQuery(System.Object state)
    {
        IAsyncResult result = (IAsyncResult)state;
        HttpListener listener = (HttpListener)result.AsyncState;
        context = listener.EndGetContext(result);

        HttpListenerResponse response = context.Response;

        string responseString = "<html><head><style>body {background-color: #f2f5fa; display: flex; align-items: center; justify-content: center; height: 100vh;} .message-box { background-color: #ffffff; border: 1px solid #cccccc; padding: 20px; text-align: center; font-family: Arial, sans-serif;}</style></head><body><div class='message-box'><h1>Login Successful</h1><p>Please close the browser tab and return to Axie Quest.</p></div></body></html>.";
        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
        response.ContentLength64 = buffer.Length;
        System.IO.Stream output = response.OutputStream;
        output.Write(buffer, 0, buffer.Length);
        output.Close();
        listener.Close();

        Debug.Log(context.Request.QueryString.Count);
        Debug.Log("access_token received=" + !string.IsNullOrEmpty(context.Request.QueryString.Get("access_token")));
    }


    void Listen()
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(_listenUri);
        listener.Start();

        SynchronizationContext mainThreadContext = SynchronizationContext.Current;
        listener.BeginGetContext((IAsyncResult result) =>
        {
            mainThreadContext.Send(HandleHttpListenerCallback, result);
        }, listener);

        if (!Application.runInBackground)
            Application.runInBackground = true;
    }

    void HandleHttpListenerCallback(System.Object state)
    {
        IAsyncResult result = (IAsyncResult)state;
        HttpListener listener = (HttpListener)result.AsyncState;
        context = listener.EndGetContext(result);

        HttpListenerResponse response = context.Response;

        string responseString = "<html><head><style>body {background-color: #f2f5fa; display: flex; align-items: center; justify-content: center; height: 100vh;} .message-box { background-color: #ffffff; border: 1px solid #cccccc; padding: 20px; text-align: center; font-family: Arial, sans-serif;}</style></head><body><div class='message-box'><h1>Login Successful</h1><p>Please close the browser tab and return to Axie Quest.</p></div></body></html>.";
        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
        response.ContentLength64 = buffer.Length;
        System.IO.Stream output = response.OutputStream;
        output.Write(buffer, 0, buffer.Length);
        output.Close();
        listener.Close();

        HandleAuthResponse(context.Request.QueryString);
    }

    public void SetupProxyRedirect()
    {
        _listenUri = string.Format("http://localhost:{0}/", SSOUtil.GetRandomUnusedPort());
        _proxyRedirectUri = _listenUri + "auth/callback";
    }
    void AuthState()
    {
        string clientId = "YOUR_CLIENT_ID";
        if (AxieSessionHelper.GetSSOClient() != null)
        {
            clientId = AxieSessionHelper.GetSSOClient();
        }

        Application.OpenURL(url + clientId + "&redirect_uri=" + redirectUrl + "&state=" + _state);
    }

    void HandleAuthResponse(NameValueCollection parameters)
    {
        if (parameters.Get("error") != null) {
            Callback();
        }
        else if (string.Equals(parameters.Get("state"), _state))
        {
            string authCode = parameters.Get("code"); // authentication code for getting an access token

            APIHelper.GetTokenAccount(authCode, Callback); // Processing...
        }
        else
        {
            Callback();
        }
    }
    public void Callback()
    {
        loginController.CheckLoginResult();
    }

}
