/// <summary>
/// Countdown timer: StartTimer sets the time and starts it, and each Tick while running subtracts
/// deltaTime. At zero or below it clamps to 0 and stops, so later ticks do nothing.
/// </summary>
[System.Serializable]
public class BattleTimer
{
    public float remainingTime;
    public bool running;

    public void StartTimer(float duration)
    {
        remainingTime = duration;
        running = true;
    }

    public void Tick(float deltaTime)
    {
        if (!running)
        {
            return;
        }

        remainingTime -= deltaTime;

        if (remainingTime <= 0)
        {
            remainingTime = 0;
            running = false;
        }
    }
}
