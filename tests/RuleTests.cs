/*
 * Checks the figures the jobs rest on, through the same Player helpers: the level placement cap,
 * coin charges and refunds, XP carried across ranks, how sandbox, defeat and simultaneous-kill
 * battles end and pay, blast damage filtered by layer, and how BattleManager picks targets by
 * attacker counts. Battle tests place units, let three frames pass so the units register, then
 * adjust them directly.
 */
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The rules the jobs rest on: the cap, coins and refunds, promotion, how battles end, explosions
// and how targets are chosen.
public class RuleTests : GameTest
{
    [Fact]
    public void LevelPlacementStopsAtTheCapChecksTheCoinsAndRefunds()
    {
        Player.Open(false, 0, 1);
        Assert.Equal("1000", Player.Placement.CoinsAmount.text);
        Assert.False(Player.Placement.PlayButton.interactable);
        Player.Place(A, 0, 0, 1);
        Player.Place(A, 0, 1, 1);
        Player.Place(A, 0, 2, 1);
        Player.Place(A, 1, 0, 1);
        // Level 1 caps team A at three units, so the fourth is refused; three at 100 each leave
        // 1000 − 300 = 700.
        Assert.False(Occupied(A, 1, 0));
        Assert.Equal(("3 / 3", "700"), (Counter, Player.Placement.CoinsAmount.text));
        Assert.True(Player.Placement.PlayButton.interactable); // team A alone is enough

        // Placing the same unit on its own cell removes it and refunds its 100 coins: 700 + 100 =
        // 800.
        Player.Place(A, 0, 2, 1);
        Assert.Equal(("2 / 3", "800"), (Counter, Player.Placement.CoinsAmount.text));
        Player.Placement.TempCoins = 50;
        // With 50 coins the 150-coin entry 2 is refused, the cell keeps price 0 and the coins stay
        // at 50.
        Player.Place(A, 0, 2, 2);
        Assert.False(Occupied(A, 0, 2));
        Assert.Equal(0, Player.Cell(A, 0, 2).Cell_Grid.Price);
        Assert.Equal(("2 / 3", 50), (Counter, Player.Placement.TempCoins));

        Player.Clear(A);
        // Clearing refunds both remaining units: 50 + 2 × 100 = 250.
        Assert.Equal(("0 / 3", "250"), (Counter, Player.Placement.CoinsAmount.text));
        Assert.False(Player.Placement.PlayButton.interactable);
    }

    [Fact]
    public void PromotionZeroesExactXpChainsRanksAndStopsAtTheTop()
    {
        MetaData meta = MetaData.Instance;
        meta.AddXp(20);
        Assert.Equal((Rank.SOLDIER, 0), (SaveData.Instance.CurrentRank, SaveData.Instance.XP));

        SaveData.Instance = new SaveData();
        meta.CachePlayerRank();
        meta.AddXp(130); // 20 to Soldier, then 100 to Captain
        Assert.Equal((Rank.CAPTAIN, 10), (SaveData.Instance.CurrentRank, SaveData.Instance.XP));

        // From Captain with 10, the 1005 XP of the two calls leave 765 at Warlord, the top rank.
        meta.AddXp(1000);
        meta.AddXp(5);
        Assert.Equal((Rank.WARLORD, 765), (SaveData.Instance.CurrentRank, SaveData.Instance.XP));
        // Reloading from disk keeps Warlord, so the promotion was saved without any SaveProgress
        // call in this test.
        GSF_SaveLoad.LoadProgress();
        Assert.Equal(Rank.WARLORD, SaveData.Instance.CurrentRank);
    }

