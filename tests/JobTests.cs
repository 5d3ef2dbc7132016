/*
 * Runs the game scenario by scenario through Player and Engine.Step, each test checking one
 * numbered job: game data and ranks, the roster, sandbox and level placement, the hand-over from
 * Play to the battle scene, fighting and deaths, victory rewards and promotion, then single
 * components on their own. Every test starts from the fresh game GameTest builds, and anything a
 * test creates acts only when frames are stepped. Coin expectations assume a new player's 1000
 * coins and Orc roster entries 1 and 2 at 100 and 150.
 */
using System;
using System.Linq;
using LostPolygon.SwiftShadows;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using VoxelBusters.NativePlugins;
using Xunit;
using Object = UnityEngine.Object;

// One test a job of the design, numbered as there.
public class JobTests : GameTest
{
    [Fact]
    public void Job01_GameDataIsParsedAtStartAndKeptAcrossSceneLoads()
    {
        MetaData meta = MetaData.Instance;
        Assert.Equal(new[] { "Recruit", "Soldier", "Captain", "Warlord" }, meta.Ranks.Select(r => r.RankName));
        Assert.Equal(new[] { "Cutthroat", "Slinger", "Bomb Goblin" }, meta.Goblins.Select(u => u.Name));
        Assert.Equal(CharacterTypes.Goblins, meta.Goblins[2].Type);
        // Bomb Goblin needs Soldier, above a new player's Recruit, which Job02 shows as a lock;
        // Recruit needs 20 XP to rise.
        Assert.Equal(Rank.SOLDIER, meta.Goblins[2].RequiredRank);
        Assert.Same(Scenes.UnitPrefab("Goblins", 1), meta.Goblins[0].Prefab);
        Assert.Equal("Recruit", meta.GetCurrentRankName());
        Assert.Equal(20, meta.GetRequiredXP());
        Assert.Equal("Badge 2", meta.GetRankBadge(Rank.SOLDIER).name);

        // A Single load destroys every root object not kept, so finding the same instance
        // afterwards shows MetaData is kept across loads rather than rebuilt.
        SceneManager.LoadScene(Scenes.MainScene);
        Frames(1);
        Assert.Same(meta, MetaData.Instance);
        Assert.Same(meta, Object.FindObjectOfType<MetaData>());
        Assert.Equal(3, meta.Orcs.Count);
    }

    [Fact]
    public void Job02_RosterListsTheArmyLocksUnitsAboveTheRankAndHoldsTheSelection()
    {
        Player.Open(false, 3, 1);
        CharacterButton[] roster = Player.Roster();
        Assert.Equal(new[] { "Cutthroat", "Slinger", "Bomb Goblin" }, roster.Select(b => b.Name.text));
        Assert.Equal(("80", "90", "Goblins 1 A"), (roster[0].Price.text, roster[0].HP.text, roster[0].Icon.sprite.name));
        Assert.True(roster[1].GetComponent<Button>().interactable);
        // The Slinger is open to a Recruit and the Bomb Goblin is not: its button is disabled, the
        // lock shown and the Soldier badge given.
        Assert.False(roster[2].GetComponent<Button>().interactable);
        Assert.True(roster[2].LockedState.activeSelf);
        Assert.Equal("Badge 2", roster[2].RankIcon.sprite.name);

        roster[1].SelectCharacter();
        Assert.Same(Scenes.UnitPrefab("Goblins", 2), MetaData.Instance.TempCharacter.ObjPrefab);
        // Selecting stores the unit's prefab for placement and moves the outline under the chosen
        // button.
        Assert.Same(roster[1].transform, Player.Placement.OutlineObject.transform.parent);
        Assert.True(Player.Placement.OutlineObject.activeSelf);

        // Switching team swaps the icons to the B set and drops the selection, so nothing stays
        // picked across the switch.
        Player.ShowTeam(B);
        Assert.Equal("Goblins 1 B", Player.RosterButton(1).Icon.sprite.name);
        Assert.Null(MetaData.Instance.TempCharacter.ObjPrefab);
    }

