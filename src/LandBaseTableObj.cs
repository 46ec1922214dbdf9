/*
 * Wrapper holding the list of land definitions as one serializable table.
 */
using System.Collections.Generic;

[System.Serializable]
public class LandBaseTableObj
{
    public List<LandBaseObj> lands;
}
