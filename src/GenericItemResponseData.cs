/*
 * Response payload listing the items obtained, shown by ObtainedController.
 */
using System.Collections.Generic;

[System.Serializable]
public class GenericItemResponseData
{
    public List<ExploreLootObj> obtainedItems;
}
