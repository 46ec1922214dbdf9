/// <summary>
/// One cell of the explore map, placed by xPos and yPos, with a numeric status and what it drops.
/// The status checks compare against the codes on the field, and the drop checks compare dropType
/// with fixed names. HasDropType returns false when dropType is null, so a node with no drop
/// matches none of them.
/// </summary>
[System.Serializable]
public class ExploreMapNodeObj
{
    public int xPos;
    public int yPos;
    // 0 unexplored, 1 explored, 2 revealed (found, not yet resolved), 3 blocked
    public int status;
    public string dropType;
    public string itemName;
    public int itemQuantity;

    public bool IsUnexplored()
    {
        return status == 0;
    }

    public bool IsExplored()
    {
        return status == 1;
    }

    public bool IsBlocked()
    {
        return status == 3;
    }

    public bool HasDropType(string type)
    {
        return dropType != null && dropType.Equals(type);
    }

    public bool IsTrap()
    {
        return HasDropType("Trap");
    }

    public bool IsTrapBroken()
    {
        return HasDropType("TrapBroken");
    }

    public bool IsShrine()
    {
        return HasDropType("Shrine");
    }

    public bool IsChimera()
    {
        return HasDropType("Chimera");
    }

    public bool IsBossChimera()
    {
        return HasDropType("BossChimera");
    }

    public bool IsItemDrop()
    {
        return HasDropType("Item");
    }
}
