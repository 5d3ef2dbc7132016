/*
 * At scene start, fills in the HP and character type of each Team B entry in the current level by
 * matching the entry's prefab against MetaData's character catalogues. GameManager numbers levels
 * from 1, while GameLevels is indexed from 0. Both lookups search the Orcs, Knights, Skeletons and
 * Goblins lists in that order and take the first hit. They rely on MetaData's lists already being
 * filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCreator : MonoBehaviour
{
    #region Variables and Objects    
    public Level[] GameLevels;
    #endregion

    #region Serialized Classes
    [System.Serializable]
    public class Level
    {
        public int MaxAllowedUnits;
        public List<CellProperties> TeamB = new List<CellProperties>();
    }
    #endregion

    #region Temps
    int tempHP;
    CharacterTypes temptype;
    #endregion

    #region Consolidated Code
    void Start()
    {
        // Level 1 reads GameLevels[0]. A CurrentLevel of 0 or beyond the array's length is out of
        // range.
        CacheProperties(GameLevels[GameManager.Instance.CurrentLevel - 1]);
    }

    void CacheProperties(Level CurrentLevel)
    {
        // Writes into the CellProperties objects held by the level itself, so values inspector-set
        // on them are replaced.
        for (int i = 0; i < CurrentLevel.TeamB.Count; i++)
        {
            CurrentLevel.TeamB[i].HP = FindCharacterDetails(CurrentLevel, i);
            CurrentLevel.TeamB[i].Type = FindCharacterType(CurrentLevel, i);
        }
    }

    int FindCharacterDetails(Level CurrentLevel, int Index)
    {
        // Units not found among Orcs, Knights, Skeletons or Goblins get 100 HP.
        tempHP = 100;
        if (MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            tempHP = MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).HP;
        }
        else if (MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            tempHP = MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).HP;
        }
        else if (MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            tempHP = MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).HP;
        }
        else if (MetaData.Instance.Goblins.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            tempHP = MetaData.Instance.Goblins.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).HP;
        }
        return tempHP;
    }

    /// <summary>
    /// With no list holding the prefab, the type from the previous call is returned, or the enum's
    /// default value before any match.
    /// </summary>
    CharacterTypes FindCharacterType(Level CurrentLevel, int Index)
    {
        if (MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            temptype = MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).Type;
        }
        else if (MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            temptype = MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).Type;
        }
        else if (MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            temptype = MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).Type;
        }
        else if (MetaData.Instance.Goblins.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            temptype = MetaData.Instance.Goblins.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).Type;
        }
        return temptype;
    }
    #endregion
}
