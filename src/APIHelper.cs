/*
 * Sends the game's service requests as JSON POSTs in coroutines started on the single APIHelper
 * instance. Each static call names a path and a response type, and the explore calls also attach
 * the session access token. Post parses a successful reply into the type, or uses null on failure,
 * and hands it to a keeper that stores it in the matching field. Only after that does it call the
 * callback, so the callback reads the field. The three account calls share a keeper that also
 * fills the session on a "0" result code.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Posts the game's requests to the game services in coroutines, keeps each parsed reply (null when
/// the request failed) and then calls the callback.
/// </summary>
public class APIHelper : MonoBehaviour
{
    /// <summary>
    /// The GAME_API_URL environment variable, when set, replaces the default base URL. Paths are
    /// appended directly, so the base must end with a slash.
    /// </summary>
    public static readonly string DEFAULT_BASE_BACKEND_GAME_SERVICES_URL = Environment.GetEnvironmentVariable("GAME_API_URL") ?? "https://api.game-site.example/game-services/";
    /// <summary>
    /// Parsed once when the type initializes, so a malformed base URL throws on first use of
    /// APIHelper.
    /// </summary>
    public static readonly string BASE_HOST_NAME = new Uri(DEFAULT_BASE_BACKEND_GAME_SERVICES_URL).Host;
    /// <summary>
    /// Set in Awake. Every static request method needs it non-null, so an APIHelper must exist in a
    /// loaded scene first.
    /// </summary>
    public static APIHelper instance;

    public ListSettingsResponse listSettingsResponse;
    public GetAccountTokenResponse getAccountTokenResponse;
    public SendIdentifyEventResponse sendIdentifyEventResponse;
    public CampExploreResponse campExploreResponse;
    public MoveExploreResponse moveExploreResponse;
    public HarvestExploreResponse harvestExploreResponse;

    void Awake()
    {
        // The first helper wins, and any later one destroys its own object.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        // Keeps the helper across scene loads, so stored replies outlive the Login scene.
        DontDestroyOnLoad(gameObject);
    }

    public static bool IsUsingHttpsEndpoint()
    {
        return DEFAULT_BASE_BACKEND_GAME_SERVICES_URL.StartsWith("https://");
    }

    public static bool IsUsingLocalhostEndpoint()
    {
        // True when the base URL's host is a loopback address such as localhost.
        return new Uri(DEFAULT_BASE_BACKEND_GAME_SERVICES_URL).IsLoopback;
    }

    public static void ListSettings(UnityAction callbackAction)
    {
        instance.StartCoroutine(instance.Post<ListSettingsResponse>("list-settings", null, null, response => instance.listSettingsResponse = response, callbackAction));
    }

    public static void GetTokenAccount(string code, UnityAction callbackAction)
    {
        GetAccountTokenRequest request = new GetAccountTokenRequest();
        request.code = code;
        instance.StartCoroutine(instance.Post<GetAccountTokenResponse>("get-token-account", request, null, instance.KeepAccountToken, callbackAction));
    }

    public static void GetAccountByToken(string accessToken, UnityAction callbackAction)
    {
        GetAccountTokenRequest request = new GetAccountTokenRequest();
        request.token = accessToken;
        instance.StartCoroutine(instance.Post<GetAccountTokenResponse>("get-account-by-token", request, null, instance.KeepAccountToken, callbackAction));
    }

    public static void GetAccountByAccessToken(string hubToken, UnityAction callbackAction)
    {
        GetAccountTokenRequest request = new GetAccountTokenRequest();
        request.token = hubToken;
        instance.StartCoroutine(instance.Post<GetAccountTokenResponse>("get-account-by-access-token", request, null, instance.KeepAccountToken, callbackAction));
    }

    public static void CampExplore(GenericExploreRequest request, UnityAction callbackAction)
    {
        // The token is read from the session at call time and sent as a Bearer header.
        instance.StartCoroutine(instance.Post<CampExploreResponse>("camp-explore", request, AxieSessionHelper.GetAccessToken(), response => instance.campExploreResponse = response, callbackAction));
    }

    public static void MoveExplore(MoveExploreRequest request, UnityAction callbackAction)
    {
        instance.StartCoroutine(instance.Post<MoveExploreResponse>("move-explore", request, AxieSessionHelper.GetAccessToken(), response => instance.moveExploreResponse = response, callbackAction));
    }

    public static void HarvestExplore(HarvestExploreRequest request, UnityAction callbackAction)
    {
        instance.StartCoroutine(instance.Post<HarvestExploreResponse>("harvest-explore", request, AxieSessionHelper.GetAccessToken(), response => instance.harvestExploreResponse = response, callbackAction));
    }

    /// <summary>
    /// The reply is stored even on failure or a non-"0" code. Only a "0" result updates the
    /// session's token, account and logged-in flag, and that path expects data to be present.
    /// </summary>
    private void KeepAccountToken(GetAccountTokenResponse response)
    {
        getAccountTokenResponse = response;

        if (response != null && response.resultCode.Equals("0"))
        {
            AxieSessionHelper.SetAccessToken(response.data.accessToken);
            AxieSessionHelper.SetAccount(response.data.account);
            AxieSessionHelper.SetLoggedIn(true);
        }
    }

    private IEnumerator Post<T>(string path, object body, string accessToken, Action<T> keepResponse, UnityAction callbackAction) where T : class
    {
        // A null body is sent as "{}". The using block disposes the request once the reply is
        // handled.
        using (UnityWebRequest request = UnityWebRequest.Post(DEFAULT_BASE_BACKEND_GAME_SERVICES_URL + path, body != null ? JsonUtility.ToJson(body) : "{}", "application/json"))
        {
            if (accessToken != null)
            {
                request.SetRequestHeader("Authorization", "Bearer " + accessToken);
            }

            // The coroutine resumes only when the request has finished.
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                keepResponse(JsonUtility.FromJson<T>(request.downloadHandler.text));
            }
            else
            {
                Debug.Log(path + " failed: " + request.error);
                // Storing null overwrites any earlier reply, so callbacks see failure as a null
                // field.
                keepResponse(null);
            }
        }

        // Runs on both paths, after the request is disposed and the reply stored.
        callbackAction?.Invoke();
    }
}
