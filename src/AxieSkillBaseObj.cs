/*
 * Serializable skill definition holding the trigger effects a skill carries.
 */
using System.Collections.Generic;

[System.Serializable]
public class AxieSkillBaseObj
{
    public List<TriggerSkillEffectBase> triggerEffects = new List<TriggerSkillEffectBase>();
}
