/*
 * Runs each drawn card's event on the server of a networked drinking card game and sends the
 * results to clients through Mirror RPCs. EventStarted reads the card's value and suit and shows
 * an announcement. After a timed coroutine, it opens the right window on the turn player's client
 * or on every client. Client UI calls go through PlayerManager commands to the [Server] methods
 * here, which track per-player progress in eventPlayerData and gather losers in losingPlayers
 * before calling EventEnded. EventEnded builds the closing announcement, statistics and lady
 * drinks, clears the shared lists, and hands off to ProcessTurnEnd, which advances the turn and
 * detects the empty deck.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using Random = System.Random;
using UnityEngine.UI;

/// <summary>
/// Runs on both server and clients. [Server] methods hold the game state and decisions, while Rpc
/// methods run UI calls on clients, so several Rpc bodies look up viewManager or other scene
/// objects again if Awake left them unset.
/// </summary>
public class EventHandler : NetworkBehaviour
{

    /// <summary>
    /// Scene references found once in Awake; several are looked up again later where they might
    /// still be null.
    /// </summary>
    private TheLadyScript theLady;
    private Announcements announcements;
    private UILobby lobby;
    private SlapperButton slapperButton;
    private ViewManager viewManager;
    private SceneMgr sceneManager;
    private KingRuleManager kingRules;
    private Waterfall waterfall;
    private Pyramid pyramid;
    private Categories categoryScript;
    private Statistics statistics;

    /// <summary>
    /// Set by EventStarted for the current card and read again by the delayed callbacks, so a new
    /// EventStarted before a callback fires changes what that callback sees.
    /// </summary>
    private string cardSuit;
    private string cardValue;
    private string cardName;
    private string announcementText;
    /// <summary>
    /// Player count from the lobby, used only for the wrap-around that picks the second and third
    /// players of the "3" card.
    /// </summary>
    private int playerAmount;
    /// <summary>
    /// Index into lobby.playerList, not a net id; AssignCardToPlayer passes it to the lobby as is.
    /// </summary>
    private int currentPlayer;
    private GameObject currentPlayerGameObj;
    private GameObject[] players;
    /// <summary>
    /// Lobby indexes of the two players after the current one, filled only for the "3" card.
    /// </summary>
    private int player2;
    private int player3;
    private string playerName;
    private string player2Name;
    private string player3Name;
    /// <summary>
    /// Labels of the two lady roles during a split; AssignLady blanks each one once it has been
    /// handed out, and an empty first label means the second pick is pending.
    /// </summary>
    private string splitlady1 = "";
    private string splitlady2 = "";
    
    private PlayerData currentPlayerData;
    /// <summary>
    /// The current player's entry copied from eventPlayerData at event start; later resets of
    /// eventPlayerData do not change this copy.
    /// </summary>
    private EventPlayerInfo currentplayerEventData;
    /// <summary>
    /// Client connection of the player whose turn it is, used to open windows only on that player's
    /// screen.
    /// </summary>
    private NetworkConnection currentConnection;
    private NetworkConnection player2Connection;
    private NetworkConnection player3Connection;
    private NetworkConnection playerConnection;
    /// <summary>
    /// Connections of every player object except the current player, rebuilt on each EventStarted
    /// and used to tell the others what the turn player is doing.
    /// </summary>
    private List<NetworkConnection> otherPlayerConns = new List<NetworkConnection>();

    /// <summary>
    /// Per-player progress for the running event: completion, bet suit, vote target, votes received
    /// and agreement. Entries are always replaced whole through the indexer, keeping name and id
    /// and resetting or setting the other fields.
    /// </summary>
    [SerializeField] public List<EventPlayerInfo> eventPlayerData = new List<EventPlayerInfo>();
    /// <summary>
    /// Separate progress list for snitch votes, so a snitch vote can be counted without touching
    /// the running event's entries in eventPlayerData.
    /// </summary>
    private List<EventPlayerInfo> snitchPlayerData = new List<EventPlayerInfo>();
    private List<string> playerNames = new List<string>();
    /// <summary>
    /// Players who lose the current event, filled before EventEnded. EventEnded reads it by
    /// position (index 0 for single-loser events, 0 to 2 for "123") and clears it at the end.
    /// </summary>
    private List<EventPlayerInfo> losingPlayers = new List<EventPlayerInfo>();
    PlayerManager playerManager;

    /// <summary>
    /// Counts tied votes in the J-card vote: 1 means a revote is running, 2 means the loser was
    /// drawn at random; EventEnded sets it back to 0.
    /// </summary>
    private int revotingAmount;
    /// <summary>
    /// While true, Update adds frame time to currentTime to measure a waterfall.
    /// </summary>
    private bool timerActive;
    private float currentTime;
    /// <summary>
    /// Waterfall turn reports still expected before the waterfall ends; counted down in
    /// WaterfallTurnEnded.
    /// </summary>
    private int waterfallPlayersLeft;
    
    /// <summary>
    /// Drinks given to every lady when an event's loss counts for ladies.
    /// </summary>
    private int ladyDrinkAmount = 2;
    /// <summary>
    /// Seconds ShowEventAnnouncement waits before running an event's callback.
    /// </summary>
    private float announcementTimer = 4;
    /// <summary>
    /// Drinks per rule break in snitch results, multiplied by the reported number of times.
    /// </summary>
    private int ruleBreakDrinks = 3;
    
    /// <summary>
    /// True while a slapper started from a held card runs; ProcessTurnEnd then keeps the same turn
    /// and deck count.
    /// </summary>
    private bool maneeriSlapper;
    private uint maneeriCardId;
    private string chosenCategory;
    /// <summary>
    /// Net id of the player expected to answer in a category round; set to 0 when the round ends.
    /// </summary>
    private uint playerInTurn;
    public bool eventInProgress;
    public bool slapperInProgress;
    /// <summary>
    /// Net id of the player who called a bust, read when the bust vote picks the buster as loser.
    /// </summary>
    private uint busterId;
    /// <summary>
    /// Net id of the first player chosen in a lady split; the second pick may not repeat it.
    /// </summary>
    private uint firstChosenLady;
    /// <summary>
    /// Guards StartSnitchVote so only one snitch vote runs at a time.
    /// </summary>
    public bool snitchVoteInProgress;
    private uint snitchPlayerId;
    private uint snitchTargetId;
    private int snitchRuleNumber;
    private int snitchRuleAmount;
    private string snitchName;
    private string snitchTargetName;
    /// <summary>
    /// Shared by the bust vote and the snitch vote: marks that a tie already led to one revote, so
    /// the next tie goes to a coin flip.
    /// </summary>
    private bool revoteStarted = false;


    void Awake()
    {
        theLady = FindObjectOfType<TheLadyScript>();
        announcements = FindObjectOfType<Announcements>();
        lobby = FindObjectOfType<UILobby>();
        viewManager = FindObjectOfType<ViewManager>();
        slapperButton = FindObjectOfType<SlapperButton>();
        sceneManager = FindObjectOfType<SceneMgr>();
        kingRules = FindObjectOfType<KingRuleManager>();
        waterfall = FindObjectOfType<Waterfall>();
        pyramid = FindObjectOfType<Pyramid>();    
        categoryScript = FindObjectOfType<Categories>(); 
        statistics = FindObjectOfType<Statistics>(); 
        // Snapshot of player objects; EventStarted takes it again, so players who join after that
        // are missed until the next event.
        players = GameObject.FindGameObjectsWithTag("Player");

    }

    /// <summary>
    /// Builds the first progress list from every lobby player, active or not. UpdatePlayerList
    /// later rebuilds it with active players only.
    /// </summary>
    void Start()
    {
        foreach (PlayerData player in lobby.playerList)
            {
                eventPlayerData.Add(new EventPlayerInfo
                {
                    playerName = player.playerName,
                    playerId = player.playerId,
                    guid = player.guid,
                    completed = false,
                    suit = "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = false
                });
            }
        // The local client's own player object. Every client-side wrapper below sends its command
        // through this PlayerManager.
        var identity = NetworkClient.connection.identity;
        playerManager = identity.GetComponent<PlayerManager>();
    }

    /// <summary>
    /// Client RPC that only logs the size of the list it received and of the local eventPlayerData.
    /// </summary>
    [ClientRpc]
    void testMethod(List<EventPlayerInfo> list)
    {
        Debug.Log("test method: " + list.Count);
        Debug.Log("test method: " + eventPlayerData.Count);
    }

    /// <summary>
    /// Rebuilds eventPlayerData and snitchPlayerData from active lobby players only, dropping any
    /// progress from a running event. Order follows lobby.playerList, and this order sets the turn
    /// order for category answers and waterfall turns.
    /// </summary>
    public void UpdatePlayerList()
    {
        Debug.Log("Recreating playerlist with player count (including inactive): " + lobby.playerList.Count);
        int actualPlayers = 0;
        eventPlayerData.Clear();
        snitchPlayerData.Clear();
        foreach (PlayerData player in lobby.playerList)
        {
            Debug.Log("is active: " + player.isActive);
            if (player.isActive == true)
            {
                Debug.Log("player name: " + player.playerName);
                actualPlayers++;
                    eventPlayerData.Add(new EventPlayerInfo
                    {
                    playerName = player.playerName,
                    playerId = player.playerId,
                    completed = false,
                    suit = "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = false
                });

                snitchPlayerData.Add(new EventPlayerInfo
                {
                    playerName = player.playerName,
                    playerId = player.playerId,
                    completed = false,
                    suit = "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = false
                });
            }
        }
        Debug.Log(actualPlayers + " players added");
        Debug.Log("Test for playerCount in eventPlayerData: " + eventPlayerData.Count);
    }

    /// <summary>
    /// Looks the id up in NetworkClient.spawned; the dictionary indexer throws if the id is not
    /// spawned, rather than returning null.
    /// </summary>
    private GameObject findGOByNetId(uint objectId)
    {
        return NetworkClient.spawned[objectId].gameObject;
    }

    /// <summary>
    /// Shows the card announcement, waits announcementTimer seconds (4 by default), then runs the
    /// callback that opens the event's window or ends the event.
    /// </summary>
    IEnumerator ShowEventAnnouncement(uint objectId, string announcementText, System.Action callback)
     {
        announcements.AnnounceCard(objectId, announcementText);
        yield return new WaitForSeconds(announcementTimer);
        callback?.Invoke();
        StopCoroutine("ShowEventAnnouncement");
    }

    #region Start Events

    /// <summary>
    /// requiresAuthority = false lets any client trigger the card event on the server, not only the
    /// owner of this object.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void CmdEventStarted(uint objectId)
    {
        // run on server
        EventStarted(objectId);
    }
    /// <summary>
    /// Starts the event for a drawn card. Shared fields are refreshed first, and then the switch on
    /// cardValue picks the event. Most cases delay their real work into a callback run after the
    /// announcement.
    /// </summary>
    [Server]
    public void EventStarted(uint objectId)
    {
        // Marks an event as running; ProcessTurnEnd or the Q callback clears it again.
        eventInProgress = true;

        GameObject cardObject = findGOByNetId(objectId);

        // Suit and value come from the card object's Selectable; valueString is matched below
        // against "A", "2" to "10", "J", "Q" and "K".
        cardSuit = cardObject.GetComponent<Selectable>().suit;
        cardValue = cardObject.GetComponent<Selectable>().valueString;
        cardName = cardObject.name;

        otherPlayerConns.Clear();
        Debug.Log("Test for playerCount in eventPlayerData: " + eventPlayerData.Count);

        Debug.Log("starting event for card: " + cardName);

        // Lobby state read fresh for every card, so turn order and player count follow the lobby's
        // current list.
        playerAmount = lobby.getPlayerList().Count;
        currentPlayer = lobby.playerTurn;
        currentPlayerData = lobby.playerList[currentPlayer];
        players = GameObject.FindGameObjectsWithTag("Player");

        // Find returns the type's default value when no entry matches the current player's id.
        currentplayerEventData = eventPlayerData.Find(i => i.playerId == currentPlayerData.playerId);
        
        // Splits player objects into the current player, kept as connection and object, and
        // everyone else, whose connections go to otherPlayerConns.
        foreach (GameObject player in players)
        {
            if (currentPlayerData.playerId == player.GetComponent<NetworkIdentity>().netId)
            {
                currentConnection = player.GetComponent<NetworkIdentity>().connectionToClient;
                currentPlayerGameObj = player;
            }
            else
            {
                otherPlayerConns.Add(player.GetComponent<NetworkIdentity>().connectionToClient);
            }
        }

        // Fallback callback that only logs; every case that starts the coroutine replaces it
        // first.
        System.Action callback = () => {
            // Code to run after the coroutine finishes
            Debug.Log("test");
        };
        


        // The default case does nothing more: no announcement is shown and eventInProgress stays
        // true.
        switch (cardValue)
        {
            // Ace: the current player chooses who drinks 3; DrinksGiven later adds the chosen
            // player and ends the event.
            case "A":
                
                announcementText = currentPlayerData.playerName + ", pick a player to drink 3.";

                callback = () =>
                {
                    TargetShowWindow(currentConnection, "GiveDrinks", 3, "", "");
                };

                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));

                break;

            case "2":
                
                announcementText = currentPlayerData.playerName + ", Drink 3";

                // The loser is added now, before the delay, because the callback goes straight to
                // EventEnded, which reads losingPlayers[0].
                losingPlayers.Add(currentplayerEventData);


                callback = () =>
                {
                    EventEnded("DirectDrinks", 3);
                };

                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));

                break;

            case "3":
                // Picks the next two lobby indexes with wrap-around. Example with 4 players:
                // current 3 gives player2 = 0 and player3 = 1; current 1 gives 2 and 3.
                if (currentPlayer < playerAmount - 1)
                {
                    player2 = currentPlayer + 1;
                }
                else
                {
                    player2 = 0;
                }

                if (player2 < playerAmount - 1)
                {
                    player3 = player2 + 1;
                }
                else
                {
                    player3 = 0;
                }

                player2Name = lobby.playerList[player2].playerName;
                player3Name = lobby.playerList[player3].playerName;


                announcementText = "1-2-3, starting from " + currentPlayerData.playerName;

                // Finds the client connections of the two following players so each gets its own
                // drink window.
                foreach (GameObject player in players)
                {

                    if (lobby.playerList[player2].playerId == player.GetComponent<NetworkIdentity>().netId)
                    {
                        player2Connection = player.GetComponent<NetworkIdentity>().connectionToClient;
                    }

                    if (lobby.playerList[player3].playerId == player.GetComponent<NetworkIdentity>().netId)
                    {
                        player3Connection = player.GetComponent<NetworkIdentity>().connectionToClient;
                    }
                }

                callback = () =>
                {
                    // Order matters: EventEnded("123") gives drinks 1, 2 and 3 by list position,
                    // matching the windows sent here.
                    losingPlayers.Add(currentplayerEventData);
                    losingPlayers.Add(eventPlayerData.Find(i => i.playerId == lobby.playerList[player2].playerId));
                    losingPlayers.Add(eventPlayerData.Find(i => i.playerId == lobby.playerList[player3].playerId));
                    TargetShowWindow(currentConnection, "ReceiveDrinks", 1, "", "");
                    TargetShowWindow(player2Connection, "ReceiveDrinks", 2, "", "");
                    TargetShowWindow(player3Connection, "ReceiveDrinks", 3, "", "");
                    EventEnded("123");
                };

                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));

                break;

            // Slapper: progress is reset and every client gets the button at once, with no delayed
            // callback. The event ends in SlapperPlayerDone when the last player reports.
            case "4":
                        
                        
                announcementText = "Slapper!";

                for(int i = 0; i < eventPlayerData.Count; i ++)
                {
                    eventPlayerData[i] = new EventPlayerInfo
                    {
                        playerName = eventPlayerData[i].playerName,
                        playerId = eventPlayerData[i].playerId,
                        completed = false,
                        suit = "",
                        targetPlayer = 0,
                        votesReceived = 0,
                        agreed = false
                    };    
                }
                slapperInProgress = true;
                RpcStartSlapper();
                announcements.AnnounceCard(objectId, announcementText);
                break;

            case "5":

                // Red suits (D, H) let the current player hand out 5 drinks; any other suit makes
                // the current player drink 5.
                if (cardSuit == "D" || cardSuit == "H")
                { 
                    announcementText = currentPlayerData.playerName + ", pick a player to drink 5.";

                    callback = () =>
                    {
                        TargetShowWindow(currentConnection, "GiveDrinks", 5, "", "");
                    };

                    StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));

                }
                else
                {
                    announcementText = currentPlayerData.playerName + ", Drink 5";

                    losingPlayers.Add(currentplayerEventData);

                    callback = () =>
                    {
                        EventEnded("DirectDrinks", 5);
                    };

                    StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));
                }

                break;

            case "6":

                announcementText = currentPlayerData.playerName + ", pick a category!";
                // Answers from an earlier round are cleared before the new category is picked.
                categoryScript.ClearAnswers();

                callback = () =>
                {
                    TargetShowWindow(currentConnection, "Categories", 3, "", "");
                    // The current player answers first; AnswerGiven moves playerInTurn along the
                    // list afterwards.
                    playerInTurn = currentPlayerData.playerId;
                    foreach (var item in otherPlayerConns)
                    {
                        announcementText = "Waiting for " + currentPlayerData.playerName + " to choose a category";
                        announcements.TargetAnnouncement(item, announcementText, false);
                    }
                };

                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));
                break;

            case "7":
                Debug.Log("Test for playerCount in eventPlayerData: " + eventPlayerData.Count);
                testMethod(eventPlayerData);
                announcementText = "Player " + currentPlayerData.playerName + " gets to start the Waterfall";
                // One fewer than the player count, because the waterfall ends once every other
                // player's turn has been reported. Example with 4 players: three
                // WaterfallTurnEnded calls end it.
                waterfallPlayersLeft = eventPlayerData.Count - 1;


                callback = () =>
                {
                    testMethod(eventPlayerData);
                    // Every client gets the player list and the starter's lobby index; only the
                    // starter gets the start button.
                    RpcStartWaterfall(eventPlayerData, currentPlayer);
                    TargetGiveWaterfallStartButton(currentConnection);
                };

                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));

                break;

            case "8":
                        
                // Eight: the card is kept by the current player, and the turn ends without
                // EventEnded, so no losers, lady drinks or log entry are made.
                announcementText = currentplayerEventData.playerName + " gets a slapper card! Use it wisely";


                
                callback = () =>
                {
                    AssignCardToPlayer(cardValue, currentPlayer, cardName);
                    ProcessTurnEnd();
                };

                Debug.Log("starting coroutine");
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));


                break;

            case "9":

                // Progress is reset so bets from PlaceHorseBet start from a clean list;
                // raceEndedResults later compares each stored suit with the winner.
                for (int i = 0; i < eventPlayerData.Count; i ++)
                {
                    eventPlayerData[i] = new EventPlayerInfo
                    {
                        playerName = eventPlayerData[i].playerName,
                        playerId = eventPlayerData[i].playerId,
                        completed = false,
                        suit = "",
                        targetPlayer = 0,
                        votesReceived = 0,
                        agreed = false
                    };
                }

                announcementText = "Get ready to place your bets! It's time to race!";
                callback = () =>
                {
                    sceneManager.StartRaceScene();
                };

                Debug.Log("starting coroutine");
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));
                        

                break;

            case "10":

                announcementText = currentPlayerData.playerName + " gets to play Pyramid";
                
                    // The current player is added as the loser now, because the Pyramid ending
                    // reads losingPlayers[0] for the player's name.
                    foreach (EventPlayerInfo i in eventPlayerData)
                    {
                        if (i.playerId == currentPlayerData.playerId)
                        {
                            losingPlayers.Add(i);
                            break;
                         }
                    }

                    callback = () =>
                    {
                        pyramid.startPyramid(currentConnection);
                    };

                    StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));
                
                break;

            // Jack: every client gets the voting window; PlaceVote collects the votes and
            // CheckVoteResults decides.
            case "J":

                announcementText = "Let the voting begin!";

                callback = () =>
                {
                    RpcShowWindow("Voting", 3, "", "");
                };

                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));
                        
                break;

            // Queen: the card goes to the current player and eventInProgress is cleared here,
            // without ending the turn. The lady is then set through NewLady or the split-lady
            // methods, which lead to EventEnded.
            case "Q":

                announcementText = "A new Lady is in the house!";


                
                callback = () =>
                {
                    AssignCardToPlayer(cardValue, currentPlayer, cardName);
                    eventInProgress = false;
                };

                Debug.Log("starting coroutine");
                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));

                break;

            // King: only the current player gets the rule window; AddNewRule ends the event.
            case "K":

                announcementText = "Give us a new rule, King " + currentPlayerData.playerName + "!";

                callback = () =>
                {
                    TargetShowWindow(currentConnection, "KingRule", 0, "", "");
                };

                StartCoroutine(ShowEventAnnouncement(objectId, announcementText, callback));

                break;
            
            default:
                

                break;
        }
    }

    /// <summary>
    /// Passes the card to the lobby, which records it against the player at that lobby index.
    /// </summary>
    private void AssignCardToPlayer(string cardValue, int currentPlayer, string cardName)
    {
        lobby.CardAssignedToPlayer(cardValue, currentPlayer, cardName);
    }



    /// <summary>
    /// Opens the same window on every client; viewManager is found again first if it was not set in
    /// Awake.
    /// </summary>
    [ClientRpc]
    void RpcShowWindow(string eventType, int amount, string input, string input2)
    {
        if (viewManager == null)
        {
            viewManager = FindObjectOfType<ViewManager>();
        }
        viewManager.ShowWindow(eventType, amount, input, input2);
    }

    /// <summary>
    /// Opens a window on one client only. The body returns early unless the target equals
    /// NetworkServer.localConnection.
    /// </summary>
    [TargetRpc]
    void TargetShowWindow(NetworkConnection target, string eventType, int amount, string input, string input2)
    {
        if (target != NetworkServer.localConnection) return;
        if (viewManager == null)
        {
            viewManager = FindObjectOfType<ViewManager>();
        }
        viewManager.ShowWindow(eventType, amount, input, input2);
    }

    #endregion

    #region Common Events methods

    /// <summary>
    /// Closes any event type. It fills the text for the announcement, the log and the losers,
    /// applies lady drinks and per-loser statistics, sends each loser a FailedTask window, clears
    /// state and ends the turn. drinks defaults to 3, and eventInfo is read only for KingRule.
    /// </summary>
    [Server]
    public void EventEnded(string eventType, int drinks = 3, string eventInfo = "")
    {
        
        string eventEndingAnnouncement = "";
        string eventLogEntry = "";
        string lostEventMessage = "";
        // Set only by Slapper, Race with losers, Pyramid and Categories; it decides whether ladies
        // drink and whether the lady line is added to the announcement.
        bool useAmount = false;

        switch (eventType)
        {
            
            // The only loser is whoever reported last in SlapperPlayerDone.
            case "Slapper":
                useAmount = true;
                eventEndingAnnouncement = losingPlayers[0].playerName + " was the slowest. Drink " + drinks;
                eventLogEntry += "Slapper: " + losingPlayers[0].playerName + " drinks " + drinks;
                lostEventMessage = "You were the slowest. Drink " + drinks;

                break;

            case "Race":
                
                // Example: losers A and B with 3 drinks give the announcement "A,\r\nB,\r\nyou
                // lost the bet. Drink 3" and the log "Race losers: A,B. Drink 3".
                if (losingPlayers.Count > 0)
                {
                    eventEndingAnnouncement = "";
                    useAmount = true;

                    eventLogEntry += "Race losers: ";
                    for (int i = 0; i < losingPlayers.Count; i++)
                    {
                        eventEndingAnnouncement += losingPlayers[i].playerName + ",\r\n";
                        if (i == losingPlayers.Count - 1) 
                        {
                            eventLogEntry += losingPlayers[i].playerName + ".";
                        }
                        else
                        {
                            eventLogEntry += losingPlayers[i].playerName + ",";
                        }
                        
                    }
                    eventEndingAnnouncement += "you lost the bet. Drink " + drinks;
                    eventLogEntry += " Drink " + drinks;
                    lostEventMessage = "You lost the bet. Drink " + drinks;
                }
                else
                {
                    eventEndingAnnouncement += "Everyone got it right!";
                    eventLogEntry += "Race: Everyone got it right!";
                }
               
                break;

            case "GiveDrinks":
                
                // A player who picks themselves gets separate text, but statistics are still
                // recorded as given and received.
                if (currentPlayerData.playerId == losingPlayers[0].playerId)
                {
                 eventEndingAnnouncement = eventEndingAnnouncement + currentPlayerData.playerName + " has given " + drinks + " drinks to.. themselves?\r\n" + "I guess they are thirsty.";
                }
                else        
                {
                    eventEndingAnnouncement = eventEndingAnnouncement + currentPlayerData.playerName + " has given " + drinks + " drinks to " + losingPlayers[0].playerName + ".\r\n" + "Enjoy!";
                }
                eventLogEntry = eventLogEntry + currentPlayerData.playerName + " gave " + drinks + " drinks to " + losingPlayers[0].playerName ;
                
                // Drinks are counted both as given by the current player and as received by the
                // target, plus a giver-to-target interaction; totalDrinks is added later in the
                // loser loop.
                statistics.UpdateStats(currentPlayerData.playerId, "drinksGiven", drinks);
                statistics.UpdateStats(losingPlayers[0].playerId, "drinksReceived", drinks);
                statistics.UpdateInteractions(currentPlayerData.playerId, losingPlayers[0].playerId, "giveDrinks", drinks);

                lostEventMessage = currentPlayerData.playerName + " gave you " + drinks + " drinks.";

                break;
            
            case "Voting":
                eventEndingAnnouncement = eventEndingAnnouncement + losingPlayers[0].playerName + ",\r\n";

                // revotingAmount below 2 means a clear winner came out of the vote; 2 means
                // CheckVoteResults drew the loser at random after a second tie.
                if (revotingAmount < 2)
                {
                    eventEndingAnnouncement = eventEndingAnnouncement + "you received the most votes. Drink " + drinks;
                    eventLogEntry = eventLogEntry + losingPlayers[0].playerName + " was voted to drink " + drinks;
                    lostEventMessage = "You received the most votes. Drink " + drinks;
                }
                else
                {
                    eventEndingAnnouncement = eventEndingAnnouncement + "you were chosen randomly because of everyone's incompetency to get a proper vote out. Drink " + drinks;
                    eventLogEntry = eventLogEntry + losingPlayers[0].playerName + " was chosen randomly to drink " + drinks;
                    lostEventMessage = "You were randomly selected. Drink " + drinks;
                }
                
                revotingAmount = 0;
                break;

            case "123":

                // Expects exactly three losers in the order added by the "3" card callback.
                eventEndingAnnouncement = losingPlayers[0].playerName + " Drink 1,\r\n";
                eventEndingAnnouncement = eventEndingAnnouncement + losingPlayers[1].playerName + " Drink 2,\r\n";
                eventEndingAnnouncement = eventEndingAnnouncement + losingPlayers[2].playerName + " Drink 3";

                eventLogEntry = eventLogEntry + "1,2,3 drinks to " + losingPlayers[0].playerName + ", " + losingPlayers[1].playerName + ", " + losingPlayers[2].playerName;

                break;

            case "TheLady":
                eventEndingAnnouncement = losingPlayers[0].playerName + " has become a Lady! \r\n";
                eventEndingAnnouncement += "May the booze be with you!";
                eventLogEntry = eventLogEntry + losingPlayers[0].playerName + " has become a Lady!";
                lostEventMessage = "Congratulations! You're now a Lady!";
                break;

            case "SplitLadies":
                // Index 0 is the first chosen lady, as LadySplitDone inserts that player at the
                // front.
                eventEndingAnnouncement = losingPlayers[0].playerName + " has become the older Lady and \r\n";
                eventEndingAnnouncement = eventEndingAnnouncement + losingPlayers[1].playerName + " is now the younger Lady.\r\n";
                eventEndingAnnouncement += "May the booze be with you!";
                eventLogEntry = eventLogEntry + currentPlayerData.playerName + " split ladies to " + losingPlayers[0].playerName + " and " + losingPlayers[1].playerName;
                lostEventMessage = currentPlayerData.playerName + " has made you a Lady! Enjoy!";
                break;

            case "Waterfall":

                // Rounds to two decimals: 12.3456 seconds gives 1234.56, rounded to 1235, then
                // 12.35.
                float finalTime = Mathf.Round(currentTime * 100.0f) / 100.0f;
                eventEndingAnnouncement = "This waterfall took " + finalTime + " seconds.";
                eventLogEntry = eventLogEntry + "Waterfall started by " + currentPlayerData.playerName + " took " + finalTime + " seconds.";
                currentTime = 0;

                break;

            case "Pyramid":
                useAmount = true;
                // Text by drink count: below 5, above 20, or 5 to 20 inclusive.
                if(drinks < 5)
                {
                    eventEndingAnnouncement = losingPlayers[0].playerName + " got through with " + drinks + " drinks. Lucky bastard!";
                }
                else if (drinks > 20)
                {
                    eventEndingAnnouncement = losingPlayers[0].playerName + " earned " + drinks + " drinks. R.I.P.";
                }
                else
                {
                    eventEndingAnnouncement = losingPlayers[0].playerName + " has cleared the Pyramid and was rewarded with " + drinks + " drinks.";
                }
                eventLogEntry = eventLogEntry + losingPlayers[0].playerName + " played the Pyramid for " + drinks;
                lostEventMessage = "Good job! You earned " + drinks + " drinks!";

                break;
            
            case "DirectDrinks":
                eventEndingAnnouncement = eventEndingAnnouncement + losingPlayers[0].playerName + " gets to drink " + drinks;
                eventLogEntry = eventLogEntry + losingPlayers[0].playerName + " had to drink " + drinks;
                lostEventMessage = "Tough luck. Drink " + drinks;
                break;
                
            case "KingRule":
                
                // The rule text arrives in eventInfo from AddNewRule.
                eventEndingAnnouncement = eventEndingAnnouncement + "King " + currentplayerEventData.playerName + " has degreed a new rule: \r\n" + eventInfo;
                eventLogEntry = eventLogEntry + "King " + currentplayerEventData.playerName + " added a new rule.";
                break;
                
            case "Categories":
                useAmount = true;
                // Clears the bust button on clients and playerInTurn so no further answers or
                // busts are expected.
                RpcDisableBustButton();
                eventEndingAnnouncement = eventEndingAnnouncement + losingPlayers[0].playerName + " could not keep it up and gets to drink " + drinks;
                playerInTurn = 0;
            
                categoryScript.ClearAnswers();
                eventLogEntry = eventLogEntry + losingPlayers[0].playerName + " lost in the categories and had to drink " + drinks;
                lostEventMessage = "You lost. Drink " + drinks;
                break;

                default:

                break;
        }

        if (statistics == null)
        {
            statistics = FindObjectOfType<Statistics>();
        }

        // AssignLadyDrinks runs first in the condition, so it runs for every event and always
        // records lady statistics. The extra line is added only when a lady exists and the event
        // counts for ladies.
        if (AssignLadyDrinks(useAmount, drinks, true) && useAmount == true) 
        {
            eventEndingAnnouncement = eventEndingAnnouncement + "\r\nAnd the ladies drink " + ladyDrinkAmount + "!";
        }
        useAmount = false;
        announcements.MakeAnnouncement("EventEnded", eventEndingAnnouncement);

        // Each loser gets totalDrinks added and a FailedTask window on their own connection. For
        // "123", drinks is replaced by the position plus one, so the three losers record 1, 2 and
        // 3.
        for (int i = 0; i < losingPlayers.Count; i++)
        {

            if (eventType == "123")
            {
                drinks = i + 1;
                lostEventMessage = "1-2-3: Drink " + drinks;
            }
            statistics.UpdateStats(losingPlayers[i].playerId, "totalDrinks", drinks);

            foreach (GameObject player in players)
            {
                if (losingPlayers[i].playerId == player.GetComponent<NetworkIdentity>().netId)
                {
                    NetworkConnection playerConn = player.GetComponent<NetworkIdentity>().connectionToClient;
                    TargetShowWindow(playerConn, "FailedTask", drinks, lostEventMessage, "");
                    break;
                }
            }
        }

        // Cleared only after the loop and the lady check, as both read losingPlayers; the turn
        // ends last.
        losingPlayers.Clear();
        clearEventPlayerData();
        RpcUpdateEventLog(eventLogEntry);
        ProcessTurnEnd();
    }

    /// <summary>
    /// Ends a turn. For a normal card it moves the lobby to the next player, lowers the deck count
    /// by one and clears eventInProgress. A slapper started from a held card skips all three, so
    /// the same player keeps the turn. A deck count of 0 ends the game.
    /// </summary>
    void ProcessTurnEnd ()
    {
        if (!theLady) theLady = FindObjectOfType<TheLadyScript>();
        if (!maneeriSlapper)
        {
            lobby.SetNextPlayer();
            // Sets NetworkcardsLeftInDeck from one less than the current cardsLeftInDeck.
            theLady.NetworkcardsLeftInDeck = theLady.cardsLeftInDeck - 1;
            eventInProgress = false;
        }
        maneeriSlapper = false;
        slapperInProgress = false;
        if (theLady.cardsLeftInDeck == 0)
        {
            // The server gathers the final statistics and sends them to every client's game-over
            // screen.
            List<PlayerStats> playerStats = statistics.GetPlayerStatistics();
            RpcShowGameOverScreen(playerStats);
        }
    }

    [ClientRpc]
    void RpcShowGameOverScreen(List<PlayerStats> playerStats)
    {
        viewManager.ShowGameOverScreen(playerStats);
    }


    /// <summary>
    /// Returns true when any lobby player is a lady. With roundOver set, each lady gets one
    /// roundsAsLady; with ladiesDrink set, each lady gets ladyDrinkAmount and a drink window.
    /// Snitch results pass roundOver false, so they do not count as a round.
    /// </summary>
    [Server]
    bool AssignLadyDrinks(bool ladiesDrink, int drinks, bool roundOver)
    {
        bool ladyFound = false;

        foreach (PlayerData player in lobby.getPlayerList())
        {
       
            if (player.isLady == true)
            {
                if (roundOver)
                {
                    statistics.UpdateStats(player.playerId, "roundsAsLady", 1);
                }

                ladyFound = true;

                // Loser is the same person as the lady
                bool ladyIsLoser = false;
                // A lady who is also a loser has the event's drinks recorded as drinksAsLady here,
                // even when ladies do not drink. Her totalDrinks comes from the loser loop in
                // EventEnded, not from this method.
                foreach (EventPlayerInfo loser in losingPlayers)
                {
                    if (loser.playerId == player.playerId)
                    {
                        Debug.Log("Lady was a loser. Only updating drinks as lady");
                        ladyIsLoser = true;

                        statistics.UpdateStats(player.playerId, "drinksAsLady", drinks);

                        break;
                    }
                }
                
                if (ladiesDrink)
                {
                    
                    // Only ladies who did not lose get the lady drinks added to their statistics.
                    // A losing lady still gets the window below.
                    if (!ladyIsLoser)
                    {
                        Debug.Log("Lady was not a loser. giving drinks here");
                        statistics.UpdateStats(player.playerId, "drinksAsLady", ladyDrinkAmount);
                        statistics.UpdateStats(player.playerId, "totalDrinks", ladyDrinkAmount);
                    }

                    foreach (GameObject playerObject in players)
                    {
                        if (player.playerId == playerObject.GetComponent<NetworkIdentity>().netId)
                        {
                            NetworkConnection playerConn = playerObject.GetComponent<NetworkIdentity>().connectionToClient;
                            TargetShowWindow(playerConn, "FailedTask", ladyDrinkAmount, "Ladies drink up! " + ladyDrinkAmount + " drinks!", "");
                            break;
                        }
                    }
                }
            }
            
        }
        return ladyFound;
    }

    #endregion

    #region Events

    /// <summary>
    /// Sends progress text while an event waits for players. Slapper, HorseBets and Voting list
    /// everyone not yet completed and show the text only to players who have already completed.
    /// GiveDrinks tells everyone, and Categories tells all but the answering player.
    /// </summary>
    [Server]
    void UpdateEvent(string eventType)
    {
        switch (eventType)
        {
            
            case "Slapper":

                 
                string slapperText = "Waiting for player(s): \r\n";
                // Fixed five-slot array of completed players' ids; unused slots keep 0.
                uint[] slapperPlayerIds = new uint[5];
                int slapperCounter = 0;

                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (eventPlayerData[i].completed == false)
                    {
                        slapperText = slapperText + eventPlayerData[i].playerName + "\r\n";
                    }
                    else
                    {
                        slapperPlayerIds[slapperCounter] = eventPlayerData[i].playerId;
                        slapperCounter++;
                    }   
                }
                slapperText += "to find the button...";
                ShowTargetedAnnouncement(slapperPlayerIds, slapperText ,false);
                break;

            case "HorseBets":
                string horseBetText = "Waiting for player(s): \r\n";
                uint[] horseBetPlayerIds = new uint[5];
                int horseBetCounter = 0;

                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (eventPlayerData[i].completed == false)
                    {
                        horseBetText = horseBetText + eventPlayerData[i].playerName + "\r\n";
                    }
                    else
                    {
                        horseBetPlayerIds[horseBetCounter] = eventPlayerData[i].playerId;
                        horseBetCounter++;
                    }   
                }
                horseBetText += "to place their bets...";
                ShowTargetedAnnouncement(horseBetPlayerIds, horseBetText, false);
                break;

                case "GiveDrinks":
                   // Sent to every client as an EventProgress announcement rather than to chosen
                   // players.
                   string giveDrinkAnnouncement = "Waiting for " + currentPlayerData.playerName + " to give drinks."; 
                   announcements.MakeAnnouncement("EventProgress", giveDrinkAnnouncement);
                break;

                case "Voting":
                string voteText = "Waiting for player(s): \r\n";
                uint[] votePlayerIds = new uint[5];
                int counter = 0;

                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (eventPlayerData[i].completed == false)
            
                    {
                        voteText = voteText + eventPlayerData[i].playerName + "\r\n";
                    }
                    else
                    {
                        votePlayerIds[counter] = eventPlayerData[i].playerId;
                        counter++;
                    }   
                }
                voteText += "to vote...";
                ShowTargetedAnnouncement(votePlayerIds, voteText, false);
           
                break;

                case "Categories":
                int categoryCounter = 0;
                string targetName = "";
                uint[] categoryPlayerIds = new uint[5];
                // Everyone except the player in turn is a watcher; those watchers get the text
                // with the bust button shown.
                for (int i = 0; i < eventPlayerData.Count; i++)
                {
                    if (eventPlayerData[i].playerId == playerInTurn)
                    {
                        targetName = eventPlayerData[i].playerName;
                        continue;
                    }
                    else
                    {
                        categoryPlayerIds[categoryCounter] = eventPlayerData[i].playerId;
                        categoryCounter++;
                    }
                    
                }

                string categoryText = "Waiting for " + targetName + " to answer. \r\n";
                categoryText = categoryText + "Category: " + chosenCategory + " \r\n";
                // The last registered answer is shown so watchers can judge whether to call a
                // bust.
                categoryText = categoryText + "Last answer was: " + categoryScript.GetLastAnswer();
                ShowTargetedAnnouncement(categoryPlayerIds, categoryText, true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Sends the announcement to each player object whose net id is in the array. The inner break
    /// stops at the first match, so a player never gets the text twice even if the id repeats. The
    /// connection is kept in the playerConnection field.
    /// </summary>
    void ShowTargetedAnnouncement(uint[] playerIdArray, string announcement, bool showBustButton)
    {
        foreach (GameObject player in players)
        {
            for (int i = 0; i < playerIdArray.Length; i++)
            {
                if (playerIdArray[i] == player.GetComponent<NetworkIdentity>().netId)
                {
                    playerConnection = player.GetComponent<NetworkIdentity>().connectionToClient;
                    announcements.TargetAnnouncement(playerConnection, announcement, showBustButton);
                    break;
                }
            }
        }
    }

    [ClientRpc]
    void RpcEndAnnouncement()
    {
        viewManager.EndAnnouncement();
    }

    [ClientRpc]
    void RpcUpdateEventLog(string eventLogEntry)
    {
        viewManager.UpdateEventLog(eventLogEntry);
    }

    #endregion

    #region Slapper

    [ClientRpc]
    void RpcStartSlapper()
    {
        // The button is generated and shown on every client; each client's press comes back to
        // SlapperPlayerDone.
        slapperButton.GenerateSlapper();
        slapperButton.ShowCanvas();
    }

    /// <summary>
    /// Marks the reporting player done. If every other player had already finished, the reporter
    /// was the slowest and loses. Example with 3 players: A and B report and get progress updates,
    /// then C reports and loses 3 drinks.
    /// </summary>
    [Server]
    public void SlapperPlayerDone(uint playerId)
    {

        bool everyoneDone = true;
        EventPlayerInfo losingPlayer = new EventPlayerInfo();

        for (int i = 0; i < eventPlayerData.Count; i++)
        {

            if (eventPlayerData[i].playerId == playerId)
            {
                eventPlayerData[i] = new EventPlayerInfo
                {
                    playerName = eventPlayerData[i].playerName,
                    playerId = eventPlayerData[i].playerId,
                    completed = true,
                    suit = "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = false
                };
                // Only the reporting player's entry is kept, so after the loop losingPlayer is
                // always the caller of this report.
                losingPlayer = eventPlayerData[i];
            }
            else if (eventPlayerData[i].completed == false)
            {
                everyoneDone = false;
            }
        }

        if (everyoneDone == true)
        {
            losingPlayers.Add(losingPlayer);
            EventEnded("Slapper");

        }
        else
        {
            UpdateEvent("Slapper");
        }
    }

    #endregion

    #region Horse Bets
    // Horse Bet

    public void PlaceBets(string suit)
    {
        // Client-side entry: sends the chosen suit to the server through this client's
        // PlayerManager.
        playerManager.CmdPlaceBets(suit);
    }

    /// <summary>
    /// Stores the bet suit and marks the player done. The last bet ends the waiting announcement on
    /// all clients; until then the others are shown who is still betting.
    /// </summary>
    [Server]
    public void PlaceHorseBet(uint playerId, string suit)
    {
        bool everyoneDone = true;

        for (int i = 0; i < eventPlayerData.Count; i++)
        {

            if (eventPlayerData[i].playerId == playerId)
            {
                eventPlayerData[i] = new EventPlayerInfo
                {
                    playerName = eventPlayerData[i].playerName,
                    playerId = eventPlayerData[i].playerId,
                    completed = true,
                    suit = suit,
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = false
                };
            }
            else if (eventPlayerData[i].completed == false)
            {
                everyoneDone = false;
            }
        }

        if (everyoneDone == true)
        {
            RpcEndAnnouncement();
        }
        else
        {
            UpdateEvent("HorseBets");
        }
    }

    /// <summary>
    /// Everyone whose stored suit differs from the winning suit loses, including anyone who never
    /// bet and still has an empty suit. Example: winner "H" with bets H, D and S makes the D and S
    /// players lose.
    /// </summary>
    public void raceEndedResults( string suit)
    {
        foreach (EventPlayerInfo i in eventPlayerData)
        {
            if (i.suit != suit)
            {
                losingPlayers.Add(i);
            }
        }
        EventEnded("Race");
    }

    #endregion


    #region GiveDrinks Event

    public void GiveDrinks(uint playerId, int drinks)
    {
        // Client-side entry: sends the chosen target and drink count to the server.
        playerManager.CmdGiveDrinks(playerId, drinks);
    }

    /// <summary>
    /// Adds the chosen target as the loser and ends the event with the given drinks, which sets the
    /// amount in the announcement and statistics.
    /// </summary>
    [Server]
    public void DrinksGiven(uint targetPlayer, int drinks)
    {

        
        foreach (EventPlayerInfo i in eventPlayerData) {

            if (i.playerId == targetPlayer)
            {
                losingPlayers.Add(i);
                break;
            }
        }

       

        EventEnded("GiveDrinks", drinks);
    }

    #endregion

    #region Voting Event

    /// <summary>
    /// Client-side entry: sends this client's vote to the server.
    /// </summary>
    public void GiveVotes(uint playerId)
    {
        playerManager.CmdGiveVotes(playerId);
    }

    /// <summary>
    /// Stores the voter's target and marks them done. The interaction statistic is added for every
    /// vote, including votes cast again after a tie. The last vote closes the waiting text and
    /// counts the result.
    /// </summary>
    [Server]
    public void PlaceVote(uint playerId, uint targetId)
    {
        bool everyoneDone = true;

        if (statistics == null)
        {
            statistics = FindObjectOfType<Statistics>();
        }

        statistics.UpdateInteractions(playerId, targetId, "giveVotes" , 1);
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (eventPlayerData[i].playerId == playerId)
            {
                eventPlayerData[i] = new EventPlayerInfo
                {
                    playerName = eventPlayerData[i].playerName,
                    playerId = eventPlayerData[i].playerId,
                    completed = true,
                    suit = "",
                    targetPlayer = targetId,
                    votesReceived = 0,
                    agreed = false
                };
                

            }
            else if (eventPlayerData[i].completed == false)
            {
                everyoneDone = false;
            }
        }

        if (everyoneDone)
        {
            RpcEndAnnouncement();
            CheckVoteResults();
        }
        else
        {
            UpdateEvent("Voting");
        }

         
    }

    /// <summary>
    /// Tallies votes: for each voter, the entry whose id matches its targetPlayer gets one more
    /// vote. The rebuild keeps targetPlayer, so votes not yet counted are kept. Example: A votes B,
    /// B votes C, C votes B gives B 2 and C 1, and B loses.
    /// </summary>
    [Server]
    void CheckVoteResults()
    {

        //calculate
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            for (int j = 0; j < eventPlayerData.Count; j++) 
            {
                if (eventPlayerData[j].playerId == eventPlayerData[i].targetPlayer)
                {
                    eventPlayerData[j] = new EventPlayerInfo
                    {
                        playerName = eventPlayerData[j].playerName,
                        playerId = eventPlayerData[j].playerId,
                        completed = true,
                        suit = "",
                        targetPlayer = eventPlayerData[j].targetPlayer,
                        votesReceived = eventPlayerData[j].votesReceived + 1,
                        agreed = false
                    }; 
                    break;
                }
            }
        }

        // Starts at 0, so only a player with at least one vote replaces the initial candidate; on
        // a strict greater-than test, the earliest in list order wins among equals.
        int highscore = 0;
        EventPlayerInfo playerWithMostVotes = new EventPlayerInfo
        {
            playerName = "placeholder",
            playerId = 1241,
            completed = true,
            suit = "",
            targetPlayer = 1231,
            votesReceived = 0,
            agreed = false
        };

        foreach (EventPlayerInfo i in eventPlayerData)
        {
            if (i.votesReceived > highscore)
            {
                highscore = i.votesReceived;
                playerWithMostVotes = i;
            }
        }

        bool tie = false;

        // A tie is any other player with the same top count. Example: A votes B and B votes A
        // gives both 1 vote, a tie.
        foreach (EventPlayerInfo i in eventPlayerData)
        {
            if(i.votesReceived == highscore && i.playerId != playerWithMostVotes.playerId)
            {
                tie = true;
            }
        }

        if(tie == false)
        {
            losingPlayers.Add(playerWithMostVotes);
            EventEnded("Voting");
        }
        else 
        {
            // First tie: the vote restarts with cleared progress. Second tie: a random player
            // loses, and EventEnded reads revotingAmount 2 to choose the random-pick text.
            revotingAmount += 1;

            if (revotingAmount < 2)
            {
                clearEventPlayerData();

                announcementText = "It's a tie! Voting starting again!";

                announcements.MakeAnnouncement("EventStarting", announcementText);

                RpcShowWindow("Voting", 3, "", "");
            }
            else
            {
                announcementText = "It's a tie again! Assigning a random player instead!";

                announcements.MakeAnnouncement("EventStarting", announcementText);

                Random random = new Random();
                // Next(count) returns an index from 0 to count minus 1, so any listed player can
                // be drawn, including one with no votes.
                int randIndex = random.Next(eventPlayerData.Count);

                losingPlayers.Add(eventPlayerData[randIndex]);
                EventEnded("Voting");
            }

            
        }
        
    }

    /// <summary>
    /// Resets every entry to its name and id with no progress, bet, target, votes or agreement;
    /// used between events and before revotes.
    /// </summary>
    void clearEventPlayerData()
    {
        for(int i = 0; i < eventPlayerData.Count; i++)
        {
            eventPlayerData[i] = new EventPlayerInfo
                {
                    playerName = eventPlayerData[i].playerName,
                    playerId = eventPlayerData[i].playerId,
                    completed = false,
                    suit = "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = false
                };    
        }
    }

    #endregion

    #region Maneeri Card

    /// <summary>
    /// Client-side entry for playing a held slapper card; playerManager is fetched again here in
    /// case Start has not set it yet.
    /// </summary>
    public void ManeeriClicked()
    {
        if(playerManager == null)
        {
            var identity = NetworkClient.connection.identity;
            playerManager = identity.GetComponent<PlayerManager>();
        }
        Debug.Log("Sending command");
        playerManager.CmdManeeriClicked();

    }

    /// <summary>
    /// Starts a slapper outside the normal card flow. maneeriSlapper makes ProcessTurnEnd keep the
    /// turn and deck count once SlapperPlayerDone ends it. The lobby removes the card from the
    /// player who used it.
    /// </summary>
    [Server]
    public void ManeeriStarted(uint playerId)
    {
        Debug.Log("Slapper started: " );
        maneeriSlapper = true;  
        slapperInProgress = true;    
        for(int i = 0; i < eventPlayerData.Count; i ++)
        {
            eventPlayerData[i] = new EventPlayerInfo
                {
                    playerName = eventPlayerData[i].playerName,
                    playerId = eventPlayerData[i].playerId,
                    completed = false,
                    suit = "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = false
                };    
        }
        RpcStartSlapper();
        lobby.RemoveSlapper(playerId); 

    }

    #endregion

    #region Category Event

    public void ChooseCategory(string category)
    {
        // Client-side entry: sends the chosen category to the server.
        playerManager.CmdChooseCategory(category);
    }

    /// <summary>
    /// Tells every other player which category was chosen, registers it in Categories, and asks the
    /// current player for the first answer.
    /// </summary>
    [Server]
    public void CategoryChosen(string category)
    {
        chosenCategory = category;

        Debug.Log("Test: " + category);
        Debug.Log("playerConns count: " + otherPlayerConns.Count);
        foreach (var item in otherPlayerConns)
        {
            Debug.Log("sending RPC to player: " + item);
            announcementText = currentPlayerData.playerName + " has chosen the category " + chosenCategory;
            announcements.TargetAnnouncement(item, announcementText, false);
        }

        if (categoryScript == null)
        {
            categoryScript = FindObjectOfType<Categories>();
        }
        categoryScript.RegisterCategory(category);
        TargetShowWindow(currentConnection, "CategoryFirstAnswer", 0, chosenCategory, "");
    }

    public void SubmitAnswer(string answer)
    {
        playerManager.CmdGiveAnswer(answer);
    }

    /// <summary>
    /// Accepted answers pass the turn to the next list entry, wrapping to the first. Example with 3
    /// players: the answerer at index 2 passes to index 0. A rejected answer makes the answerer
    /// lose and ends the event.
    /// </summary>
    [Server]
    public void AnswerGiven(uint netId, string answer)
    {
        if (categoryScript == null)
        {
            categoryScript = FindObjectOfType<Categories>();
        }
        if (categoryScript.RegisterAnswer(answer))
        {
            categoryScript.RegisterLastPlayer(netId);
            uint nextPlayerId = 0;
            // Falls back to the current player's connection if no player object matches the next
            // id.
            NetworkConnection nextPlayerConnection = currentConnection;
            for (int i = 0; i < eventPlayerData.Count; i++)
            {
                if (netId == eventPlayerData[i].playerId)
                {
                    if (i + 1 < eventPlayerData.Count)
                    {
                        nextPlayerId = eventPlayerData[i + 1].playerId;
                    }
                    else
                    {
                        nextPlayerId = eventPlayerData[0].playerId;
                    }
                }
            }
            playerInTurn = nextPlayerId;

            foreach (GameObject player in players)
            {
                if (nextPlayerId == player.GetComponent<NetworkIdentity>().netId)
                {
                    nextPlayerConnection = player.GetComponent<NetworkIdentity>().connectionToClient;
                    break;
                }
            }

            TargetShowWindow(nextPlayerConnection, "CategoryAnswer", 0, answer, chosenCategory);
            UpdateEvent("Categories");
        }
        else
        {
            foreach(EventPlayerInfo player in eventPlayerData)
            {
                if (player.playerId == netId)
                {
                    losingPlayers.Add(player);
                    break;
                }
            }
            EventEnded("Categories");
        }
    }

    /// <summary>
    /// Starts the answer timer on one client; it returns early unless the connection equals
    /// NetworkServer.localConnection.
    /// </summary>
    [TargetRpc]
    private void TargetStartTimer(NetworkConnection playerConn)
    {
        if (playerConn != NetworkServer.localConnection) return;
        if (viewManager == null)
        {
            viewManager = FindObjectOfType<ViewManager>();
        }
        viewManager.StartTimer();
    }

    public void CategoryTimeUp()
    {
        playerManager.CmdCategoryTimeOut();
    }

    /// <summary>
    /// The player whose turn it was when time ran out loses.
    /// </summary>
    [Server]
    public void CategoryTimeOut()
    {
        foreach (EventPlayerInfo player in eventPlayerData)
        {
            if (player.playerId == playerInTurn)
            {
                losingPlayers.Add(player);
                break;
            }
        }

        EventEnded("Categories");
    }

    [ClientRpc]
    void RpcDisableBustButton()
    {
        // Hides the bust button on every client when the category round ends.
        viewManager.HideBustButton();
    }

    public void BustPlayer()
    {
        // Client-side entry: calls a bust on the last answer.
        playerManager.CmdBustPlayer();
    }

    /// <summary>
    /// Keeps who called the bust and shows every client the answers, the last answer and its
    /// author's name, so all players can vote on the bust.
    /// </summary>
    [Server]
    public void PlayerBusted(uint playerId)
    {
        busterId = playerId;
        List<string> answerList = categoryScript.GetAnswerList();
        string lastAnswer = categoryScript.GetLastAnswer();
        uint lastPlayer = categoryScript.GetLastPlayer();
        string lastPlayerName = "";
        foreach (EventPlayerInfo player in eventPlayerData)
        {
            if (player.playerId == lastPlayer)
            {
                lastPlayerName = player.playerName;
                break;
            }
        }

        RpcPlayerBusted(answerList, lastAnswer, lastPlayerName);
    }

    [ClientRpc]
    void RpcPlayerBusted(List<string> answerList, string lastAnswer, string lastPlayerName)
    {
        viewManager.ShowEventResults(answerList, lastAnswer, lastPlayerName);
    }

    public void BustAgreement(bool agreement)
    {
        playerManager.CmdBustAgree(agreement);
    }

    /// <summary>
    /// Records one player's bust vote. The outcome is decided only once every entry has completed.
    /// A strict majority of agreements makes the last answerer lose. An exact half triggers one
    /// revote, and a second exact half goes to a coin flip. Anything less makes the buster lose.
    /// </summary>
    [Server]
    public void BustAgreementGiven(uint playerId, bool agreement)
    {
        int howManyAgree = 0;
        // Despite its name, this becomes false whenever any other player has not yet voted, so it
        // means that everyone has voted.
        bool everyoneAgrees = true;
        EventPlayerInfo lastPlayer = new EventPlayerInfo();
        EventPlayerInfo busterPlayer = new EventPlayerInfo();

        for (int i = 0; i < eventPlayerData.Count; i++)
        {

            if (eventPlayerData[i].playerId == playerId)
            {
                eventPlayerData[i] = new EventPlayerInfo
                {
                    playerName = eventPlayerData[i].playerName,
                    playerId = eventPlayerData[i].playerId,
                    completed = true,
                    suit = "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = agreement
                };
            }
            else if (eventPlayerData[i].completed == false)
            {
                everyoneAgrees = false;
            }

            // Counted after the caller's entry is replaced, so the caller's new vote is included.
            if (eventPlayerData[i].agreed)
            {
                howManyAgree++;
            }

            if (eventPlayerData[i].playerId == categoryScript.GetLastPlayer())
            {
                lastPlayer = eventPlayerData[i];
            }

            if (eventPlayerData[i].playerId == busterId)
            {
                busterPlayer = eventPlayerData[i];
            }
        }

        if (everyoneAgrees)
        {
            // Integer division: with 5 players 3 agreements beat 5 / 2 = 2; with 4 players 2
            // agreements are an exact half.
            if (howManyAgree > eventPlayerData.Count / 2)
            {
                revoteStarted = false;
                losingPlayers.Add(lastPlayer);
                EventEnded("Categories");
                return;
            }
            else if (howManyAgree * 2 == eventPlayerData.Count)
            {
                if (!revoteStarted)
                {
                    revoteStarted = true;
                    for (int i = 0; i < eventPlayerData.Count; i++)
                    {

                        eventPlayerData[i] = new EventPlayerInfo
                        {
                            playerName = eventPlayerData[i].playerName,
                            playerId = eventPlayerData[i].playerId,
                            completed = false,
                            suit = "",
                            targetPlayer = 0,
                            votesReceived = 0,
                            agreed = false
                        };
                    }
                    RpcPlayerBusted(categoryScript.GetAnswerList(), categoryScript.GetLastAnswer(), lastPlayer.playerName);
                }
                else
                {
                    // The integer overload of Range excludes the upper bound, so coinFlip is 0 or
                    // 1, and 1 makes the last answerer lose.
                    int coinFlip = UnityEngine.Random.Range(0,2);
                    revoteStarted = false;
                    if (coinFlip == 1)
                    {
                        losingPlayers.Add(lastPlayer);
                    }
                    else
                    {
                        losingPlayers.Add(busterPlayer);
                    }
                    EventEnded("Categories");
                }
                return;
            }
            else
            {
                revoteStarted = false;
                losingPlayers.Add(busterPlayer);
                EventEnded("Categories");
            }
        }
    }

    #endregion

    #region King Rules Event

    public void AddRule(string newRule)
    {
        // Client-side entry: sends the king's new rule to the server.
        playerManager.CmdAddRule(newRule);
    }

    /// <summary>
    /// Shows the rule on every client first, then closes the event with 0 drinks and the rule text
    /// as eventInfo.
    /// </summary>
    [Server]
    public void AddNewRule(string newRule)
    {
        RpcNewRule(newRule);
        EventEnded("KingRule", 0, newRule);
    }

    [ClientRpc]
    void RpcNewRule(string newRule)
    {
        if (kingRules == null)
        {
            kingRules = FindObjectOfType<KingRuleManager>(); 
        }
        // Each client adds the new rule to its local KingRuleManager.
        kingRules.SetNewRule(newRule);
    }

    #endregion

    #region The Lady Event

    /// <summary>
    /// The current player becomes the lady; EventEnded runs with 0 drinks.
    /// </summary>
    public void NewLady()
    {
        losingPlayers.Add(currentplayerEventData);
        EventEnded("TheLady", 0);
    }

    /// <summary>
    /// Stores the two lady labels, sets eventInProgress on every client, and asks the current
    /// player to pick the first lady.
    /// </summary>
    [Server]
    public void SplitTheLadies(string lady1, string lady2)
    {
        splitlady1 = lady1;
        splitlady2 = lady2;
        RpcDisableCards();
        TargetShowWindow(currentConnection, "SplitLadies", 0, "", "");
    }

    [ClientRpc]
    void RpcDisableCards()
    {
        // Runs on clients, so it sets each client's own copy of eventInProgress.
        eventInProgress = true;
    }

    public void ChooseLady(uint playerId)
    {
        // Client-side entry: sends the chosen lady to the server.
        playerManager.CmdChooseLady(playerId);
    }

    /// <summary>
    /// First call gives splitlady1 to the chosen player, remembers them, and asks for a second
    /// pick. A second call on the same player asks again without changing anything, and any other
    /// player gets splitlady2.
    /// </summary>
    [Server]
    public void AssignLady(uint playerId)
    {
        if (splitlady1 != "")
        {
            lobby.LadyGivenToPlayer(playerId, currentPlayerData.playerId, splitlady1);
            splitlady1 = "";
            firstChosenLady = playerId;
            TargetShowWindow(currentConnection, "SplitLadies2", 0, "", "");
        }
        else
        {
            if (playerId == firstChosenLady)
            {
                TargetShowWindow(currentConnection, "SplitLadies2", 0, "", "");
                return;
            }
            lobby.LadyGivenToPlayer(playerId, currentPlayerData.playerId, splitlady2);
            splitlady2 = "";
        }


    }

    /// <summary>
    /// Builds the loser list in the order EventEnded expects: Insert(0) keeps the first lady at
    /// index 0 even if the second lady comes first in eventPlayerData.
    /// </summary>
    [Server]
    public void LadySplitDone(uint firstLady, uint secondLady)
    {
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (eventPlayerData[i].playerId == firstLady)
            {
                losingPlayers.Insert(0, eventPlayerData[i]);
            }
            else if (eventPlayerData[i].playerId == secondLady)
            {
                losingPlayers.Add(eventPlayerData[i]);
            }
        }

        EventEnded("SplitLadies");
    }

    #endregion

    #region Waterfall

    public void StartCountdown()
    {
        // Client-side entry: asks the server to start the waterfall countdown.
        playerManager.CmdStartCountdown();
    }

    /// <summary>
    /// Starts the countdown on every client and the server's time count in Update.
    /// </summary>
    [Server]
    public void CountdownStarted()
    {
        RpcStartCountdown();
        timerActive = true;
    }

    [ClientRpc]
    void RpcStartCountdown()
    {
        waterfall.startCountdown();
    }

    public void CancelCountdown()
    {
        playerManager.CmdCancelCountdown();
    }

    /// <summary>
    /// Stops and resets the time count so a restarted countdown measures from zero.
    /// </summary>
    [Server]
    public void CountdownCanceled()
    {
        RpcCancelCountdown();
        timerActive = false;
        currentTime = 0;
    }

    [ClientRpc]
    public void RpcCancelCountdown()
    {
        waterfall.CancelCountdown();
    }

    public void StopWaterfallTurn()
    {
        playerManager.CmdStopWaterfallTurn();
    }

    /// <summary>
    /// Every client gets the list of waterfall players and the starter's lobby index.
    /// </summary>
    [ClientRpc]
    void RpcStartWaterfall(List<EventPlayerInfo> eventPlayerData, int currentPlayer)
    {
        Debug.Log("EventHandler player count: " + eventPlayerData.Count);
        waterfall.startWaterfall(eventPlayerData, currentPlayer);
    }

    /// <summary>
    /// Gives the start button to the starter's client; it returns early unless the connection
    /// equals NetworkServer.localConnection.
    /// </summary>
    [TargetRpc]
    void TargetGiveWaterfallStartButton(NetworkConnection target)
    {
        if (target != NetworkServer.localConnection) return;
        waterfall.giveStartButton();
    }

    /// <summary>
    /// Counts one finished turn and shows it on every client. The last expected report stops the
    /// timer, takes 5 seconds off the measured time, ends the event and closes the waterfall on
    /// clients. Otherwise the next player in list order is told to go.
    /// </summary>
    [Server]
    public void WaterfallTurnEnded(uint playerId)
    {
        waterfallPlayersLeft -= 1;
        RpcWaterfallTurnEnded(playerId);

        if (waterfallPlayersLeft <= 0)
        {
            timerActive = false;
            currentTime -= 5;
            EventEnded("Waterfall");
            RpcWaterfallFinished();
            
        }
        else
        {
            NetworkConnection nextPlayerConenction = FindNextPlayerConnection(playerId);
            TargetWaterfallNextPlayer(nextPlayerConenction);
        }

    }

    /// <summary>
    /// Finds the list entry after the given player, wrapping from the last to the first, and
    /// returns that player's connection. It returns null when no player object has that id.
    /// </summary>
    [Server]
    private NetworkConnection FindNextPlayerConnection(uint playerId)
    {
        uint nextPlayerId = 0;
        for (int i = 0; i < eventPlayerData.Count; i++)
        {
            if (playerId == eventPlayerData[i].playerId)
            {
                if (i + 1 < eventPlayerData.Count)
                {
                    nextPlayerId = eventPlayerData[i + 1].playerId;
                }
                else
                {
                    nextPlayerId = eventPlayerData[0].playerId;
                }
            }
        }

        foreach (GameObject player in players)
        {
            if (nextPlayerId == player.GetComponent<NetworkIdentity>().netId)
            {
                return player.GetComponent<NetworkIdentity>().connectionToClient;
            }
        }

        return null;
    }

    [TargetRpc]
    public void TargetWaterfallNextPlayer(NetworkConnection target)
    {
        // Returns early unless the connection equals NetworkServer.localConnection.
        if (target != NetworkServer.localConnection) return;
        waterfall.nextPlayerInTurn();
    }

    [ClientRpc]
    void RpcWaterfallTurnEnded(uint playerId)
    {
        waterfall.turnEnded(playerId);
    }

    [ClientRpc]
    void RpcWaterfallFinished()
    {
        waterfall.WaterfallEnded();
    }

    #endregion

    #region Snitch
    public void Snitch(uint targetId, int ruleNumber, int amount)
    {
        // Client-side entry: reports a rule break by another player.
        playerManager.CmdSnitch(targetId, ruleNumber, amount);
    }

    /// <summary>
    /// Starts a snitch vote unless one is already running. It copies the current players into
    /// snitchPlayerData with no votes, finds the snitch's and the target's names, and shows every
    /// client the charge.
    /// </summary>
    [Server]
    public void StartSnitchVote(uint playerId, uint targetId, int ruleNumber, int amount)
    {
        Debug.Log("snitching started on server");
        if (snitchVoteInProgress)
        {
            return; //dont run this again
        }
        snitchVoteInProgress = true;
        snitchPlayerId = playerId;
        snitchTargetId = targetId;
        snitchRuleNumber = ruleNumber;
        snitchRuleAmount = amount;
        snitchName = "";
        snitchTargetName = "";

        snitchPlayerData.Clear();
        foreach (EventPlayerInfo info in eventPlayerData)
        {
            snitchPlayerData.Add(new EventPlayerInfo
            {
                playerName = info.playerName,
                playerId = info.playerId,
                completed = false,
                suit = "",
                targetPlayer = 0,
                votesReceived = 0,
                agreed = false
            });

            if (info.playerId == snitchPlayerId)
            {
                snitchName = info.playerName;
            }

            if (info.playerId == snitchTargetId)
            {
                snitchTargetName = info.playerName;
            }
        }
        string announcement = snitchName + " snitched on " + snitchTargetName + "!\r\nRule: " + snitchRuleNumber + "\r\nNumber of times: " + snitchRuleAmount;
        Debug.Log("snitching vote starting with text: " + announcement);
        RpcShowWindow("Snitch", 0, announcement, "");
    }

    public void SnitchVote(bool agreement)
    {
        playerManager.CmdSnitchVote(agreement);
    }

    /// <summary>
    /// Records one player's guilty vote in snitchPlayerData. Once all have voted, more than half
    /// makes the target guilty, an exact tie leads to one revote and then a coin flip, and anything
    /// else clears the target.
    /// </summary>
    [Server]
    public void ProcessSnitchVote(uint playerId, bool agreement)
    {
        Debug.Log("processing vote with value: " + agreement);
        int howManyAgree = 0;
        bool everyoneDone = true;

        for (int i = 0; i < snitchPlayerData.Count; i++)
        {

            if (snitchPlayerData[i].playerId == playerId)
            {
                snitchPlayerData[i] = new EventPlayerInfo
                {
                    playerName = snitchPlayerData[i].playerName,
                    playerId = snitchPlayerData[i].playerId,
                    completed = true,
                    suit= "",
                    targetPlayer = 0,
                    votesReceived = 0,
                    agreed = agreement
                };

            }
            else if (snitchPlayerData[i].completed == false)
            {
                everyoneDone = false;
            }

            if (snitchPlayerData[i].agreed)
            {
                howManyAgree++;
            }
        }

        if (everyoneDone)
        {
            Debug.Log(playerId + " was the last player.");
            Debug.Log("votecounter: " + howManyAgree);
            //check results
            if (howManyAgree > snitchPlayerData.Count / 2)
            {
                Debug.Log("Guilty.");
                ProcessSnitching(true);
            }
            else if (howManyAgree * 2 == eventPlayerData.Count)
            {
                // revote
                Debug.Log("Tie: ");
                if (!revoteStarted)
                {
                    Debug.Log("Revote: ");
                    revoteStarted = true;
                    // Set false so the flags below stay set and the revote counts as the same
                    // snitch vote.
                    everyoneDone = false;
                    string announcement = "The vote came to a tie. Revote has started!";
                    for (int i = 0; i < snitchPlayerData.Count; i++)
                    {
                        snitchPlayerData[i] = new EventPlayerInfo
                        {
                            playerName = snitchPlayerData[i].playerName,
                            playerId = snitchPlayerData[i].playerId,
                            completed = false,
                            suit = "",
                            targetPlayer = 0,
                            votesReceived = 0,
                            agreed = false
                        };
                    }
                    Debug.Log("snitching vote starting with text: " + announcement);
                    RpcShowWindow("Snitch", 0, announcement, "");
                } else
                {
                    // flip a coin
                    Debug.Log("Random: ");
                    revoteStarted = false;
                    int coinFlip = UnityEngine.Random.Range(0, 2);
                    if (coinFlip == 1)
                    {
                        ProcessSnitching(true);
                    }
                    else
                    {
                        ProcessSnitching(false);
                    }
                }
            }
            else
            {
                Debug.Log("Not guilty.");
                ProcessSnitching(false);
            }

            // The in-progress and revote flags are cleared only when the vote has reached a
            // result.
            if (everyoneDone)
            {
                snitchVoteInProgress = false;
                revoteStarted = false;
            }
        }
    }

    /// <summary>
    /// Applies the snitch vote's result. A guilty target drinks; a failed charge makes the snitch
    /// drink. Drinks are snitchRuleAmount times ruleBreakDrinks, so 2 breaks give 6. The turn does
    /// not change.
    /// </summary>
    [Server]
    public void ProcessSnitching(bool result)
    {
        
        uint loserId = 7777777;
        string failMessage = "";
        if (!result)
        {
            MonoBehaviour.print("Snitch vote did not pass");
            loserId = snitchPlayerId;
            statistics.UpdateStats(snitchPlayerId, "falseSnitching", snitchRuleAmount);
            announcementText = "The jury has deemed " + snitchTargetName + " not guilty. \r\n" + 
                                " The snitch " + snitchName + " will drink " + snitchRuleAmount * ruleBreakDrinks + " for fake news.";
            failMessage = "You were caught spreading fake news. Drink " + snitchRuleAmount * ruleBreakDrinks;
        }
        else
        {
            
            loserId = snitchTargetId;
            MonoBehaviour.print("Snitch vote passed");
            statistics.UpdateStats(snitchTargetId, "rulesBroken", snitchRuleAmount);
            statistics.UpdateStats(snitchPlayerId, "timesSnitched", snitchRuleAmount);
            announcementText = snitchTargetName + " was deemed guilty. They get to drink " + snitchRuleAmount * ruleBreakDrinks;
            failMessage = "The jury deemed you guilty. Drink " + snitchRuleAmount * ruleBreakDrinks;
        }

        // The loser is added only so AssignLadyDrinks can tell whether a lady lost; roundOver is
        // false so no lady round is counted, and the list is cleared right after.
        foreach (EventPlayerInfo player in eventPlayerData)
        {
            if (player.playerId == loserId)
            {
                losingPlayers.Add(player);
            }
        }
        
        AssignLadyDrinks(true, ruleBreakDrinks, false);
        losingPlayers.Clear();
        
        // The loser gets a FailedTask window with the message, and every other player gets the
        // result as a timed announcement.
        NetworkConnection playerConnection = null;
        foreach (GameObject player in players)
        {
            playerConnection = player.GetComponent<NetworkIdentity>().connectionToClient;
            if (loserId == player.GetComponent<NetworkIdentity>().netId)
            {
                TargetShowWindow(playerConnection, "FailedTask", 0, failMessage, "");
            }
            else
            {
                announcements.TargetedAnnouncementWithTimer(playerConnection, announcementText);
            }
        }
    }
    #endregion

    /// <summary>
    /// Adds frame time while the waterfall timer runs; EventEnded reads the total on the server,
    /// and CountdownCanceled or the Waterfall ending sets it back to 0.
    /// </summary>
    void Update()
    {
        if (timerActive)
        {
            currentTime += Time.deltaTime;
        }
    }
}
