/// <summary>
/// The battle moments a trigger effect can react to.
/// </summary>
public enum TriggerEventType
{
    BattleStart,
    Damage,
    Heal,
    Death
}
