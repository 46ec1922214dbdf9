using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DarkTonic.MasterAudio;

#if UNITY_EDITOR
    using UnityEditor;
#endif

public class LoginController : MonoBehaviour
{
   private InlineBusyTarget pendingAuthBusyTarget;
   public DebugController debugController;
   public AxieTransitionController axieTransitionController;
   public GameObject debugButton;
   public GameObject loginPanel;
   public GameObject popupMasterPanel;
   public GameObject connectingPanel;
   public GameObject noWalletPanel;
   public GameObject serverDownPanel;
   public GameObject needUpdatePanel;
   public GameObject errorPanel;
   public GameObject maintenancePanel;
   public TMP_InputField emailInput;
   public TMP_InputField keyInput;
   public Button loginButton;
   public Button logoutButton;
   public Button continueButton;
   public Button useMavisHubButton;
   public Button copyLoginLinkButton;
   public GameObject copyLoginLinkModal;
   public TMP_InputField copyLoginLinkInput;
   public GameObject copyLoginLinkCopiedState;
   public TextMeshProUGUI versionText;
   public TextMeshProUGUI maintenanceMsgText;
   public KeyboardController emailKeyboard;
   public KeyboardController keyKeyboard;
   public SSOController ssoController;

   public void HideAllErrorPanel()
   {
      CloseCopyLoginLinkModal();
      HideErrorPanelsImmediate();
      LobbyUiTransitionUtility.Hide(popupMasterPanel);
      debugController.HideDebugPanel();
   }
   public void DisplayLoginPanel()
   {
      HideAllErrorPanel();
      CloseCopyLoginLinkModal();
      LobbyUiTransitionUtility.Show(loginPanel);
      RefreshCopyLoginLinkButton();
   }
   public void CloseLoginPanel()
   {
      CloseCopyLoginLinkModal();
      LobbyUiTransitionUtility.Hide(loginPanel);
      HideAllErrorPanel();
   }
   public void DisplayConnectingPanel()
   {
      ShowErrorPanel(connectingPanel);
   }
   public void CloseConnectingPanel()
   {
      HideAllErrorPanel();
   }
   public void DisplayMaintenancePanel(string maintenanceMsg)
   {
      maintenanceMsgText.text = maintenanceMsg;
      ShowErrorPanel(maintenancePanel);
   }

   public void DisplayDebugButton()
   {
      debugButton?.SetActive(true);
   }
   public void HideDebugButton()
   {
      debugButton?.SetActive(false);
   }
   public void DisplayErrorPanel()
   {
      Debug.Log("DisplayErrorPanel");
      ShowErrorPanel(errorPanel);
   }
   public void CloseErrorPanel()
   {
      HideAllErrorPanel();
      MasterAudio.PlaySoundAndForget("ButtonClick");
   }
   public void DisplayNoWalletPanel()
   {
      ShowErrorPanel(noWalletPanel);
   }
   public void CloseNoWalletPanel()
   {
       HideAllErrorPanel();
       MasterAudio.PlaySoundAndForget("ButtonClick");
   }

   public void DisplayServerDownPanel()
   {
      Debug.Log("DisplayServerDownPanel");
      ShowErrorPanel(serverDownPanel);
   }

   public void CloseServerDownPanel()
   {
      HideAllErrorPanel();
      MasterAudio.PlaySoundAndForget("ButtonClick");
   }
    public void DisplayNeedUpdatePanel()
    {
        ShowErrorPanel(needUpdatePanel);
    }

