using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game on the main scene as a new player, with a save folder of its own.
public abstract class GameTest : IDisposable
{
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "battle-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Application.persistentDataPath = saveFolder;
        Player.StartGame();
    }

    public void Dispose() => Directory.Delete(saveFolder, true);

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(Player.Frame);
        }
    }

    // Opens the placement screen, places the units (team, row, column, roster index) and presses Play.
    protected static void PlayBattle(bool sandbox, int army, int level, params (Teams, int, int, int)[] units)
    {
        Player.Open(sandbox, army, level);
        foreach (var (team, row, column, index) in units)
        {
            Player.Place(team, row, column, index);
        }
        Assert.True(Player.Play());
    }

    protected static string Counter => Player.Placement.GridBlocksAmount.text;

    protected static bool Occupied(Teams team, int row, int column) => Player.Cell(team, row, column).Occupied;

    protected const Teams A = Teams.TEAM_A, B = Teams.TEAM_B;
}
