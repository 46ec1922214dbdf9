using System.Collections.Generic;

public static class BattleEventHelper
{
    private static List<BattleEvent> eventQueue = new List<BattleEvent>();

    // Immediate events queued since the last event was taken. They keep their order ahead of the
    // rest of the queue.
    private static int immediateEventCount;

    public static int EventCount
    {
        get { return eventQueue.Count; }
    }

    public static void EnqueueEvent(BattleEvent battleEvent)
    {
        eventQueue.Add(battleEvent);
    }

    public static void EnqueueImmediateEvent(BattleEvent battleEvent)
    {
        eventQueue.Insert(immediateEventCount, battleEvent);
        immediateEventCount++;
    }

    public static BattleEvent DequeueEvent()
    {
        immediateEventCount = 0;

        if (eventQueue.Count == 0)
        {
            return null;
        }

        BattleEvent battleEvent = eventQueue[0];
        eventQueue.RemoveAt(0);

        return battleEvent;
    }
}
