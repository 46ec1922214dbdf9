/// <summary>
/// A trigger fires only when the effect's event type equals the given one.
/// </summary>
public static class TriggerEvaluateHelper
{
    public static bool EvaluateTrigger(TriggerEventType triggerEventType, TriggerSkillEffectBase triggerEffect)
    {
        return triggerEffect.triggerEventType == triggerEventType;
    }
}
