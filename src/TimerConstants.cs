/// <summary>
/// Holds shared timer lengths, such as the short battle event duration.
/// </summary>
public static class TimerConstants
{
    public const float SHORT_BATTLE_EVENT_DURATION = 1f;
}
