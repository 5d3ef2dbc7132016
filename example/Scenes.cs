// The engine's part, as the scenes, prefabs and project settings would hold it: layers, the build
// list, blank placeholder assets in Resources, and the objects of the main and battle scenes, built
// when SceneManager.sceneLoaded is raised.
using System;
using System.IO;
using System.Linq;
using LostPolygon.SwiftShadows;
using Pathfinding;
using Pathfinding.RVO;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Install registers the main scene at build index 3, the battle scene at 4 and the level scene
    /// at 5, which BuildBattle loads by name.
    /// </summary>
    public const int MainScene = 3;
    public const int BattleScene = 4;
    public const string LevelScene = "Battlefield";
    /// <summary>
    /// Same order as the CharacterTypes enum; Program uses the position as the army number, so army
    /// 0 is Orcs.
    /// </summary>
    public static readonly string[] Armies = { "Orcs", "Knights", "Skeletons", "Goblins" };

    // The main scene's placement screen, inactive until the menu opens it.
    public static GameObject PlacementScreen { get; private set; }

    /// <summary>
    /// Made once by Install and shared by the scene builders and prefabs; one blank clip serves
    /// every sound slot.
    /// </summary>
    static AudioClip Sound;
    static GameObject UICell, CharacterButtonPrefab, GridCellPrefab, Arrow, Bomb;

    /// <summary>
    /// Resets the engine and fills in what project settings and assets would hold. It must run
    /// before the first LoadScene, because the sceneLoaded handler it adds is what builds each
    /// scene's objects.
    /// </summary>
    public static void Install()
    {
        Engine.Reset();
        Engine.LayerNames[8] = "TeamA";
        Engine.LayerNames[9] = "TeamB";
        SceneManager.ScenesInBuild[MainScene] = "Main";
        SceneManager.ScenesInBuild[BattleScene] = "Battle";
        SceneManager.ScenesInBuild[BattleScene + 1] = LevelScene;

        Sound = new AudioClip { name = "Sound" };
        Arrow = Bullet("Arrow", false);
        Bomb = Bullet("Bomb", true);
        foreach (string army in Armies)
        {
            // Each army gets units 1 to 3. Orcs 2, for example, gives "Database/Orcs/2/Icon/A",
            // "Database/Orcs/2/Icon/B" and the prefab at "Database/Orcs/2/Prefab/2": twelve
            // prefabs and 24 icons in all.
            for (int index = 1; index <= 3; index++)
            {
                string path = "Database/" + army + "/" + index + "/";
                Resources.Add(path + "Icon/A", new Sprite { name = army + " " + index + " A" });
                Resources.Add(path + "Icon/B", new Sprite { name = army + " " + index + " B" });
                Resources.Add(path + "Prefab/" + index, Unit(army + " " + index, index));
            }
        }
        // Four badges, keyed 1 to 4, as many as the Rank enum has values.
        for (int rank = 1; rank <= 4; rank++)
        {
            Resources.Add("Database/RankSystem/Icons/" + rank, new Sprite { name = "Badge " + rank });
        }
        UICell = MakeUICell();
        CharacterButtonPrefab = MakeCharacterButton();
        GridCellPrefab = new GameObject("GridCell");
        GridCellPrefab.AddComponent<GridCell>();
        Engine.MakePrefab(GridCellPrefab);

        // Builds each scene's objects as it loads; the level scene at index 5, and any other, gets
        // nothing added here.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.buildIndex == MainScene)
            {
                BuildMain();
            }
            else if (scene.buildIndex == BattleScene)
            {
                BuildBattle();
            }
        };
    }

    /// <summary>
    /// The index appears twice in the path, as in Install: ("Goblins", 2) loads
    /// "Database/Goblins/2/Prefab/2".
    /// </summary>
    public static GameObject UnitPrefab(string army, int index) =>
        Resources.Load<GameObject>("Database/" + army + "/" + index + "/Prefab/" + index);

    #region Main scene
    static void BuildMain()
    {
        // Built on every load of the main scene; GameManager's Awake destroys a second copy, so
        // the first one keeps the session. BattleScene = 4 is the scene that StartBattle loads.
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.Objectives = 1;
        manager.BattleScene = BattleScene;

        var meta = new GameObject("MetaData").AddComponent<MetaData>();
        meta.RankData = Table("Ranks");
        meta.OrcsData = Table("Orcs");
        meta.KnightsData = Table("Knights");
        meta.SkeletonsData = Table("Skeletons");
        meta.GoblinsData = Table("Goblins");

        PlacementScreen = new GameObject("Placement", typeof(RectTransform));
        // Made inactive at once, so the screen waits until Player.Open activates it after the menu
        // choices are set.
        PlacementScreen.SetActive(false);
        Transform screen = PlacementScreen.transform;
        PlacementScreen.AddComponent<AudioSource>();
        // GameManager reads GameLevels[CurrentLevel - 1], so level 1 allows 3 units against two
        // Goblins 1, and level 2 allows 4 units against four enemies.
        PlacementScreen.AddComponent<LevelCreator>().GameLevels = new[]
        {
            Level(3, ("Goblins", 1), ("Goblins", 1)),
            Level(4, ("Goblins", 1), ("Goblins", 2), ("Skeletons", 1), ("Knights", 1)),
        };

        var placement = PlacementScreen.AddComponent<BattlePlacement>();
        // Four by four, matching the 0..3 cell range that Program accepts.
        placement.Rows = 4;
        placement.Columns = 4;
        placement.UICell = UICell;
        placement.CharacterButton = CharacterButtonPrefab;
        placement.GridASprite = new Sprite { name = "Grid A" };
        placement.GridBSprite = new Sprite { name = "Grid B" };
        placement.TeamAButton = Ui(screen, "TeamA").AddComponent<Button>();
        Ui(placement.TeamAButton.transform, "Label").AddComponent<Text>();
        placement.TeamBButton = Ui(screen, "TeamB").AddComponent<Button>();
        // Team A's label text is left unset; team B's reads "Enemy".
        Ui(placement.TeamBButton.transform, "Label").AddComponent<Text>().text = "Enemy";
        placement.GridA = Ui(screen, "GridA").AddComponent<GridLayoutGroup>().transform;
        placement.GridB = Ui(screen, "GridB").AddComponent<GridLayoutGroup>().transform;
        // Player.Roster reads the CharacterButtons found under this panel.
        placement.OrcsPanel = Ui(screen, "Roster").transform;
        placement.OutlineObject = Ui(screen, "Outline");
        placement.SandBoxMode = Ui(screen, "SandboxMode");
        placement.LevelsMode = Ui(screen, "LevelsMode");
        placement.GridBlocksAmount = Ui(screen, "Counter").AddComponent<Text>();
        placement.CoinsAmount = Ui(screen, "Coins").AddComponent<Text>();
        placement.CoinsAmountInfinite = Ui(screen, "CoinsInfinite").AddComponent<Text>();
        placement.CoinsAmountInfinite.text = "unlimited";
        placement.PlayButton = Ui(screen, "Play").AddComponent<Button>();
        placement.AddtoTeam = Sound;
        placement.RemovefromTeam = Sound;
    }

    /// <summary>
    /// Reads, for example, Data/Orcs.xml under the program's base folder; File.ReadAllText throws
    /// when the file is absent.
    /// </summary>
    static TextAsset Table(string name) =>
        new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name + ".xml"))) { name = name };

    // Team B stands in the first row, a unit a column.
    static LevelCreator.Level Level(int maxAllowedUnits, params (string army, int index)[] units)
    {
        var level = new LevelCreator.Level { MaxAllowedUnits = maxAllowedUnits };
        for (int i = 0; i < units.Length; i++)
        {
            // Enemies stand in row 0, one per column from 0, so level 2's four units take columns
            // 0 to 3.
            level.TeamB.Add(new CellProperties { RowIndex = 0, ColumnIndex = i, ObjPrefab = UnitPrefab(units[i].army, units[i].index) });
        }
        return level;
    }
    #endregion

    #region Battle scene
    static void BuildBattle()
    {
        var grid = new GameObject("MatrixGrid").AddComponent<MatrixGrid>();
        // Same 4 by 4 size as the placement grids.
        grid.Rows = 4;
        grid.Columns = 4;
        grid.Cell = GridCellPrefab;
        grid.TeamA_T = new GameObject("TeamA: Grid").transform;
        grid.TeamA_Parent = new GameObject("TeamA: Objects").transform;
        grid.TeamB_T = new GameObject("TeamB: Grid").transform;
        // Team B's grid sits 15 along x and 45 along z from the origin and is turned 180 degrees
        // about y, so its forward points back toward team A's grid.
        grid.TeamB_T.position = new Vector3(15f, 0f, 45f);
        grid.TeamB_T.rotation = Quaternion.Euler(0f, 180f, 0f);
        grid.TeamB_Parent = new GameObject("TeamB: Objects").transform;

        Transform hud = new GameObject("HUD", typeof(RectTransform)).transform;
        grid.TeamAQuantity = Ui(hud, "TeamA Count").AddComponent<Text>();
        grid.TeamBQuantity = Ui(hud, "TeamB Count").AddComponent<Text>();
        grid.PlayerName = Ui(hud, "Player").AddComponent<Text>();
        grid.StatusPanel = Ui(hud, "Status");
        // The status panel starts hidden; Program treats its activation as the end message.
        grid.StatusPanel.SetActive(false);
        grid.StatusMessage = Ui(grid.StatusPanel.transform, "Message").AddComponent<Text>();
        grid.BonusCoins = Ui(grid.StatusPanel.transform, "Bonus Coins").AddComponent<Text>();
        grid.BonusXP = Ui(grid.StatusPanel.transform, "Bonus XP").AddComponent<Text>();

        var camera = new GameObject("Main Camera");
        // The main camera starts above and behind team A's grid, tilted 45 degrees down.
        camera.transform.position = new Vector3(7.5f, 20f, -15f);
        camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
        var movement = camera.AddComponent<CameraMovement>();
        movement.xMinLimit = -10f;
        movement.xMaxLimit = 25f;
        movement.yMinLimit = 5f;
        movement.yMaxLimit = 40f;
        movement.zMinLimit = -30f;
        movement.zMaxLimit = 60f;
        movement.MoveSpeed = 10f;
        movement.RotateSpeed = 30f;

        var action = new GameObject("Action Camera");
        // The action camera starts inactive and is reached through MatrixGrid.ActionCamera; it is
        // given the main camera and the controls panel.
        action.SetActive(false);
        var actionCamera = action.AddComponent<ActionCamera>();
        actionCamera.MainCameraObj = camera;
        actionCamera.PlayerControls = Ui(hud, "Controls");
        grid.ActionCamera = action;

        var battle = new GameObject("BattleManager").AddComponent<BattleManager>();
        // Team A's materials are red and team B's blue, one for each CharacterTypes value.
        battle.TeamAAMaterials = Materials("red");
        battle.TeamBBMaterials = Materials("blue");

        new GameObject("Projectiles").AddComponent<SpawnPool>().poolName = "Projectiles";

        // The level scene is loaded on top of the battle scene, and SetActiveScene is given its
        // name.
        SceneManager.LoadScene(LevelScene, LoadSceneMode.Additive);
        new GameObject("Level").AddComponent<SetActiveScene>().SceneName = LevelScene;
    }

    /// <summary>
    /// One material per army type, named for example "Orcs red".
    /// </summary>
    static BattleManager.CharacterMaterials[] Materials(string colour) =>
        Enum.GetValues<CharacterTypes>()
            .Select(type => new BattleManager.CharacterMaterials { Type = type, CharMaterial = new Material { name = type + " " + colour } })
            .ToArray();
    #endregion

    #region Prefabs
    // Index 1 fights in melee, 2 shoots arrows, 3 throws bombs. Ranges are squared, as AIBehaviour
    // compares them: 4 is 2 units, 225 is 15.
    static GameObject Unit(string name, int index)
    {
        var unit = new GameObject(name);
        unit.AddComponent<Animator>();
        unit.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        unit.AddComponent<AIPath>();
        unit.AddComponent<Seeker>();
        unit.AddComponent<RVOController>();
        var ai = unit.AddComponent<AIBehaviour>();
        ai.MoveSpeed = 4f;
        ai.RotateSpeed = 360f;
        ai.AttackRange = index == 1 ? 4f : 225f;

        var weapon = unit.AddComponent<AIWeapon>();
        // The weapon origin sits 1 up and 1 forward of the unit's pivot, level with the capsule's
        // centre.
        GameObject hand = Child(unit.transform, "Weapon", new Vector3(0f, 1f, 1f));
        hand.AddComponent<AudioSource>();
        weapon.WeaponOrigin = hand.transform;
        if (index == 1)
        {
            weapon.Weapon = AIWeapon.Weapons.MELEE;
            weapon.WeaponDamage = 25f;
            // Melee units deal 25 with a sphere radius of 1.5, and their fire sound is the shared
            // blank clip.
            weapon.SphereRadius = 1.5f;
            hand.AddComponent<MeleeWeapon>().MeleeFire = Sound;
        }
        else
        {
            weapon.Weapon = AIWeapon.Weapons.PROJECTILE;
            // Arrows deal 15 and bombs 30, both launched with force 1000.
            weapon.WeaponDamage = index == 2 ? 15f : 30f;
            weapon.BulletPrefab = index == 2 ? Arrow : Bomb;
            weapon.Force = 1000f;
            hand.AddComponent<ProjectileWeapon>();
        }
        Child(unit.transform, "Body", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
        Child(unit.transform, "Shadow", Vector3.zero).AddComponent<SwiftShadow>();
        return Engine.MakePrefab(unit);
    }

    // Arrows hurt through their trigger; bombs burst when they collide.
    static GameObject Bullet(string name, bool explosive)
    {
        var bullet = new GameObject(name);
        bullet.AddComponent<Rigidbody>();
        var sphere = bullet.AddComponent<SphereCollider>();
        sphere.radius = 0.25f;
        sphere.isTrigger = !explosive;
        bullet.AddComponent<AudioSource>();
        var projectile = bullet.AddComponent<ProjectileBullet>();
        projectile.isExplosive = explosive;
        projectile.ExplosionRadius = 3f;
        projectile.DestroyTime = 0f;
        projectile.FireSound = Sound;
        projectile.ExplosionSound = Sound;
        return Engine.MakePrefab(bullet);
    }

    static GameObject MakeUICell()
    {
        var cell = new GameObject("UICell", typeof(RectTransform));
        cell.AddComponent<Image>();
        var gridCell = cell.AddComponent<UIGridCell>();
        gridCell.Icon = Ui(cell.transform, "Icon").AddComponent<Image>();
        // The cell's icon starts hidden.
        gridCell.Icon.enabled = false;
        return Engine.MakePrefab(cell);
    }

    static GameObject MakeCharacterButton()
    {
        var button = new GameObject("CharacterButton", typeof(RectTransform));
        button.AddComponent<Button>();
        var character = button.AddComponent<CharacterButton>();
        character.Name = Ui(button.transform, "Name").AddComponent<Text>();
        character.Price = Ui(button.transform, "Price").AddComponent<Text>();
        character.HP = Ui(button.transform, "HP").AddComponent<Text>();
        character.Icon = Ui(button.transform, "Icon").AddComponent<Image>();
        character.LockedState = Ui(button.transform, "Locked");
        // The rank badge is a child of the lock overlay, so it shows only while the overlay does;
        // the overlay starts hidden.
        character.RankIcon = Ui(character.LockedState.transform, "Rank").AddComponent<Image>();
        character.LockedState.SetActive(false);
        return Engine.MakePrefab(button);
    }
    #endregion

    static GameObject Ui(Transform parent, string name)
    {
        // UI elements get a RectTransform and are parented without setting a position.
        var element = new GameObject(name, typeof(RectTransform));
        element.transform.SetParent(parent);
        return element;
    }

    static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        // Unit parts are plain objects placed at a local offset inside the unit.
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        child.transform.localPosition = localPosition;
        return child;
    }
}
