/// <summary>
/// Serializable battle-wide state holding a damage modifier that defaults to 1.
/// </summary>
[System.Serializable]
public class BattleStateObj
{
    public float damageModifier = 1f;
}