    public void CloseNeedUpdatePanel()
    {
        HideAllErrorPanel();
        MasterAudio.PlaySoundAndForget("ButtonClick");
    }
    public void ClearLoginFields()
   {
        emailInput.text = "";
        keyInput.text = "";
   }
   public void UseMavisHub()
   {
       MasterAudio.PlaySoundAndForget("ButtonClick");
       CloseCopyLoginLinkModal();
       BeginAuthButtonRequest(useMavisHubButton);
       APIHelper.ListSettings (CheckListSettingsAndUseMavisHubSession);
   }
   public void Continue()
   {
       MasterAudio.PlaySoundAndForget("ButtonClick");
       CloseCopyLoginLinkModal();
       BeginAuthButtonRequest(continueButton);

       DisableLoginInputs();
       DisplayConnectingPanel();

       APIHelper.ListSettings (CheckListSettingsAndContinue);
   }
   public void SignInSSO()
   {
       MasterAudio.PlaySoundAndForget("ButtonClick");
       CloseCopyLoginLinkModal();
       BeginAuthButtonRequest(loginButton);
       APIHelper.ListSettings (CheckListSettingsAndLogin);
   }
   public void ShowCopyLoginLink()
   {
      if (!SupportsCopyLoginLinkUi())
      {
         CloseCopyLoginLinkModal();
         return;
      }

      MasterAudio.PlaySoundAndForget("ButtonClick");
      BeginAuthButtonRequest(copyLoginLinkButton);
      DisableLoginInputs();
      APIHelper.ListSettings(CheckListSettingsAndPrepareCopyLoginLink);
   }
   public void Logout()
   {
      MasterAudio.PlaySoundAndForget("ButtonClick");
      AxieSessionHelper.RemoveAccessToken();
      AxieSessionHelper.SetLoggedIn(false);
      RefreshButtons();
   }
   public void CheckListSettingsAndLogin()
   {
      if (APIHelper.instance.listSettingsResponse != null && APIHelper.instance.listSettingsResponse.resultCode.Equals("0"))
      {
         AxieSessionHelper.SetClientSettings(APIHelper.instance.listSettingsResponse.data.listClientSettings);
         int minVersion = AxieSessionHelper.GetClientMinVersion();
         int maintenanceFlag = AxieSessionHelper.GetMaintenanceFlag();
         int currentClientVersion = int.Parse(Application.version);

         // Check maintenance bypass
         if (PlayerPrefs.HasKey("BYPASS_MAINTENANCE") && PlayerPrefs.GetInt("BYPASS_MAINTENANCE") == 1) {
            maintenanceFlag = 0;
         }

         if (currentClientVersion >= minVersion) {
            if (maintenanceFlag == 1) {
               string maintenanceMsg = AxieSessionHelper.GetMaintenanceMessage();
               DisplayMaintenancePanel(maintenanceMsg);
               EnableLoginInputs();
            }
            else {
               InitiateLogin();
               EnableLoginInputs();
            }
         }
         else
         {
             DisplayNeedUpdatePanel();
             EnableLoginInputs();
         }
      }
      else
      {
         DisplayServerDownPanel(); // Display API down
         EnableLoginInputs();
      }
   }
   public void CheckListSettingsAndContinue()
   {
      if (APIHelper.instance.listSettingsResponse != null && APIHelper.instance.listSettingsResponse.resultCode.Equals("0"))
      {
         AxieSessionHelper.SetClientSettings(APIHelper.instance.listSettingsResponse.data.listClientSettings);
         int minVersion = AxieSessionHelper.GetClientMinVersion();
         int maintenanceFlag = AxieSessionHelper.GetMaintenanceFlag();
         int currentClientVersion = int.Parse(Application.version);

         // Check maintenance bypass
         if (PlayerPrefs.HasKey("BYPASS_MAINTENANCE") && PlayerPrefs.GetInt("BYPASS_MAINTENANCE") == 1) {
            maintenanceFlag = 0;
         }

         if (currentClientVersion >= minVersion) {
            if (maintenanceFlag == 1) {
               string maintenanceMsg = AxieSessionHelper.GetMaintenanceMessage();
               DisplayMaintenancePanel(maintenanceMsg);
               EnableLoginInputs();
            }
            else {
               ContinueSession();
               EnableLoginInputs();
            }
         }
         else
         {
             DisplayNeedUpdatePanel();
             EnableLoginInputs();
         }
      }
      else
      {
         DisplayServerDownPanel(); // Display API down
         EnableLoginInputs();
      }
   }
   public void CheckListSettingsAndUseMavisHubSession()
   {
      if (APIHelper.instance.listSettingsResponse != null && APIHelper.instance.listSettingsResponse.resultCode.Equals("0"))
      {
         AxieSessionHelper.SetClientSettings(APIHelper.instance.listSettingsResponse.data.listClientSettings);
         int minVersion = AxieSessionHelper.GetClientMinVersion();
         int maintenanceFlag = AxieSessionHelper.GetMaintenanceFlag();
         int currentClientVersion = int.Parse(Application.version);

         // Check maintenance bypass
         if (PlayerPrefs.HasKey("BYPASS_MAINTENANCE") && PlayerPrefs.GetInt("BYPASS_MAINTENANCE") == 1) {
            maintenanceFlag = 0;
         }

         if (currentClientVersion >= minVersion) {
            if (maintenanceFlag == 1) {
               string maintenanceMsg = AxieSessionHelper.GetMaintenanceMessage();
               DisplayMaintenancePanel(maintenanceMsg);
               EnableLoginInputs();
            }
            else {
               UseMavisHubSession();
               EnableLoginInputs();
            }
         }
         else
         {
             DisplayNeedUpdatePanel();
             EnableLoginInputs();
         }
      }
      else
      {
         DisplayServerDownPanel(); // Display API down
         EnableLoginInputs();
      }
   }
   public void InitiateLogin()
   {
      ssoController.SignInSSO(CheckLoginResult);
   }
   public void PrepareCopyLoginLink()
   {
      string copyLoginLinkUrl = ssoController.PrepareDesktopCopyLoginUrl();
      if (string.IsNullOrEmpty(copyLoginLinkUrl))
      {
         DisplayErrorPanel();
         return;
      }

      if (copyLoginLinkInput != null)
      {
         copyLoginLinkInput.text = copyLoginLinkUrl;
      }

      DisplayCopyLoginLinkModal();
      CopyPreparedLoginLinkToClipboard();
   }
   public void ContinueSession() {
      string accessToken = AxieSessionHelper.GetAccessToken();
      if (accessToken != null && accessToken.Length > 0) {
         APIHelper.GetAccountByToken(accessToken, CheckVerifyTokenResult);
      }
      else {
         ssoController.SignInSSO(CheckLoginResult);
         return;
      }
   }
    public void UseMavisHubSession()
    {
        string token = CommandLineUtil.GetArg("-token");

        if (token != null && token.Length > 0)
        {
            APIHelper.GetAccountByAccessToken(token, CheckVerifyTokenResult);
        }
        else
        {
            ssoController.SignInSSO(CheckLoginResult);
            return;
        }
    }
   public void CheckVerifyTokenResult()
   {
      CloseCopyLoginLinkModal();
      if (APIHelper.instance.sendIdentifyEventResponse != null)
      {
         debugController.AddLog("SendIdentify.Code: " + APIHelper.instance.sendIdentifyEventResponse.code);
      }

      GetAccountTokenResponse getAccountTokenResponse = APIHelper.instance.getAccountTokenResponse;

      if(getAccountTokenResponse != null)
      {
         if(getAccountTokenResponse.resultCode.Equals("0")) // Successful token check
         {
            CloseConnectingPanel();
            CloseLoginPanel();
            axieTransitionController.LoadScene("Lobby");
         }
         else if(getAccountTokenResponse.resultCode.Equals("2")) // Invalid token
         {
            ssoController.SignInSSO(CheckLoginResult);
         }
         else
         {
            DisplayErrorPanel(); // Other errors
            EnableLoginInputs();
         }
      }
      else
      {
         DisplayErrorPanel(); // Other errors
         EnableLoginInputs();
      }
   }
   public void CheckLoginResult()
   {
      CloseCopyLoginLinkModal();
      GetAccountTokenResponse getAccountTokenResponse = APIHelper.instance.getAccountTokenResponse;

      if(getAccountTokenResponse != null)
      {
         if(getAccountTokenResponse.resultCode.Equals("0")) // Successful login
         {
            CloseConnectingPanel();
            CloseLoginPanel();
            axieTransitionController.LoadScene("Lobby");
         }
         else if(getAccountTokenResponse.resultCode.Equals("2")) // blocked account
         {
            DisplayErrorPanel();
            EnableLoginInputs();
         }
         else if(getAccountTokenResponse.resultCode.Equals("3")) // No wallet account
         {
            DisplayNoWalletPanel();
            EnableLoginInputs();
         }
         else
         {
            DisplayServerDownPanel(); // Other errors
            EnableLoginInputs();
         }
      }
      else
      {
         DisplayErrorPanel(); // Other errors
         EnableLoginInputs();
      }
   }
   public void DisableLoginInputs()
   {
      loginButton.interactable = false;
      if (copyLoginLinkButton != null)
      {
         copyLoginLinkButton.interactable = false;
      }
   }
   public void EnableLoginInputs()
   {
      ClearAuthButtonRequest();
      loginButton.interactable = true;
      if (copyLoginLinkButton != null)
      {
         copyLoginLinkButton.interactable = true;
      }
      RefreshCopyLoginLinkButton();
   }
   public void RefreshButtons()
   {
       if (StringUtil.IsNotBlank(CommandLineUtil.GetArg("-token")))
       {
           useMavisHubButton.gameObject.SetActive(true);
           continueButton.gameObject.SetActive(false);
           logoutButton.gameObject.SetActive(false);
           loginButton.gameObject.SetActive(false);
       }
       else if (StringUtil.IsNotBlank(AxieSessionHelper.GetAccessToken()))
       {
           useMavisHubButton.gameObject.SetActive(false);
           continueButton.gameObject.SetActive(true);
           logoutButton.gameObject.SetActive(true);
           loginButton.gameObject.SetActive(false);
       }
       else
       {
           useMavisHubButton.gameObject.SetActive(false);
           continueButton.gameObject.SetActive(false);
           logoutButton.gameObject.SetActive(false);
           loginButton.gameObject.SetActive(true);
       }
       RefreshCopyLoginLinkButton();
   }

