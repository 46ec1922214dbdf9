/// <summary>
/// Battle event that applies one action result at once. It marks itself Completed, then, unless the
/// battle has ended, damages the target side, heals the source axie and shows a summary line.
/// ProgressEvent has nothing left to do and always reports done.
/// </summary>
[System.Serializable]
public class TriggerActionEvent : BattleEvent
{
    public BattleActionResult actionResult;
    public PlayerState sourcePlayerState;
    public PlayerState targetPlayerState;

    public TriggerActionEvent(BattleActionResult actionResult, PlayerState sourcePlayer, PlayerState targetPlayer)
    {
        this.actionResult = actionResult;
        this.sourcePlayerState = sourcePlayer;
        this.targetPlayerState = targetPlayer;
    }

    public override bool StartEvent(AxieBattleController controller)
    {
        // Completed is set before the ended check, so an event skipped because the battle is over
        // still counts as finished.
        status = BattleEventStatus.Completed;

        if (controller.isEnded)
        {
            return true;
        }

        AxieBattleStateObj sourceAxie = actionResult.sourceAxie;
        string action = sourceAxie.axie.name;

        // The damage goes to the first axie of the target player that is still standing.
        AxieBattleStateObj targetAxie = targetPlayerState.axies.Find(axieState => axieState.hasAxie && axieState.hp > 0);
        if (actionResult.damage > 0 && targetAxie != null)
        {
            // Clamped at zero, so 5 hp taking 8 damage ends at 0, not -3.
            targetAxie.hp = System.Math.Max(0, targetAxie.hp - actionResult.damage);
            if (targetAxie.mixerController != null)
            {
                targetAxie.mixerController.PlayReceiveDamage();
            }

            action += " deals " + actionResult.damage + " damage to " + targetAxie.axie.name;
        }

        if (actionResult.heal > 0)
        {
            // Heal has no upper cap here, so hp can rise above its starting value.
            sourceAxie.hp += actionResult.heal;
            if (sourceAxie.mixerController != null)
            {
                sourceAxie.mixerController.PlayGain();
            }

            action += " +" + actionResult.heal + " hp";
        }

        controller.uiController.DisplayAction(action, sourcePlayerState);

        return true;
    }

    public override bool ProgressEvent(AxieBattleController controller)
    {
        return true;
    }
}
