/// <summary>
/// Trigger effect: the event it reacts to, plus its damage and heal.
/// </summary>
[System.Serializable]
public class TriggerSkillEffectBase
{
    public TriggerEventType triggerEventType;
    public int damage;
    public int heal;
}
