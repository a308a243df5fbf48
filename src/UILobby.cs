/*
 * Runs the networked lobby and the shared player roster for a Mirror card game. The roster is a
 * server-owned SyncList of PlayerData, holding each player's name, net id, ready flag, seat,
 * portrait index, eight counter, lady status and reconnect guid. Server methods change an entry by
 * building a whole new PlayerData and writing it back at its index. Client RPCs then read the list
 * to place player objects and to set portrait sprites, crowns and name labels. Joins, rejoins by
 * guid and disconnects edit the roster, and StartGame seats players, spawns game objects and draws
 * a random first turn. Queen and eight card events update lady slots and counters.
 */
using Mirror;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System;

public class UILobby : NetworkBehaviour
 {
    [SerializeField] private Button readyButton = null;
    [SerializeField] private Button startGameButton= null;
    [SerializeField] private Button quitGameButton = null;
    /// <summary>
    /// Text that StartGame parses into numberOfLadies. Text that does not parse leaves the current
    /// value unchanged.
    /// </summary>
    [SerializeField] private InputField LadyCountField = null;
    /// <summary>
    /// Lady slots. A value equal to a default new PlayerData() marks an empty slot, and the lady
    /// logic tests against that. A filled slot holds the entry as it was when chosen, and later
    /// code reads only its playerId.
    /// </summary>
    [SerializeField] private PlayerData firstLady= new PlayerData();
    [SerializeField] private PlayerData secondLady = new PlayerData();
    /// <summary>
    /// 1 allows a single lady, so each new queen replaces firstLady. Any other value lets firstLady
    /// and secondLady both be filled.
    /// </summary>
    [SerializeField] private int numberOfLadies = 2;
    /// <summary>
    /// Roster written on the server and synced to clients. An entry changes only by assigning a
    /// rebuilt PlayerData at its index, which SyncList records as OP_SET. The index also selects
    /// the matching lobby card and is the value range of playerTurn.
    /// </summary>
    [SerializeField] public readonly SyncList<PlayerData> playerList = new SyncList<PlayerData>();
    /// <summary>
    /// Indexed in step with playerList. HandleLobbyPlayersStateChanged skips any index past this
    /// array's length.
    /// </summary>
    [SerializeField] private LobbyPlayerCard[] lobbyPlayerCards = null;
    /// <summary>
    /// Buffer reused by getPlayerList and refilled on each call.
    /// </summary>
    public List<PlayerData> normalPlayerList = new List<PlayerData> {};
    [SyncVar]public bool gameInProgress = false;
    [SerializeField] private GameObject loadingScreen = null;
    /// <summary>
    /// An entry's portraitNumber indexes both this list and ladyPortraits. 99 means no portrait has
    /// been chosen.
    /// </summary>
    [SerializeField] public List<Sprite> portraitList = new List<Sprite>();
    [SerializeField] public List<Sprite> ladyPortraits = new List<Sprite>();
    /// <summary>
    /// Maps a player's guid to the connection it joined on. Entries are written only for first-time
    /// joins.
    /// </summary>
    Dictionary<string, NetworkConnectionToClient> connectionToId = new Dictionary<string, NetworkConnectionToClient>();
    /// <summary>
    /// Index into playerList of the player whose turn it is. It starts at 999 before the first
    /// draw, and SetNextPlayer wraps it to 0 from there.
    /// </summary>
    [SyncVar]public int playerTurn = 999;
    /// <summary>
    /// Set in Start. Because of DontDestroyOnLoad, the object and this reference survive scene
    /// loads.
    /// </summary>
    public static UILobby instance;
    /// <summary>
    /// Found with FindObjectOfType on first use and cached.
    /// </summary>
    private EventHandler eventHandler;
    private ViewManager viewManager;
    /// <summary>
    /// Scratch seat written by PlacePlayers. It keeps the last chosen value between loop
    /// iterations.
    /// </summary>
    private Vector3 newPosition;
    public List<GameObject> spawnedObjects = new List<GameObject>();
    
    

    /// <summary>
    /// This function is called when the host of the game presses the start game button
    /// </summary>
    public void StartGame()
    {
        // On a client this only hides the lobby panel (child 0) and shows the quit button, and
        // only once the synced gameInProgress is true.
        if(!isServer)
        {   
            if (gameInProgress)
            {
                transform.GetChild(0).gameObject.SetActive(false);
                quitGameButton.gameObject.SetActive(true);
            }

            return; // If an user that is not the host presses the button, nothing happens
        }
        // A failed parse keeps the previous count. For example, "abc" leaves the value at 2.
        if (int.TryParse(LadyCountField.text, out int ladies)) numberOfLadies = ladies;
        // Clients hide the lobby and show loading first. PlacePlayers then writes seats into
        // playerList before RpcPlacePlayers reads them. gameInProgress is set before the list
        // refresh and the first-turn draw.
        RpcStartGame();
        PlacePlayers();
        FindObjectOfType<Spawner>().SpawnScriptObjects();
        FindObjectOfType<Statistics>().InitializeStatistics();
        gameInProgress = true;
        RpcPlacePlayers();
        RpcUpdatePlayerList();
        GetPlayerOrder();
    }
    /// <summary>
    /// This is called sequentially by StartGame on the server to then be called on the clients
    /// </summary>
    [ClientRpc]
    void RpcStartGame()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        quitGameButton.gameObject.SetActive(true);
        loadingScreen.SetActive(true);
    }
    private void Start() {
        // Subscribes once. OnSceneLoaded then runs on every later scene load while this object
        // lives.
        instance = this;
        DontDestroyOnLoad(transform.gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    /// <summary>
    /// Calls login state change, toggling the players : ready state
    /// </summary>
    public void ToggleReady()
    {
        PlayerManager.localPlayer.SetReady();
    }
    

    /// <summary>
    /// This function spawns all the required objects when the scene is changed to the main scene
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="mode"></param>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        
            // Only the main game scene triggers spawning. NetworkServer.SpawnObjects spawns the
            // scene's network objects, and after that the snitching window is set up.
            if (scene.name == "MainScene")
            {
                
                Debug.Log("### spawning objects");

                NetworkServer.SpawnObjects();

                Debug.Log("### objects spawned");

                FindObjectOfType<ViewManager>().SetupSnitchingWindow();
            }

    }
    /// <summary>
    /// This function makes the server call SpawnObjects to spawn all the objects that are active at the moment of the calling
    /// </summary>
    /// <param name="conn"></param>
    [Server]
    public void SpawnObjectsForPlayer(NetworkConnection conn)
    {
        // conn is not used. The call spawns for the whole server rather than for one connection.
        NetworkServer.SpawnObjects();
    }
    /// <summary>
    /// This function adds a gameObject to the list of all currently online gameObjects
    /// </summary>
    /// <param name="gameObject"></param>
    [Server]
    public void AddSpawnedObjectToList(GameObject  gameObject)
    {
        // The Contains check keeps each object in the list at most once.
        if(!spawnedObjects.Contains(gameObject))
        {
            spawnedObjects.Add(gameObject);
        }

                 
    }
    /// <summary>
    /// This function removes a gameObject from the list of all currently online gameObjects
    /// </summary>
    /// <param name="gameObject"></param>
    [Server]
    public void RemoveSpawnedObjectFromList(GameObject  gameObject)
    {
        // Null or unknown objects leave the list unchanged.
        if(gameObject != null && spawnedObjects.Contains(gameObject))
        {
            spawnedObjects.Remove(gameObject);
        }

                 
    }
    /// <summary>
    /// This function toggles the playerReady of the player when needed
    /// </summary>
    /// <param name="netId"></param>
    [Server]
    public void TogglePlayerReady(uint netId)
    {
        // Linear scan by net id. The first match has its isReady flipped, for example false
        // becomes true, and the method returns. No match changes nothing.
        for(var i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].playerId == netId) 
            {
               // Every field is copied except isReady. The write through the indexer is what syncs
               // the change.
               playerList[i] = new PlayerData {playerName = playerList[i].playerName, playerId = playerList[i].playerId, isReady = !playerList[i].isReady,
                playerPos = playerList[i].playerPos, placeholderQ = playerList[i].placeholderQ, counter8 = playerList[i].counter8, isLady = playerList[i].isLady,
                 isActive = playerList[i].isActive, guid = playerList[i].guid, portraitNumber = playerList[i].portraitNumber };
                return;
            }
        }
    }
    /// <summary>
    /// This function checks if everyone is ready, to enable the start game button
    /// </summary>
    /// <returns>True if everyone is ready</returns>
    private bool IsEveryoneReady()
    {
        // Fewer than two entries never counts as ready, so a host alone cannot start. Inactive
        // entries still count and must also be ready.
        if (playerList.Count < 2)
        {
            return false;
        }
        foreach(var player in playerList)
        {
            
            if (player.isReady == false)
            {
        
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// This function updates the lobby card, the start button and the player's Maneeri when the player list changes
    /// </summary>
    public void HandleLobbyPlayersStateChanged(SyncList<PlayerData>.Operation op, int index, PlayerData oldItem, PlayerData newItem)
    {
        // Only additions and replacements refresh a card. Removals and clears leave cards
        // untouched. For example, index 6 with six cards returns here.
        if ((op != SyncList<PlayerData>.Operation.OP_ADD && op != SyncList<PlayerData>.Operation.OP_SET) || index >= lobbyPlayerCards.Length)
        {
            return;
        }
        // An inactive player's card stays as OnDisconnected left it, until their guid comes back.
        if (newItem.isActive) lobbyPlayerCards[index].UpdatePlayerCard(newItem);
        // Recomputed on each add or set, so readying, portrait and seat changes all refresh the
        // button.
        startGameButton.interactable = IsEveryoneReady();
        // Finds the player object whose NetworkIdentity netId matches and pushes its counter8.
        // Changes from CardAssignedToPlayer and RemoveSlapper reach the Maneeri display here
        // whenever this handler runs for that entry.
        foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
        {
            if (player.GetComponent<NetworkIdentity>().netId == newItem.playerId)
            {
                player.GetComponentInChildren<Maneeri>(true).UpdateCounter(newItem.counter8);
                break;
            }
        }
    }
    
    /// <summary>
    /// This function adds a new player to the playerList when a new player joins, if the game still hasn't started, or refreshes the player status 
    /// when a player rejoins
    /// </summary>
    /// <param name="name"></param>
    /// <param name="guid"></param>
    /// <param name="netId"></param>
    [Server]    
    public void newPlayerJoined(string name,string guid,uint netId)
    {
        bool firstTimePlaying = true;
        // Picks the connection whose spawned identity has this netId. With no match,
        // FirstOrDefault yields a default pair, so Value is null instead of throwing.
        NetworkConnectionToClient tempNetworkConnection = NetworkServer.connections.Where(c => c.Value.identity != null && c.Value.identity.netId == netId).FirstOrDefault().Value;
        // Rejoin check. If the guid is already in the list, the entry is reused with the new name
        // and netId and marked active. It keeps its ready state, seat, counter, lady state and
        // portrait.
        for(var i = 0; i < playerList.Count; i++)
        {   
            // Logs every guid and connection pair once per scanned entry. It changes no state.
            foreach(string key in connectionToId.Keys)
            {
                NetworkConnectionToClient value = connectionToId[key];
                Debug.Log(key + ": " + value);
            }

            if (guid == playerList[i].guid) 
            {
                firstTimePlaying = false;
                playerList[i] = new PlayerData {playerName = name, playerId = netId, isReady = playerList[i].isReady, playerPos = playerList[i].playerPos,
                placeholderQ = playerList[i].placeholderQ, counter8 = playerList[i].counter8, isLady = playerList[i].isLady, isActive = true,
                guid = playerList[i].guid, portraitNumber = playerList[i].portraitNumber };
                break;
            }
        }


        if (firstTimePlaying)
        {
            // A new entry starts not ready, at the origin until PlacePlayers seats it, with no
            // lady role and portrait 99 (none).
            PlayerData tempPlayerData = new PlayerData{playerName = name, playerId = netId, isReady = false, playerPos = new Vector3(0f,0f,0f), 
            placeholderQ = "", counter8 = 0, isLady = false, isActive = true, guid = guid, portraitNumber = 99}; 
 
            playerList.Add(tempPlayerData);
            if(tempNetworkConnection != null)
            {
                // The guid can still be a key here when PlayerDisconnected dropped it from playerList.
                connectionToId[guid] = tempNetworkConnection;
            }
            
            
        }
        // Seats are recomputed for the whole list on every join, because a seat depends on the
        // player count. For example, a third join moves index 1 from topMiddle to topLeft.
        PlacePlayers();
        RpcUpdatePlayerNamesAndPortraits();
        // During a running game, clients also refresh their event handler lists. The server's
        // eventHandler is only looked up here.
        if(gameInProgress)
        {
            if(!eventHandler)
            {
                eventHandler = FindObjectOfType<EventHandler>();
            }
            RpcUpdatePlayerList();
            RpcUpdatePlayerNamesAndPortraits();
        }

        // Sends portrait controls for the joiner's lobby card, using the joiner's list index as
        // the card index.
        for (int i = 0 ; i < playerList.Count; i++)
        {
            if (playerList[i].playerId == netId)
            {
                TargetGiveAccessToPortrait(tempNetworkConnection, i);
            }
        }
        
        
    }
    /// <summary>
    /// This function calls all the clients to refresh the player names and portraits
    /// </summary>
    [ClientRpc]
    void RpcUpdatePlayerNamesAndPortraits()
    {
        // For each roster entry, finds the player object with the same netId. Lady entries take a
        // sprite from ladyPortraits and others from portraitList, and 99 leaves the sprite as it
        // is. The portrait SpriteRenderer is expected on child 0 and the name text on the first
        // child of "Canvas".
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach(PlayerData playerConnected in playerList)
        {
            Debug.Log("looping at player: " + playerConnected.playerName);
            
            for (int i = 0; i < players.Length; i++)
            {
                
                if (players[i].GetComponent<NetworkIdentity>().netId == playerConnected.playerId)
                {
                    if (playerConnected.portraitNumber != 99)
                    {
                        if (playerConnected.isLady)
                        {
                            players[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ladyPortraits[playerConnected.portraitNumber];

                        }
                        else
                        {
                            players[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = portraitList[playerConnected.portraitNumber];
                        }

                    }
                    
                    Debug.Log("Setting player name: " + playerConnected.playerName);
                    players[i].transform.Find("Canvas").GetChild(0).GetComponent<TMP_Text>().text = playerConnected.playerName;
                    break;
                }
            }
        }
        
    }
    /// <summary>
    /// Has each client rebuild its event handler's player list, finding the handler on first use.
    /// </summary>
    [ClientRpc]
    void RpcUpdatePlayerList()
    {
        if(!eventHandler)
        {
                eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.UpdatePlayerList();
    }
    /// <summary>
    /// This function gives authority to change the portrait to each client, during the lobby stages
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="i"></param>
    [TargetRpc]
    void TargetGiveAccessToPortrait(NetworkConnection conn, int i)
    {
        // GiveControls is reached only when conn equals the server's local connection. Index i is
        // the joiner's playerList position, which is also its lobby card.
        if (conn != NetworkServer.localConnection) return;
        lobbyPlayerCards[i].GetComponent<LobbyPlayerCard>().GiveControls();
    }

    public void Disconnect()
    {
        PlayerManager.localPlayer.DisconnectGame();
    }
    /// <summary>
    /// This function removes a player from the player list
    /// </summary>
    /// <param name="netId"></param>
    [Server]
    public void PlayerDisconnected(uint netId)
    {
        // Unlike OnDisconnected, this drops the entry entirely, so every later entry moves down
        // one index. Lobby cards, portrait responses and playerTurn all rely on those indices. A
        // guid removed here is treated as new if it joins again.
        for(var i = 0; i < playerList.Count; i++)
        {
            
            if (playerList[i].playerId == netId) 
            {
               playerList.RemoveAt(i);
               break;
            }
        }
    }
    /// <summary>
    /// This function is called when someone disconnects from the game randomly, and is considered the first disconnecting process
    /// </summary>
    /// <param name="conn"></param>
    [Server]
    public void OnDisconnected(NetworkConnectionToClient conn)
    {
        
        Debug.Log("OnDisconnected fired");
        // The entry is kept but marked inactive, so the guid check in newPlayerJoined can restore
        // it and SetNextPlayer skips it.
        for (var i = 0; i < playerList.Count; i ++)
        {
            if (playerList[i].playerId == conn.identity.netId)
            {
                playerList[i] = new PlayerData {playerName = playerList[i].playerName, playerId = playerList[i].playerId, isReady = playerList[i].isReady, playerPos = playerList[i].playerPos, 
                placeholderQ = playerList[i].placeholderQ, counter8 = playerList[i].counter8, isLady = playerList[i].isLady, isActive = false, guid = playerList[i].guid, 
                portraitNumber = playerList[i].portraitNumber };
                // In the lobby the player's card is disabled. During a game, the server's event
                // handler refreshes its list instead.
                if (!gameInProgress)
                {
                    lobbyPlayerCards[i].DisablePlayerCard();
                }

                break;
            }
        }
        if (gameInProgress)
        {
            if(!eventHandler)
            {
                eventHandler = FindObjectOfType<EventHandler>();
            }

            eventHandler.UpdatePlayerList();
        }
        
    }
    [Server]
    public void PlacePlayers()
    {
        Debug.Log("Placing players:" + playerList.Count.ToString());
        // A seat depends on both index and total count. Traced: 2 players get bottomMiddle and
        // topMiddle. 3 get bottomMiddle, topLeft and topRight. 4 get bottomMiddle, sideLeft,
        // topMiddle and sideRight. 5 get bottomMiddle, sideLeft, topLeft, topRight and sideRight.
        // 6 get bottomLeft, sideLeft, topLeft, topRight, sideRight and bottomRight.
        for (var i = 0; i < playerList.Count; i++)
        {
            if(i == 0)
            {
                if (playerList.Count == 6)
                {
                    newPosition = bottomLeft;
                }
                else
                {
                    newPosition = bottomMiddle;
                }
                
            }
            if(i == 1)
            {
                if(playerList.Count == 2)
                {
                    newPosition = topMiddle;
                }
                else if (playerList.Count == 3)
                {
                    newPosition = topLeft;
                }
                else
                {
                    newPosition = sideLeft;
                }
            }
            if(i == 2)
            {
                if (playerList.Count == 3)
                {
                    newPosition = topRight;
                }
                else if (playerList.Count == 4)
                {
                    newPosition = topMiddle;
                }
                else
                {
                    newPosition = topLeft;
                }

            }
            if(i == 3)
            {
                if(playerList.Count == 4)
                {
                    newPosition = sideRight;
                }
                else
                {
                    newPosition = topRight;
                }

            }
            if(i == 4)
            {
                
                    newPosition = sideRight;
                

            }
            if(i == 5)
            {
                newPosition = bottomRight;
            }


            Debug.Log("new position: " + newPosition.ToString());
            // Only playerPos changes. The indexer write syncs the new seat to clients.
            playerList[i] = new PlayerData {playerName = playerList[i].playerName, playerId = playerList[i].playerId, isReady = playerList[i].isReady, playerPos = newPosition, placeholderQ = playerList[i].placeholderQ, counter8 = playerList[i].counter8, isLady = playerList[i].isLady, isActive = playerList[i].isActive, guid = playerList[i].guid, portraitNumber = playerList[i].portraitNumber};
        }
    }
    /// <summary>
    /// Seat coordinates. Each Vector2 converts to a Vector3 with z = 0. The rows share y: 16.4 for
    /// bottom, 19.5 for side and 22.7 for top.
    /// </summary>
    private Vector3 bottomLeft = new Vector2(-30f, 16.4f);
    private Vector3 bottomMiddle = new Vector2(-27f, 16.4f);
    private Vector3 bottomRight = new Vector2(-23.3f, 16.4f);
    private Vector3 sideLeft = new Vector2(-34f, 19.5f);
    private Vector3 sideRight = new Vector2(-20.5f, 19.5f);
    private Vector3 topLeft = new Vector2(-30f, 22.7f);
    private Vector3 topMiddle = new Vector2(-27f, 22.7f);
    private Vector3 topRight = new Vector2(-23.3f, 22.7f);
    /// <summary>
    /// Moves each player object to its synced playerPos, refreshes its sprite from portraitList and
    /// sets its name label. Lady sprites are set separately by RpcChangeLadyPortrait.
    /// </summary>
    [ClientRpc]
    private void RpcPlacePlayers()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        if (!viewManager)
        {
            viewManager = FindObjectOfType<ViewManager>();
        }
        for (var i = 0; i < playerList.Count; i++)
        {
            foreach (GameObject player in players)
            {
                if (player.GetComponent<NetworkIdentity>().netId == playerList[i].playerId)
                {
                    player.transform.position = playerList[i].playerPos;
                    
                    if (playerList[i].portraitNumber != 99)
                    {
                        player.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = portraitList[playerList[i].portraitNumber];
                    }
                    player.transform.Find("Canvas").GetChild(0).GetComponent<TMP_Text>().text = playerList[i].playerName;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// This function manages the process of assigning a card to a player
    /// </summary>
    /// <param name="cardValue"></param>
    /// <param name="index"></param>
    /// <param name="cardName"></param>
    [Server]
    public void CardAssignedToPlayer(string cardValue, int index, string cardName )
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        // An "8" adds one to the player's counter8 and changes nothing else.
        if (cardValue == "8")
        {
            playerList[index] = new PlayerData{playerName = playerList[index].playerName, playerId = playerList[index].playerId, isReady = playerList[index].isReady, playerPos = playerList[index].playerPos, 
            placeholderQ = playerList[index].placeholderQ, counter8 = playerList[index].counter8 + 1, isLady = playerList[index].isLady, isActive = playerList[index].isActive, 
            guid = playerList[index].guid, portraitNumber = playerList[index].portraitNumber }; 

            
        }
        else if (cardValue == "Q")
        {
            // The player already holds a lady, so both slots are cleared, each former lady losing
            // her status and card. The event handler then splits, using the old card name and the
            // new one.
            if (playerList[index].isLady)
            {
                
                // Read before RemoveLadyStatus clears placeholderQ.
                string cardPlaceholder = playerList[index].placeholderQ;
                RemoveLadyStatus(firstLady);
                RemoveLadyStatus(secondLady);
                firstLady = new PlayerData();
                secondLady = new PlayerData();
                eventHandler.SplitTheLadies(cardPlaceholder, cardName);

            }
                else
                {
                    // Slot choice traced with numberOfLadies = 2. An empty first slot takes the
                    // player. Next, an empty second slot takes the next one. With both full, the
                    // first lady loses her status, the second moves up and the newcomer takes the
                    // second slot. With numberOfLadies = 1, every new queen replaces the first
                    // lady.
                    if (firstLady.Equals(new PlayerData()))
                    {
                        firstLady = playerList[index];
                    }
                    else if(numberOfLadies == 1)
                    {
                        RemoveLadyStatus(firstLady);
                        firstLady = playerList[index];

                    }
                    else if(!firstLady.Equals(new PlayerData()) && secondLady.Equals(new PlayerData()))
                    {
                        secondLady = playerList[index];
                    }
                    else
                    {
                        RemoveLadyStatus(firstLady);
                        firstLady = secondLady;
                        secondLady = playerList[index];
                    }
                
                // The card name is stored in placeholderQ so that RemoveLadyStatus can later
                // discard that card by name.
                playerList[index] = new PlayerData{playerName = playerList[index].playerName, playerId = playerList[index].playerId, isReady = playerList[index].isReady, playerPos = playerList[index].playerPos, 
                placeholderQ = cardName, counter8 = playerList[index].counter8, isLady = true, isActive = playerList[index].isActive, 
                guid = playerList[index].guid, portraitNumber = playerList[index].portraitNumber }; 
                
                RpcChangeLadyPortrait(playerList[index].playerId, playerList[index].portraitNumber, playerList[index].isLady);

                eventHandler.NewLady();
                



                
            }

        }
    }
    /// <summary>
    /// This function manages the process of giving a lady to another player, in the case of a Q acting as King
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="currentPlayerId"></param>
    /// <param name="cardName"></param>
    [Server]
    public void LadyGivenToPlayer(uint playerId, uint currentPlayerId, string cardName)
    {
        Debug.Log("activating ladyGiven");
            bool acted = false;

        // Scans for the receiver's entry. The slot rules match CardAssignedToPlayer except when
        // two ladies are allowed and the receiver already is firstLady.
        for (var i = 0; i < playerList.Count; i++)   
        {
            if (playerId == playerList[i].playerId)
            {
                if (firstLady.Equals(new PlayerData()))
                {

                    firstLady = playerList[i];
                }
                else if(numberOfLadies == 1)
                {
                    RemoveLadyStatus(firstLady);
                    firstLady = playerList[i];
                }
                else
                {
                    
                    // If both slots are already filled, no branch here changes them, but the
                    // receiver is still marked lady below.
                    if(!firstLady.Equals(new PlayerData()) && secondLady.Equals(new PlayerData()))
                    {
                        // Giving the lady to the current first lady splits it: the currentPlayerId
                        // entry becomes secondLady with this card. For example, with firstLady id
                        // 5, LadyGivenToPlayer(5, 7, card) makes entry 7 a lady and calls
                        // LadySplitDone(5, 7). The acted flag stops the receiver from being
                        // rewritten afterwards.
                        if (firstLady.playerId == playerId)
                        {
                            for(int j = 0; j < playerList.Count;j ++)
                            {
                                if (playerList[j].playerId == currentPlayerId)
                                {
                                    secondLady = playerList[j];
                                    acted = true;
                                    playerList[j] = new PlayerData{playerName = playerList[j].playerName, playerId = playerList[j].playerId, isReady = playerList[j].isReady, playerPos = playerList[j].playerPos, 
                                    placeholderQ = cardName, counter8 = playerList[j].counter8, isLady = true, isActive = playerList[j].isActive, 
                                    guid = playerList[j].guid, portraitNumber = playerList[j].portraitNumber};
                                    if (playerList[j].portraitNumber != 99)
                                    {
                                        RpcChangeLadyPortrait(playerList[j].playerId, playerList[j].portraitNumber, playerList[j].isLady);
                                    }
                                    
                                    eventHandler.LadySplitDone(firstLady.playerId, currentPlayerId);
                                    
                                }
                            }
                            
                        }
                        else
                        {
                            secondLady = playerList[i];
                        }
                        
                    }
                }

                // Normal path: the receiver is marked lady with this card. A filled second slot
                // means two ladies now exist, so the split is reported with the first lady's id.
                if (!acted)
                {
                    playerList[i] = new PlayerData{playerName = playerList[i].playerName, playerId = playerList[i].playerId, isReady = playerList[i].isReady, playerPos = playerList[i].playerPos, 
                    placeholderQ = cardName, counter8 = playerList[i].counter8, isLady = true, isActive = playerList[i].isActive, 
                    guid = playerList[i].guid, portraitNumber = playerList[i].portraitNumber };
                    if (!secondLady.Equals(new PlayerData()))
                    {
                        eventHandler.LadySplitDone(firstLady.playerId, playerList[i].playerId);
                    }
                }
                // A player with no portrait (99) gets no sprite or crown update here.
                if (playerList[i].portraitNumber != 99)
                {
                    RpcChangeLadyPortrait(playerList[i].playerId, playerList[i].portraitNumber, playerList[i].isLady);
                    
                }

                
                
                


                
            }

        }
    }
    /// <summary>
    /// This function calls all the clients to change the lady given the portrait
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="portraitNumber"></param>
    /// <param name="isLady"></param>
    [ClientRpc]
    void RpcChangeLadyPortrait(uint playerId, int portraitNumber, bool isLady)
    {
        Debug.Log("Test: changing portrait");
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players)
        {
            if (player.GetComponent<NetworkIdentity>().netId == playerId)
            {
                // Expects a child named "Crown" on the player object. isLady selects ladyPortraits
                // and shows the crown, otherwise portraitList with the crown hidden.
                Transform crownTransform = player.transform.Find("Crown");
                
                if (isLady)
                {
                    // 99 means no portrait chosen: only the crown changes.
                    if (portraitNumber != 99)
                    player.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = ladyPortraits[portraitNumber];
                    crownTransform.gameObject.SetActive(true);
                    
                }
                else
                {
                    if (portraitNumber != 99)
                    player.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = portraitList[portraitNumber];
                    crownTransform.gameObject.SetActive(false);
                }
                
            }
        }
    }
    /// <summary>
    /// This function gets a list of all players and returns it
    /// </summary>
    /// <returns></returns>
    public List<PlayerData> getPlayerList()
    {
        // Refills one shared list, so a list returned by an earlier call changes on the next call.
        normalPlayerList.Clear();
        foreach(PlayerData player in playerList)
        {
            normalPlayerList.Add(player);
        }
        return normalPlayerList;
    }
    /// <summary>
    /// This function gets the player from its id
    /// </summary>
    /// <param name="netId"></param>
    /// <returns></returns>
    public PlayerData getPlayerByPlayerId(uint netId)
    {
        foreach(PlayerData player in playerList)
        {
            if (player.playerId == netId)
            {
                return player;
            }
        }
        // No match returns a default PlayerData, the same value the lady slots use to mean empty.
        return new PlayerData();

    }
    /// <summary>
    /// This function removes a lady from any player that has the portrait, when the only lady is given to someone else
    /// </summary>
    /// <param name="player"></param>
    [Server]
    void RemoveLadyStatus(PlayerData player)
    {
        // Matches by playerId only, so an older slot snapshot still finds the current entry. The
        // queen card named in placeholderQ is sent to the discard pile on clients before the field
        // is cleared. The crown is then hidden.
        for(int i = 0; i < playerList.Count; i ++)
        {
            if (playerList[i].playerId == player.playerId)
            {
                RpcDiscardPlayerCard(playerList[i].placeholderQ);
                playerList[i] = new PlayerData{playerName = playerList[i].playerName, playerId = playerList[i].playerId, isReady = playerList[i].isReady, playerPos = playerList[i].playerPos, 
                placeholderQ = "", counter8 = playerList[i].counter8, isLady = false, isActive = playerList[i].isActive, 
                guid = playerList[i].guid, portraitNumber = playerList[i].portraitNumber };
                
                RpcChangeLadyPortrait(playerList[i].playerId, playerList[i].portraitNumber, playerList[i].isLady);

                break;
            }


        }
    }
    /// <summary>
    /// This function animates the discarding of the player card
    /// </summary>
    /// <param name="cardName"></param>
    [ClientRpc]
    void RpcDiscardPlayerCard(String cardName)
    {
        // Finds the card object by its scene name, which is the name stored in placeholderQ.
        GameObject card = GameObject.Find(cardName);
        card.GetComponent<DragNDrop>().moveToDiscardPile(card);

    }
    /// <summary>
    /// This function gets a players part of the portraitcard, in the case its own, calls for a setting portrait
    /// </summary>
    /// <param name="currentPortraitIndex"></param>
    public void SelectPortrait(int currentPortraitIndex)
    {
        // Forwards the chosen index through the local player's command.
        PlayerManager.localPlayer.CmdSetPortrait(currentPortraitIndex);
        
        
    }
    /// <summary>
    /// This function changes the player portrait when available
    /// </summary>
    /// <param name="portraitNum"></param>
    /// <param name="netId"></param>
    /// <param name="conn"></param>
    [Server]
    public void SetPlayerPortrait(int portraitNum,uint netId, NetworkConnectionToClient conn)
    {
        bool available = true;
        int currentPlayer = 99;
        // A single pass finds whether another player already holds portraitNum and records this
        // player's index. A currentPlayer of 99 means the player was not found, and then no
        // response is sent.
        for (var i = 0; i < playerList.Count; i ++)
        {
            
                
            if (playerList[i].portraitNumber == portraitNum && playerList[i].playerId != netId)
            {
                Debug.Log("Player using the portrait: " + playerList[i].playerName);
                available = false;
            }
            
            if (netId == playerList[i].playerId)
            {
                currentPlayer = i;
                Debug.Log("My Player number: " + i);

            }
        }
        if (currentPlayer == 99)
        {
            return;
        }
        // The index must fit both portraitList and ladyPortraits, because the same number later
        // selects a lady sprite. For example, with 8 and 6 sprites, 6 is rejected without a
        // response. 99 passes as "no portrait".
        if (portraitNum != 99 && (portraitNum < 0 || portraitNum >= portraitList.Count || portraitNum >= ladyPortraits.Count))
        {
            return;
        }
        Debug.Log("Portrait is available: " + available);
        // The requester is told the outcome either way. Only an available portrait is written into
        // the entry.
        if (available)
        {
            playerList[currentPlayer] = new PlayerData{playerName = playerList[currentPlayer].playerName, playerId = playerList[currentPlayer].playerId, isReady = playerList[currentPlayer].isReady, playerPos = playerList[currentPlayer].playerPos, 
                placeholderQ = playerList[currentPlayer].placeholderQ, counter8 = playerList[currentPlayer].counter8, isLady = playerList[currentPlayer].isLady, isActive = playerList[currentPlayer].isActive, 
                guid = playerList[currentPlayer].guid, portraitNumber = portraitNum };
            TargetPortraitResponse(conn, portraitNum, currentPlayer, true);
            
        }
        else
        {
            TargetPortraitResponse(conn, portraitNum, currentPlayer, false);
        }
        
        
    }
    /// <summary>
    /// This function gives the client a response after asking for the portrait, on whether is available or not
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="portraitNum"></param>
    /// <param name="currentPlayer"></param>
    /// <param name="result"></param>
    [TargetRpc]
    void TargetPortraitResponse(NetworkConnection conn, int portraitNum, int currentPlayer, bool result)
    {
        if (conn != NetworkServer.localConnection) return;
        // currentPlayer is the requester's list index, which is also its lobby card.
        lobbyPlayerCards[currentPlayer].PortraitChanged(portraitNum, result);
    }
    /// <summary>
    /// This function returns the list of all portraits available
    /// </summary>
    /// <returns></returns>
    public List<Sprite> getPortraits()
    {
        // Returns the live list rather than a copy.
        return portraitList;
    }

    /// <summary>
    /// This function manages the disappearing of the box that marks that a player has slapped
    /// </summary>
    /// <param name="playerId"></param>
    public void RemoveSlapper(uint playerId)
    {
        for (var i = 0; i < playerList.Count; i ++)
        {
            if(playerList[i].playerId == playerId)
            {
                // Takes one from counter8 and leaves every other field unchanged. The change syncs
                // like other indexer writes.
                playerList[i] = new PlayerData{playerName = playerList[i].playerName, playerId = playerList[i].playerId, isReady = playerList[i].isReady, playerPos = playerList[i].playerPos, 
                placeholderQ = playerList[i].placeholderQ, counter8 = playerList[i].counter8 - 1, isLady = playerList[i].isLady, isActive = playerList[i].isActive, 
                guid = playerList[i].guid, portraitNumber = playerList[i].portraitNumber };
                break;
            }
        }
    }
    [Server]
    public void GetPlayerOrder()
    {
        
        
        // Random.Range with int arguments excludes the maximum, so 4 players give a value from 0
        // to 3.
        playerTurn = UnityEngine.Random.Range(0, playerList.Count);
    }
    [Server]
    public void SetNextPlayer()
    {
        
        // Advances and wraps. With 4 players, 3 becomes 0, and the starting 999 also becomes 0. An
        // inactive entry triggers another step, so turns pass over disconnected players.
        if (playerTurn < playerList.Count - 1)
        {
            playerTurn++;
        }
        else
        {
            playerTurn = 0;
        }
        if(!playerList[playerTurn].isActive)
        {
            SetNextPlayer();
        }
    }

   

 }
