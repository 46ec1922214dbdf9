/// <summary>
/// Outcome of one action, read by TriggerActionEvent: damage for the target, heal for sourceAxie.
/// </summary>
[System.Serializable]
public class BattleActionResult
{
    public AxieBattleStateObj sourceAxie;
    public int damage;
    public int heal;
}
