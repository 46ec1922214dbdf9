/*
 * Drives the login scene through its buttons, deep links and local callback listeners, and checks
 * which panels and buttons appear and what ends up in PlayerPrefs. Sign-in tests call Serve, click
 * a login button and wait for Sso._state to be set. They then return a callback carrying that
 * state, either through Application.ActivateDeepLink or by an HTTP Get to the listener URI.
 * Success means InLobby holds and ACCESS_TOKEN is stored; failure means the expected panel opens
 * and the token stays empty. Several checks search the captured output for the URLs that were
 * opened.
 */
using System;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : GameTest
{
    [Theory]
    [InlineData(null, "LoginButton CopyLoginLinkButton", "ContinueButton LogoutButton UseHubButton")]
    [InlineData("saved", "ContinueButton LogoutButton", "LoginButton CopyLoginLinkButton UseHubButton")]
    public void StartShowsTheButtonsOfTheSession(string token, string shown, string hidden)
    {
        if (token != null)
        {
            // The scene is loaded again after the token is saved so that its start reads the
            // token, which swaps Login and Copy Link for Continue and Logout.
            PlayerPrefs.SetString("ACCESS_TOKEN", token);
            Load("Login");
        }
        Assert.Equal("VERSION 1", Text("VersionText"));
        Assert.NotNull(Find("LoginPanel"));
        Assert.Null(Find("PopupMasterPanel"));
        Assert.All(shown.Split(' '), name => Assert.NotNull(Find(name)));
        Assert.All(hidden.Split(' '), name => Assert.Null(Find(name)));
    }

    [Fact]
    public void SignInWithTheDeepLinkLoadsTheLobby()
    {
        Serve();
        Click("LoginButton");
        // The state is empty until the login click has built its request; waiting for it ensures
        // the browser URL has been written to the output.
        Assert.True(RunUntil(() => !string.IsNullOrEmpty(Sso._state)));
        Assert.Contains("InAppBrowser.OpenURL: https://", output.ToString());
        Assert.Contains("client_id=game-client&", output.ToString());
        Assert.Contains("&state=" + Sso._state, output.ToString());
        // The callback must carry the same state; a row in the next test shows that a different
        // state ends on the error panel.
        Application.ActivateDeepLink("axiequest://auth/callback?code=player&state=" + Sso._state);
        Assert.True(InLobby());
        Assert.Equal("account-player", AxieSessionHelper.GetAccount().id);
        Assert.NotEmpty(PlayerPrefs.GetString("ACCESS_TOKEN"));
    }

    /// <summary>
    /// Every row but the fourth has a {0} slot for the state, so only that row fails through a
    /// state mismatch. The last row fails on the error parameter even though the code is valid.
    /// </summary>
    [Theory]
    [InlineData("code=blocked&state={0}", "ErrorPanel")]
    [InlineData("code=nowallet&state={0}", "NoWalletPanel")]
    [InlineData("code=nobody&state={0}", "ServerDownPanel")]
    [InlineData("code=player&state=other", "ErrorPanel")]
    [InlineData("error=access_denied&code=player&state={0}", "ErrorPanel")]
    public void SignInThatFailsShowsItsPanel(string query, string panel)
    {
        Serve();
        SignIn(query);
        Assert.True(RunUntil(() => Find(panel) != null));
        Assert.NotNull(Find("LoginButton"));
        // A failed sign-in never stores a token.
        Assert.Empty(PlayerPrefs.GetString("ACCESS_TOKEN"));
    }

    /// <summary>
    /// The first row skips Serve, so the sign-in reports the server as down. The second requires
    /// version 2 while the client shows VERSION 1. The third turns the maintenance flag on.
    /// </summary>
    [Theory]
    [InlineData(null, null, "ServerDownPanel", "The server is down")]
    [InlineData("\"CLIENT_MIN_VERSION\": \"1\"", "\"CLIENT_MIN_VERSION\": \"2\"", "NeedUpdatePanel", "A new version is out")]
    [InlineData("\"MAINTENANCE_FLAG\": \"0\"", "\"MAINTENANCE_FLAG\": \"1\"", "MaintenancePanel", "The game is under maintenance.")]
    public void SettingsStopTheSignIn(string from, string to, string panel, string message)
    {
        if (from != null)
        {
            Serve(from, to);
        }
        Click("LoginButton");
        Assert.True(RunUntil(() => Find(panel) != null));
        Assert.StartsWith(message, Text(panel));
        // These settings stop the sign-in before any state is created, and the login button can be
        // used again.
        Assert.True(string.IsNullOrEmpty(Sso._state));
        Assert.True(Find("LoginButton").GetComponent<Button>().IsInteractable());
    }

    [Fact]
    public void MaintenanceBypassLetsTheSignInGoOn()
    {
        Serve("\"MAINTENANCE_FLAG\": \"0\"", "\"MAINTENANCE_FLAG\": \"1\"");
        // The bypass preference lets the sign-in go on even though the maintenance flag is on.
        PlayerPrefs.SetInt("BYPASS_MAINTENANCE", 1);
        Click("LoginButton");
        Assert.True(RunUntil(() => !string.IsNullOrEmpty(Sso._state)));
        Assert.Null(Find("MaintenancePanel"));
    }

    [Fact]
    public void DeepLinkAfterTwoSignInClicksIsHandledOnce()
    {
        Serve();
        Click("LoginButton");
        RunUntil(() => !string.IsNullOrEmpty(Sso._state));
        string first = Sso._state;
        Click("LoginButton");
        // The second click replaces the state, and only the newer state is sent back.
        Assert.True(RunUntil(() => Sso._state != first));
        Application.ActivateDeepLink("axiequest://auth/callback?code=player&state=" + Sso._state);
        Assert.True(InLobby());
        // Splitting on the marker gives 2 parts only when it occurs exactly once, so the callback
        // was handled a single time.
        Assert.Equal(2, output.ToString().Split("deepLinkActivated=").Length);
    }

    [Fact]
    public void ContinueWithTheSavedTokenLoadsTheLobby()
    {
        Serve();
        SignIn();
        InLobby();
        // Reloading the scene after a real sign-in shows Continue for the saved token.
        Load("Login");
        Click("ContinueButton");
        Assert.True(InLobby());
    }

    [Fact]
    public void ContinueWithATokenTheServerDoesNotKnowSignsInAgain()
    {
        Serve();
        // The server does not recognise this token, so Continue falls back to the browser sign-in
        // and opens a URL.
        PlayerPrefs.SetString("ACCESS_TOKEN", "stale");
        Load("Login");
        Click("ContinueButton");
        Assert.True(RunUntil(() => !string.IsNullOrEmpty(Sso._state)));
        Assert.Contains("InAppBrowser.OpenURL: ", output.ToString());
    }

    [Fact]
    public void HubTokenOnTheCommandLineLoadsTheLobby()
    {
        Serve();
        // Runs the built game as a separate process with a -token argument. The API URL and a data
        // directory are passed to it through its environment.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "Example.dll -token player")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        start.Environment["GAME_API_URL"] = Environment.GetEnvironmentVariable("GAME_API_URL");
        start.Environment["XDG_DATA_HOME"] = Application.persistentDataPath;
        using Process example = Process.Start(start);
        // Closing stdin ends the command script after it waits, prints the screen and quits.
        // ReadToEnd runs before WaitForExit so a full output pipe cannot block the child process.
        example.StandardInput.Write("wait 3\nscreen\nquit\n");
        example.StandardInput.Close();
        string screen = example.StandardOutput.ReadToEnd();
        example.WaitForExit();
        Assert.Contains("LandExploreNode \"Whispering Forest\"", screen);
        Assert.Contains("LandExploreNode \"Dune Sea\"", screen);
        Assert.DoesNotContain("LoginPanel", screen);
    }

    [Fact]
    public void CopiedLoginLinkSignsInThroughTheListener()
    {
        Serve();
        Application.runInBackground = false;
        Click("CopyLoginLinkButton");
        Assert.True(RunUntil(() => Find("CopyLoginLinkModal") != null));
        string link = Find("CopyLoginLinkInput").GetComponent<TMP_InputField>().text;
        Assert.Contains("&state=" + Sso._state, link);
        // Clearing the clipboard and clicking again copies the identical link, so the second click
        // keeps the pending state instead of making a new one.
        Assert.Equal(link, GUIUtility.systemCopyBuffer);
        GUIUtility.systemCopyBuffer = "";
        Click("CopyLoginLinkButton");
        Assert.True(RunUntil(() => GUIUtility.systemCopyBuffer != ""));
        Assert.Equal(link, GUIUtility.systemCopyBuffer);
        // Sending the callback to the listener returns the success page and completes the sign-in.
        Assert.Contains("Login Successful", Get(Sso._listenUri + "auth/callback?code=player&state=" + Sso._state));
        Assert.True(InLobby());
    }

    [Fact]
    public void LogoutRemovesTheTokenAndShowsLogin()
    {
        PlayerPrefs.SetString("ACCESS_TOKEN", "saved");
        Load("Login");
        Click("LogoutButton");
        // Logout deletes the key entirely rather than leaving it empty.
        Assert.False(PlayerPrefs.HasKey("ACCESS_TOKEN"));
        Assert.NotNull(Find("LoginButton"));
        Assert.Null(Find("ContinueButton"));
        Assert.Null(Find("LogoutButton"));
    }

    [Fact]
    public void NoticePanelsAndDebugPanelCloseWithTheirButtons()
    {
        LoginController login = Find("LoginController").GetComponent<LoginController>();
        // Each entry pairs a display method with its panel and its close button.
        var panels = new (Action, string, string)[]
        {
            (login.DisplayErrorPanel, "ErrorPanel", "CloseErrorButton"),
            (login.DisplayNoWalletPanel, "NoWalletPanel", "CloseNoWalletButton"),
            (login.DisplayServerDownPanel, "ServerDownPanel", "CloseServerDownButton"),
            (login.DisplayNeedUpdatePanel, "NeedUpdatePanel", "CloseNeedUpdateButton"),
            (() => login.DisplayMaintenancePanel("Back soon"), "MaintenancePanel", "CloseMaintenanceButton"),
        };
        foreach ((Action open, string panel, string close) in panels)
        {
            // The connecting panel is opened first so that each display call can be shown to hide
            // it; closing also removes the shared popup panel.
            login.DisplayConnectingPanel();
            open();
            Assert.Null(Find("ConnectingPanel"));
            Assert.NotNull(Find(panel));
            Click(close);
            Assert.Null(Find(panel));
            Assert.Null(Find("PopupMasterPanel"));
        }
        // The message passed to the maintenance panel stays in its text after the panel closes.
        Assert.Equal("Back soon", login.maintenanceMsgText.text);
        Click("DebugButton");
        Assert.NotNull(Find("DebugPanel"));
        Click("CloseDebugButton");
        Assert.Null(Find("DebugPanel"));
    }

    [Fact]
    public void DiagnosticsReplaceTheDebugLog()
    {
        Serve();
        // A log line is added first; the report that starts with its header replaces it in the
        // debug text.
        Find("LoginController").GetComponent<DebugController>().AddLog("earlier log");
        Click("DebugButton");
        Click("DiagnosticsButton");
        // The DNS section is waited for before the report is read. In this environment the TLS
        // probe and the DNS lookup both report Skipped.
        Assert.True(RunUntil(() => Text("DebugText").Contains("DNS over HTTPS")));
        string report = Text("DebugText");
        Assert.StartsWith("=== Network Diagnostics ===", report);
        Assert.Contains("HTTP: 200", report);
        Assert.Contains("--- TLS Probe (SslStream) ---\nSkipped", report);
        Assert.Contains("--- DNS over HTTPS (A records) ---\nSkipped", report);
    }

    [Fact]
    public void BrowserSignInCallbackLoadsTheLobby()
    {
        Serve();
        Application.runInBackground = false;
        Click("BrowserSignInButton");
        // This controller keeps its own state and listener URI, separate from Sso, and opens its
        // URL through Application.OpenURL instead of InAppBrowser.
        MavisIdController hub = Find("LoginController").GetComponent<MavisIdController>();
        Assert.Contains("Application.OpenURL: https://", output.ToString());
        Assert.Contains("&state=" + hub._state, output.ToString());
        Get(hub._listenUri + "auth/callback?code=player&state=" + hub._state);
        Assert.True(InLobby());
    }

    [Fact]
    public void FragmentAndQueryListenersAnswerAndLog()
    {
        Application.runInBackground = false;
        Click("ListenFragmentButton");
        // Browsers do not send a URL fragment to the server, so the fragment listener answers with
        // a page that reads window.location. The query listener gets the token directly and logs
        // that it arrived.
        Assert.Contains("window.location", Get("http://localhost:9898/auth/callback/#access_token=abc"));
        Assert.Contains("http://localhost:9898/auth/callback/", output.ToString());
        Application.runInBackground = false;
        Click("ListenQueryButton");
        Assert.Contains("Login Successful", Get("http://localhost:8989/auth/callback?access_token=abc"));
        Assert.Contains("access_token received=True", output.ToString());
    }

    [Fact]
    public void WebsiteOpens()
    {
        Click("WebsiteButton");
        Assert.Contains("Application.OpenURL: https://www.game-site.example/", output.ToString());
    }
}
