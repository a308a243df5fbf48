// Issue 5: voting, the Lady, the King's rules, the rules windows and snitching.
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void TheMostVotedDrinksThree()
    {
        var d = Game.Started("Bob", "Carol");
        Game.Draw(d, "CJ");
        Assert.Equal("Vote for a player", Game.Text("Header"));
        // Alice votes Bob, Bob votes Carol, Carol votes Bob: Bob leads with 2 votes and drinks 3.
        d.Click("Bob");
        d.Send("Bob", "CmdGiveVotes", "Carol");
        d.Send("Carol", "CmdGiveVotes", "Bob");
        Assert.Equal("Bob,\r\nyou received the most votes. Drink 3", Game.Text("AnnouncementText"));
        Assert.Equal(3, Game.Stats("Bob").totalDrinks);
        Assert.Equal(2, Game.Stats("Bob").votesReceived);
    }

    [Fact]
    public void ATieVotesAgainAndASecondTiePicksAtRandom()
    {
        var d = Game.Started("Bob", "Carol");
        Game.Draw(d, "CJ");
        // Each round casts one vote for every player (Alice to Bob, Bob to Carol, Carol to Alice),
        // so every round is a three-way tie.
        void Round()
        {
            d.Click("Bob");
            d.Send("Bob", "CmdGiveVotes", "Carol");
            d.Send("Carol", "CmdGiveVotes", "Alice");
        }
        Round();
        Assert.Equal("It's a tie! Voting starting again!", Game.Text("AnnouncementText"));
        Assert.Equal("Vote for a player", Game.Text("Header"));
        Round();
        Assert.Contains("you were chosen randomly", Game.Text("AnnouncementText"));
        // A second tie is not revoted; one player is picked at random, so the three totals add up
        // to exactly 3.
        Assert.Equal(3, new[] { "Alice", "Bob", "Carol" }.Sum(n => Game.Stats(n).totalDrinks));
    }

    /// <summary>
    /// Matches the scene's PlayerManager by netId against the player's playerId, and reports
    /// whether its "Crown" child is active.
    /// </summary>
    static bool Crowned(string name) =>
        Object.FindObjectsOfType<PlayerManager>().First(p => p.netId == Game.Player(name).playerId).transform.Find("Crown").gameObject.activeSelf;

    [Fact]
    public void QueensMakeLadiesWhoDrinkWithTheLosersAndTheOldestLadyGoes()
    {
        var d = Game.Started("Bob", "Carol");
        d.Send("Bob", "CmdSetPortrait", "3");
        Game.TheLobby().playerTurn = 1;
        Game.Draw(d, "HQ");
        Assert.True(Game.Player("Bob").isLady);
        Assert.True(Crowned("Bob"));
        var bob = Object.FindObjectsOfType<PlayerManager>().First(p => p.netId == Game.Player("Bob").playerId);
        // As a Lady, Bob's sprite becomes the Lady variant of the portrait 3 he set.
        Assert.Equal("LadyPortrait3", bob.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Contains("Bob has become a Lady!", Game.Text("EventLog"));

        // Carol then Alice draw queens; with three Ladies made in turn, Bob, the oldest, loses the
        // role and his crown.
        Game.TheLobby().playerTurn = 2;
        Game.Draw(d, "SQ");
        Game.TheLobby().playerTurn = 0;
        Game.Draw(d, "DQ");
        Assert.Equal(new[] { false, true, true }, new[] { "Bob", "Carol", "Alice" }.Select(n => Game.Player(n).isLady));
        Assert.False(Crowned("Bob"));

        Game.Draw(d, "C4");
        // Alice starts the slap and Bob, then Carol, complete it; both Ladies are charged the 2
        // announced drinks, and Carol, who finished last, is recorded with 3.
        d.Click("Slap!");
        d.Send("Bob", "CmdSlapperCompleted");
        d.Send("Carol", "CmdSlapperCompleted");
        Assert.EndsWith("And the ladies drink 2!", Game.Text("AnnouncementText"));
        Assert.Equal(2, Game.Stats("Alice").drinksAsLady);
        Assert.Equal(3, Game.Stats("Carol").drinksAsLady);
    }

    [Fact]
    public void ALadyDrawingAQueenSplitsTheRoleBetweenTwoNewLadies()
    {
        var d = Game.Started("Bob", "Carol");
        Game.Draw(d, "HQ");
        Game.TheLobby().playerTurn = 0;
        // Alice, already a Lady, draws a second queen, so she gives up the role and must name two
        // new Ladies.
        Game.Draw(d, "SQ");
        Assert.Equal("Choose the first Lady", Game.Text("Header"));
        Assert.False(Game.Player("Alice").isLady);
        d.Click("Bob");
        Assert.Equal("Choose the second Lady", Game.Text("Header"));
        // Picking Bob a second time is ignored and the prompt stays on the second Lady, so the two
        // Ladies must differ.
        d.Click("Bob");
        Assert.Equal("Choose the second Lady", Game.Text("Header"));
        d.Click("Carol");
        Assert.Equal(new[] { false, true, true }, new[] { "Alice", "Bob", "Carol" }.Select(n => Game.Player(n).isLady));
        Assert.StartsWith("Bob has become the older Lady and \r\nCarol is now the younger Lady.", Game.Text("AnnouncementText"));
        Assert.Contains("Alice split ladies to Bob and Carol", Game.Text("EventLog"));
    }

    [Fact]
    public void TheKingAddsARule()
    {
        var d = Game.Started("Bob");
        Game.Draw(d, "DK");
        Assert.Equal("Give a new rule", Game.Text("Header"));
        // The typed rule is sent, then the King rules window lists it as rule 1.
        d.Type("EventInput", "No pointing");
        d.Click("Send");
        d.Click("King rules");
        Assert.Equal("Rule 1: No pointing", Game.Text("KingRules1"));
        Assert.Equal("King Alice has degreed a new rule: \r\nNo pointing", Game.Text("AnnouncementText"));
        Assert.Equal("King Alice added a new rule.", Game.Text("EventLog"));
    }

    [Fact]
    public void TheRulesWindowsOpenAndCloseTogether()
    {
        var d = Game.Started("Bob");
        d.Click("King rules");
        Assert.True(Game.Shown("KingRulesWindow/CloseKingRulesButton"));
        // Opening the basic rules closes the King rules window, so only one rules window shows at
        // a time.
        d.Click("Basic rules");
        Assert.False(Game.Shown("KingRulesWindow"));
        Assert.True(Game.Shown("BasicRulesWindow"));
        d.Click("Close basic rules");
        Assert.False(Game.Shown("BasicRulesWindow"));
        // The snitching window opens the King rules window with it, but hides that window's own
        // close button, so both close together through "Close snitching".
        d.Click("Snitch");
        Assert.True(Game.Shown("SnitchingWindow"));
        Assert.True(Game.Shown("KingRulesWindow"));
        Assert.False(Game.Shown("KingRulesWindow/CloseKingRulesButton"));
        d.Click("Close snitching");
        Assert.False(Game.Shown("SnitchingWindow") || Game.Shown("KingRulesWindow"));
        d.Click("King rules");
        d.Click("Close King rules");
        Assert.False(Game.Shown("KingRulesWindow"));
    }

    /// <summary>
    /// Opens the snitch window and accuses the target of breaking a rule the given number of times.
    /// </summary>
    static void Accuse(Driver d, string target, string rule, string times)
    {
        // While the 52-card deck is untouched, a C2 is drawn first so the accusation comes after a
        // draw; later calls skip this because the count has dropped.
        if (Object.FindObjectOfType<TheLadyScript>().cardsLeftInDeck == 52) Game.Draw(d, "C2");
        d.Click("Snitch");
        d.Click("SnitchTargets/" + target);
        d.Type("SnitchRule", rule);
        d.Type("SnitchTimes", times);
        d.Click("Snitch!");
    }

    [Fact]
    public void AMajorityFindsTheTargetGuiltyElseTheSnitchDrinks()
    {
        var d = Game.Started("Bob", "Carol");
        Accuse(d, "Bob", "1", "2");
        Assert.Equal("Alice snitched on Bob!\r\nRule: 1\r\nNumber of times: 2", Game.Text("Header"));
        // A second accusation sent while a vote is running is ignored, and the header still shows
        // Alice's.
        d.Send("Carol", "CmdSnitch", "Alice", "1", "1");
        Assert.StartsWith("Alice snitched on Bob!", Game.Text("Header"));
        d.Click("Agree");
        // Alice and Carol agree and Bob does not, so two of three find Bob guilty: 3 drinks for
        // each of 2 times gives 6, and both counters rise by the 2 times.
        d.Send("Bob", "CmdSnitchVote", "false");
        d.Send("Carol", "CmdSnitchVote", "true");
        Assert.Equal("Bob was deemed guilty. They get to drink 6", Game.Text("AnnouncementText"));
        Assert.Equal(2, Game.Stats("Bob").rulesBroken);
        Assert.Equal(2, Game.Stats("Alice").timesSnitched);

        Accuse(d, "Carol", "1", "1");
        // Now two of three disagree, so Alice, the snitch, drinks 3 for the single count.
        d.Click("Disagree");
        d.Send("Bob", "CmdSnitchVote", "false");
        d.Send("Carol", "CmdSnitchVote", "true");
        Assert.Equal("You were caught spreading fake news. Drink 3", Game.Text("Header"));
    }

    [Fact]
    public void ATiedSnitchVoteIsHeldOnceMoreThenACoinDecides()
    {
        var d = Game.Started("Bob");
        Accuse(d, "Bob", "2", "1");
        d.Click("Agree");
        // With two players, one agree and one disagree is a tie, which starts a revote.
        d.Send("Bob", "CmdSnitchVote", "false");
        Assert.Equal("The vote came to a tie. Revote has started!", Game.Text("Header"));
        d.Click("Agree");
        d.Send("Bob", "CmdSnitchVote", "false");
        Assert.False(Object.FindObjectOfType<EventHandler>().snitchVoteInProgress);
        // A second tie ends the vote at random, so either the snitch drinks 3 or Bob is found
        // guilty and drinks 3.
        Assert.True(Game.Text("Header") == "You were caught spreading fake news. Drink 3" || Game.Text("AnnouncementText") == "Bob was deemed guilty. They get to drink 3");

        // A revote that finds a majority ends it: the next tie is voted on again.
        Accuse(d, "Bob", "2", "1");
        d.Click("Agree");
        d.Send("Bob", "CmdSnitchVote", "false");
        d.Click("Agree");
        d.Send("Bob", "CmdSnitchVote", "true");
        // Five seconds pass before the next accusation; a tie after a decided revote is again
        // voted on rather than settled at random.
        d.Wait(5);
        Accuse(d, "Bob", "2", "1");
        d.Click("Agree");
        d.Send("Bob", "CmdSnitchVote", "false");
        Assert.Equal("The vote came to a tie. Revote has started!", Game.Text("Header"));
    }
}
