/*
 * Shows the latest battle action in one text field, prefixed with the acting player's name.
 */
using UnityEngine;
using TMPro;

public class BattleUiController : MonoBehaviour
{
    public TextMeshProUGUI actionText;

    public void DisplayAction(string action, PlayerState playerState)
    {
        actionText.text = playerState.name + ": " + action;
    }
}
