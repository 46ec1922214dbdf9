/*
 * Runs one battle event at a time from the BattleEventHelper queue. Each frame it ticks the timer,
 * then either dequeues and starts an event or advances the current one. A true result from
 * StartEvent or ProgressEvent ends that event.
 */
using UnityEngine;

public class AxieBattleController : MonoBehaviour
{
    public BattleUiController uiController;
    public BattleStateObj battleState = new BattleStateObj();
    public BattleTimer battleTimer = new BattleTimer();
    public BattleEvent currentEvent;
    public bool isEnded;

    void Update()
    {
        battleTimer.Tick(Time.deltaTime);

        if (currentEvent == null)
        {
            currentEvent = BattleEventHelper.DequeueEvent();

            if (currentEvent != null && currentEvent.StartEvent(this))
            {
                currentEvent = null;
            }

            // Returning here keeps a newly started event from also progressing in the same frame.
            return;
        }

        if (currentEvent.ProgressEvent(this))
        {
            currentEvent = null;
        }
    }
}
