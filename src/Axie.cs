/*
 * Serializable axie: its id, name, monster flag and parts.
 */
using System.Collections.Generic;

[System.Serializable]
public class Axie
{
    public string id;
    public string name;
    public bool isMonster;
    public List<AxiePart> parts = new List<AxiePart>();
}
