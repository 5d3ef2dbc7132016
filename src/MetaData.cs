/*
 * A singleton that persists across scenes. At start it loads the rank table and four character
 * catalogues from XML text assets, and resolves each entry's icons and prefab from Resources. It
 * tracks the player's rank: AddXp adds to SaveData's XP, then CalculateRank promotes the player
 * through the Ranks list in file order, carrying surplus XP forward and saving. Lookup helpers
 * return the next rank's required XP, the rank name and the rank badge. On quit it schedules a
 * one-off local reminder notification. The file also holds the serializable data classes shared by
 * grids, levels and catalogues.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using System.Xml;

#region Player Meta
public class MetaData : MonoBehaviour
{
    #region Variables & Objects
    [Header("Player Meta", order = 1)]
    public TextAsset RankData;
    /// <summary>
    /// Mirrors SaveData's rank; CalculateRank refreshes it through CachePlayerRank after each
    /// check.
    /// </summary>
    public Rank CurrentRank;

    [Header ("Character Meta", order = 2), Header ("Orcs", order = 3)]
    public TextAsset OrcsData;

    [Header ("Knights Meta", order = 2), Header ("Knights", order = 3)]
    public TextAsset KnightsData;

    [Header ("Skeletons Meta", order = 2), Header ("Skeletons", order = 3)]
    public TextAsset SkeletonsData;

    [Header ("Goblins Meta", order = 2), Header ("Goblins", order = 3)]
    public TextAsset GoblinsData;

    public List<PlayerRanks> Ranks = new List<PlayerRanks>();
    public List<CharactersMeta> Orcs = new List<CharactersMeta>();
    public List<CharactersMeta> Knights = new List<CharactersMeta>();
    public List<CharactersMeta> Skeletons = new List<CharactersMeta>();
    public List<CharactersMeta> Goblins = new List<CharactersMeta>();

    // Temps
    public CellProperties TempCharacter;
    NotificationType m_notificationType;
    int GetXP;
    string RankName;
    Sprite Badge;
	#endregion

	#region Singleton
    public static MetaData Instance
    {
        get; private set;
    }
	#endregion

	#region Notification Service
    /// <summary>
    /// FireDate is measured from the current local time, so the delay counts from when this runs.
    /// </summary>
    CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {
        return new CrossPlatformNotification()
        {
            AlertBody = "Hey Warlord ! Your army needs you !",
            FireDate = System.DateTime.Now.AddSeconds(_fireAfterSec),
            RepeatInterval = _repeatInterval,
            UserInfo = new Dictionary<string, string>()
            {
                { "data", "reminder_orcs"}
            },
            SoundName = "Sound.wav",
            iOSProperties = new CrossPlatformNotification.iOSSpecificProperties()
            {
                HasAction = true,
                AlertAction = "Battle Now !"
            },
            AndroidProperties = new CrossPlatformNotification.AndroidSpecificProperties()
            {
                ContentTitle = "Ultimate Epic Battle",
                TickerText = "Hey Warlord ! Your army needs you !",
                LargeIcon = "icon.png",
            }
        };
    }

    void OnApplicationQuit()
    {
        // 21600 seconds is six hours after the app quits, with no repeat.
        CrossPlatformNotification _notification = CreateNotification(21600, eNotificationRepeatInterval.NONE);
        NPBinding.NotificationService.ScheduleLocalNotification(_notification);
    }

    void Awake()
    {
        // A duplicate arriving with a newly loaded scene is destroyed at once, leaving the first
        // instance and its loaded lists in place.
        if (Instance != null)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
    #endregion

    #region Consolidated Codes
    void Start()
    {
        // Caching Ranks
        CacheRankData();

        // Caching Characters
        CacheCharacterData(OrcsData, "Orcs", Orcs);
        CacheCharacterData(KnightsData, "Knights", Knights);
        CacheCharacterData(SkeletonsData, "Skeletons", Skeletons);
        CacheCharacterData(GoblinsData, "Goblins", Goblins);
    }

    /// <summary>
    /// Each child of the document's last node is one character and must hold name, index, price,
    /// hp, xp and rank elements. A missing element, a non-numeric value or an unknown rank name
    /// throws.
    /// </summary>
    void CacheCharacterData(TextAsset File, string Identifier, List<CharactersMeta> Characters)
    {
        // Parsing and Storing Character Data
        XmlDocument xml = new XmlDocument();
        // Stops the parser from fetching external entities or DTDs while loading the text.
        xml.XmlResolver = null;
        xml.LoadXml(File.text);

        XmlNodeList CharactersList = xml.LastChild.ChildNodes;

        for (int i = 0; i < CharactersList.Count; i++)
        {
            // Parent XML Node (character index)
            XmlNode TempNode = CharactersList[i];

            // Child XML Nodes (character stats)
            var tempName = TempNode["name"].InnerText;
            var tempIndex = TempNode["index"].InnerText;
            var tempPrice = TempNode["price"].InnerText;
            var tempHP = TempNode["hp"].InnerText;
            var tempXP = TempNode["xp"].InnerText;

            var tempReqRank = TempNode["rank"].InnerText;
            Rank tempRank = (Rank)Enum.Parse(typeof(Rank), tempReqRank);

            // Character type
            var tempCharacterType = File.name;  // parenting character name with the XML file name                       
            // The TextAsset's own name must equal a CharacterTypes member, so renaming the asset
            // breaks parsing.
            CharacterTypes charType = (CharacterTypes)Enum.Parse(typeof(CharacterTypes), tempCharacterType);

            // Assets are found by index. Example: Identifier "Orcs" and index 2 load
            // "Database/Orcs/2/Prefab/2". A missing asset loads as null, with no error.
            Characters.Add(new CharactersMeta(tempName, int.Parse(tempIndex), int.Parse(tempPrice), int.Parse(tempHP), int.Parse(tempXP), Resources.Load<Sprite>("Database/" + Identifier + "/" + tempIndex + "/Icon/A"),
                                                        Resources.Load<Sprite>("Database/" + Identifier + "/" + tempIndex + "/Icon/B"),
                                                        Resources.Load<GameObject>("Database/" + Identifier + "/" + tempIndex + "/Prefab/" + tempIndex),
                                                        tempRank, charType));
        }
    }

    void CacheRankData()
    {
        // Parsing and Storing Rank Data
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.LoadXml(RankData.text);

        // Ranks are stored in file order, and CalculateRank treats the next entry as the next
        // rank, so the file must list ranks from lowest to highest.
        XmlNodeList RanksList = xml.LastChild.ChildNodes;

        for (int i = 0; i < RanksList.Count; i++)
        {
            // Parent XML Node (rank index)
            XmlNode TempNode = RanksList[i];

            // Child XML Nodes (rank stats)
            var tempRankIndex = TempNode["index"].InnerText;
            var tempName = TempNode["name"].InnerText;
            var tempReqXp = TempNode["requiredxp"].InnerText;

            // Character Rank
            var tempCharacterRank = TempNode["id"].InnerText;    // parenting rank with the central repository
            Rank tempRank = (Rank)Enum.Parse(typeof(Rank), tempCharacterRank);

            // The icon path uses the rank's index, for example "Database/RankSystem/Icons/3".
            Ranks.Add(new PlayerRanks(int.Parse(tempRankIndex), tempName, int.Parse(tempReqXp), Resources.Load<Sprite>("Database/RankSystem/Icons/" + tempRankIndex), tempRank));
        }
    }

    // Ranking System
    public void CachePlayerRank()
    {
        CurrentRank = SaveData.Instance.CurrentRank;
    }

    public void AddXp(int Amount)
    {
        SaveData.Instance.XP += Amount;
        CalculateRank();
    }

    void CalculateRank()
    {
        // The loop continues after a promotion and CurrentRank is refreshed, so one call can
        // promote several ranks. Example: at rank 0 with 250 XP, and 100 needed for rank 1, XP
        // drops to 150 at rank 1; then, with 200 needed for rank 2, it stops.
        for (int i = 0; i < Ranks.Count; i++)
        {
            if (CurrentRank == Ranks[i].GameRank && i != Ranks.Count - 1)
            {
                // Both branches leave XP minus the requirement, the equal case just writing zero
                // directly.
                if (SaveData.Instance.XP > Ranks[i + 1].RequiredXP)
                {
                    SaveData.Instance.XP -= Ranks[i + 1].RequiredXP; // passing the rest of the exp
                    SaveData.Instance.CurrentRank = Ranks[i + 1].GameRank;
                }
                else if (SaveData.Instance.XP == Ranks[i + 1].RequiredXP)
                {
                    SaveData.Instance.XP = 0; // setting it to zero
                    SaveData.Instance.CurrentRank = Ranks[i + 1].GameRank;
                }
                // Saves whenever the current rank is found and isn't the last, even without a
                // promotion.
                GSF_SaveLoad.SaveProgress();
                CachePlayerRank();
            }
        }
    }

    public int GetRequiredXP()
    {
        for (int i = 0; i < Ranks.Count; i++)
        {
            // At the top rank nothing matches, so the value from an earlier call, or 0, is
            // returned.
            if (CurrentRank == Ranks[i].GameRank && i!= Ranks.Count - 1)
            {
                GetXP = Ranks[i + 1].RequiredXP;
            }
        }
        return GetXP;
    }

    public string GetCurrentRankName()
    {
        for (int i = 0; i < Ranks.Count; i++)
        {
            // If no rank matches, the name from an earlier call, or null, is returned.
            if (Ranks[i].GameRank == CurrentRank)
            {
                RankName = Ranks[i].RankName;
            }
        }
        return RankName;
    }

    public Sprite GetRankBadge(Rank GetRank)
    {
        for (int i = 0; i < Ranks.Count; i++)
        {
            // If no rank matches, the badge from an earlier call, or null, is returned.
            if (Ranks[i].GameRank == GetRank)
            {
               Badge = Ranks[i].RankIcon;
            }
        }
        return Badge;
    }
    #endregion
}
#endregion

#region Serialized Classes
[Serializable]
public class CellProperties
{
    public int RowIndex;
    public int ColumnIndex;
    public int Price;
    public int HP;
    public int RewardXP;
    public Sprite Icon;
    public GameObject ObjPrefab;
    public CharacterTypes Type;
}

[Serializable]
public class CharactersMeta
{
    public string Name;
    public int Index;
    public int Price;
    public int HP;
    public int RewardXP;
    public Sprite IconA;
    public Sprite IconB;
    public GameObject Prefab;
    public Rank RequiredRank;
    public CharacterTypes Type;

    public CharactersMeta(string name, int index, int price, int hp, int rewardxp, Sprite iconA, Sprite iconB, GameObject prefab, Rank requiredRank, CharacterTypes type)
    {
        this.Index = index;
        this.Name = name;
        this.Price = price;
        this.HP = hp;
        this.RewardXP = rewardxp;
        this.IconA = iconA;
        this.IconB = iconB;
        this.Prefab = prefab;
        this.RequiredRank = requiredRank;
        this.Type = type;
    }
}

[Serializable]
public class PlayerRanks
{
    public int RankIndex;
    public string RankName;
    public int RequiredXP;
    public Sprite RankIcon;
    public Rank GameRank;

    public PlayerRanks(int index, string name, int xp, Sprite icon, Rank rank)
    {
        this.RankIndex = index;
        this.RankName = name;
        this.RequiredXP = xp;
        this.RankIcon = icon;
        this.GameRank = rank;
    }
}
#endregion
