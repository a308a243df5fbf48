// Stand-in for Mirror, the networking library: not Mirror. One process is the host (server and
// local client share the scene's objects); every other player is a remote client whose messages
// the host program hands in through RemoteClient. There is no weaver: a [Command], [ClientRpc] or
// [TargetRpc] method runs its body there and then, as Mirror does for the host's own calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }

    public class NetworkConnection
    {
        public int connectionId;
        public NetworkIdentity identity;
        public override string ToString() => "connection(" + connectionId + ")";
    }

    public class NetworkConnectionToClient : NetworkConnection { }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId;
        public NetworkConnectionToClient connectionToClient;

        void OnDestroy()
        {
            if (netId != 0 && NetworkClient.spawned.TryGetValue(netId, out var id) && ReferenceEquals(id, this))
                NetworkClient.spawned.Remove(netId);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public uint netId => netIdentity.netId;
        public bool isServer => NetworkServer.active;
        public bool isClient => NetworkClient.active;
        public bool isLocalPlayer => NetworkClient.connection != null && ReferenceEquals(NetworkClient.connection.identity, netIdentity);
        public NetworkConnectionToClient connectionToClient => netIdentity.connectionToClient;
        public virtual void OnStartClient() { }
    }

    public static class NetworkServer
    {
        public static bool active;
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static NetworkConnectionToClient localConnection;
        static uint nextNetId = 1;
        internal static int nextConnectionId = 1;

        /// <summary>Gives the object a netId, enters it in NetworkClient.spawned and starts it on the client.</summary>
        public static void Spawn(GameObject obj)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity.netId != 0) return;
            identity.netId = nextNetId++;
            NetworkClient.spawned[identity.netId] = identity;
            if (NetworkClient.active)
                foreach (var behaviour in obj.GetComponentsOfType<NetworkBehaviour>()) behaviour.OnStartClient();
        }

        /// <summary>Spawns each scene object with a NetworkIdentity that has no netId yet.</summary>
        public static bool SpawnObjects()
        {
            foreach (var identity in Resources.FindObjectsOfTypeAll<NetworkIdentity>()) Spawn(identity.gameObject);
            return true;
        }

        /// <summary>Stops the server and the local client and forgets every connection and object.</summary>
        public static void Shutdown()
        {
            foreach (var identity in NetworkClient.spawned.Values.ToList())
                if (identity && identity.connectionToClient != null) Object.Destroy(identity.gameObject);
            NetworkClient.spawned.Clear();
            connections.Clear();
            localConnection = null;
            NetworkClient.connection = null;
            active = NetworkClient.active = false;
        }

        internal static void Reset()
        {
            Shutdown();
            nextNetId = 1;
            nextConnectionId = 1;
        }

        /// <summary>Makes the connection's player object from the player prefab and spawns it.</summary>
        internal static GameObject AddPlayer(NetworkConnectionToClient conn)
        {
            connections[conn.connectionId] = conn;
            var player = Object.Instantiate(NetworkManager.singleton.playerPrefab);
            conn.identity = player.GetComponent<NetworkIdentity>();
            conn.identity.connectionToClient = conn;
            Spawn(player);
            return player;
        }
    }

    static class GameObjectExtensions
    {
        internal static IEnumerable<T> GetComponentsOfType<T>(this GameObject go) => go.components.OfType<T>().ToList();
    }

    public static class NetworkClient
    {
        public static bool active;
        public static NetworkConnection connection;
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public string onlineScene = "";
        public string offlineScene = "";

        void Awake()
        {
            if (singleton && singleton != this)
            {
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>Loads the online scene, spawns its objects and makes the host's own player.</summary>
        public void StartHost()
        {
            NetworkServer.active = NetworkClient.active = true;
            NetworkServer.localConnection = new NetworkConnectionToClient { connectionId = 0 };
            NetworkClient.connection = NetworkServer.localConnection;
            if (onlineScene != "") SceneManager.LoadScene(onlineScene);
            NetworkServer.SpawnObjects();
            NetworkServer.AddPlayer(NetworkServer.localConnection);
        }

        /// <summary>
        /// Joins a host on this machine: its server runs in this process and the local client joins
        /// it. Any other address fails to connect.
        /// </summary>
        public void StartClient()
        {
            if (networkAddress != "localhost" && networkAddress != "127.0.0.1")
            {
                Debug.Log("Client failed to connect to " + networkAddress + ": no host there.");
                return;
            }
            StartHost();
        }

        public void StopHost() => Stop();

        public void StopClient() => Stop();

        void Stop()
        {
            NetworkServer.Shutdown();
            if (offlineScene != "") SceneManager.LoadScene(offlineScene);
        }

        /// <summary>Destroys the player object of a client that left.</summary>
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            if (conn.identity) Destroy(conn.identity.gameObject);
        }

        internal static void Reset() => singleton = null;
    }

    /// <summary>
    /// A list kept in sync by Mirror; Callback fires on every change.
    /// </summary>
    public class SyncList<T> : IEnumerable<T>
    {
        public enum Operation { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVEAT, OP_SET }
        public delegate void SyncListChanged(Operation op, int itemIndex, T oldItem, T newItem);
        public event SyncListChanged Callback;
        readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public T this[int index]
        {
            get => items[index];
            set
            {
                var old = items[index];
                items[index] = value;
                Callback?.Invoke(Operation.OP_SET, index, old, value);
            }
        }

        public void Add(T item)
        {
            items.Add(item);
            Callback?.Invoke(Operation.OP_ADD, items.Count - 1, default, item);
        }

        public void RemoveAt(int index)
        {
            var old = items[index];
            items.RemoveAt(index);
            Callback?.Invoke(Operation.OP_REMOVEAT, index, old, default);
        }

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// The host's side of the other players: each is a remote client on this machine that connects,
    /// sends commands and disconnects, as its messages would reach the host's server.
    /// </summary>
    public static class RemoteClient
    {
        /// <summary>
        /// A new connection and player object (OnStartClient on the host's copy), then the join
        /// command that the remote client's own OnStartClient sends with its name and guid.
        /// </summary>
        public static NetworkConnectionToClient Connect(string playerName, string guid)
        {
            var conn = new NetworkConnectionToClient { connectionId = NetworkServer.nextConnectionId++ };
            var player = NetworkServer.AddPlayer(conn);
            var join = Commands(player).First(m => m.Name == "CmdJoinGame");
            var lobbyType = join.GetParameters()[0].ParameterType;
            Send(conn, "CmdJoinGame", Object.FindObjectOfType(lobbyType), playerName, guid);
            return conn;
        }

        /// <summary>The command names the player object answers to, private ones too.</summary>
        public static IEnumerable<MethodInfo> Commands(GameObject player) =>
            player.GetComponentsOfType<NetworkBehaviour>().SelectMany(b => b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.Name.StartsWith("Cmd"));

        /// <summary>Runs the command on that client's player object, on the server.</summary>
        public static void Send(NetworkConnectionToClient conn, string command, params object[] args)
        {
            var player = conn.identity.gameObject;
            var method = Commands(player).First(m => m.Name == command && m.GetParameters().Length == args.Length);
            var target = player.GetComponentsOfType<NetworkBehaviour>().First(b => method.DeclaringType.IsInstanceOfType(b));
            method.Invoke(target, args);
        }

        public static void Disconnect(NetworkConnectionToClient conn)
        {
            NetworkManager.singleton.OnServerDisconnect(conn);
            NetworkServer.connections.Remove(conn.connectionId);
        }

        /// <summary>Forgets every network object, connection and the manager, for a new session.</summary>
        public static void Reset()
        {
            NetworkServer.Reset();
            NetworkManager.Reset();
        }
    }
}
