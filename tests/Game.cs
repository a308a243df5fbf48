// Test helpers: a fresh session through the example's scenes and input driver.
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    /// <summary>Alice hosts; the others join as remote clients.</summary>
    public static Driver Lobby(params string[] others)
    {
        var d = new Driver();
        d.Type("NameInput", "Alice");
        d.Click("Host");
        foreach (var name in others) d.Connect(name);
        return d;
    }

    /// <summary>Everyone ready, the game started with the turn at seat 0 (Alice), the cards dealt.</summary>
    public static Driver Started(params string[] others) => Start(Lobby(others), others);

    /// <summary>The lobby's players get ready and the game starts as in Started.</summary>
    public static Driver Start(Driver d, params string[] others)
    {
        d.Click("Ready");
        foreach (var name in others) d.Send(name, "CmdSetReady");
        d.Click("Start game");
        d.Wait(4);
        d.Click("Deal cards");
        TheLobby().playerTurn = 0;
        return d;
    }

    public static UILobby TheLobby() => Object.FindObjectOfType<UILobby>();

    public static string Text(string path) => Driver.Find(path)?.GetComponent<Text>()?.text;

    public static bool Shown(string path) => Driver.Find(path) != null;

    /// <summary>Puts the named table card on top of the deck and draws it, then waits out the announcement.</summary>
    public static void Draw(Driver d, string card, float wait = 4.5f)
    {
        var top = Object.FindObjectsOfType<DragNDrop>().Min(c => c.transform.position.z);
        var go = Object.FindObjectsOfType<DragNDrop>().First(c => c.name == card).gameObject;
        go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, top - 0.01f);
        d.Click("Deck");
        d.Wait(wait);
    }

    public static PlayerStats Stats(string name) => Object.FindObjectOfType<Statistics>().GetPlayerStatistics().First(s => s.playerName == name);

    public static PlayerData Player(string name) => TheLobby().getPlayerList().First(p => p.playerName == name);
}
