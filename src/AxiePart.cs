/// <summary>
/// An axie part carrying its skill state and two skill bases. GetAxieSkillBase returns the monster
/// base for monsters and the regular base otherwise.
/// </summary>
[System.Serializable]
public class AxiePart
{
    public string name;
    public AxieSkillObj axieSkill = new AxieSkillObj();
    public AxieSkillBaseObj axieSkillBase = new AxieSkillBaseObj();
    public AxieSkillBaseObj monsterSkillBase = new AxieSkillBaseObj();

    public AxieSkillBaseObj GetAxieSkillBase(bool isMonster)
    {
        return isMonster ? monsterSkillBase : axieSkillBase;
    }
}
