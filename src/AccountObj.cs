/*
 * Serializable account data: wallet, axies, explore sessions and items, plus counters that
 * AxieSessionHelper adds to and the lobby quest text shows.
 */
using System.Collections.Generic;

[System.Serializable]
public class AccountObj
{
    public string id;
    public WalletObj wallet;
    public List<Axie> axies = new List<Axie>();
    public List<LandExploreSessionObj> exploreSessions = new List<LandExploreSessionObj>();
    public List<ExploreLootObj> items = new List<ExploreLootObj>();
    public int gemSpent;
    public int staminaUsed;
    public int heartUsed;
    public int tilesExplored;
}