    [Fact]
    public void SandboxBattleShowsTheWinnerAndReturnsToTheMainSceneWithoutRewards()
    {
        PlayBattle(true, 0, 1, (A, 0, 0, 1), (A, 0, 1, 2), (B, 3, 3, 1));
        string status = null;
        // The status text is read on each frame while the panel shows, because the grid is gone
        // once the main scene returns.
        Assert.True(Player.RunBattle(() =>
        {
            MatrixGrid grid = Object.FindObjectOfType<MatrixGrid>();
            status = grid != null && grid.StatusPanel.activeSelf ? grid.StatusMessage.text : status;
        }));
        Assert.Equal("TEAM RED | VICTORY", status);
        Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().buildIndex);
        Assert.Null(Object.FindObjectOfType<MatrixGrid>());
        // Sandbox battles pay nothing, so the coins and XP stay as a new player's.
        Assert.Equal((1000, 0), (SaveData.Instance.Coins, SaveData.Instance.XP));
    }

    [Fact]
    public void DefeatEndsTheLevelAsLostWithoutReward()
    {
        // Army 3 on level 2 with one Slinger, whose 120 coins are spent: 1000 − 120 = 880 after
        // the defeat, with no XP or promotion.
        PlayBattle(false, 3, 2, (A, 0, 0, 2));
        MatrixGrid grid = null;
        Assert.True(Player.RunBattle(() => grid ??= Object.FindObjectOfType<MatrixGrid>()));
        Assert.Equal("DEFEAT", grid.StatusMessage.text);
        Assert.Equal("Loose", GameManager.Instance.GameStatus);
        Assert.Equal("", grid.BonusCoins.text);
        GSF_SaveLoad.LoadProgress();
        Assert.Equal((880, 0, Rank.RECRUIT), (SaveData.Instance.Coins, SaveData.Instance.XP, SaveData.Instance.CurrentRank));
    }

    [Fact]
    public void LastEnemiesFallingTogetherPayTheVictoryOnce()
    {
        PlayBattle(false, 0, 1, (A, 0, 0, 1));
        Frames(3);
        foreach (AIBehaviours enemy in BattleManager.Instance.TeamB_AI)
        {
            enemy.AI.ReceiveDamage(1000f); // both die on their first state machine pass
        }
        MatrixGrid grid = null;
        Assert.True(Player.RunBattle(() => grid ??= Object.FindObjectOfType<MatrixGrid>()));
        // Paid once, the 100 spent comes back as 100 coins and 10 XP; paid twice it would give
        // 1100 coins and 20 XP, enough for Soldier.
        Assert.Equal(("100", "10"), (grid.BonusCoins.text, grid.BonusXP.text));
        Assert.Equal((1000, 10, Rank.RECRUIT), (SaveData.Instance.Coins, SaveData.Instance.XP, SaveData.Instance.CurrentRank));
    }

    [Fact]
    public void AnExplosionHurtsEveryEnemyInItsRadiusAndNoFriend()
    {
        // Every unit here is Orc entry 1, with 120 HP.
        PlayBattle(true, 0, 1, (A, 0, 0, 1), (B, 0, 0, 1), (B, 1, 0, 1), (B, 3, 3, 1));
        Frames(3);
        AIBehaviour friend = BattleManager.Instance.TeamA_AI[0].AI;
        AIBehaviour[] enemies = BattleManager.Instance.TeamB_AI.Select(e => e.AI).ToArray();
        // The friend is about 2.5 from the bomb at (14.3, 1, 45), well inside the radius of 6, so
        // only the mask 1 << 9, team B's layer, keeps it unhurt.
        friend.transform.position = new Vector3(12f, 0f, 45f);

        GameObject bombPrefab = Scenes.UnitPrefab("Orcs", 3).GetComponent<AIWeapon>().BulletPrefab;
        Transform bomb = PoolManager.Pools["Projectiles"].Spawn(bombPrefab, new Vector3(14.3f, 1f, 45f), Quaternion.identity);
        var bullet = bomb.GetComponent<ProjectileBullet>();
        Assert.Same(bullet.FireSound, bomb.GetComponent<AudioSource>().lastOneShot);
        (bullet.BulletDamage, bullet.ExplosionRadius, bullet.LayerIndex) = (30f, 6f, 1 << 9);
        Frames(1);

        // Sorted by cell as row × 4 + column, the units at (0,0) and (1,0) lose 30 of their 120,
        // while the one at (3,3) is out of reach.
        Assert.Equal(new[] { 90f, 90f, 120f }, enemies.OrderBy(e => e.Row * 4 + e.Column).Select(e => e.HP));
        Assert.Equal(120f, friend.HP);
        Assert.False(bomb.gameObject.activeSelf);

        // A bomb that meets an arrow in flight bursts on the arrow's trigger and is despawned too.
        Transform arrow = PoolManager.Pools["Projectiles"].Spawn(Scenes.UnitPrefab("Orcs", 2).GetComponent<AIWeapon>().BulletPrefab,
            new Vector3(-20f, 1f, -20f), Quaternion.identity);
        arrow.GetComponent<ProjectileBullet>().LayerIndex = 9;
        // Spawned at the arrow's position, the bomb overlaps the arrow on the first step.
        bomb = PoolManager.Pools["Projectiles"].Spawn(bombPrefab, arrow.position, Quaternion.identity);
        Frames(1);
        Assert.False(bomb.gameObject.activeSelf);
    }

    [Fact]
    public void TargetSearchPassesOverCrowdedEnemiesAndCanKeepToTheCurrentAttackers()
    {
        PlayBattle(true, 0, 1, (A, 0, 0, 1), (A, 0, 1, 1), (B, 3, 3, 1), (B, 0, 0, 1));
        Frames(3);
        BattleManager battle = BattleManager.Instance;
        AIBehaviour attacker = battle.TeamA_AI[0].AI;
        // near is the enemy at row 3 and far the one at row 0, as seen from the attacker's cell.
        AIBehaviour near = battle.TeamB_AI.Find(e => e.AI.Row == 3).AI, far = battle.TeamB_AI.Find(e => e.AI.Row == 0).AI;

        Assert.Same(near.transform, battle.FindNearestNPC(Teams.TEAM_A, attacker.transform, attacker, false));
        near.CurrentAttackers = 1; // the less attacked enemy comes first, however far
        Assert.Same(far.transform, battle.FindNearestNPC(Teams.TEAM_A, attacker.transform, attacker, false));
        (near.CurrentAttackers, far.CurrentAttackers) = (2, 2); // as many as team A has units
        // Null means no enemy can take another attacker.
        Assert.Null(battle.FindNearestNPC(Teams.TEAM_A, attacker.transform, attacker, false));
        (near.CurrentAttackers, far.CurrentAttackers) = (0, 0);
        attacker.AssignAttacker(far.transform, far);
        // With the last argument true, the search keeps to enemies given through AssignAttacker,
        // here far, though near is closer.
        Assert.Same(far.transform, battle.FindNearestNPC(Teams.TEAM_A, attacker.transform, attacker, true));
    }

    [Fact]
    public void AUnitKeepsATargetThatIsAmongItsAttackers()
    {
        PlayBattle(true, 0, 1, (A, 0, 0, 1), (B, 0, 0, 1), (B, 0, 1, 1));
        Frames(3);
        BattleManager battle = BattleManager.Instance;
        AIBehaviour unit = battle.TeamA_AI[0].AI;
        AIBehaviour target = battle.TeamB_AI.Find(e => e.AI.Column == 0).AI, other = battle.TeamB_AI.Find(e => e.AI.Column == 1).AI;
        unit.AssignAttacker(target.transform, target);
        unit.AssignAttacker(other.transform, other); // nearer, and the last entry
        (unit.TargetAI_B, unit.TargetAI_T, unit.AIState, unit.VerifyTime) = (target, target.transform, AIBehaviour.States.CHASING, 2.95f);

        Frames(210); // the state machine starts after 3.5 to 4 seconds and checks the target at once
        // The unit keeps target although other is nearer and was assigned last, because target is
        // also among its attackers.
        Assert.Same(target, unit.TargetAI_B);
        Assert.Equal(AIBehaviour.States.CHASING, unit.AIState);
    }
}
