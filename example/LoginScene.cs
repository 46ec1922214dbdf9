/*
 * Builds the Login hierarchy. It adds a root-level APIHelper and one "LoginController" object
 * carrying the login, SSO, hub sign-in, diagnostics, debug and transition components, which are
 * linked both ways. Under this are the login panel with its inputs and buttons, an inactive debug
 * panel and an inactive popup root holding the notice panels and the copy-link modal. Every button
 * is wired straight to a handler on one of those components.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// The Login scene, built as its scene file would be.
/// </summary>
public static class LoginScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Login").transform;
        // A null parent makes this a root object. Its Awake keeps the first APIHelper and destroys
        // later ones, so reloading Login leaves the first helper in place.
        SceneBuilder.Add<APIHelper>("APIHelper", null);

        GameObject controllers = SceneBuilder.Add("LoginController", canvas);
        LoginController login = controllers.AddComponent<LoginController>();
        SSOController sso = controllers.AddComponent<SSOController>();
        MavisIdController hubSignIn = controllers.AddComponent<MavisIdController>();
        ResolveDNSController diagnostics = controllers.AddComponent<ResolveDNSController>();
        DebugController debug = controllers.AddComponent<DebugController>();
        AxieTransitionController transition = controllers.AddComponent<AxieTransitionController>();
        // The links run both ways: login points to sso, while sso, the hub sign-in and diagnostics
        // each point back to login.
        login.debugController = debug;
        login.axieTransitionController = transition;
        login.ssoController = sso;
        sso.loginController = login;
        hubSignIn.loginController = login;
        diagnostics.debugController = debug;
        diagnostics.loginController = login;

        login.versionText = SceneBuilder.Text("VersionText", canvas);
        Transform loginPanel = SceneBuilder.Add("LoginPanel", canvas).transform;
        login.loginPanel = loginPanel.gameObject;
        login.emailInput = SceneBuilder.Add<TMP_InputField>("EmailInput", loginPanel);
        // A KeyboardController sits on each input's own object.
        login.emailKeyboard = login.emailInput.gameObject.AddComponent<KeyboardController>();
        login.keyInput = SceneBuilder.Add<TMP_InputField>("KeyInput", loginPanel);
        login.keyKeyboard = login.keyInput.gameObject.AddComponent<KeyboardController>();
        login.loginButton = SceneBuilder.Button("LoginButton", loginPanel, "Log in", login.SignInSSO);
        login.continueButton = SceneBuilder.Button("ContinueButton", loginPanel, "Continue", login.Continue);
        login.useMavisHubButton = SceneBuilder.Button("UseHubButton", loginPanel, "Use hub session", login.UseMavisHub);
        login.copyLoginLinkButton = SceneBuilder.Button("CopyLoginLinkButton", loginPanel, "Copy login link", login.ShowCopyLoginLink);
        login.logoutButton = SceneBuilder.Button("LogoutButton", loginPanel, "Log out", login.Logout);
        // The browser sign-in calls SignInSSO with a null argument.
        SceneBuilder.Button("BrowserSignInButton", loginPanel, "Sign in with browser", () => hubSignIn.SignInSSO(null));
        SceneBuilder.Button("ListenFragmentButton", loginPanel, "Listen on 9898", hubSignIn.ListenFragment);
        SceneBuilder.Button("ListenQueryButton", loginPanel, "Listen on 8989", hubSignIn.ListenQuery);
        SceneBuilder.Button("WebsiteButton", loginPanel, "Website", () => transition.OpenUrl("https://www.game-site.example/"));

        // The debug button sits on the canvas outside the login panel. It stays visible when the
        // panel is hidden.
        login.debugButton = SceneBuilder.Button("DebugButton", canvas, "Debug", debug.DisplayDebugPanel).gameObject;
        debug.debugPanel = SceneBuilder.Add("DebugPanel", canvas, false);
        debug.debugText = SceneBuilder.Text("DebugText", debug.debugPanel.transform);
        SceneBuilder.Button("DiagnosticsButton", debug.debugPanel.transform, "Run diagnostics", diagnostics.RunDiagnostics);
        SceneBuilder.Button("CloseDebugButton", debug.debugPanel.transform, "Close", debug.HideDebugPanel);

        // The popup root starts inactive, which hides every popup below it whatever their own
        // state.
        Transform popup = SceneBuilder.Add("PopupMasterPanel", canvas, false).transform;
        login.popupMasterPanel = popup.gameObject;
        // The connecting text is active itself but shows only when popupMasterPanel is active.
        login.connectingPanel = SceneBuilder.Text("ConnectingPanel", popup, "Connecting...").gameObject;
        login.errorPanel = NoticePanel("ErrorPanel", popup, "Something went wrong. Please try again.", "CloseErrorButton", login.CloseErrorPanel);
        login.noWalletPanel = NoticePanel("NoWalletPanel", popup, "This account has no wallet.", "CloseNoWalletButton", login.CloseNoWalletPanel);
        login.serverDownPanel = NoticePanel("ServerDownPanel", popup, "The server is down. Please try again later.", "CloseServerDownButton", login.CloseServerDownPanel);
        login.needUpdatePanel = NoticePanel("NeedUpdatePanel", popup, "A new version is out. Please update the game.", "CloseNeedUpdateButton", login.CloseNeedUpdatePanel);
        // The maintenance message starts empty and is filled at runtime through
        // maintenanceMsgText. Its close button calls HideAllErrorPanel instead of a close method
        // of its own.
        login.maintenancePanel = NoticePanel("MaintenancePanel", popup, "", "CloseMaintenanceButton", login.HideAllErrorPanel);
        login.maintenanceMsgText = login.maintenancePanel.GetComponent<TextMeshProUGUI>();

        // The copy-link modal starts inactive. It holds the link input, a Copy button, the
        // "Copied!" state object and a Close button.
        login.copyLoginLinkModal = SceneBuilder.Add("CopyLoginLinkModal", popup, false);
        login.copyLoginLinkInput = SceneBuilder.Add<TMP_InputField>("CopyLoginLinkInput", login.copyLoginLinkModal.transform);
        SceneBuilder.Button("CopyButton", login.copyLoginLinkModal.transform, "Copy", login.CopyPreparedLoginLinkToClipboard);
        login.copyLoginLinkCopiedState = SceneBuilder.Text("CopiedState", login.copyLoginLinkModal.transform, "Copied!").gameObject;
        SceneBuilder.Button("CloseCopyLoginLinkButton", login.copyLoginLinkModal.transform, "Close", login.CloseCopyLoginLinkModal);
    }

    /// <summary>
    /// Builds a text object showing the message and deactivates it, then adds an active "Close"
    /// button child wired to the given handler. The button shows only when the panel does.
    /// </summary>
    private static GameObject NoticePanel(string name, Transform parent, string message, string closeName, UnityEngine.Events.UnityAction close)
    {
        GameObject panel = SceneBuilder.Text(name, parent, message).gameObject;
        panel.SetActive(false);
        SceneBuilder.Button(closeName, panel.transform, "Close", close);
        return panel;
    }
}
