// The player's part: what the menu and the player click, always through the scripts' own handlers,
// and the frames the engine would run.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    public const float Frame = 0.02f;

    // The game starts on the main scene; the seed makes each run repeat.
    public static void StartGame(int seed = 7)
    {
        Scenes.Install();
        UnityEngine.Random.InitState(seed);
        SceneManager.LoadScene(Scenes.MainScene);
        Engine.Step(Frame);
    }

    public static BattlePlacement Placement => UnityEngine.Object.FindObjectOfType<BattlePlacement>();

    // As the menu does: mode, army and level, then the placement screen.
    public static BattlePlacement Open(bool sandbox, int army, int level)
    {
        GameManager.Instance.Sandbox = sandbox;
        GameManager.Instance.SelectedArmy = army;
        GameManager.Instance.CurrentLevel = level;
        Scenes.PlacementScreen.SetActive(true);
        Engine.Step(Frame);
        Placement.InitializeUI();
        Engine.Step(Frame);
        return Placement;
    }

    // The team's tab, when its grid is not the one shown; true when it switched.
    public static bool ShowTeam(Teams team)
    {
        if (Placement.CurrentTeam == team)
        {
            return false;
        }
        Placement.SwitchTeam(team == Teams.TEAM_A ? "TeamA" : "TeamB");
        Engine.Step(Frame);
        return true;
    }

    public static CharacterButton[] Roster() => Placement.OrcsPanel.GetComponentsInChildren<CharacterButton>();

    public static CharacterButton RosterButton(int index) => Array.Find(Roster(), b => b.CharacterProperties.Index == index);

    public static UIGridCell Cell(Teams team, int row, int column) =>
        (team == Teams.TEAM_A ? Placement.GridA_Cells : Placement.GridB_Cells)
            .Find(c => c.Cell_Grid.RowIndex == row && c.Cell_Grid.ColumnIndex == column);

    // Selects the roster unit with that index, when its button can be clicked, then clicks the cell.
    public static bool Place(Teams team, int row, int column, int index)
    {
        ShowTeam(team);
        CharacterButton button = RosterButton(index);
        if (button == null || !button.GetComponent<Button>().interactable)
        {
            return false;
        }
        button.SelectCharacter();
        Cell(team, row, column).ToggleGridCell();
        Engine.Step(Frame);
        return true;
    }

    public static void Clear(Teams team)
    {
        ShowTeam(team);
        Placement.ClearGrid();
        Engine.Step(Frame);
    }

    // Play, when its button allows it.
    public static bool Play()
    {
        if (!Placement.PlayButton.interactable)
        {
            return false;
        }
        GameManager.Instance.StartBattle();
        return true;
    }

    // A sandbox battle ends back on the main scene, a level with a win or a loss.
    public static bool BattleOver => GameManager.Instance.Sandbox
        ? SceneManager.GetActiveScene().buildIndex == Scenes.MainScene
        : GameManager.Instance.GameStatus == "Win" || GameManager.Instance.GameStatus == "Loose";

    // Frames until the battle has ended or the cap is reached; afterFrame sees each frame.
    public static bool RunBattle(Action afterFrame = null, int maxFrames = 60000)
    {
        for (int i = 0; i < maxFrames && !BattleOver; i++)
        {
            Engine.Step(Frame);
            afterFrame?.Invoke();
        }
        return BattleOver;
    }
}