   void Start()
   {
      Time.timeScale = 1;
      RefreshButtons();
      Application.targetFrameRate = 60;
      versionText.text = "VERSION " + Application.version;

      if (StringUtil.IsNotBlank(CommandLineUtil.GetArg("-token")))
      {
          DisableLoginInputs();
          DisplayConnectingPanel();
          APIHelper.ListSettings(CheckListSettingsAndUseMavisHubSession);
          return;
      }

      Debug.Log("Others Identified");
      DisplayLoginPanel();
   }

   public void CheckListSettingsAndPrepareCopyLoginLink()
   {
      if (APIHelper.instance.listSettingsResponse != null && APIHelper.instance.listSettingsResponse.resultCode.Equals("0"))
      {
         AxieSessionHelper.SetClientSettings(APIHelper.instance.listSettingsResponse.data.listClientSettings);
         int minVersion = AxieSessionHelper.GetClientMinVersion();
         int maintenanceFlag = AxieSessionHelper.GetMaintenanceFlag();
         int currentClientVersion = int.Parse(Application.version);

         // Check maintenance bypass
         if (PlayerPrefs.HasKey("BYPASS_MAINTENANCE") && PlayerPrefs.GetInt("BYPASS_MAINTENANCE") == 1) {
            maintenanceFlag = 0;
         }

         if (currentClientVersion >= minVersion) {
            if (maintenanceFlag == 1) {
               string maintenanceMsg = AxieSessionHelper.GetMaintenanceMessage();
               DisplayMaintenancePanel(maintenanceMsg);
               EnableLoginInputs();
            }
            else {
               PrepareCopyLoginLink();
               EnableLoginInputs();
            }
         }
         else
         {
             DisplayNeedUpdatePanel();
             EnableLoginInputs();
         }
      }
      else
      {
         DisplayServerDownPanel();
         EnableLoginInputs();
      }
   }

