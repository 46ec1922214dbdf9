/*
 * One battle slot: the axie, its mixer and its hp, plus the rule that turns trigger effects into a
 * result.
 */
using System.Collections.Generic;

[System.Serializable]
public class AxieBattleStateObj
{
    public Axie axie;
    public bool hasAxie;
    public AxieMixerController mixerController;
    public int hp;

    /// <summary>
    /// Damage and heal are summed over all effects. Only the damage total is scaled, and it is
    /// rounded once. For example, 5 × 1.5 = 7.5 rounds to 8, while 3 × 1.5 = 4.5 rounds to 4. Heal
    /// is never scaled, and the players are not read.
    /// </summary>
    public BattleActionResult CalculateTriggerEventResult(List<TriggerSkillEffectBase> triggerEffects, PlayerState sourcePlayer, PlayerState targetPlayer, float damageModifier)
    {
        BattleActionResult result = new BattleActionResult();
        result.sourceAxie = this;

        int damage = 0;
        foreach (TriggerSkillEffectBase triggerEffect in triggerEffects)
        {
            damage += triggerEffect.damage;
            result.heal += triggerEffect.heal;
        }

        result.damage = (int)System.Math.Round(damage * damageModifier);

        return result;
    }
}
