/*
 * Runs one trigger phase of a battle in two steps. StartEvent scans every axie of the source
 * player for part skills that are off cooldown and whose trigger effects match the event type,
 * puts those parts on cooldown, and stores one computed result per axie that triggered. If any
 * axie triggered, it shows a banner, starts the battle timer and stays in progress. ProgressEvent
 * then waits for the timer to stop before queuing a TriggerActionEvent for each stored result.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TriggerEvent : BattleEvent
{
    public TriggerEventType triggerEventType;
    public PlayerState sourcePlayerState;
    public PlayerState targetPlayerState;
    public List<BattleActionResult> triggerActionResults;
    /// <summary>
    /// Duration handed to the battle timer; ProgressEvent holds the stored results until that timer
    /// stops.
    /// </summary>
    public float delay = TimerConstants.SHORT_BATTLE_EVENT_DURATION;

    public TriggerEvent(TriggerEventType eventType, PlayerState sourcePlayer, PlayerState targetPlayer) {
        this.triggerEventType = eventType;
        this.sourcePlayerState = sourcePlayer;
        this.targetPlayerState = targetPlayer;
    }

    public override bool StartEvent(AxieBattleController controller) {
        if (controller.isEnded) {
            this.status = BattleEventStatus.Completed;
            return true;
        }

        var anyAxieTriggered = false;
        // Rebuilt on each start, so results from an earlier run are never replayed.
        this.triggerActionResults = new List<BattleActionResult>();
        foreach (var axieState in this.sourcePlayerState.axies) {
            var triggeredSkills = new List<TriggerSkillEffectBase>();
            foreach (var part in axieState.axie.parts) {
                if (!part.axieSkill.onCooldown) {
                    foreach (var triggerEffect in part.GetAxieSkillBase(axieState.axie.isMonster).triggerEffects) {
                        if (TriggerEvaluateHelper.EvaluateTrigger(this.triggerEventType, triggerEffect)) {
                            // The flag is set inside the effect loop, so every matching effect of
                            // the same part is still added, but later scans skip this part while
                            // the flag stays set.
                            part.axieSkill.onCooldown = true;
                            if (axieState.hasAxie && axieState.mixerController != null) {
                                axieState.mixerController.PlayAttack();
                            }
                            triggeredSkills.Add(triggerEffect);
                        }
                    }
                }
            }

            // Axies with no matching effect add nothing, so the list holds at most one result per
            // axie.
            if (triggeredSkills.Count > 0) {
                var actionResult = axieState.CalculateTriggerEventResult(triggeredSkills, this.sourcePlayerState, this.targetPlayerState, controller.battleState.damageModifier);
                this.triggerActionResults.Add(actionResult);
                anyAxieTriggered = true;
            }
        }

        if (anyAxieTriggered) {
            controller.uiController.DisplayAction("TRIGGER", this.sourcePlayerState);
            controller.battleTimer.StartTimer(delay);
            this.status = BattleEventStatus.Progressing;
            // Returning false keeps the event active, so ProgressEvent runs on later calls.
            return false;
        }

        this.status = BattleEventStatus.Completed;
        return true;
    }

    public override bool ProgressEvent(AxieBattleController controller) {
        if (controller.isEnded) {
            this.status = BattleEventStatus.Completed;
            return true;
        }

        // Returning false while the timer runs delays the queued actions until the trigger banner
        // time has passed.
        if (controller.battleTimer.running) {
            return false;
        }

        foreach (var triggerActionResult in this.triggerActionResults) {
            BattleEventHelper.EnqueueImmediateEvent(new TriggerActionEvent(triggerActionResult, this.sourcePlayerState, this.targetPlayerState));
        }

        this.status = BattleEventStatus.Completed;
        return true;
    }
}
