/*
 * The signed-in session. The access token and logged-in flag persist in PlayerPrefs, while the
 * client settings and the account live only in memory. Settings are read by key, and the Update
 * methods add to the account's quest counters.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The signed-in session: the access token kept in PlayerPrefs, the client settings and the account
/// with its quest counters.
/// </summary>
public static class AxieSessionHelper
{
    private const string AccessTokenKey = "ACCESS_TOKEN";
    private const string LoggedInKey = "LOGGED_IN";
    private static List<ClientSettingObj> clientSettings;
    private static AccountObj account;

    public static string GetAccessToken()
    {
        return PlayerPrefs.GetString(AccessTokenKey);
    }

    public static void SetAccessToken(string accessToken)
    {
        PlayerPrefs.SetString(AccessTokenKey, accessToken);
    }

    public static void RemoveAccessToken()
    {
        PlayerPrefs.DeleteKey(AccessTokenKey);
    }

    public static void SetLoggedIn(bool loggedIn)
    {
        PlayerPrefs.SetInt(LoggedInKey, loggedIn ? 1 : 0);
    }

    public static void SetClientSettings(List<ClientSettingObj> listClientSettings)
    {
        clientSettings = listClientSettings;
    }

    public static int GetClientMinVersion()
    {
        // A missing setting, or no settings list at all, reads as 0. A non-numeric value throws
        // FormatException.
        return int.Parse(GetClientSetting("CLIENT_MIN_VERSION") ?? "0");
    }

    public static int GetMaintenanceFlag()
    {
        return int.Parse(GetClientSetting("MAINTENANCE_FLAG") ?? "0");
    }

    public static string GetMaintenanceMessage()
    {
        // Returns null when the setting is absent.
        return GetClientSetting("MAINTENANCE_MESSAGE");
    }

    public static string GetSSOClient()
    {
        return GetClientSetting("SSO_CLIENT_ID");
    }

    public static void SetAccount(AccountObj accountObj)
    {
        account = accountObj;
    }

    public static AccountObj GetAccount()
    {
        return account;
    }

    public static WalletObj GetAccountWallet()
    {
        return account.wallet;
    }

    public static Axie GetAxieById(string axieId)
    {
        // Requires the account to be set. Returns null when no axie has that id.
        return account.axies.Find(axie => axie.id.Equals(axieId));
    }

    public static void UpdateGemSpent(int gems)
    {
        // A gem spend both adds to the counter and subtracts from the wallet.
        account.gemSpent += gems;
        account.wallet.gemAmount -= gems;
    }

    public static void UpdateStaminaUsed(int stamina)
    {
        account.staminaUsed += stamina;
    }

    public static void UpdateHeartUsed(int hearts)
    {
        account.heartUsed += hearts;
    }

    public static void UpdateTilesExplored(int tiles)
    {
        account.tilesExplored += tiles;
    }

    private static string GetClientSetting(string key)
    {
        // With no settings list the result is null. With duplicate keys the first one wins.
        ClientSettingObj setting = clientSettings?.Find(clientSetting => clientSetting.key.Equals(key));
        return setting?.value;
    }
}
