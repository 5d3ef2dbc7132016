#region Game Types
/// <summary>
/// The two sides of a battle.
/// </summary>
public enum Teams
{
    TEAM_A,
    TEAM_B
}

/// <summary>
/// The armies; each name is also the file name of that army's unit table.
/// </summary>
public enum CharacterTypes
{
    Orcs,
    Knights,
    Skeletons,
    Goblins
}

/// <summary>
/// The ids of the rank table, in promotion order, so a higher rank compares greater.
/// </summary>
public enum Rank
{
    RECRUIT,
    SOLDIER,
    CAPTAIN,
    WARLORD
}
#endregion
