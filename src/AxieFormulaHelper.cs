/// <summary>
/// Gives the fixed gem cost of a camp explore: 20 on every call.
/// </summary>
public static class AxieFormulaHelper
{
    public static int GetCampExploreGemCost()
    {
        return 20;
    }
}