    [Fact]
    public void Job03_SandboxPlacementPlacesRemovesAndClears()
    {
        Player.Open(true, 0, 1);
        Assert.Equal("0 / 16", Counter);
        Assert.True(Player.Place(A, 0, 0, 3)); // no rank lock in sandbox
        Assert.True(Occupied(A, 0, 0));
        Assert.Equal("1 / 16", Counter);
        Assert.False(Player.Placement.PlayButton.interactable); // both teams need troops

        Assert.True(Player.Place(B, 2, 3, 2));
        // The counter follows the team last placed into: one B unit also reads 1, and taking it
        // back reads 0 although A still holds its unit.
        Assert.Equal("1 / 16", Counter);
        Assert.True(Player.Placement.PlayButton.interactable);
        Player.Place(B, 2, 3, 2); // the same unit on its cell removes it
        Assert.False(Occupied(B, 2, 3));
        Assert.Equal("0 / 16", Counter);
        Assert.False(Player.Placement.PlayButton.interactable);

        Player.Clear(A);
        Assert.Empty(Player.Placement.TeamA);
        Assert.False(Occupied(A, 0, 0));
        Assert.Equal("0 / 16", Counter);
    }

    [Fact]
    public void Job04_LevelTeamBGetsHpAndTypeFromTheTables()
    {
        Player.Open(false, 0, 2);
        var teamB = Object.FindObjectOfType<LevelCreator>().GameLevels[1].TeamB;
        Assert.Equal(new[] { 90, 60, 110, 140 }, teamB.Select(c => c.HP));
        Assert.Equal(new[] { CharacterTypes.Goblins, CharacterTypes.Goblins, CharacterTypes.Skeletons, CharacterTypes.Knights },
            teamB.Select(c => c.Type));
    }

    [Fact]
    public void Job05_PlayHandsBothTeamsOverSavesTheCoinsAndLoadsTheBattle()
    {
        // Orc entries 1 and 2 cost 100 and 150, so Play saves 1000 − 250 = 750 coins before the
        // battle scene loads.
        PlayBattle(false, 0, 1, (A, 0, 0, 1), (A, 0, 1, 2));

        Assert.Equal(2, GameManager.Instance.TeamA.Count);
        Assert.Equal(2, GameManager.Instance.TeamB.Count);
        Assert.Equal((1, "Battle"), (GameManager.Instance.SessionStatus, GameManager.Instance.GameStatus));
        GSF_SaveLoad.LoadProgress();
        Assert.Equal(750, SaveData.Instance.Coins);
        // The battle scene builds its units within two frames, when both team parents hold their
        // two units and the placement screen is gone.
        Frames(2);
        MatrixGrid grid = Object.FindObjectOfType<MatrixGrid>();
        Assert.Equal(2, grid.TeamA_Parent.childCount);
        Assert.Equal(2, grid.TeamB_Parent.childCount);
        Assert.Null(Player.Placement);
    }

    [Fact]
    public void Job06_UnitsRegisterFightAndTheDeadLeaveListsGridAndCounts()
    {
        PlayBattle(true, 0, 1, (A, 0, 0, 1), (A, 0, 1, 2), (B, 3, 3, 1));
        Frames(5);
        BattleManager battle = BattleManager.Instance;
        Assert.Equal((2, 1), (battle.TeamA_AI.Count, battle.TeamB_AI.Count));
        AIBehaviour enemy = battle.TeamB_AI[0].AI;
        GameObject body = enemy.gameObject;
        Assert.Equal(9, body.layer);
        Assert.Equal("Orcs blue", body.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().material.name);
        Assert.Equal("TeamA", body.GetComponent<AIWeapon>().TargetMask);

        MatrixGrid grid = Object.FindObjectOfType<MatrixGrid>();
        // Steps up to 5000 frames and stops once team B's list is empty, so a stalled fight fails
        // on the asserts instead of looping forever.
        for (int i = 0; i < 5000 && battle.TeamB_AI.Count > 0; i++)
        {
            Engine.Step(Player.Frame);
        }
        // With Unity-style equality the destroyed AI component reads as null, while the body stays
        // in the scene without its collider, so the corpse no longer collides.
        Assert.True(enemy == null);
        Assert.True(body != null);
        Assert.Null(body.GetComponent<Collider>());
        Assert.Empty(grid.TeamB);
        Assert.Equal(("2", "0"), (grid.TeamAQuantity.text, grid.TeamBQuantity.text));
    }

