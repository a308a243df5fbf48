// Issue 2: hosting and joining from the start menu.
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the start menu from a fresh driver with no session. Hosting and joining are refused
/// without a name, and a join to an unreachable address is refused while the start menu locks its
/// buttons for a while.
/// </summary>
public class StartTests
{
    [Fact]
    public void HostNeedsANameAndStartsTheLobby()
    {
        var d = new Driver();
        d.Click("Host");
        Assert.True(Game.Shown("NameAlert"));
        Assert.False(NetworkServer.active);
        d.Click("Close");
        Assert.False(Game.Shown("NameAlert"));

        d.Type("NameInput", "Alice");
        d.Type("AddressInput", "localhost");
        d.Click("Host");
        // A successful host stores both fields in PlayerPrefs.
        Assert.Equal("Alice", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("localhost", PlayerPrefs.GetString("IPAddress"));
        Assert.Equal("Alice", Game.Text("LobbyCard1/Name"));
        Assert.True(NetworkServer.active);
    }

    [Fact]
    public void JoinOnThisMachineAndNotElsewhere()
    {
        var d = new Driver();
        d.Click("Join");
        Assert.True(Game.Shown("NameAlert"));
        d.Type("NameInput", "Bob");
        d.Type("AddressInput", "otherhost");
        d.Click("Join");
        // Connecting to otherhost fails, so no client is active and the start menu stays open.
        Assert.False(NetworkClient.active);
        Assert.True(Game.Shown("StartMenu"));
        Assert.False(Driver.Find("JoinButton").GetComponent<Button>().interactable);
        Assert.False(Driver.Find("AddressInput").GetComponent<InputField>().interactable);
        // The lock ends between 4.9 and 5.2 seconds after the failed join.
        d.Wait(4.9f);
        Assert.False(Driver.Find("HostButton").GetComponent<Button>().interactable);
        d.Wait(0.3f);
        Assert.True(Driver.Find("JoinButton").GetComponent<Button>().interactable);

        d.Type("AddressInput", "localhost");
        d.Click("Join");
        Assert.True(NetworkClient.active);
        Assert.Equal("Bob", Game.Text("LobbyCard1/Name"));
    }
}
