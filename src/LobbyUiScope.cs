/// <summary>
/// Combinable lobby UI areas; Header | Items gives 5.
/// </summary>
[System.Flags]
public enum LobbyUiScope
{
    Header = 1,
    Quests = 2,
    Items = 4
}