    [Fact]
    public void Job07_LevelVictoryTurnsOnTheActionCameraPaysTheSurvivorsAndCompletesTheTask()
    {
        // Three of team A against level 1's two enemies, costing 100 + 150 + 100 = 350 and leaving
        // 650 coins.
        PlayBattle(false, 0, 1, (A, 0, 0, 1), (A, 0, 1, 2), (A, 1, 0, 1));
        MatrixGrid grid = null;
        bool slowMotion = false;
        Assert.True(Player.RunBattle(() =>
        {
            grid ??= Object.FindObjectOfType<MatrixGrid>();
            // Checked every frame and kept once true, since the test needs only one frame with the
            // action camera on at time scale 0.2.
            slowMotion |= grid.ActionCamera.activeSelf && Time.timeScale == 0.2f;
        }));

        Assert.True(slowMotion);
        Assert.Equal("VICTORY", grid.StatusMessage.text);
        Assert.Equal("Win", GameManager.Instance.GameStatus);
        // The 350 bonus coins equal the 350 spent on the three units, and 35 XP is a tenth of
        // that.
        Assert.Equal(("350", "35"), (grid.BonusCoins.text, grid.BonusXP.text));
        Assert.Equal(650 + 350, SaveData.Instance.Coins);
        // 35 XP passes Recruit's 20, so the player becomes Soldier with 15 carried over.
        Assert.Equal((Rank.SOLDIER, 15), (SaveData.Instance.CurrentRank, SaveData.Instance.XP));
    }

    [Fact]
    public void Job08_XpPromotesWithTheRestCarriedOverAndProgressPersists()
    {
        MetaData.Instance.AddXp(35);
        Assert.Equal((Rank.SOLDIER, 15), (SaveData.Instance.CurrentRank, SaveData.Instance.XP));
        SaveData.Instance.Coins = 1234;
        GSF_SaveLoad.SaveProgress();

        // StartGame reloads from the save, so the coins, XP and rank set above must come back from
        // disk.
        Player.StartGame();
        Assert.Equal((1234, 15, Rank.SOLDIER), (SaveData.Instance.Coins, SaveData.Instance.XP, SaveData.Instance.CurrentRank));
        Assert.Equal("Soldier", MetaData.Instance.GetCurrentRankName());
    }

    [Fact]
    public void Job09_CameraMovesAndTurnsFromTheAxesInsideItsLimits()
    {
        var camera = new GameObject("Camera").AddComponent<CameraMovement>();
        (camera.xMinLimit, camera.xMaxLimit, camera.yMinLimit, camera.yMaxLimit, camera.zMinLimit, camera.zMaxLimit) = (-5f, 5f, 0f, 10f, -5f, 5f);
        (camera.MoveSpeed, camera.RotateSpeed) = (10f, 10f);
        CrossPlatformInputManager.SetAxis("Vertical", 1f);
        CrossPlatformInputManager.SetAxis("Mouse X", 1f);
        try
        {
            // 300 frames of forward input and a turn to the right; the axes are reset in finally
            // so later tests do not inherit them.
            Frames(300);
        }
        finally
        {
            CrossPlatformInputManager.SetAxis("Vertical", 0f);
            CrossPlatformInputManager.SetAxis("Mouse X", 0f);
        }
        // Forward movement is held at the z limit of 5, and the turn to the right gives forward a
        // positive x, which pulls x above 0 but within its limit.
        Assert.Equal(5f, camera.transform.position.z, 3);
        Assert.InRange(camera.transform.position.x, 0.1f, 5f);
        Assert.InRange(camera.transform.forward.x, 0.1f, 1f);
    }

    [Fact]
    public void Job10_QuittingSchedulesOneReminderSixHoursAhead()
    {
        int before = NPBinding.NotificationService.Scheduled.Count;
        Application.Quit();
        Assert.Equal(before + 1, NPBinding.NotificationService.Scheduled.Count);
        CrossPlatformNotification reminder = NPBinding.NotificationService.Scheduled.Last();
        // FireDate is six hours from the moment of quitting and DateTime.Now is read afterwards,
        // so slightly under six hours remain; 0.01 hours allows 36 seconds.
        Assert.InRange((reminder.FireDate - DateTime.Now).TotalHours, 5.99, 6.0);
        Assert.Equal(eNotificationRepeatInterval.NONE, reminder.RepeatInterval);
        Assert.Equal("Hey Warlord ! Your army needs you !", reminder.AlertBody);
    }

