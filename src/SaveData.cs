using System;

#region Save Data
/// <summary>
/// The player's progress, kept between runs by GSF_SaveLoad; a new player starts with these values.
/// </summary>
[Serializable]
public class SaveData
{
    #region Singleton
    public static SaveData Instance;
    #endregion

    #region Variables
    public string PlayerName = "Warlord";
    public int Coins = 1000;
    public int XP = 0;
    public Rank CurrentRank = Rank.RECRUIT;
    #endregion
}
#endregion