   private void Awake()
   {
      EnsureMainMenuUiTransitions();
   }

   private void BeginAuthButtonRequest(Button sourceButton)
   {
      ClearAuthButtonRequest();

      if (sourceButton == null)
      {
         return;
      }

      pendingAuthBusyTarget = LobbyBusyButtonUtility.Prepare(sourceButton.gameObject, "...");
      if (pendingAuthBusyTarget != null)
      {
         pendingAuthBusyTarget.SetBusy(true);
      }
   }

   private void ClearAuthButtonRequest()
   {
      if (pendingAuthBusyTarget != null)
      {
         pendingAuthBusyTarget.ResetState();
         pendingAuthBusyTarget = null;
      }
   }

   private void ShowErrorPanel(GameObject panelToShow)
   {
      HideErrorPanelsImmediate();
      debugController.HideDebugPanel();

      if (panelToShow != null)
      {
         LobbyUiTransitionUtility.ShowImmediate(panelToShow);
      }

      LobbyUiTransitionUtility.Show(popupMasterPanel);
   }

   private void HideErrorPanelsImmediate()
   {
      if (connectingPanel != null)
      {
         LobbyUiTransitionUtility.HideImmediate(connectingPanel);
      }

      if (noWalletPanel != null)
      {
         LobbyUiTransitionUtility.HideImmediate(noWalletPanel);
      }

      if (errorPanel != null)
      {
         LobbyUiTransitionUtility.HideImmediate(errorPanel);
      }

      if (serverDownPanel != null)
      {
         LobbyUiTransitionUtility.HideImmediate(serverDownPanel);
      }

      if (needUpdatePanel != null)
      {
         LobbyUiTransitionUtility.HideImmediate(needUpdatePanel);
      }

      if (maintenancePanel != null)
      {
         LobbyUiTransitionUtility.HideImmediate(maintenancePanel);
      }
   }

