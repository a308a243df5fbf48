// Issue 4: starting, dealing, drawing, announcements and the simple drink events.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises the main table: starting from the lobby, dealing and resetting the 52 cards, drawing
/// and dragging them, the drink events of twos, threes, fives and aces, and the statistics they
/// feed. TableCards collects the Selectable of every draggable card. The tests use it to compare
/// deck contents, face-up state and positions.
/// </summary>
public class TableTests
{
    static Selectable[] TableCards() => Object.FindObjectsOfType<DragNDrop>().Select(c => c.GetComponent<Selectable>()).ToArray();

    [Fact]
    public void StartingHidesTheLobbyPlacesPlayersAndStartsStatistics()
    {
        var d = Game.Lobby("Bob", "Carol");
        d.Click("Ready");
        d.Send("Bob", "CmdSetReady");
        d.Send("Carol", "CmdSetReady");
        d.Click("Start game");
        Assert.False(Game.Shown("LobbyPanel"));
        Assert.True(Game.Shown("QuitButton"));
        Assert.True(Game.Shown("LoadingScreen"));
        // The loading screen stays for between 2.9 and 3.2 seconds after the start.
        d.Wait(2.9f);
        Assert.True(Game.Shown("LoadingScreen"));
        d.Wait(0.3f);
        Assert.False(Game.Shown("LoadingScreen"));
        var seats = Object.FindObjectsOfType<PlayerManager>().Select(p => p.transform.position).ToList();
        Assert.Contains(new Vector3(-27f, 16.4f, 0), seats);
        Assert.Contains(new Vector3(-30f, 22.7f, 0), seats);
        Assert.Contains(new Vector3(-23.3f, 22.7f, 0), seats);
        // Statistics list the players in seat order, while the first turn may fall to any of the
        // three seats.
        Assert.Equal(new[] { "Alice", "Bob", "Carol" }, Object.FindObjectOfType<Statistics>().GetPlayerStatistics().Select(s => s.playerName));
        Assert.InRange(Game.TheLobby().playerTurn, 0, 2);
    }

    [Fact]
    public void DealAndResetLayFiftyTwoFaceDownCards()
    {
        var d = Game.Started("Bob");
        Assert.False(Game.Shown("DealButton"));
        var first = TableCards();
        Assert.Equal(52, first.Length);
        // Sorting both sides compares the table with GenerateDeck as a multiset, so every card
        // appears as often as in a generated deck.
        Assert.Equal(TheLadyScript.GenerateDeck().OrderBy(n => n), first.Select(c => c.cardName).OrderBy(n => n));
        Assert.All(first, c => Assert.False(c.faceUp));
        d.Click("Reset");
        var second = TableCards();
        Assert.Equal(52, second.Length);
        // Intersect compares the Selectable references, so the reset replaces every card object
        // rather than turning the old ones over.
        Assert.Empty(second.Intersect(first));
    }

    [Fact]
    public void ADrawTurnsTheCardWaitsForTheEventAndPassesTheTurnToTheNextActivePlayer()
    {
        var d = Game.Started("Bob", "Carol");
        // Bob leaves, so after Alice's draw the turn skips seat 1 and lands on Carol at seat 2.
        d.Disconnect("Bob");
        Game.Draw(d, "C2", 1);
        var drawn = TableCards().First(c => c.cardName == "C2");
        Assert.True(drawn.faceUp);
        Assert.Equal(-27.05, drawn.transform.position.x, 2);
        Assert.Equal(19.54, drawn.transform.position.y, 2);
        // A second click during the announcement draws nothing, and only C2 is face up.
        d.Click("Deck");
        Assert.Equal(1, TableCards().Count(c => c.faceUp));
        d.Wait(3.5f);
        Assert.Equal(2, Game.TheLobby().playerTurn);
        Assert.Equal(51, Object.FindObjectOfType<TheLadyScript>().cardsLeftInDeck);
        Assert.Contains("Alice had to drink 3", Game.Text("EventLog"));

        Object.FindObjectOfType<TheLadyScript>().cardsLeftInDeck = 1;
        // With one card said to be left, Carol's two is the last draw and ends the game with her 3
        // drinks.
        Game.Draw(d, "S2");
        Assert.True(Game.Shown("GameOverWindow"));
        Assert.Contains("Carol: total drinks 3", Game.Text("GameOverText"));
    }

    [Fact]
    public void ADragMovesTheTopCardToThePointAndLeavesTheCardsUnderIt()
    {
        var d = Game.Started("Bob");
        Game.Draw(d, "C2");
        Game.Draw(d, "H2");
        var top = TableCards().First(c => c.cardName == "H2").transform;
        var z = top.position.z;
        var others = TableCards().Where(c => c.transform != top).ToDictionary(c => c, c => c.transform.position);
        // The drag keeps H2's z, so it stays above the cards it leaves.
        d.Drag("H2", 3, 4);
        Assert.Equal(new Vector3(3, 4, z), top.position);
        Assert.All(others, o => Assert.Equal(o.Value, o.Key.transform.position));
    }