    [Fact]
    public void Job11_SetActiveSceneMakesTheNamedSceneActive()
    {
        // An additive load leaves Main active, because the stub changes the active scene only on
        // Single loads.
        SceneManager.LoadScene("Arena", LoadSceneMode.Additive);
        new GameObject("Level").AddComponent<SetActiveScene>().SceneName = "Arena";
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // SetActiveScene acts on its first frame, not when it is added, so Main stays active until
        // Frames(1).
        Frames(1);
        Assert.Equal("Arena", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Job12_DeadRecoloursTheBodyAndPlaysTheState()
    {
        var unit = new GameObject("Unit");
        var animator = unit.AddComponent<Animator>();
        // Only the child named Body is recoloured; the Cape renderer keeps no material.
        var body = Child(unit, "Body").AddComponent<SkinnedMeshRenderer>();
        var cape = Child(unit, "Cape").AddComponent<SkinnedMeshRenderer>();
        var grey = new Material { name = "grey" };
        unit.AddComponent<AIDeath>().Dead("Death 1", grey);
        Assert.Same(grey, body.material);
        Assert.Null(cape.material);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Death 1"));

        unit.GetComponent<AIDeath>().Dead(string.Empty, grey);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Death 1"));
    }

    [Fact]
    public void Job13_MoveTurnsAndAdvancesAUnit()
    {
        var movement = new GameObject("Unit").AddComponent<AIMovement>();
        movement.MoveSpeed = 5f;
        Frames(1);
        movement.Move(new Vector3(1f, 0f, 1f), false);
        Assert.Equal(Vector3.zero, movement.transform.position);

        movement.Move(new Vector3(1f, 0f, 1f), true);
        // The 0.1 step lies along z, the way the unit faced before this call, while the turn
        // toward (1, 0, 1) shows only in forward afterwards and stops short of the 45 degrees to
        // the target.
        Assert.Equal(new Vector3(0f, 0f, 0.1f), movement.transform.position);
        Assert.InRange(movement.transform.forward.x, 0.2f, 0.3f); // about 15.7 degrees to the right
    }

    [Fact]
    public void Job14_RemoveAITakesTheUnitOutOfItsListAndTheScene()
    {
        var battle = new GameObject("BattleManager").AddComponent<BattleManager>();
        Frames(1);
        var unit = new GameObject("Unit");
        unit.SetActive(false);
        var ai = unit.AddComponent<AIBehaviour>();
        ai.Team = Teams.TEAM_B;
        battle.AddToList(Teams.TEAM_B, ai, unit.transform);
        // RemoveAI takes away the list entry and the team count at once, but the object only
        // disappears after the next frame, because destruction is deferred.
        ai.RemoveAI();
        Assert.Empty(battle.TeamB_AI);
        Assert.Equal(0, battle.TeamBCount);
        Frames(1);
        Assert.True(unit == null);
    }

    [Fact]
    public void Job15_BoundsCacheReturnsTheRendererBoundsAndKeepsThem()
    {
        var shape = new GameObject("Shape");
        var collider = shape.AddComponent<SphereCollider>();
        var renderer = shape.AddComponent<Renderer>();
        renderer.bounds = new Bounds(Vector3.up, Vector3.one);
        var cache = new ColliderToRendererBoundsCache();

        Assert.True(cache.GetRendererBoundsFromCollider(collider, out Bounds bounds));
        Assert.Equal(Vector3.up, bounds.center);
        renderer.bounds = new Bounds(Vector3.zero, Vector3.one);
        cache.GetRendererBoundsFromCollider(collider, out bounds);
        // After the renderer changes, the stored centre still comes back, so an entry is not
        // refreshed by later lookups.
        Assert.Equal(Vector3.up, bounds.center);

        var bare = new GameObject("Bare").AddComponent<CapsuleCollider>();
        Assert.False(cache.GetRendererBoundsFromCollider(bare, out _));
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}
