using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

#region Game Manager
/// <summary>
/// Kept across scene loads like MetaData: holds the mode, army and level chosen in the menu, hands
/// both teams to the battle scene and records how the battle ended.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region Variables and Objects
    [Header("Session")]
    public bool Sandbox;
    public int SelectedArmy;
    public int CurrentLevel = 1; // one based
    public int Objectives;
    public int SessionStatus;
    public string GameStatus;

    [Header("Teams")]
    public List<CellProperties> TeamA = new List<CellProperties>();
    public List<CellProperties> TeamB = new List<CellProperties>();

    [Header("Scenes")]
    public int BattleScene;
    #endregion

    #region Singleton
    public static GameManager Instance
    {
        get; private set;
    }
    #endregion

    #region Consolidated Code
    void Awake()
    {
        // A second copy arriving with a reloaded scene destroys itself, so the session survives.
        if (Instance != null)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            GSF_SaveLoad.LoadProgress();
        }
    }

    void Start()
    {
        MetaData.Instance.CachePlayerRank();
    }

    /// <summary>
    /// The Play button: team B is the placement's in sandbox, else the current level's; in level
    /// mode the coins left after placing are saved.
    /// </summary>
    public void StartBattle()
    {
        BattlePlacement Placement = FindObjectOfType<BattlePlacement>();
        TeamA = new List<CellProperties>(Placement.TeamA);

        if (Sandbox)
        {
            TeamB = new List<CellProperties>(Placement.TeamB);
        }
        else
        {
            TeamB = new List<CellProperties>(FindObjectOfType<LevelCreator>().GameLevels[CurrentLevel - 1].TeamB);
            SaveData.Instance.Coins = Placement.TempCoins;
            GSF_SaveLoad.SaveProgress();
        }

        SessionStatus = 1;
        GameStatus = "Battle";
        SceneManager.LoadScene(BattleScene);
    }

    public void TaskComplete()
    {
        GameStatus = "Win";
        GSF_SaveLoad.SaveProgress();
    }

    public void GameLoose(int Coins)
    {
        GameStatus = "Loose";
        SaveData.Instance.Coins += Coins;
        GSF_SaveLoad.SaveProgress();
    }
    #endregion
}
#endregion
