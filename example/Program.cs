// The start: dotnet run --project example -- ARGS. It plays a placement and a battle through the
// scripts, printing what the screens show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public static class Program
{
    const string Usage = "usage: (sandbox | level N) [army N] [A|B r,c i]... [clear A|B]...\n" +
                         "  A r,c i / B r,c i: on that team's grid, select the roster unit with index i and click cell r,c";

    /// <summary>
    /// Parses the arguments into a mode, an army, a level and a list of actions, then plays the
    /// game through: it opens the placement screen, replays the actions, presses Play and runs the
    /// battle. It returns 2 on bad arguments and 0 otherwise, also when Play stays disabled.
    /// </summary>
    public static int Main(string[] args)
    {
        bool sandbox = false;
        int army = 0, level = 1;
        // Actions keep command-line order and are replayed only once the placement screen is open;
        // a clear entry fills Row, Column and Index with zeros that are never read.
        var actions = new List<(string Name, Teams Team, int Row, int Column, int Index)>();
        try
        {
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "sandbox": sandbox = true; break;
                    // The prefix ++i consumes the value token; if the arguments end early, the
                    // index runs past the array and the IndexOutOfRangeException is caught below
                    // like a format error.
                    case "level": level = int.Parse(args[++i]); break;
                    case "army": army = int.Parse(args[++i]); break;
                    case "A":
                    case "B":
                        // For "A 1,2 3" this gives cell = [1, 2]; both numbers must lie in 0..3,
                        // the rows and columns of the 4 by 4 grids, and a token that is not a
                        // number makes int.Parse throw FormatException.
                        int[] cell = args[i + 1].Split(',').Select(int.Parse).ToArray();
                        if (cell.Length != 2 || cell.Any(n => n < 0 || n > 3))
                        {
                            throw new FormatException(args[i + 1]);
                        }
                        actions.Add((args[i] + " " + args[i + 1] + " " + args[i + 2], TeamOf(args[i]), cell[0], cell[1], int.Parse(args[i + 2])));
                        i += 2;
                        break;
                    // Operands run left to right, so ++i moves to the team token before
                    // TeamOf(args[i]) reads that same token.
                    case "clear": actions.Add(("clear " + args[++i], TeamOf(args[i]), 0, 0, 0)); break;
                    default: throw new FormatException(args[i]);
                }
            }
            // The army indexes the four entries of Scenes.Armies, and the level picks one of the
            // two levels given to LevelCreator, which GameManager reads at CurrentLevel - 1.
            if (army < 0 || army > 3 || level < 1 || level > 2)
            {
                throw new FormatException("army 0-3, level 1-2");
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }

        Player.StartGame();
        Console.WriteLine((sandbox ? "Sandbox" : "Level " + level) + ", army " + army + " (" + Scenes.Armies[army] + ")");
        Player.Open(sandbox, army, level);
        PrintRoster();
        PrintScreen();

        foreach (var action in actions)
        {
            // ShowTeam returns true only when it switched the tab, so the roster is printed again
            // only when another team's roster is on screen.
            if (Player.ShowTeam(action.Team))
            {
                PrintRoster();
            }
            Console.Write(action.Name + ": ");
            // Only a clear action's name starts with "clear"; placement names start with A or B.
            if (action.Name.StartsWith("clear"))
            {
                Player.Clear(action.Team);
                Console.WriteLine("grid cleared");
            }
            else if (Player.RosterButton(action.Index) == null)
            {
                // Checked before Place, which also returns false for a missing unit, so this case
                // gets its own message; continue skips PrintScreen because nothing changed.
                Console.WriteLine("no unit with index " + action.Index);
                continue;
            }
            else if (!Player.Place(action.Team, action.Row, action.Column, action.Index))
            {
                // The button exists here, so Place failed because it is not interactable; the
                // badge sprite on its lock overlay names the rank it needs.
                CharacterButton button = Player.RosterButton(action.Index);
                Console.WriteLine(button.Name.text + " is locked, badge " + button.RankIcon.sprite.name + ": needs rank " + RankName(button.RankIcon.sprite));
                continue;
            }
            else
            {
                // The cell is read back after the click, so the line reports what it holds now.
                UIGridCell clicked = Player.Cell(action.Team, action.Row, action.Column);
                Console.WriteLine("cell " + action.Row + "," + action.Column + " holds " + (clicked.Occupied ? UnitName(clicked.Cell_Grid.ObjPrefab) : "nobody"));
            }
            PrintScreen();
        }

        if (!Player.Play())
        {
            Console.WriteLine("Play is disabled: " + (sandbox ? "both teams need troops" : "team A needs troops"));
            return 0;
        }
        Console.WriteLine("Play: the battle scene loads");

        // The callback below captures these two, so a count line prints only when the counts
        // change and the status prints only once.
        string counts = null;
        bool statusShown = false;
        bool over = Player.RunBattle(() =>
        {
            // No MatrixGrid exists until the battle scene has loaded and been built, so early
            // frames print nothing.
            MatrixGrid grid = UnityEngine.Object.FindObjectOfType<MatrixGrid>();
            if (grid == null)
            {
                return;
            }
            string now = "team A " + grid.TeamAQuantity.text + " | team B " + grid.TeamBQuantity.text;
            if (now != counts)
            {
                counts = now;
                // For example, a Time.time of 12.34 prints as "  12.3s": right-aligned in six
                // characters with one decimal.
                Console.WriteLine($"{Time.time,6:F1}s  {counts}");
            }
            if (!statusShown && grid.StatusPanel.activeSelf)
            {
                statusShown = true;
                Console.WriteLine("Status: " + grid.StatusMessage.text);
                if (grid.BonusCoins.text != "")
                {
                    Console.WriteLine("Bonus: " + grid.BonusCoins.text + " coins, " + grid.BonusXP.text + " XP");
                }
            }
        });
        Console.WriteLine(!over ? "The battle did not end in time"
            : sandbox ? "Back to the main scene" : "Game status: " + GameManager.Instance.GameStatus);
        Console.WriteLine(SaveData.Instance.PlayerName + ": rank " + MetaData.Instance.GetCurrentRankName() + ", " +
                          SaveData.Instance.Coins + " coins, " + SaveData.Instance.XP + " XP");

        Application.Quit();
        // Prints the last entry of the notification service's Scheduled list, read after
        // Application.Quit.
        CrossPlatformNotification reminder = NPBinding.NotificationService.Scheduled.Last();
        Console.WriteLine("Reminder for " + reminder.FireDate.ToString("yyyy-MM-dd HH:mm") + " (" + reminder.RepeatInterval + "): " + reminder.AlertBody);
        return 0;
    }

    /// <summary>
    /// Any other team name throws FormatException, which the parsing catch turns into the usage
    /// message.
    /// </summary>
    static Teams TeamOf(string name) => name == "A" ? Teams.TEAM_A : name == "B" ? Teams.TEAM_B : throw new FormatException(name);

    static void PrintRoster()
    {
        Console.WriteLine((Player.Placement.CurrentTeam == Teams.TEAM_A ? "Team A" : "Team B") + " roster:");
        foreach (CharacterButton b in Player.Roster())
        {
            // The name is left-aligned in 13 characters and the price and HP right-aligned in 4;
            // the lock note is added only while the LockedState overlay is active.
            Console.WriteLine($"  {b.CharacterProperties.Index} {b.Name.text,-13} {b.Price.text,4} coins {b.HP.text,4} HP  icon {b.Icon.sprite.name}" +
                              (b.LockedState.activeSelf ? "  LOCKED, badge " + b.RankIcon.sprite.name + " (" + RankName(b.RankIcon.sprite) + ")" : ""));
        }
    }

    static void PrintScreen()
    {
        BattlePlacement p = Player.Placement;
        // The coin count comes from CoinsAmount while its object is active, and otherwise from
        // CoinsAmountInfinite, which Scenes sets to "unlimited".
        Console.WriteLine("  units " + p.GridBlocksAmount.text + " | coins " +
                          (p.CoinsAmount.gameObject.activeSelf ? p.CoinsAmount.text : p.CoinsAmountInfinite.text) +
                          " | Play " + (p.PlayButton.interactable ? "enabled" : "disabled"));
    }

    /// <summary>
    /// Finds the rank whose icon is that same badge sprite.
    /// </summary>
    static string RankName(Sprite badge) => MetaData.Instance.Ranks.Find(r => r.RankIcon == badge).RankName;

    /// <summary>
    /// Searches the unit lists of the four armies in Armies order and names the first unit whose
    /// Prefab is that object.
    /// </summary>
    static string UnitName(GameObject prefab) =>
        new[] { MetaData.Instance.Orcs, MetaData.Instance.Knights, MetaData.Instance.Skeletons, MetaData.Instance.Goblins }
            .SelectMany(units => units).First(u => u.Prefab == prefab).Name;
}
