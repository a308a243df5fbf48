// Issue 6: the slapper, the slapper card (Maneeri) and the waterfall.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Covers three drink events: a drawn four starts a slapper at once, an eight is kept as a Maneeri
/// card that starts one later, and a seven starts a waterfall. Remote players act through their
/// commands and Alice through clicks. Each test checks the announcement, the statistics or the turn
/// that follows.
/// </summary>
public class SlapperTests
{
    [Fact]
    public void TheLastToSlapDrinksThree()
    {
        var d = Game.Started("Bob", "Carol");
        Game.Draw(d, "D4", 0.5f);
        Assert.True(Game.Shown("SlapperDimmer"));
        var place = Driver.Find("SlapButton").GetComponent<RectTransform>();
        // Equal anchors pin the button to a single point, and the non-zero offset shows it sits
        // away from that anchor.
        Assert.Equal(place.anchorMin, place.anchorMax);
        Assert.NotEqual(Vector2.zero, place.anchoredPosition);
        d.Send("Bob", "CmdSlapperCompleted");
        // Alice slaps after Bob, which leaves Carol as the only player still looking.
        d.Click("Slap!");
        Assert.False(Game.Shown("SlapButton") || Game.Shown("SlapperDimmer"));
        Assert.Equal("Waiting for player(s): \r\nCarol\r\nto find the button...", Game.Text("AnnouncementText"));
        d.Send("Carol", "CmdSlapperCompleted");
        Assert.Equal("Carol was the slowest. Drink 3", Game.Text("AnnouncementText"));
        Assert.Equal(3, Game.Stats("Carol").totalDrinks);
    }

    [Fact]
    public void AnEightIsASlapperCardForLater()
    {
        var d = Game.Started("Bob");
        Game.Draw(d, "H8");
        // The eight adds one to Alice's count instead of starting a slapper, while the deck still
        // counts the card as drawn.
        Assert.Equal(1, Game.Player("Alice").counter8);
        Assert.Equal("x1", Driver.Find("Counter8").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(51, Object.FindObjectOfType<TheLadyScript>().cardsLeftInDeck);
        // Bob holds no eight, so his click starts nothing.
        d.Send("Bob", "CmdManeeriClicked");
        Assert.False(Game.Shown("SlapButton"));

        d.Click("Maneeri");
        Assert.True(Game.Shown("SlapButton"));
        Assert.Equal(0, Game.Player("Alice").counter8);
        Assert.False(Game.Shown("Maneeri") || Game.Shown("Counter8"));
        // While the slapper runs, Bob's flip of a deck card is ignored.
        d.Send("Bob", "CmdFlipCard", "S5");
        Assert.False(Driver.Find("S5").GetComponent<Selectable>().faceUp);
        d.Click("Slap!");
        d.Send("Bob", "CmdSlapperCompleted");
        Assert.Equal("Bob was the slowest. Drink 3", Game.Text("AnnouncementText"));
        // Playing the eight draws nothing and leaves the turn with Bob, where the earlier draw
        // passed it.
        Assert.Equal(51, Object.FindObjectOfType<TheLadyScript>().cardsLeftInDeck);
        Assert.Equal(1, Game.TheLobby().playerTurn);
    }

    [Fact]
    public void TheWaterfallRunsInSeatOrderFromThePlayerInTurn()
    {
        var d = Game.Started("Bob", "Carol");
        // With the turn at Bob, the waterfall is his to start, so Alice's start button stays
        // hidden and the rows run Bob, Carol, Alice, wrapping past the last seat.
        Game.TheLobby().playerTurn = 1;
        Game.Draw(d, "S7");
        Assert.False(Game.Shown("WaterfallStart"));
        Assert.Equal("Waiting for Bob\nto start the waterfall ...", Game.Text("WaterfallStatus"));
        var rows = Driver.Find("WaterfallWindow").transform;
        Assert.Equal(new[] { "Bob", "Carol", "Alice" }, Enumerable.Range(0, 3).Select(i => rows.GetChild(rows.childCount - 3 + i).GetChild(0).GetComponent<Text>().text));
        d.Send("Bob", "CmdStartCountdown");
        Assert.Equal("5", Game.Text("WaterfallStatus"));
        d.Wait(2);
        // Cancelling two seconds in stops the countdown, and the restart counts the full five
        // again before the drink timer appears.
        d.Send("Bob", "CmdCancelCountdown");
        Assert.StartsWith("Countdown canceled.", Game.Text("WaterfallStatus"));
        d.Send("Bob", "CmdStartCountdown");
        d.Wait(5.2f);
        Assert.True(Game.Shown("DrinkTimer"));
        Assert.True(Game.Shown("WF" + Game.Player("Alice").playerId));
        d.Wait(2);
        d.Send("Bob", "CmdStopWaterfallTurn");
        Assert.Equal("DONE", rows.Find("WF" + Game.Player("Bob").playerId).GetChild(1).GetComponent<Image>().sprite.name);
        d.Wait(1);
        d.Send("Carol", "CmdStopWaterfallTurn");
        Assert.False(Game.Shown("WaterfallWindow"));
        // The time runs from the countdown's end, 0.2 seconds before the first wait, through the 2
        // and 1 second waits to Carol's stop, about 3.2 seconds.
        Assert.Matches(@"^This waterfall took 3\.\d+ seconds\.$", Game.Text("AnnouncementText"));
        Assert.Contains("Waterfall started by Bob took", Game.Text("EventLog"));

        Game.TheLobby().playerTurn = 0;
        Game.Draw(d, "H7");
        d.Click("Start waterfall");
        d.Click("Cancel waterfall");
        Assert.True(Game.Shown("WaterfallStart"));
        // The second waterfall's timer starts afresh and counts every player's stop.
        d.Click("Start waterfall");
        d.Wait(5.2f);
        Assert.Equal("00 : 00", Game.Text("DrinkTimer"));
        d.Click("Stop drinking");
        d.Wait(1.5f);
        Assert.Equal("00 : 01", Game.Text("DrinkTimer"));
    }
}
