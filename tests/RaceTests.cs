// Issue 8: the horse race.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Draws a black nine to open the horse race, then moves the four aces either by clicking the race
/// deck or by calling CardFlip with a suit directly. The tests follow the race from the camera
/// switch and the bets, through the checkpoints and the win, back to the main table. They also
/// check that the next race starts from a fresh face-down deck.
/// </summary>
public class RaceTests
{
    static Driver Race(params string[] others)
    {
        var d = Game.Started(others);
        Game.Draw(d, "C9");
        return d;
    }

    static Camera Cam(string name) => Object.FindObjectsOfType<Camera>().First(c => c.name == name);

    static GameObject[] RaceCards() => GameObject.FindGameObjectsWithTag("RaceCard");

    [Fact]
    public void BetsThenTheStackDrivesTheAcesUntilOneWinsAndTheLosersDrink()
    {
        var d = Race("Bob");
        Assert.True(Cam("RaceCamera").enabled);
        Assert.False(Cam("Main Camera").enabled);
        Assert.False(Game.Shown("BasicUI"));
        Assert.Equal(52, RaceCards().Length);
        var race = Object.FindObjectOfType<HorseRace>();
        // The five checkpoints stand 2.5 apart, and the aces start one step before the first, at
        // -92.9, as the later asserts show.
        Assert.Equal(new[] { -90.4f, -87.9f, -85.4f, -82.9f, -80.4f }, new[] { race.Checkpoint1, race.Checkpoint2, race.Checkpoint3, race.Checkpoint4, race.Checkpoint5 }.Select(c => c.transform.position.x));

        d.Click("Hearts");
        Assert.Equal("Waiting for player(s): \r\nBob\r\nto place their bets...", Game.Text("AnnouncementText"));
        d.Send("Bob", "CmdPlaceBets", "S");
        Assert.False(Game.Shown("AnnouncementWindow"));

        var aces = Object.FindObjectsOfType<MoveAce>();
        // Draws at most 47 times, stopping as soon as any ace passes x -78, beyond the last
        // checkpoint at -80.4.
        for (var i = 0; i < 47 && aces.All(a => a.transform.position.x < -78f); i++)
        {
            d.Click("RaceDeck");
            d.Wait(0.5f);
        }
        Assert.False(Cam("Main Camera").enabled);
        // The main camera and BasicUI come back only after a short delay following the win.
        d.Wait(2);
        Assert.True(Cam("Main Camera").enabled && Game.Shown("BasicUI"));
        var flipped = RaceCards().Select(c => c.GetComponent<Selectable>()).Where(s => s.faceUp && !s.inDeckPile).ToList();
        Assert.All(flipped, s => Assert.True(s.inDiscardPile));
        var log = Game.Text("EventLog");
        // Alice bet hearts and Bob spades, so the log names whoever lost, and the first loser
        // found is checked for 3 drinks.
        if (log.Contains("Alice")) Assert.Contains("Race losers: Alice", log);
        if (log.Contains("Bob")) Assert.Contains("Bob.", log);
        Assert.Equal(3, Game.Stats(log.Contains("Alice") ? "Alice" : "Bob").totalDrinks);

        Game.Draw(d, "D9");
        d.Wait(0.1f);
        Assert.Equal(52, RaceCards().Length);
        Assert.All(RaceCards(), c => Assert.False(c.GetComponent<Selectable>().faceUp));
        Assert.Equal(-92.9f, GameObject.Find("AceOfHearts").transform.position.x, 3);
    }

    [Fact]
    public void ACheckpointSendsItsSuitBackAndTheFirstAceToSixWins()
    {
        var d = Race("Bob");
        d.Click("Spades");
        d.Send("Bob", "CmdPlaceBets", "S");
        var race = Object.FindObjectOfType<HorseRace>();
        foreach (var suit in new[] { "H", "S", "D", "C" })
        {
            // One card of each suit moves every ace once, which turns the first checkpoint, and
            // the ace of that checkpoint's suit goes back to the start.
            race.CardFlip(suit);
            d.Wait(0.5f);
        }
        var checkpoint = race.Checkpoint1.GetComponent<Selectable>();
        Assert.True(checkpoint.faceUp);
        Assert.False(race.Checkpoint2.GetComponent<Selectable>().faceUp);
        var ace = GameObject.Find("AceOf" + new[] { "Hearts", "Spades", "Diamonds", "Clubs" }.First(s => s[0].ToString() == checkpoint.suit));
        Assert.Equal(-92.9f, ace.transform.position.x, 3);

        // Six spade flips bring spades to the win whether or not the checkpoint sent it back.
        for (var i = 0; i < 6; i++)
        {
            race.CardFlip("S");
            d.Wait(0.5f);
        }
        // Cards after the win change nothing: hearts reaching six start no second end.
        for (var i = 0; i < 6; i++) race.CardFlip("H");
        d.Wait(3);
        // Both players bet spades, so nobody loses, the race is logged once and the turn passes
        // from Alice to seat 1.
        Assert.Equal("Everyone got it right!", Game.Text("AnnouncementText"));
        Assert.Single(Regex.Matches(Game.Text("EventLog"), "Race:"));
        Assert.Equal(1, Game.TheLobby().playerTurn);
    }
}
