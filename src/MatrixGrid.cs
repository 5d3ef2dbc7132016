/*
 * Builds two grids of cell objects, one per team, and spawns units from GameManager's team lists
 * onto the matching cells. It also runs the end of a battle. Removals arrive through
 * RemoveFromGrid, which drops the unit's entry from its team list, refreshes the count labels and,
 * a second later, checks whether that team is empty. An empty Team A means defeat, or a blue win
 * in sandbox mode. An empty Team B means victory, coin and XP rewards from Team A's survivors, and
 * a hand-off to GameManager. BattleEnded makes this run once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#region Matrix
public class MatrixGrid : MonoBehaviour
{
    #region Variables and Objects
    [Header("3D Grid")]
    public int Rows;
    public int Columns;
    public GameObject Cell;

    [Header("Grid Transforms")]
    public Transform TeamA_T;
    public Transform TeamA_Parent;
    /// <summary>
    /// Team B's grid root; Team B units spawn under TeamB_Parent, whose name GridCell uses to set
    /// the team.
    /// </summary>
    public Transform TeamB_T;
    public Transform TeamB_Parent;

    // Cells List for each grid
    public List<GridCell> TeamACells = new List<GridCell>();
    /// <summary>
    /// Filled in row-major order by GenerateGrid; PopulateGrid looks cells up by row and column,
    /// not by index.
    /// </summary>
    public List<GridCell> TeamBCells = new List<GridCell>();

    // Predefined Level Lists
    public List<CellProperties> TeamA;
    /// <summary>
    /// Shrinks as units die, so its Count is the live unit count shown in the UI and used to detect
    /// the end of a battle.
    /// </summary>
    public List<CellProperties> TeamB;

    // UI
    [Header("UI Elements")]
    public Text TeamAQuantity;
    public Text TeamBQuantity;
    public Text PlayerName;
    public Text BonusCoins;
    public Text BonusXP;
    public Text StatusMessage;
    public GameObject StatusPanel;

    // settings
    public int CellOffset = 5;
    #endregion

    #region Action Cam
    public GameObject ActionCamera;

    // temps
    bool TriggerdActionCam;
    #endregion

    #region Temps
    /// <summary>
    /// Never reset, so once IsLastCharacter reports true it keeps reporting true for either team.
    /// </summary>
    Boolean LastState;
    /// <summary>
    /// Accumulates across calls and is not cleared.
    /// </summary>
    int CoinsReward;
    int XPReward;
    bool BattleEnded;
    #endregion

    #region Consolidated Code
    /// <summary>
    /// Both grids must exist before PopulateGrid runs, because it searches them for cells.
    /// </summary>
    void Start()
    {
        // Generating grid
        GenerateGrid(TeamA_T, true);
        GenerateGrid(TeamB_T, false);

        // Setting Player Name
        PlayerName.text = SaveData.Instance.PlayerName;

        // Populating grid with data
        // checking the level
        if (GameManager.Instance.SessionStatus == 1)
        {
            // Copies the lists but not their entries, so RemoveFromGrid shrinks these copies and
            // leaves GameManager's lists intact.
            TeamA = new List<CellProperties>(GameManager.Instance.TeamA);
            TeamB = new List<CellProperties>(GameManager.Instance.TeamB);
            for (int i = 0; i < TeamA.Count; i++)
            {
                PopulateGrid(TeamACells, TeamA[i], TeamA_Parent, i);
            }
            for (int i = 0; i < TeamB.Count; i++)
            {
                PopulateGrid(TeamBCells, TeamB[i], TeamB_Parent, i);
            }
        }

        // updating UI quantity count
        UpdateUIElements();
    }

    public void ActivateActionCam(Transform Target)
    {
        if (!TriggerdActionCam)
        {
            TriggerdActionCam = true;
            ActionCamera.SetActive(true);
            ActionCamera.transform.position = Target.position;
            ActionCamera.GetComponentInChildren<ActionCamera>().SetTarget(Target);
        }
    }

    void GenerateGrid(Transform ParentObj, Boolean isPlayer)
    {
        int xcoord = 0;
        int ikount = 0;
        // The loop steps by CellOffset up to Rows * CellOffset, so it runs Rows times. Example:
        // with Rows 2, Columns 3 and CellOffset 5, cells sit at local x 0 or 5 and z 0, 5 or 10,
        // indexed (0,0) to (1,2). A CellOffset of zero or less builds no cells.
        for (int i = 0; i < Rows * CellOffset; i += CellOffset)
        {
            int zcoord = 0;
            int jkount = 0;
            for (int j = 0; j < Columns * CellOffset; j += CellOffset)
            {
                // Instantiation and Rendering
                var GenerateCell = Instantiate(Cell, Vector3.zero,
                                                                            ParentObj.transform.rotation);
                // Transform stuff                
                GenerateCell.transform.SetParent(ParentObj);
                GenerateCell.transform.localPosition = new Vector3(xcoord, 0, zcoord);
                // Flattens the cell into a thin tile while keeping its footprint.
                GenerateCell.transform.localScale = new Vector3(1, 0.03f, 1);

                // caching matrix
                GenerateCell.GetComponent<GridCell>().CacheMatrix(ikount, jkount);

                // Cache Cell
                if (isPlayer)
                {
                    TeamACells.Add(GenerateCell.GetComponent<GridCell>());
                }
                else
                {
                    TeamBCells.Add(GenerateCell.GetComponent<GridCell>());
                }

                // kounter logic
                zcoord += CellOffset;
                jkount += 1;
            }
            xcoord += CellOffset;
            ikount += 1;
        }
    }

    void PopulateGrid(List<GridCell> Cells, CellProperties Object, Transform Parent, int Index)
    {
        // An entry whose position lies outside the grid finds no cell, and the call fails on the
        // null result. Index is passed through as the unit's ID.
        Cells.Find(i => i.Cell_Grid.ColumnIndex == Object.ColumnIndex && i.Cell_Grid.RowIndex == Object.RowIndex).SpawnObject(Index, Object.ObjPrefab, Parent, Object);
    }

    public void RemoveFromGrid(int row, int column, Teams team)
    {
        // removing from teamlist as well
        switch (team)
        {
            case Teams.TEAM_A:
                // List.Remove with a null result from Find removes nothing, so an unknown position
                // leaves the list unchanged but still triggers a battle check.
                TeamA.Remove(TeamA.Find(i => i.RowIndex == row && i.ColumnIndex == column));
                break;
            case Teams.TEAM_B:
                TeamB.Remove(TeamB.Find(i => i.RowIndex == row && i.ColumnIndex == column));
                break;
        }
        CheckBattleStatus(team);
        UpdateUIElements();
    }

    void UpdateUIElements()
    {
        // updating UI Elements
        TeamAQuantity.text = TeamA.Count.ToString();
        TeamBQuantity.text = TeamB.Count.ToString();
    }

    void CheckBattleStatus(Teams team)
    {
        StartCoroutine(CheckBattle(team));
    }

    /// <summary>
    /// Returns true once the given team's list is empty. Because LastState is never reset, a true
    /// from an earlier call persists.
    /// </summary>
    public Boolean IsLastCharacter(Teams team)
    {
        switch (team)
        {
            case Teams.TEAM_A:
                if (TeamA.Count == 0)
                {
                    LastState = true;
                }
                break;
            case Teams.TEAM_B:
                if (TeamB.Count == 0)
                {
                    LastState = true;
                }
                break;
        }
        return LastState;
    }

    IEnumerator CheckBattle(Teams team)
    {
        // The one second wait lets units still dying be removed before the count is rechecked;
        // only the first check that finds a team empty ends the battle.
        yield return new WaitForSeconds(1f);

        switch (team)
        {
            case Teams.TEAM_A:
                // Team A is the player's side, so its wipe-out is a defeat in single player.
                if (TeamA.Count == 0 && !BattleEnded)
                {
                    BattleEnded = true;
                    StatusPanel.SetActive(true);
                    // no exp here
                    if (GameManager.Instance.Sandbox)
                    {
                        StatusMessage.text = "TEAM BLUE | VICTORY";
                        StartCoroutine(EndSandbox());
                    }
                    else
                    {
                        StatusMessage.text = "DEFEAT";
                        StartCoroutine(LooseSinglePlayer());
                    }
                }
                break;
            case Teams.TEAM_B:
                if (TeamB.Count == 0 && !BattleEnded)
                {
                    BattleEnded = true;
                    StatusPanel.SetActive(true);

                    // checking the gamemode
                    if (GameManager.Instance.Sandbox)
                    {
                        StatusMessage.text = "TEAM RED | VICTORY";
                        StartCoroutine(EndSandbox());
                    }
                    else
                    {
                        // reward xp
                        CalculateBonusReward();
                        StatusMessage.text = "VICTORY";
                        StartCoroutine(EndSinglePlayer());
                    }
                }
                break;
        }
    }

    IEnumerator EndSandbox()
    {
        // Gives the status panel three seconds on screen, then loads the scene at build index 3.
        yield return new WaitForSeconds(3f);

        // back to main
        SceneManager.LoadScene(3);
    }

    private IEnumerator EndSinglePlayer()
    {
        // Ending the session, if the objective is zero it duel, otherwise its skirmish
        yield return new WaitForSeconds(1.5f);
        if (GameManager.Instance.Objectives != 0)
        {
            GameManager.Instance.TaskComplete();
        }
    }

    private IEnumerator LooseSinglePlayer()
    {
        yield return new WaitForSeconds(1.5f);
        // Compares GameManager's status string so that GameLoose runs only once.
        if (GameManager.Instance.GameStatus != "Loose")
        {
            // casing method in a way that triggers once
            GameManager.Instance.GameLoose(0); // feeding zero
        }
    }

    /// <summary>
    /// Rewards add the Price and RewardXP of surviving Team A units.
    /// </summary>
    void CalculateBonusReward()
    {
        for (int i = 0; i < TeamA.Count; i++)
        {
            // Example: survivors with Price 50 and 30 and RewardXP 10 and 20 give 80 coins and 30
            // XP.
            CoinsReward += TeamA[i].Price;
            XPReward += TeamA[i].RewardXP;
        }

        // updating UI
        BonusCoins.text = CoinsReward.ToString();
        BonusXP.text = XPReward.ToString();

        // applying cash
        SaveData.Instance.Coins += CoinsReward;

        // Saving exp
        MetaData.Instance.AddXp(XPReward);
    }
    #endregion
}
#endregion
