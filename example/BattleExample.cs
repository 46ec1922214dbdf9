/*
 * Runs a scripted battle from the given words: it builds a battle controller with an action text,
 * two players with two slots each, and queues one trigger event per word on the shared
 * BattleEventHelper queue. It then steps engine frames until the queue is empty and the controller
 * holds no current event, printing each new action text. At the end it prints every slot's hp, the
 * parts whose skill is on cooldown, and the current animation.
 */
using System;
using System.Threading;
using TMPro;
using UnityEngine;

public static class BattleExample
{
    public static void Run(string[] types)
    {
        var battle = new GameObject("Battle").AddComponent<AxieBattleController>();
        var ui = battle.uiController = new GameObject("BattleUi").AddComponent<BattleUiController>();
        ui.actionText = new GameObject("ActionText").AddComponent<TextMeshProUGUI>();
        // Damage totals are scaled by this modifier and rounded in CalculateTriggerEventResult, so
        // Bolt's Horn damage of 10 becomes 15.
        battle.battleState.damageModifier = 1.5f;

        var player = new PlayerState { name = "Player 1", axies = {
            Slot("Bolt", false, 40, Part("Horn", TriggerEventType.Damage, 10, 0), Part("Back", TriggerEventType.BattleStart, 4, 3)),
            Slot("Puff", true, 30, Part("Mouth", TriggerEventType.Heal, 0, 5)) } };
        // Puff is a monster: its part uses the monster variant
        player.axies[1].axie.parts[0].monsterSkillBase.triggerEffects.Add(new TriggerSkillEffectBase { triggerEventType = TriggerEventType.Damage, damage = 6 });
        var enemy = new PlayerState { name = "Player 2", axies = {
            Slot("Rock", false, 30, Part("Horn", TriggerEventType.Damage, 8, 0)),
            Slot("Leaf", false, 30, Part("Tail", TriggerEventType.Heal, 0, 4)) } };

        foreach (var type in types)
        {
            // The word "ended" can sit anywhere in the list. It sets the flag at once, before any
            // frame runs, and queues nothing.
            if (type.Equals("ended", StringComparison.OrdinalIgnoreCase))
            {
                battle.isEnded = true;
                continue;
            }

            // The match ignores case. A word that names no TriggerEventType throws here, before
            // any frame runs.
            var eventType = (TriggerEventType)Enum.Parse(typeof(TriggerEventType), type, true);
            BattleEventHelper.EnqueueEvent(new TriggerEvent(eventType, player, enemy));
        }

        // Starting from the current text means only changes made by the battle are printed.
        var shown = ui.actionText.text;
        // A do-while always runs at least one frame, even when no word queued an event.
        do
        {
            EngineLoop.RunFrame();
            Thread.Sleep(16);
            if (ui.actionText.text != shown)
            {
                shown = ui.actionText.text;
                // The timer suffix is added only while the battle timer is running, with two
                // decimals.
                var timer = battle.battleTimer.running ? $" (timer {battle.battleTimer.remainingTime:0.00}s)" : "";
                Console.WriteLine($"{Time.time:0.00}s {shown}{timer}");
            }
        }
        while (BattleEventHelper.EventCount > 0 || battle.currentEvent != null);
        Console.WriteLine($"{Time.time:0.00}s queue empty");

        foreach (var state in new[] { player, enemy })
        {
            foreach (var slot in state.axies)
            {
                // Collects the names of the slot's parts whose axieSkill is on cooldown, in part
                // order.
                var cooldowns = slot.axie.parts.FindAll(part => part.axieSkill.onCooldown).ConvertAll(part => part.name);
                // When no animation has been set, "none" is printed.
                Console.WriteLine($"{state.name} {slot.axie.name}: hp {slot.hp}, on cooldown [{string.Join(",", cooldowns)}], animation {slot.mixerController.currentAnimation ?? "none"}");
            }
        }
    }

    /// <summary>
    /// Creates the Axie and a GameObject named after it whose mixer is bound to that axie. It
    /// returns a slot with hasAxie set and the given hp.
    /// </summary>
    static AxieBattleStateObj Slot(string name, bool isMonster, int hp, params AxiePart[] parts)
    {
        var axie = new Axie { name = name, isMonster = isMonster };
        axie.parts.AddRange(parts);
        var mixer = new GameObject(name).AddComponent<AxieMixerController>();
        mixer.axie = axie;
        return new AxieBattleStateObj { axie = axie, hasAxie = true, mixerController = mixer, hp = hp };
    }

    /// <summary>
    /// Puts one trigger effect on the part's regular skill base only. The monster skill base is
    /// left empty.
    /// </summary>
    static AxiePart Part(string name, TriggerEventType type, int damage, int heal)
    {
        var part = new AxiePart { name = name };
        part.axieSkillBase.triggerEffects.Add(new TriggerSkillEffectBase { triggerEventType = type, damage = damage, heal = heal });
        return part;
    }
}
