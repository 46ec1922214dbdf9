/// <summary>
/// Lifecycle of a battle event; TriggerActionEvent sets Completed as soon as it starts.
/// </summary>
public enum BattleEventStatus
{
    Pending,
    Progressing,
    Completed
}
