/*
 * Runs the pre-battle placement screen for two teams. It builds one UI grid per team and fills a
 * shared character panel with buttons for the selected army. It also tracks the units placed in
 * each grid, the count of occupied cells and the coins left. UIGridCell clicks drive it through
 * CheckGridValue, CheckCoinAmount, AddToTeam and RemoveFromTeam, while CharacterButton moves the
 * shared outline onto the chosen button. Awake shows Team A first, and InitializeUI must then run
 * to build the grids and set the coin and cell limits from sandbox or level data. Every change
 * ends in UpdateInterface, which refreshes the counters and the Play button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattlePlacement : MonoBehaviour
{
    [Header("Teams")]
    public Teams CurrentTeam;
    public Button TeamAButton;
    public Button TeamBButton;

    [Header("UI Grid")]
    public int Rows;
    public int Columns;
    public GameObject UICell;
    public Sprite GridASprite;
    public Sprite GridBSprite;
    public GameObject OutlineObject;

    /// <summary>
    /// Placed units per team, one entry per occupied cell; CheckTroops reads their counts to decide
    /// whether Play is enabled.
    /// </summary>
    public List<CellProperties> TeamA = new List<CellProperties>();
    public List<CellProperties> TeamB = new List<CellProperties>();

    [Header("Grid A")]
    public Transform GridA;
    /// <summary>
    /// Occupied cells in grid A, compared against TotalBlocks by CheckValue and shown by
    /// UpdateInterface.
    /// </summary>
    public int GridA_Blocks;
    public List<UIGridCell> GridA_Cells = new List<UIGridCell>();

    [Header("Grid B")]
    public Transform GridB;
    public int GridB_Blocks;
    public List<UIGridCell> GridB_Cells = new List<UIGridCell>();

    [Header("Characters")]
    public GameObject CharacterButton;

    [Header("Orcs")]
    public Transform OrcsPanel;

    [Header("Interface")]
    public GameObject SandBoxMode;
    public GameObject LevelsMode;
    public Text GridBlocksAmount;
    public Text CoinsAmount;
    public Text CoinsAmountInfinite;
    public Button PlayButton;
    public AudioClip AddtoTeam;
    public AudioClip RemovefromTeam;

    private LevelCreator Levels;
    /// <summary>
    /// Coins left to spend; InitializeUI replaces it with the saved coins or a fixed sandbox
    /// amount, Team A placements lower it, and removals and UIGridCell.ClearCell raise it.
    /// </summary>
    public int TempCoins = 100000;
    /// <summary>
    /// Per-team cap on occupied cells; the default holds only until InitializeUI sets Rows *
    /// Columns in sandbox or the level's unit limit.
    /// </summary>
    public int TotalBlocks = 100;

    private AudioSource Audio;

    /// <summary>
    /// Runs before InitializeUI, so the first UpdateInterface shows the default TotalBlocks until
    /// InitializeUI refreshes it; it needs GameManager.Instance and MetaData.Instance to be
    /// available already.
    /// </summary>
    private void Awake()
    {
        SwitchTeam("TeamA");
        // AddToTeam and RemoveFromTeam play their clips through this source, so the object needs
        // an AudioSource.
        Audio = GetComponent<AudioSource>();
    }

    public void InitializeUI()
    {
        // Fetched here because the level branch below indexes its GameLevels list.
        Levels = FindObjectOfType<LevelCreator>();

        // Index 1 gives grid A cells their sprite and list, index 2 does the same for grid B.
        GenerateUIGrid(GridA, 1);
        GenerateUIGrid(GridB, 2);

        if (GameManager.Instance.Sandbox == true)
        {
            // Sandbox pins CurrentLevel to 1 and lets each team fill every cell, e.g. a 3x4 grid
            // allows 12 units.
            GameManager.Instance.CurrentLevel = 1;

            TempCoins = 969696969;
            TotalBlocks = Rows * Columns;

            SandBoxMode.SetActive(true);
            LevelsMode.SetActive(false);
        }
        else
        {
            TempCoins = SaveData.Instance.Coins;
            // CurrentLevel is 1-based, so level 1 reads GameLevels[0]; its MaxAllowedUnits becomes
            // the cell cap.
            TotalBlocks = Levels.GameLevels[GameManager.Instance.CurrentLevel - 1].MaxAllowedUnits;

            SandBoxMode.SetActive(false);
            LevelsMode.SetActive(true);
        }

        TeamAButton.GetComponentInChildren<Text>().text = SaveData.Instance.PlayerName;

        UpdateInterface();
    }

    /// <summary>
    /// Shows one team's grid and rebuilds the character panel for it, disabling that team's tab
    /// button. An unrecognised string only clears the panel and refreshes the counters.
    /// </summary>
    public void SwitchTeam(string Team)
    {
        // Clearing first drops the current selection and old buttons, so a character picked for
        // one team is not carried over to the other.
        ClearCharacterPanel();

        switch (Team)
        {
            case "TeamA":

                TeamAButton.interactable = false;
                TeamBButton.interactable = true;

                GridA.gameObject.SetActive(true);
                GridB.gameObject.SetActive(false);

                CurrentTeam = Teams.TEAM_A;

                // Both teams draw from the same army list chosen by SelectedArmy (0 to 3); any
                // other value leaves the panel empty.
                switch (GameManager.Instance.SelectedArmy)
                {
                    case 0:
                        GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Orcs);
                        break;
                    case 1:
                        GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Knights);
                        break;
                    case 2:
                        GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Skeletons);
                        break;
                    case 3:
                        GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Goblins);
                        break;
                }
                break;
            // Mirrors Team A with grid B shown and the buttons labelled for Team B.
            case "TeamB":

                TeamAButton.interactable = true;
                TeamBButton.interactable = false;

                GridA.gameObject.SetActive(false);
                GridB.gameObject.SetActive(true);

                CurrentTeam = Teams.TEAM_B;

                switch (GameManager.Instance.SelectedArmy)
                {
                    case 0:
                        GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Orcs);
                        break;
                    case 1:
                        GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Knights);
                        break;
                    case 2:
                        GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Skeletons);
                        break;
                    case 3:
                        GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Goblins);
                        break;
                }
                break;
        }

        UpdateInterface();
    }

    /// <summary>
    /// Holds the last result of CheckGridValue between calls.
    /// </summary>
    bool state;

    /// <summary>
    /// Tells UIGridCell whether the shown team's grid still has room under TotalBlocks before it
    /// places a unit.
    /// </summary>
    public bool CheckGridValue()
    {
        switch (CurrentTeam)
        {

            // Grid amount based on max armies

            case Teams.TEAM_A:
                state = CheckValue(GridA_Blocks);
                break;
            case Teams.TEAM_B:
                state = CheckValue(GridB_Blocks);
                break;
        }

        return state;
    }

    /// <summary>
    /// Sandbox needs at least one unit in each team before Play is enabled, while level mode only
    /// needs Team A.
    /// </summary>
    public void CheckTroops()
    {
        if (GameManager.Instance.Sandbox)
        {
            if (TeamA.Count > 0 && TeamB.Count > 0)
            {
                PlayButton.interactable = true;
            }
            else
            {
                PlayButton.interactable = false;
            }
        }
        else
        {
            if (TeamA.Count > 0)
            {
                PlayButton.interactable = true;
            }
            else
            {
                PlayButton.interactable = false;
            }
        }
    }

    /// <summary>
    /// False only once the count reaches TotalBlocks exactly; with TotalBlocks 12, a count of 11
    /// still allows a placement and 12 blocks it.
    /// </summary>
    private bool CheckValue(int amount)
    {
        if (amount == TotalBlocks)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Checks without spending, and AddToTeam deducts the price afterwards; with 50 coins, a price
    /// of 50 passes and 51 fails.
    /// </summary>
    public bool CheckCoinAmount(int amount)
    {
        //If The Player has enough gold to put the Character in the grid
        if (TempCoins >= amount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Records a unit that UIGridCell has already passed through CheckGridValue and
    /// CheckCoinAmount; this method checks neither limit itself.
    /// </summary>
    public void AddToTeam(CellProperties Item)
    {
        Audio.PlayOneShot(AddtoTeam);

        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                TeamA.Add(Item);
                GridA_Blocks++;
                // Only Team A pays, so Team B placements change the count but not TempCoins.
                TempCoins -= Item.Price;
                break;
            case Teams.TEAM_B:
                TeamB.Add(Item);
                GridB_Blocks++;
                break;
        }

        UpdateInterface();
    }

    /// <summary>
    /// UIGridCell calls this before zeroing the cell's price, so the refund below still sees the
    /// unit's price.
    /// </summary>
    public void RemoveFromTeam(CellProperties Item)
    {
        Audio.PlayOneShot(RemovefromTeam);

        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                // The entry is found by row and column rather than by the object passed in.
                TeamA.Remove(TeamA.Find(i => i.ColumnIndex == Item.ColumnIndex && i.RowIndex == Item.RowIndex));
                GridA_Blocks--;
                TempCoins += Item.Price;
                break;
            case Teams.TEAM_B:
                TeamB.Remove(TeamB.Find(i => i.ColumnIndex == Item.ColumnIndex && i.RowIndex == Item.RowIndex));
                GridB_Blocks--;
                break;
        }

        UpdateInterface();
    }

    /// <summary>
    /// Empties every cell of the shown team's grid; each UIGridCell.ClearCell adds its cell's price
    /// back to TempCoins before zeroing it.
    /// </summary>
    public void ClearGrid()
    {
        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                for (int i = 0; i < GridA_Cells.Count; i++)
                {
                    GridA_Cells[i].ClearCell();
                    // The count and list are reset on every pass, which leaves them empty when the
                    // loop ends; an empty cell list leaves them unchanged.
                    GridA_Blocks = 0;
                    TeamA.Clear();
                    TeamA.TrimExcess();
                }
                break;
            case Teams.TEAM_B:
                for (int i = 0; i < GridB_Cells.Count; i++)
                {
                    GridB_Cells[i].ClearCell();
                    GridB_Blocks = 0;
                    TeamB.Clear();
                    TeamB.TrimExcess();
                }
                break;
        }

        UpdateInterface();
    }

    /// <summary>
    /// Also re-evaluates the Play button, so every add, remove, clear or team switch keeps it in
    /// step.
    /// </summary>
    private void UpdateInterface()
    {
        CheckTroops();

        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                // For example "3 / 12" when three units sit in a 12-cell sandbox grid.
                GridBlocksAmount.text = GridA_Blocks + " / " + TotalBlocks;
                break;
            case Teams.TEAM_B:
                GridBlocksAmount.text = GridB_Blocks + " / " + TotalBlocks;
                break;
        }

        // Sandbox shows the infinite-coins label instead of a number.
        if (GameManager.Instance.Sandbox)
        {
            CoinsAmount.gameObject.SetActive(false);
            CoinsAmountInfinite.gameObject.SetActive(true);
        }
        else
        {
            CoinsAmount.gameObject.SetActive(true);
            CoinsAmountInfinite.gameObject.SetActive(false);
            CoinsAmount.text = "" + TempCoins;
        }
    }

    /// <summary>
    /// Builds Rows x Columns cells under Parent row by row, tagging each with its row x and column
    /// y.
    /// </summary>
    private void GenerateUIGrid(Transform Parent, int GridIndex)
    {
        // With the layout group constrained by column count, this wraps the cells into Rows lines
        // of Columns cells each.
        Parent.GetComponent<GridLayoutGroup>().constraintCount = Columns;

        for (int x = 0; x < Rows; x++)
        {
            for (int y = 0; y < Columns; y++)
            {
                GameObject NewCell = Instantiate(UICell, Parent.transform.position, Quaternion.identity);
                // SetParent keeps the world transform by default, so the local scale is set back
                // to 1 to keep the prefab's size under a scaled canvas.
                NewCell.transform.SetParent(Parent);
                NewCell.transform.localScale = new Vector3(1, 1, 1);
                // With Rows 2 and Columns 3 the cells get (0,0), (0,1), (0,2), (1,0), (1,1), (1,2)
                // in that order.
                NewCell.GetComponent<UIGridCell>().CacheMatrix(x, y);

                //Cache the UI Grid and Grid Cell References
                switch (GridIndex)
                {
                    // Any GridIndex other than 1 or 2 leaves the cell unregistered and keeps its
                    // prefab sprite.
                    case 1:
                        NewCell.GetComponent<Image>().sprite = GridASprite;
                        GridA_Cells.Add(NewCell.GetComponent<UIGridCell>());
                        break;
                    case 2:
                        NewCell.GetComponent<Image>().sprite = GridBSprite;
                        GridB_Cells.Add(NewCell.GetComponent<UIGridCell>());
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Creates one button per entry in Characters, in list order; an empty list leaves the panel
    /// empty.
    /// </summary>
    private void GenerateCharacterPanel(Transform Parent, string TeamIdentifier, List<CharactersMeta> Characters)
    {
        //Loop through the array of Meta Data classes of the Teams

        for (int i = 0; i < Characters.Count; i++)
        {
            GameObject NewButton = Instantiate(CharacterButton, Parent.position, Quaternion.identity);
            NewButton.transform.SetParent(Parent);
            NewButton.transform.localScale = new Vector3(1, 1, 1);
            // Runs right after Instantiate, before the new button's Start, so the button is
            // labelled in the same frame.
            AssignCharacterProperties(Characters[i], NewButton.GetComponent<CharacterButton>(), TeamIdentifier);
        }
    }

    /// <summary>
    /// Copies the meta entry field by field onto the button's own CharacterProperties, then labels
    /// the button for the given team.
    /// </summary>
    private void AssignCharacterProperties(CharactersMeta Character, CharacterButton Button, string TeamIdentifier)
    {
        Button.CharacterProperties.Index = Character.Index;
        Button.CharacterProperties.Name = Character.Name;
        Button.CharacterProperties.Price = Character.Price;
        Button.CharacterProperties.HP = Character.HP;
        Button.CharacterProperties.RewardXP = Character.RewardXP;
        Button.CharacterProperties.IconA = Character.IconA;
        Button.CharacterProperties.IconB = Character.IconB;
        Button.CharacterProperties.Prefab = Character.Prefab;
        Button.CharacterProperties.RequiredRank = Character.RequiredRank;
        Button.CharacterProperties.Type = Character.Type;

        Button.SetButtonProperties(TeamIdentifier);
    }

    private void ClearCharacterPanel()
    {
        // Clearing the prefab makes UIGridCell ignore clicks until a new character is picked.
        MetaData.Instance.TempCharacter.ObjPrefab = null;
        // The outline may be parented to one of the buttons destroyed below, so it is detached
        // first to keep it alive.
        OutlineObject.transform.SetParent(null);
        OutlineObject.SetActive(false);

        // Destroy takes effect at the end of the frame, so the old buttons still exist while
        // SwitchTeam adds the new ones.
        foreach (Transform child in OrcsPanel.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
