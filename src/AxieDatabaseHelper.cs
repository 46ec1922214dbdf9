/*
 * Loads the LandBase table from Resources on first lookup and caches it. A lookup returns the
 * first land with that key, or null if none matches.
 */
using UnityEngine;

public static class AxieDatabaseHelper
{
    private static LandBaseTableObj landBaseTable;

    public static LandBaseObj GetLandBaseByKey(string landKey)
    {
        if (landBaseTable == null)
        {
            landBaseTable = JsonUtility.FromJson<LandBaseTableObj>(Resources.Load<TextAsset>("Data/LandBase").text);
        }

        return landBaseTable.lands.Find(land => land.key.Equals(landKey));
    }
}
