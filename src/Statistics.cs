/*
 * Keeps one stats entry per lobby player and adds to it as the game reports events, looking
 * entries up by playerId. InitializeStatistics builds the entries from UILobby's player list and
 * has to run first, because against an empty list every update finds no entry and does nothing.
 * UpdateStats adds to one named counter. UpdateInteractions keeps per-pair counts on both players'
 * interaction lists, and votes also go into the target's votesReceived. GetPlayerStatistics works
 * out the most-from and most-to fields, nemesis and target from those interactions, then returns
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Server side statistics of each player, shown on the game over screen.
/// </summary>
public class Statistics : MonoBehaviour
{
    private List<PlayerStats> playerStats = new List<PlayerStats>();

    public void InitializeStatistics()
    {
        // Entries from an earlier game are dropped, so calling this again starts every count from
        // zero.
        playerStats.Clear();
        foreach (PlayerData player in FindObjectOfType<UILobby>().getPlayerList())
        {
            playerStats.Add(new PlayerStats
            {
                playerName = player.playerName,
                playerId = player.playerId,
                interactions = new List<Interaction>()
            });
        }
    }

    public void UpdateStats(uint playerId, string stat, int amount)
    {
        // An id that was not in the lobby list when InitializeStatistics ran has no entry, and its
        // update is ignored.
        int index = playerStats.FindIndex(p => p.playerId == playerId);
        if (index < 0)
        {
            return;
        }
        PlayerStats stats = playerStats[index];
        switch (stat)
        {
            case "totalDrinks": stats.totalDrinks += amount; break;
            case "drinksGiven": stats.drinksGiven += amount; break;
            case "drinksReceived": stats.drinksReceived += amount; break;
            case "drinksAsLady": stats.drinksAsLady += amount; break;
            case "roundsAsLady": stats.roundsAsLady += amount; break;
            case "rulesBroken": stats.rulesBroken += amount; break;
            case "timesSnitched": stats.timesSnitched += amount; break;
            case "votesReceived": stats.votesReceived += amount; break;
            // An unknown stat name returns before the write-back, so no entry changes.
            default: return;
        }
        // The changed entry is stored back at its index, which keeps the change whatever kind of
        // type PlayerStats is.
        playerStats[index] = stats;
    }

    /// <summary>
    /// Counts the interaction on both sides: given in the giver's entry for the target, received in
    /// the target's entry for the giver.
    /// </summary>
    public void UpdateInteractions(uint playerId, uint targetId, string type, int amount)
    {
        // Any other type is ignored, on both sides.
        if (type != "giveDrinks" && type != "giveVotes")
        {
            return;
        }
        bool drinks = type == "giveDrinks";
        UpdateInteraction(playerId, targetId, i =>
        {
            if (drinks) i.drinksGiven += amount; else i.votesGiven += amount;
            return i;
        });
        UpdateInteraction(targetId, playerId, i =>
        {
            if (drinks) i.drinksReceived += amount; else i.votesReceived += amount;
            return i;
        });
        // Only votes also raise the target's overall votesReceived counter; drink gifts here touch
        // only the interaction entries.
        if (!drinks)
        {
            UpdateStats(targetId, "votesReceived", amount);
        }
    }

    private void UpdateInteraction(uint playerId, uint enemyId, System.Func<Interaction, Interaction> change)
    {
        int index = playerStats.FindIndex(p => p.playerId == playerId);
        if (index < 0)
        {
            return;
        }
        // change receives the current entry, and its result replaces that entry, so it must return
        // the entry it has changed.
        List<Interaction> interactions = playerStats[index].interactions;
        int i = interactions.FindIndex(x => x.enemyId == enemyId);
        // The first interaction with this enemy adds a new entry holding only the two ids, whose
        // counts then start from their defaults.
        if (i < 0)
        {
            interactions.Add(new Interaction { playerId = playerId, enemyId = enemyId });
            i = interactions.Count - 1;
        }
        interactions[i] = change(interactions[i]);
    }

    public List<PlayerStats> GetPlayerStatistics()
    {
        // The derived fields are worked out again on every call from the current interactions, so
        // a later call reflects later updates.
        for (int i = 0; i < playerStats.Count; i++)
        {
            PlayerStats stats = playerStats[i];
            stats.mostVotesFrom = MostOf(stats.interactions, x => x.votesReceived);
            stats.mostDrinksFrom = MostOf(stats.interactions, x => x.drinksReceived);
            stats.mostVotesTo = MostOf(stats.interactions, x => x.votesGiven);
            stats.mostDrinksTo = MostOf(stats.interactions, x => x.drinksGiven);
            // The nemesis is the player who gave this player the most drinks, and the target is
            // the one this player gave the most drinks to.
            stats.nemesis = stats.mostDrinksFrom;
            stats.target = stats.mostDrinksTo;
            playerStats[i] = stats;
        }
        // The list itself is returned, not a copy.
        return playerStats;
    }

    /// <summary>
    /// The enemyId with the highest count, the first one on a tie; 0 when no count is above 0.
    /// </summary>
    private uint MostOf(List<Interaction> interactions, System.Func<Interaction, int> count)
    {
        uint most = 0;
        int highest = 0;
        foreach (Interaction interaction in interactions)
        {
            // Strict > keeps the first of equal highs: counts 2 for id 4, 5 for id 7 and 5 for id
            // 9 give 7.
            if (count(interaction) > highest)
            {
                highest = count(interaction);
                most = interaction.enemyId;
            }
        }
        return most;
    }
}
