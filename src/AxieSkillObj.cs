/// <summary>
/// Serializable per-axie skill record flagging whether it is on cooldown.
/// </summary>
[System.Serializable]
public class AxieSkillObj
{
    public bool onCooldown;
}
