// Issue 3: the lobby.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void PlayersTakeSeatsInOrderAndAReturningGuidTakesBackItsSeat()
    {
        var d = Game.Lobby();
        d.Connect("Bob", "guid-bob");
        d.Connect("Carol");
        Assert.Equal(new[] { "Alice", "Bob", "Carol", "Waiting.." }, Enumerable.Range(1, 4).Select(i => Game.Text("LobbyCard" + i + "/Name")));
        Assert.True(Game.Shown("LobbyCard1/Edit"));
        Assert.False(Game.Shown("LobbyCard2/Edit"));
        // The list's non-public Callback delegate is read by reflection and must have exactly one
        // subscriber after three players have joined, so joining does not add extra change
        // handlers.
        var callback = (System.Delegate)typeof(Mirror.SyncList<PlayerData>).GetField("Callback", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.TheLobby().playerList);
        Assert.Single(callback.GetInvocationList());

        // A disconnect keeps Bob's entry with isActive false and shows his card as "Waiting..",
        // yet the seat stays his: Dave does not take card 2.
        d.Disconnect("Bob");
        Assert.False(Game.Player("Bob").isActive);
        Assert.Equal("Waiting..", Game.Text("LobbyCard2/Name"));
        d.Connect("Dave");
        Assert.Equal("Waiting..", Game.Text("LobbyCard2/Name"));
        // Reconnecting with the same guid reuses Bob's entry, so the list still counts 4 (Alice,
        // Bob, Carol, Dave) rather than 5, and Bob is back on card 2.
        d.Connect("Bob", "guid-bob");
        Assert.True(Game.Player("Bob").isActive);
        Assert.Equal(4, Game.TheLobby().playerList.Count);
        Assert.Equal("Bob", Game.Text("LobbyCard2/Name"));
    }

    [Fact]
    public void TheLadyCountFieldSetsHowManyLadiesThereAre()
    {
        var d = Game.Lobby("Bob");
        // With the count set to 1, after two queens exactly one player, Bob, holds the role.
        d.Type("LadyCountField", "1");
        Game.Start(d, "Bob");
        Game.Draw(d, "HQ");
        Game.Draw(d, "SQ");
        Assert.Equal(new[] { false, true }, new[] { "Alice", "Bob" }.Select(n => Game.Player(n).isLady));

        // A Lady's queen splits the role, but one Lady stays one: the second choice takes it.
        Game.TheLobby().playerTurn = 1;
        Game.Draw(d, "DQ");
        d.Send("Bob", "CmdChooseLady", "Bob");
        d.Send("Bob", "CmdChooseLady", "Alice");
        Assert.Equal(new[] { true, false }, new[] { "Alice", "Bob" }.Select(n => Game.Player(n).isLady));
    }

    [Fact]
    public void StartOnlyWhenTwoOrMoreAreAllReady()
    {
        var d = Game.Lobby();
        var start = Driver.Find("StartButton").GetComponent<Button>();
        // Alice alone and ready still leaves Start disabled, because fewer than two players are in
        // the lobby.
        d.Click("Ready");
        Assert.True(Game.Shown("LobbyCard1/ReadyOverlay"));
        Assert.False(start.interactable);
        d.Connect("Bob");
        d.Send("Bob", "CmdSetReady");
        Assert.True(start.interactable);
        // Clicking Ready again withdraws it, hiding the overlay and disabling Start once more.
        d.Click("Ready");
        Assert.False(Game.Shown("LobbyCard1/ReadyOverlay"));
        Assert.False(start.interactable);
    }

    [Fact]
    public void PortraitsWrapAndAHeldOneIsReserved()
    {
        var d = Game.Lobby("Bob", "Carol");
        d.Send("Bob", "CmdSetPortrait", "1");
        d.Click("LobbyCard1/Edit");
        var image = Driver.Find("LobbyCard1").GetComponent<Image>();
        Assert.Equal("Portrait0", image.sprite.name);
        // Previous from Portrait0 wraps to Portrait5, and two Nexts go 5 to 0 to 1, so the
        // portraits run 0 to 5.
        d.Click("LobbyCard1/Previous");
        Assert.Equal("Portrait5", image.sprite.name);
        d.Click("LobbyCard1/Next");
        d.Click("LobbyCard1/Next");
        Assert.Equal("Portrait1", image.sprite.name);
        // Portrait 1 is held by Bob, so it is shown as reserved and cannot be selected.
        Assert.True(Game.Shown("LobbyCard1/ReservedOverlay"));
        Assert.False(Game.Shown("LobbyCard1/Select"));
        // The server refuses a held portrait: Carol's portraitNumber reads 99 rather than 1.
        d.Send("Carol", "CmdSetPortrait", "1");
        Assert.Equal(99, Game.Player("Carol").portraitNumber);

        d.Click("LobbyCard1/Next");
        d.Click("LobbyCard1/Select");
        Assert.Equal(2, Game.Player("Alice").portraitNumber);
        Assert.Equal("Portrait2", image.sprite.name);
        Assert.True(Game.Shown("LobbyCard1/Edit"));
        d.Click("LobbyCard1/Edit");
        d.Click("LobbyCard1/Next");
        // Stepping away and back to her own portrait 2 shows no reserved overlay to Alice.
        d.Click("LobbyCard1/Previous");
        Assert.False(Game.Shown("LobbyCard1/ReservedOverlay"));

        d.Click("Ready");
        d.Send("Bob", "CmdSetReady");
        d.Send("Carol", "CmdSetReady");
        d.Click("Start game");
        // After start, Alice's in-game object shows her chosen portrait on its first child.
        var alice = Object.FindObjectsOfType<PlayerManager>().First(p => p.isLocalPlayer);
        Assert.Equal("Portrait2", alice.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void HostQuitsToTheStartMenu()
    {
        var d = Game.Lobby("Bob");
        d.Click("Quit");
        // The short wait lets the quit finish before the lobby, start menu and server state are
        // checked.
        d.Wait(0.1f);
        Assert.Null(Object.FindObjectOfType<UILobby>());
        Assert.True(Game.Shown("StartMenu"));
        Assert.False(Mirror.NetworkServer.active);
    }
}