   private void EnsureMainMenuUiTransitions()
   {
      LobbyUiTransitionUtility.EnsureTransition(loginPanel);
      LobbyUiTransitionUtility.EnsureTransition(popupMasterPanel);
   }

      private void RefreshCopyLoginLinkButton()
      {
         if (copyLoginLinkButton == null)
         {
            return;
         }

         bool showButton = SupportsCopyLoginLinkUi()
                         && loginButton != null
                         && loginButton.gameObject.activeSelf;
         copyLoginLinkButton.gameObject.SetActive(showButton);
         if (!showButton)
         {
            CloseCopyLoginLinkModal();
         }
      }

   private bool SupportsCopyLoginLinkUi()
   {
      #if UNITY_STANDALONE_WIN || UNITY_EDITOR_WIN || UNITY_STANDALONE_OSX || UNITY_EDITOR_OSX || UNITY_STANDALONE_LINUX || UNITY_EDITOR_LINUX
      return true;
      #else
      return false;
      #endif
   }

   public void DisplayCopyLoginLinkModal()
   {
      HideCopyLoginLinkCopiedState();

      if (copyLoginLinkModal != null)
      {
         copyLoginLinkModal.SetActive(true);
      }

      LobbyUiTransitionUtility.Show(popupMasterPanel);
   }

   public void CloseCopyLoginLinkModal()
   {
      HideCopyLoginLinkCopiedState();

      if (copyLoginLinkModal != null)
      {
         copyLoginLinkModal.SetActive(false);
      }

      if (!HasActivePopupPanels())
      {
         LobbyUiTransitionUtility.Hide(popupMasterPanel);
      }
   }

   public void CopyPreparedLoginLinkToClipboard()
   {
      if (copyLoginLinkInput == null || string.IsNullOrEmpty(copyLoginLinkInput.text))
      {
         return;
      }

       GUIUtility.systemCopyBuffer = copyLoginLinkInput.text;
   }

   private void HideCopyLoginLinkCopiedState()
   {
      if (copyLoginLinkCopiedState != null)
      {
         copyLoginLinkCopiedState.SetActive(false);
      }
   }
   private bool HasActivePopupPanels()
   {
      return IsPopupPanelActive(connectingPanel)
             || IsPopupPanelActive(noWalletPanel)
             || IsPopupPanelActive(serverDownPanel)
             || IsPopupPanelActive(needUpdatePanel)
             || IsPopupPanelActive(errorPanel)
             || IsPopupPanelActive(maintenancePanel)
             || IsPopupPanelActive(copyLoginLinkModal);
   }
   private bool IsPopupPanelActive(GameObject panel)
   {
      return panel != null && panel.activeSelf;
   }
}
