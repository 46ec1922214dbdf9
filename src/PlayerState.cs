/*
 * A battle side: the player's name and its axies' battle states.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerState
{
    public string name;
    public List<AxieBattleStateObj> axies = new List<AxieBattleStateObj>();
}
