using Mirror;

/// <summary>
/// The game's network manager: a dropped client is marked inactive in the lobby before its
/// player object goes.
/// </summary>
public class CustomNetworkManager : NetworkManager
{
    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        UILobby lobby = FindObjectOfType<UILobby>();
        if (lobby)
        {
            lobby.OnDisconnected(conn);
        }
        base.OnServerDisconnect(conn);
    }
}
