[System.Serializable]
public abstract class BattleEvent
{
    public BattleEventStatus status;

    // Both return true once the event is completed.
    public abstract bool StartEvent(AxieBattleController controller);

    public abstract bool ProgressEvent(AxieBattleController controller);
}
