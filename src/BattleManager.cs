/*
 * Keeps a registry of live AI units for each team, each unit paired with its transform and kept
 * sorted by grid row then column, along with team counters and per-character-type team materials.
 * Units join through AddToList and leave through RemoveFromList, and both identify a unit by its
 * Row and Column. DecreaseAttacker trims a defender's own attacker list. FindNearestNPC takes its
 * candidates either from the opposing team's registry or from the attacker's AIAttackers list,
 * then lets SearchForTargetNPC pick the nearest of the least-attacked units. Instance exposes the
 * first BattleManager to wake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;

#region AI Entries
[System.Serializable]
public class AIBehaviours
{
    public AIBehaviour AI;
    public Transform AITransform;

    public AIBehaviours(AIBehaviour ai, Transform t)
    {
        AI = ai;
        AITransform = t;
    }
}
#endregion

#region Battle
public class BattleManager : MonoBehaviour
{
    #region Variables and Objects
    public List<AIBehaviours> TeamA_AI;
    public List<AIBehaviours> TeamB_AI;

    public CharacterMaterials[] TeamAAMaterials;
    public CharacterMaterials[] TeamBBMaterials;

    /// <summary>
    /// Adjusted by AddToList and RemoveFromList rather than read from the list's Count, so it
    /// matches the list size only while every change goes through those methods.
    /// </summary>
    public int TeamACount;
    public int TeamBCount;

    // temps
    Material TempMaterial;
    #endregion

    #region Serialized Classes
    [System.Serializable]
    public class CharacterMaterials
    {
        public CharacterTypes Type;
        public Material CharMaterial;
    }
    #endregion

    #region Singleton
    public static BattleManager Instance
    {
        get; private set;
    }
    #endregion

    #region Consolidated Code
    void Awake()
    {
        // The first instance to wake keeps the slot; a later one leaves Instance pointing at the
        // first.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public Material ChangeTeamColor(Teams Team, CharacterTypes type)
    {
        // Scans the team's whole table, so if several entries share a type the last one wins; with
        // no match, the material from an earlier call (or null before any match) is returned.
        switch (Team)
        {
            case Teams.TEAM_A:
                for (int i = 0; i < TeamAAMaterials.Length; i++)
                {
                    if (TeamAAMaterials[i].Type == type)
                    {
                        TempMaterial = TeamAAMaterials[i].CharMaterial;
                    }
                }
                break;
            case Teams.TEAM_B:
                for (int i = 0; i < TeamBBMaterials.Length; i++)
                {
                    if (TeamBBMaterials[i].Type == type)
                    {
                        TempMaterial = TeamBBMaterials[i].CharMaterial;
                    }
                }
                break;
        }
        return TempMaterial;
    }

    /// <summary>
    /// Each add re-sorts the whole team list, so indices into it are only meaningful until the next
    /// add.
    /// </summary>
    public void AddToList(Teams Team, AIBehaviour AI, Transform Self)
    {
        switch (Team)
        {
            case Teams.TEAM_A:
                TeamA_AI.Add(new AIBehaviours(AI, Self));
                SortList(TeamA_AI);
                TeamACount += 1;
                break;
            case Teams.TEAM_B:
                TeamB_AI.Add(new AIBehaviours(AI, Self));
                SortList(TeamB_AI);
                TeamBCount += 1;
                break;
        }
    }

    /// <summary>
    /// OrderBy is stable, so units sharing a row and column keep their insertion order. The
    /// original list object is refilled rather than replaced, so other holders of the same
    /// reference see the new order.
    /// </summary>
    void SortList(List<AIBehaviours> AIList)
    {
        var sortedList = AIList.OrderBy(x => x.AI.Row).ThenBy(x => x.AI.Column).ToList();
        AIList.Clear();
        AIList.AddRange(sortedList);
    }

    /// <summary>
    /// Matches by grid position rather than by reference, so any entry that shares the given unit's
    /// Row and Column is taken out and counted off.
    /// </summary>
    public void RemoveFromList(Teams Team, AIBehaviour AI)
    {
        switch (Team)
        {
            case Teams.TEAM_A:
                for (int i = 0; i < TeamA_AI.Count; i++)
                {
                    if (TeamA_AI[i].AI.Row == AI.Row && TeamA_AI[i].AI.Column == AI.Column)
                    {
                        TeamA_AI.Remove(TeamA_AI[i]);
                        TeamACount -= 1;
                    }
                }
                break;
            case Teams.TEAM_B:
                for (int i = 0; i < TeamB_AI.Count; i++)
                {
                    if (TeamB_AI[i].AI.Row == AI.Row && TeamB_AI[i].AI.Column == AI.Column)
                    {
                        TeamB_AI.Remove(TeamB_AI[i]);
                        TeamBCount -= 1;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Removes only the first entry at the attacker's grid position and lowers the defender's
    /// CurrentAttackers by one to match.
    /// </summary>
    public void DecreaseAttacker(AIBehaviour Attacker, AIBehaviour Defender)
    {
        for (int i = 0; i < Defender.AIAttackers.Count; i++)
        {
            if (Defender.AIAttackers[i].AI.Row == Attacker.Row &&
                Defender.AIAttackers[i].AI.Column == Attacker.Column)
            {
                Defender.AIAttackers.Remove(Defender.AIAttackers[i]);
                Defender.CurrentAttackers -= 1;
                break;
            }
        }
    }

    /// <summary>
    /// Team A searches Team B's registry, and any other team value searches Team A's. The
    /// attacker's own team size is passed on as the number of search passes.
    /// </summary>
    public Transform FindNearestNPC(Teams Team, Transform Attacker_T, AIBehaviour Attacker_NPC, bool GetFromCurrentAttackers)
    {
        Transform target = null;
        Vector3 position = Attacker_T.position;

        // Searching the nearest target that satisfies the condition
        if (Team.Equals(Teams.TEAM_A))
        {
            // Current Attackers will target same heights too
            if (GetFromCurrentAttackers)
            {
                // With GetFromCurrentAttackers, candidates come from the units already attacking
                // this NPC rather than from the whole enemy team.
                target = SearchForTargetNPC(TeamA_AI.Count, Attacker_NPC.AIAttackers, position, Attacker_NPC);
            }
            else
            {
                target = SearchForTargetNPC(TeamA_AI.Count, TeamB_AI, position, Attacker_NPC);
            }
        }
        else
        {
            if (GetFromCurrentAttackers)
            {
                target = SearchForTargetNPC(TeamB_AI.Count, Attacker_NPC.AIAttackers, position, Attacker_NPC);
            }
            else
            {
                target = SearchForTargetNPC(TeamB_AI.Count, TeamA_AI, position, Attacker_NPC);
            }
        }
        return target;
    }

    /// <summary>
    /// Pass i accepts only targets with at most i attackers, and the first pass that finds one
    /// returns the nearest of them, so attackers spread over the least attacked enemies;
    /// AttackersCount bounds the passes.
    /// </summary>
    Transform SearchForTargetNPC(int AttackersCount, List<AIBehaviours> Targets_POI, Vector3 CurrentPos, AIBehaviour Attacker_NPC)
    {
        Transform bestTarget = null;
        float closestDistanceSqr = Mathf.Infinity;

        // Example with three passes: pass 0 accepts only targets with no attackers; if every
        // target has one, pass 1 accepts the nearest of them; a target with three or more
        // attackers is never chosen. A count of zero runs no pass and returns null.
        for (int i = 0; i < AttackersCount; i++)
        {
            for (int j = 0; j < Targets_POI.Count; j++)
            {
                AIBehaviour TargetAI = Targets_POI[j].AI;
                Vector3 directionToTarget = Targets_POI[j].AITransform.position - CurrentPos;
                float dSqrToTarget = directionToTarget.sqrMagnitude;

                // The distance bound carries across passes but stays infinite until a target is
                // accepted, and acceptance ends the search, so later passes never start from a
                // stale bound.
                if (dSqrToTarget < closestDistanceSqr && TargetAI != null && GetAttackersCount(TargetAI) <= i)
                {
                    closestDistanceSqr = dSqrToTarget;
                    bestTarget = Targets_POI[j].AITransform;
                }
            }
            if (bestTarget != null)
            {
                break;
            }
        }
        return bestTarget;
    }

    int GetAttackersCount(AIBehaviour TargetAI)
    {
        return TargetAI.CurrentAttackers;
    }
    #endregion
}
#endregion
