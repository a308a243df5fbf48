// The host's input driver, shared by Program.cs and the tests: clicks, typing, waiting, the remote
// players' messages and the screen, over the Unity and Mirror stand-ins in stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Driver
{
    readonly Dictionary<string, NetworkConnectionToClient> remotes = new Dictionary<string, NetworkConnectionToClient>();

    /// <summary>A new session: fresh stand-ins, the scenes, and the start menu.</summary>
    public Driver()
    {
        Engine.Reset();
        RemoteClient.Reset();
        UnityEngine.Random.InitState(0);
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Offline);
        Engine.Frame();
    }

    /// <summary>An active object by name, or by a path of names such as "LobbyCard2/Edit".</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Split('/');
        var found = Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == parts[0]);
        foreach (var part in parts.Skip(1))
            found = found.SelectMany(Descendants).Where(t => t.gameObject.name == part && t.gameObject.activeInHierarchy);
        return found.Select(t => t.gameObject).FirstOrDefault();
    }

    static IEnumerable<Transform> Descendants(Transform t)
    {
        for (var i = 0; i < t.childCount; i++)
        {
            yield return t.GetChild(i);
            foreach (var d in Descendants(t.GetChild(i))) yield return d;
        }
    }

    /// <summary>
    /// Clicks an object by name or a button by its label ("SnitchTargets/Bob": within an object):
    /// a Button runs onClick when it is interactable; anything else gets the mouse at its position.
    /// </summary>
    public void Click(string nameOrLabel)
    {
        var cut = nameOrLabel.LastIndexOf('/');
        var within = cut < 0 ? null : Find(nameOrLabel.Substring(0, cut));
        var label = nameOrLabel.Substring(cut + 1);
        var go = Find(nameOrLabel) ?? Object.FindObjectsOfType<Button>()
            .FirstOrDefault(b => Label(b) == label && (cut < 0 || within != null && Descendants(within.transform).Contains(b.transform)))?.gameObject;
        if (go == null) throw new ArgumentException("nothing to click named " + nameOrLabel);
        var button = go.GetComponent<Button>();
        if (button != null)
        {
            // The event system logs an exception in a listener, as Unity's does.
            try
            {
                if (button.interactable && button.enabled) button.onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        else
        {
            Engine.Click(go.transform.position);
        }
        Engine.Frame();
    }

    /// <summary>The mouse goes down on an object, moves to (x, y) and comes up.</summary>
    public void Drag(string name, float x, float y)
    {
        var go = Find(name) ?? throw new ArgumentException("nothing to drag named " + name);
        var pressed = Engine.Click(go.transform.position);
        Engine.Frame();
        Engine.Drag(pressed, new Vector3(x, y, 0));
        Engine.Frame();
    }

    static string Label(Button b) => b.GetComponentInChildren<Text>()?.text;

    /// <summary>Types into an input field, then ends the edit.</summary>
    public void Type(string field, string text)
    {
        var input = Find(field)?.GetComponent<InputField>() ?? throw new ArgumentException("no input field named " + field);
        if (!input.interactable) return;
        input.text = text;
        input.onEndEdit.Invoke(text);
        Engine.Frame();
    }

    public void Wait(float seconds) => Engine.Wait(seconds);

    /// <summary>A remote client on this machine connects with a name and a guid.</summary>
    public void Connect(string name, string guid = null)
    {
        remotes[name] = RemoteClient.Connect(name, guid ?? Guid.NewGuid().ToString());
        Engine.Frame();
    }

    /// <summary>
    /// A remote player sends a PlayerManager command; a uint argument may be a player's or an
    /// object's name, meaning its id.
    /// </summary>
    public void Send(string player, string command, params string[] args)
    {
        var conn = remotes[player];
        var method = RemoteClient.Commands(conn.identity.gameObject).First(m => m.Name == command && m.GetParameters().Length == args.Length);
        var values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        RemoteClient.Send(conn, command, values);
        Engine.Frame();
    }

    public void Disconnect(string player)
    {
        RemoteClient.Disconnect(remotes[player]);
        remotes.Remove(player);
        Engine.Frame();
    }

    object Convert(string arg, Type type)
    {
        if (type == typeof(uint)) return uint.TryParse(arg, out var id) ? id : Id(arg);
        if (type == typeof(int)) return int.Parse(arg, CultureInfo.InvariantCulture);
        if (type == typeof(bool)) return bool.Parse(arg);
        if (type == typeof(float)) return float.Parse(arg, CultureInfo.InvariantCulture);
        return arg;
    }

    /// <summary>The id of a player (by name) or of a spawned object (by name).</summary>
    public uint Id(string name)
    {
        var lobby = Object.FindObjectOfType<UILobby>();
        if (lobby) foreach (var p in lobby.playerList) if (p.playerName == name) return p.playerId;
        return NetworkClient.spawned.Values.First(i => i && i.gameObject.name == name).netId;
    }

    /// <summary>Each active text on screen by its object's name, then the players with their ids.</summary>
    public SortedDictionary<string, string> Screen()
    {
        var screen = new SortedDictionary<string, string>(StringComparer.Ordinal);
        void Add(Component c, string text)
        {
            var key = c.transform.parent ? c.transform.parent.gameObject.name + "/" + c.gameObject.name : c.gameObject.name;
            while (screen.ContainsKey(key)) key += "'";
            screen[key] = text;
        }
        foreach (var t in Object.FindObjectsOfType<Text>()) if (t.enabled && t.text != "") Add(t, t.text);
        foreach (var t in Object.FindObjectsOfType<TMP_Text>()) if (t.enabled && t.text != "") Add(t, t.text);
        foreach (var f in Object.FindObjectsOfType<InputField>()) Add(f, "[" + f.text + "]");
        var lobby = Object.FindObjectOfType<UILobby>();
        if (lobby)
            for (var i = 0; i < lobby.playerList.Count; i++)
            {
                var p = lobby.playerList[i];
                screen["player " + p.playerId] = p.playerName + (p.isActive ? "" : " (inactive)") + (p.isReady ? " ready" : "") + (p.isLady ? " lady" : "") + (p.portraitNumber != 99 ? " portrait " + p.portraitNumber : "") + (lobby.playerTurn == i ? " (turn)" : "");
            }
        return screen;
    }

    /// <summary>Runs one input line; false for a line it does not know.</summary>
    public bool Run(string line)
    {
        var words = Split(line);
        if (words.Count == 0 || words[0].StartsWith("#")) return true;
        var rest = words.Skip(1).ToArray();
        switch (words[0])
        {
            case "click": Click(string.Join(" ", rest)); return true;
            case "drag": Drag(rest[0], float.Parse(rest[1], CultureInfo.InvariantCulture), float.Parse(rest[2], CultureInfo.InvariantCulture)); return true;
            case "type": Type(rest[0], string.Join(" ", rest.Skip(1))); return true;
            case "wait": Wait(float.Parse(rest[0], CultureInfo.InvariantCulture)); return true;
            case "connect": Connect(rest[0], rest.Length > 1 ? rest[1] : null); return true;
            case "send": Send(rest[0], rest[1], rest.Skip(2).ToArray()); return true;
            case "disconnect": Disconnect(rest[0]); return true;
            case "screen": return true;
            default: return false;
        }
    }

    static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = "";
        var quoted = false;
        var any = false;
        foreach (var ch in line.Trim())
        {
            if (ch == '"') { quoted = !quoted; any = true; }
            else if (ch == ' ' && !quoted) { if (any) words.Add(word); word = ""; any = false; }
            else { word += ch; any = true; }
        }
        if (any) words.Add(word);
        return words;
    }
}
