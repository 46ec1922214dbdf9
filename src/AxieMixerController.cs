using UnityEngine;

/// <summary>
/// Shows an axie with its animations. The skeleton renderer is not part of this build, so the
/// animation being played is kept in currentAnimation.
/// </summary>
public class AxieMixerController : MonoBehaviour
{
    public Axie axie;
    public string defaultAnimation = "action/idle/normal";
    public string attackAnimation = "attack/melee/normal-attack";
    public string currentAnimation;

    public void InitiateMix()
    {
        PlayDefaultAnimation();
    }

    public void PlayDefaultAnimation()
    {
        currentAnimation = defaultAnimation;
    }

    public void PlayReceiveDamage()
    {
        currentAnimation = "defense/hit-by-normal";
    }

    public void PlayGain()
    {
        currentAnimation = "activity/victory-pose-back-flip";
    }

    public void PlayAttack()
    {
        currentAnimation = attackAnimation;
    }
}
