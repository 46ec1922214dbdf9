/*
 * Tests battle trigger events against a bare AxieBattleController whose UI holds only an action
 * text. One test runs BattleExample and checks the console lines it prints. The others build
 * TriggerEvents directly from players made by Player, then check what StartEvent and ProgressEvent
 * return, part cooldowns, the battle timer and the action text. xUnit makes a new instance for
 * each test, so every test gets a fresh controller, built after GameTest's constructor has cleared
 * the scene.
 */
using System;
using TMPro;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    private readonly AxieBattleController battle;

    public BattleTests()
    {
        // Only the UI pieces the events touch are attached, the action text among them, which
        // OnlyMatchingPartsTrigger reads.
        battle = new GameObject("Battle").AddComponent<AxieBattleController>();
        battle.uiController = new GameObject("BattleUi").AddComponent<BattleUiController>();
        battle.uiController.actionText = new GameObject("ActionText").AddComponent<TextMeshProUGUI>();
    }

    // A player whose axies each have one part that triggers on the given type.
    private static PlayerState Player(params TriggerEventType[] types)
    {
        // Each axie starts at 10 hp with one trigger effect of damage 2, and Player() with no
        // types gives a player with no axies, which the tests use as the opposing side.
        PlayerState player = new PlayerState { name = "P" };
        foreach (TriggerEventType type in types)
        {
            AxiePart part = new AxiePart();
            part.axieSkillBase.triggerEffects.Add(new TriggerSkillEffectBase { triggerEventType = type, damage = 2 });
            Axie axie = new Axie { name = type.ToString() };
            axie.parts.Add(part);
            player.axies.Add(new AxieBattleStateObj { axie = axie, hasAxie = true, hp = 10 });
        }
        return player;
    }

    [Fact]
    public void TriggerEventsFireMatchingPartsThenTheirActions()
    {
        battle.gameObject.SetActive(false);
        // The base constructor already loaded the Login scene with the console sent to output, so
        // output is cleared here so that shown[0] is the example's first line.
        output.GetStringBuilder().Clear();
        BattleExample.Run(new[] { "Damage", "BattleStart", "Damage" });
        string[] shown = output.ToString().Split('\n');
        Assert.Equal(new[] { "Player 1: TRIGGER", "Player 1: Bolt deals 15 damage to Rock", "Player 1: Puff deals 9 damage to Rock", "Player 1: TRIGGER", "Player 1: Bolt deals 6 damage to Rock +3 hp" },
            Array.ConvertAll(shown[..5], line => line.Substring(line.IndexOf(' ') + 1).Split(" (")[0]));
        Assert.Contains("(timer 1.00s)", shown[0]);
        // Assert.Contains on the array needs an exact whole line, checking each axie's final state
        // wherever it appears in the output.
        Assert.Contains("Player 1 Bolt: hp 43, on cooldown [Horn,Back], animation activity/victory-pose-back-flip", shown);
        Assert.Contains("Player 1 Puff: hp 30, on cooldown [Mouth], animation attack/melee/normal-attack", shown);
        Assert.Contains("Player 2 Rock: hp 0, on cooldown [], animation defense/hit-by-normal", shown);
    }

    [Fact]
    public void OnlyMatchingPartsTrigger()
    {
        PlayerState player = Player(TriggerEventType.Damage);
        TriggerEvent trigger = new TriggerEvent(TriggerEventType.Heal, player, Player());
        // A Heal event against a player whose only part triggers on Damage must finish at once,
        // with true paired with Completed status, no cooldown, no timer and no action text.
        Assert.True(trigger.StartEvent(battle));
        Assert.False(player.axies[0].axie.parts[0].axieSkill.onCooldown);
        Assert.False(battle.battleTimer.running);
        Assert.Equal("", battle.uiController.actionText.text);
        Assert.Equal(BattleEventStatus.Completed, trigger.status);
    }

    [Fact]
    public void EndedBattleCompletesAtOnce()
    {
        PlayerState player = Player(TriggerEventType.Damage);
        TriggerEvent running = new TriggerEvent(TriggerEventType.Damage, player, Player());
        running.StartEvent(battle);
        // Ending the battle mid-event makes ProgressEvent return true and leaves the event queue
        // empty.
        battle.isEnded = true;
        Assert.True(running.ProgressEvent(battle));
        Assert.Equal(0, BattleEventHelper.EventCount);
        PlayerState other = Player(TriggerEventType.Damage);
        // A matching event started after the end also completes immediately, without putting the
        // part on cooldown.
        Assert.True(new TriggerEvent(TriggerEventType.Damage, other, Player()).StartEvent(battle));
        Assert.False(other.axies[0].axie.parts[0].axieSkill.onCooldown);
    }

    [Fact]
    public void ActionsWaitForTheTimer()
    {
        PlayerState player = Player(TriggerEventType.Heal, TriggerEventType.Heal);
        TriggerEvent trigger = new TriggerEvent(TriggerEventType.Heal, player, Player(TriggerEventType.Death));
        trigger.StartEvent(battle);
        // With matching parts the event waits, and ProgressEvent stays false until the timer has
        // been ticked.
        Assert.False(trigger.ProgressEvent(battle));
        battle.battleTimer.Tick(1);
        Assert.True(trigger.ProgressEvent(battle));
    }
}
