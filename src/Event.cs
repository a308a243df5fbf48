/*
 * Plain serializable value types hold per-player lobby data, end-of-game statistics, pairwise
 * interaction tallies and per-event participation, each tied to a uint player id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Mirror;

/// <summary>
/// Marking the struct Serializable lets Unity serialize and show its public fields.
/// </summary>
[Serializable]
public struct PlayerData
{
    public string playerName;
    public uint playerId;
    public bool isReady;
    public Vector3 playerPos;
    public string placeholderQ;
    public int counter8;
    public bool isLady;
    public bool isActive;
    public string guid;
    public int portraitNumber;
}
[Serializable]
public struct PlayerStats
{
    public string playerName;
    public string title;
    public uint playerId;
    
    public int totalDrinks;
    public int drinksGiven;
    public int drinksReceived;
    public int drinksAsLady;
    public int roundsAsLady;
    public int rulesBroken;
    public int timesSnitched;
    public int votesReceived;
    /// <summary>
    /// nemesis and target are uint ids rather than object references, so they can be matched
    /// against playerId in other entries.
    /// </summary>
    public uint nemesis;
    public uint target;
    /// <summary>
    /// The list is a reference type, so a copied PlayerStats shares the same list with the
    /// original.
    /// </summary>
    public List<Interaction> interactions;

    public uint mostVotesFrom;    // Who supports me the most?
    public uint mostDrinksFrom;
    public uint mostVotesTo;
    public uint mostDrinksTo;
}
[Serializable]
public struct Interaction
{
    public uint playerId;
    public uint enemyId;
    public int votesReceived;
    public int votesGiven;
    public int drinksReceived;
    public int drinksGiven;

}
[Serializable]
public struct EventPlayerInfo
{
    public string playerName;
    public uint playerId;
    public string guid;
    public bool completed;
    public string suit;
    public uint targetPlayer;
    public int votesReceived;
    public bool agreed;

}
