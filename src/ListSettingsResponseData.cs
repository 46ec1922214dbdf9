/*
 * Payload holding the list of client key/value settings.
 */
using System.Collections.Generic;

[System.Serializable]
public class ListSettingsResponseData
{
    public List<ClientSettingObj> listClientSettings;
}