    [Fact]
    public void TwoAndABlackFiveMakeThePlayerInTurnDrink()
    {
        var d = Game.Started("Bob");
        Game.Draw(d, "H2", 1);
        Assert.Equal("H2\nAlice, Drink 3", Game.Text("AnnouncementText"));
        // The announcement first names the card and the drinker, and after the wait the header and
        // announcement show the drink result.
        d.Wait(3.5f);
        Assert.Equal("Tough luck. Drink 3", Game.Text("Header"));
        Assert.Equal("Alice gets to drink 3", Game.Text("AnnouncementText"));
        Game.TheLobby().playerTurn = 0;
        Game.Draw(d, "C5");
        Assert.Equal("Tough luck. Drink 5", Game.Text("Header"));
        // Alice drinks 3 for the two and 5 for the black five, 8 in all.
        Assert.Equal(8, Game.Stats("Alice").totalDrinks);
        Assert.Equal("Alice had to drink 3\nAlice had to drink 5", Game.Text("EventLog"));
    }

    [Fact]
    public void AnAceOrRedFiveGivesDrinksToTheChosenPlayer()
    {
        var d = Game.Started("Bob", "Carol");
        Game.Draw(d, "SA");
        Assert.Equal("Give 3 drinks to a player.", Game.Text("Header"));
        // The choices include the player in turn, which the last step uses to give drinks to
        // oneself.
        Assert.Equal(new[] { "Alice", "Bob", "Carol" }, Object.FindObjectsOfType<playerSelectButton>().Select(b => b.GetComponentInChildren<UnityEngine.UI.Text>().text));
        d.Click("Carol");
        Assert.StartsWith("Alice has given 3 drinks to Carol.", Game.Text("AnnouncementText"));
        Assert.Equal(3, Game.Stats("Alice").drinksGiven);
        Assert.Equal(3, Game.Stats("Carol").drinksReceived);

        Game.TheLobby().playerTurn = 1;
        // At Bob's turn a red five gives 5, and Alice's client names the giver in its header.
        d.Send("Bob", "CmdFlipCard", "D5");
        d.Wait(4.5f);
        d.Send("Bob", "CmdGiveDrinks", "Alice", "5");
        Assert.Equal("Bob gave you 5 drinks.", Game.Text("Header"));

        Game.TheLobby().playerTurn = 0;
        Game.Draw(d, "HA");
        d.Click("Alice");
        Assert.Contains("drinks to.. themselves?", Game.Text("AnnouncementText"));
    }

    [Fact]
    public void ThreeMakesThePlayerInTurnAndTheNextTwoDrinkOneTwoThree()
    {
        var d = Game.Started("Bob", "Carol");
        Game.TheLobby().playerTurn = 1;
        Game.Draw(d, "S3");
        Assert.Equal("Bob Drink 1,\r\nCarol Drink 2,\r\nAlice Drink 3", Game.Text("AnnouncementText"));
        Assert.Equal("1-2-3: Drink 3", Game.Text("Header"));
        Assert.Equal("1,2,3 drinks to Bob, Carol, Alice", Game.Text("EventLog"));
        // From Bob at seat 1 the counts run 1, 2, 3 in seat order, so by name Alice, Bob and Carol
        // have 3, 1 and 2.
        Assert.Equal(new[] { 3, 1, 2 }, new[] { "Alice", "Bob", "Carol" }.Select(n => Game.Stats(n).totalDrinks));
    }

    [Fact]
    public void StatisticsCountBothWaysAndNameTheNemesisAndTheTarget()
    {
        Game.Started("Bob", "Carol");
        var stats = Object.FindObjectOfType<Statistics>();
        uint alice = Game.Player("Alice").playerId, bob = Game.Player("Bob").playerId, carol = Game.Player("Carol").playerId;
        stats.UpdateInteractions(alice, bob, "giveDrinks", 3);
        stats.UpdateInteractions(alice, carol, "giveDrinks", 5);
        stats.UpdateInteractions(bob, alice, "giveVotes", 1);
        stats.UpdateStats(alice, "rulesBroken", 2);
        // The unknown stat name changes none of the checked counts.
        stats.UpdateStats(alice, "noSuchStat", 4);
        var a = Game.Stats("Alice");
        // Alice gave Carol 5 and Bob 3, so Carol is both her target and most drinks to. No one
        // gave Alice drinks, so her nemesis is 0.
        Assert.Equal((carol, carol, 0u, bob), (a.target, a.mostDrinksTo, a.nemesis, a.mostVotesFrom));
        // Giving drinks adds nothing to Alice's own total drinks.
        Assert.Equal((2, 1, 0), (a.rulesBroken, a.votesReceived, a.totalDrinks));
        var c = Game.Stats("Carol");
        Assert.Equal((alice, alice, 0u), (c.nemesis, c.mostDrinksFrom, c.target));
        Assert.Equal(alice, Game.Stats("Bob").mostVotesTo);
    }
}
