/*
 * Relays one player's input to the server as Mirror commands and echoes card moves back to every
 * client. Most commands find a scene object (EventHandler, HorseRace, Pyramid or UILobby) the
 * first time they need it, cache it in a field, and forward this object's netId plus the
 * arguments. A few ClientRpcs flip or move a card on every client by looking it up in
 * NetworkClient.spawned. OnStartClient wires the lobby's player list, sets the static localPlayer
 * and registers the player through CmdJoinGame. Disconnecting goes command, then RPC, so every
 * client stops its own session.
 */
using System;
using Mirror;
using UnityEngine;

public class PlayerManager : NetworkBehaviour
{
	/*
	 	This is the Network class containing all functions that use "Commands".

		Commands are a way to dispatch local input to the server, which then updates the subsequent game state on clients.
	 	If a client sends a command via Cmd{FunctionName}, that Function will be run on the server, updating the server state.
	 	Mirror will proceed to update the high level state of every client with its new state.
	 	By convention, Cmd{FunctionName} calls {FunctionName} on the server, and Rpc{FuncitonName} in clients.
		Adapted from https://mirror-networking.gitbook.io/docs/actions/commands
	 */
	private TheLadyScript theLadyScript;
	private EventHandler eventHandler;
	private Announcements announcements;
	private HorseRace race;
	private Pyramid pyramid;
	/// <summary>
	/// Set only in OnStartClient on the instance where isLocalPlayer is true; SlapperCompleted
	/// sends through it, so it is null until that has run.
	/// </summary>
	public static PlayerManager localPlayer;
	public int turnNumber; // player turn number in game. For Cuplle/Kingcup etc.

	/// <summary>
	/// Mirror replicates this SyncVar from server to clients; NetworkplayerName is the accessor
	/// used when the local client sets it.
	/// </summary>
	[SerializeField] [SyncVar] private string playerName;
	public string NetworkplayerName { get => playerName; set => playerName = value; }
	/// <summary>
	/// Kept in PlayerPrefs under "PlayerGuid", so the same device sends the same value on every
	/// join.
	/// </summary>
	private string playerGuid;
	public UILobby lobby;
	private Maneeri maneeri;


	/// <summary>
	/// Only x and y are used; the card's z comes from theLadyScript.discardPileStack.
	/// </summary>
	private Vector3 discardPilePosition = new Vector3(-27.04999f, 19.54001f, 0);

	private void Awake()
	{
		DontDestroyOnLoad(transform
			.gameObject); // This isn't scene dependent so setting DontDestroyOnLoad prevents it from self destructing when switching to the "Game" scene.
	}

	/*
	 * Client sends this function as an RPC to the game server, which processes the event and then cascades it to the rest of the players
	 * When a client flips a card, we move it to the discard pile and start an event.
	 * If we send an RPC to each player individually, player 2's application will start executing immediately since there's no lock by default.
	 * Mirror doesn't natively support locks either, but by making each player's RPC contain a call to the next player, we construct an ordered 
	 * chain of events that execute only once the previous event has finished
	 */
	public void FlipCard(uint objectId)
	{
		CmdFlipCard(objectId); // Confirms it passes to each client correctly
	}

	[Command]
	private void CmdFlipCard(uint objectId)
	{
		// Lazy lookup cached in the field; the same pattern guards every later use of
		// eventHandler, race, pyramid and lobby.
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		// While any event, snitch vote or slapper is running, the flip is dropped entirely: the
		// card stays face down and no new event starts.
		if (eventHandler.eventInProgress || eventHandler.snitchVoteInProgress || eventHandler.slapperInProgress)
		{
			return;
		}

		// Both RPCs are queued before the event starts on the server, so clients show the card
		// face up on the pile when the event begins.
		RpcFlipCard(objectId); // Flip the card on each of the player's instances
		RpcMoveToDiscardPile(objectId); //Move it to the right spot
		eventHandler.CmdEventStarted(objectId);
	}

	[ClientRpc] // Flips the card over
	private void RpcFlipCard(uint objectId)
	{
		Debug.Log("Received ClientRPC from:" + objectId);
		// NetworkClient.spawned is a dictionary, so an id not spawned on this client throws
		// instead of returning null.
		var go = findGOByNetId(objectId);
		go.GetComponent<Selectable>().NetworkfaceUp = true;
	}

	[Command]
	public void CmdDiscardCard(uint objectId)
	{
		RpcMoveToDiscardPile(objectId);
	}

	[ClientRpc]
	private void RpcMoveToDiscardPile(uint objectId)
	{
		if (!theLadyScript) theLadyScript = FindObjectOfType<TheLadyScript>();
		var go = findGOByNetId(objectId);
		Debug.Log("Test: " + go.name);
		Debug.Log("discard pile: " + discardPilePosition.x.ToString());
		// The card takes the current stack depth as z. For example, with the stack at 0 the first
		// card lands at z 0 and the next at -0.03, so every discarded card gets its own depth.
		go.transform.position = new Vector3(discardPilePosition.x, discardPilePosition.y,
			theLadyScript.discardPileStack); // Move the card to the discard pile
		go.transform.rotation = Quaternion.identity;
		// Each client lowers its own copy of the stack value, so all clients stay in step only if
		// they receive every discard RPC.
		theLadyScript.discardPileStack -= 0.03f; // decrement the stack value
		go.GetComponent<Selectable>().inDiscardPile = true;
	}

	[Command]
	public void CmdDragCard(uint objectId, Vector3 newPos)
	{
		// MoveCard is a ClientRpc, so the dragged position the server receives is pushed to every
		// client.
		MoveCard(objectId, newPos);
	}

	[ClientRpc]
	private void MoveCard(uint objectId, Vector3 newPos)
	{
		var go = findGOByNetId(objectId);
		go.transform.position = newPos;
	}

	public void SlapperCompleted()
	{
		// Routing through localPlayer makes the command go out from the locally owned object,
		// whichever instance this is called on.
		localPlayer.CmdSlapperCompleted();
	}

	/// <summary>
	/// Without authority checks any client may call this on any player object; netId is then this
	/// object's id, not necessarily the caller's.
	/// </summary>
	[Command(requiresAuthority = false)]
	public void CmdSlapperCompleted()
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.SlapperPlayerDone(netId);
	}

	[Command(requiresAuthority = false)]
	public void CmdClickRaceCard(uint objectId)
	{
		var go = findGOByNetId(objectId);
		var userInput = go.GetComponent<UserInput>();
		// The flip is shown on clients through UserInput, then the server-side race advances using
		// the card's suit.
		userInput.RpcFlipRaceStackCard(objectId);
		if (!race) race = FindObjectOfType<HorseRace>();
		race.CardFlip(go.GetComponent<Selectable>().suit);
	}

	[Command(requiresAuthority = false)]
	public void CmdFlipRaceCard(GameObject card)
	{
		// member this is just a test when horse race had a cllick on the card event
		if (!race) race = FindObjectOfType<HorseRace>();
		race.CardFlip(card.GetComponent<Selectable>().suit);
	}

	[Command(requiresAuthority = false)]
	public void CmdPlaceBets(string suit)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		// This object's netId identifies the bettor for the chosen suit.
		eventHandler.PlaceHorseBet(netId, suit);
	}

	[Command(requiresAuthority = false)]
	public void CmdGiveDrinks(uint playerId, int drinks)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.DrinksGiven(playerId, drinks);
	}

	[Command(requiresAuthority = false)]
	public void CmdGiveVotes(uint playerId)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		// netId is the voter and playerId the player voted for.
		eventHandler.PlaceVote(netId, playerId);
	}

	[Command(requiresAuthority = false)]
	public void CmdAddRule(string newRule)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.AddNewRule(newRule);
	}
	
	[Command(requiresAuthority = false)]
	public void CmdChooseLady(uint playerId)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.AssignLady(playerId);
	}

	[Command(requiresAuthority = false)]
	public void CmdStartCountdown()
	{
		
		// find the phonster object and tell it to start counting down...
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.CountdownStarted();
	}

	[Command(requiresAuthority = false)]
	public void CmdCancelCountdown()
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.CountdownCanceled();
	}

	[Command(requiresAuthority = false)]
	public void CmdStopWaterfallTurn()
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();

		eventHandler.WaterfallTurnEnded(netId);
	}

	[Command]
	public void CmdSelectCard(uint objectId, int position)
	{
		if (!pyramid)
			pyramid = FindObjectOfType<Pyramid>();
		// connectionToClient is passed so Pyramid can target its reply at the client that sent the
		// command.
		pyramid.CardSelected(objectId, position, connectionToClient);
	}

	[Command]
	public void CmdMakePyramidChoice(bool isRed)
	{
		if (!pyramid)
			pyramid = FindObjectOfType<Pyramid>();
		pyramid.MakeBet(isRed);
	}

	[Command(requiresAuthority = false)]
	public void CmdManeeriClicked()
	{
		// 1. check whether the current player is the Maneeri
		// 1. check if their eight seven count is more than 0
		// if yes then ...
		if (!lobby) lobby = FindObjectOfType<UILobby>();
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		// The Maneeri only starts when this player's counter8 is above zero; otherwise the click
		// does nothing.
		if (lobby.getPlayerByPlayerId(netId).counter8 > 0)
		{
			eventHandler.ManeeriStarted(netId);
			Debug.Log("Command sent ");
		}
	}

	/// <summary>
	/// Sets the category of the next player's round
	/// </summary>
	/// <param name="category"></param>
	[Command(requiresAuthority = false)]
	public void CmdChooseCategory(string category)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.CategoryChosen(category);
	}

	/// <summary>
	/// receive answer from client and pass to EventHandler 
	/// </summary>
	/// <param name="answer"></param>
	[Command(requiresAuthority = false)]
	public void CmdGiveAnswer(string answer)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.AnswerGiven(netId, answer);
	}

	/// <summary>
	/// Actions for when the player's time expires
	/// </summary>
	[Command(requiresAuthority = false)]
	public void CmdCategoryTimeOut()
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();

		eventHandler.CategoryTimeOut();
	}

	[Command(requiresAuthority = false)]
	public void CmdBustPlayer()
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();

		eventHandler.PlayerBusted(netId);
	}

	[Command(requiresAuthority = false)]
	public void CmdBustAgree(bool agreement)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();

		eventHandler.BustAgreementGiven(netId, agreement);
	}

	[Command(requiresAuthority = false)]
	public void CmdSnitch(uint targetId, int ruleNumber, int amount)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.StartSnitchVote(netId, targetId, ruleNumber, amount);
	}

	[Command(requiresAuthority = false)]
	public void CmdSnitchVote(bool agreement)
	{
		if (!eventHandler) eventHandler = FindObjectOfType<EventHandler>();
		eventHandler.ProcessSnitchVote(netId, agreement);
	}


	private GameObject findGOByNetId(uint objectId)
	{
		var go = NetworkClient.spawned[objectId];
		return go.gameObject;
	}


	/* This command sets up the sync for all player objects*/
	[Command(requiresAuthority = false)]
	public void CmdSpawnObjects()
	{
		if (!lobby) lobby = FindObjectOfType<UILobby>();
		Debug.Log("Calling spawner from player");
		// The caller's connection is passed so the lobby spawns objects for that client only.
		lobby.SpawnObjectsForPlayer(connectionToClient);
	}

	public override void OnStartClient()
	{
		var lobby = GameObject.FindObjectOfType<UILobby>();
		if (isClient) //actually needed for solo mode, but I don't feel like writing the code for it
		{
			lobby.playerList.Callback -= lobby.HandleLobbyPlayersStateChanged; // one subscription however many player objects start
			lobby.playerList.Callback += lobby.HandleLobbyPlayersStateChanged;
			// Entries already in the list are replayed as OP_ADD, with an empty PlayerData as the
			// old value, so a client that joins late builds the same lobby view as one that saw
			// each add.
			for (var i = 0; i < lobby.playerList.Count; i++)
			{
				lobby.HandleLobbyPlayersStateChanged(SyncList<PlayerData>.Operation.OP_ADD, i, new PlayerData(),
					lobby.playerList[i]);
			}
		}

		if (isLocalPlayer)
		{
			localPlayer = this;
			// The name is read from PlayerPrefs and set on the local copy before it is sent to the
			// server in CmdJoinGame.
			NetworkplayerName = PlayerPrefs.GetString("PlayerName");
			if (PlayerPrefs.HasKey("PlayerGuid"))
			{
				playerGuid = PlayerPrefs.GetString("PlayerGuid");
			}
			else
			{
				// A GUID is created only on the first run and saved straight away, so later
				// sessions reuse it.
				playerGuid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString("PlayerGuid", playerGuid);
			}

			// Called only for the local player, so each client registers itself exactly once.
			CmdJoinGame(lobby, playerName, playerGuid);
		}
	}

	//This effectively is the double linked list solution to our Sync problem we seem to be having.
	[Command]
	private void CmdJoinGame(UILobby lobby, string playerName, string guid)
	{
		// Runs on the server; netId links the lobby entry to this player object.
		lobby.newPlayerJoined(playerName, guid, netId);
	}

	public void DisconnectGame()
	{
		// Only the host sets shutDown, so only a host disconnect also tears down the lobby on
		// every client.
		var shutDown = false;
		if (isServer)
		{
			shutDown = true;
		}

		CmdDisconnectGame(shutDown);
	}

	[Command]
	private void CmdDisconnectGame(bool shutDown)
	{
		// Every client receives the disconnect RPC, but ActuallyDisconnectPlayer acts only on the
		// instance that is local there.
		RpcDisconnectGame();
		if (shutDown && isLocalPlayer)
		{
			RpcShutDownServer();
		}
	}

	[ClientRpc]
	private void RpcDisconnectGame()
	{
		ActuallyDisconnectPlayer();
	}

	public void ActuallyDisconnectPlayer()
	{
		// Each client sees this RPC once for this object, but only its own local player stops the
		// connection: the host stops host and server, others only their client.
		if (isLocalPlayer)
		{
			lobby = GameObject.FindObjectOfType<UILobby>();
			//meaning that we are the player that was destroyed
			if (isServer)
			{
				NetworkManager.singleton.StopHost();
			}
			else
			{
				NetworkManager.singleton.StopClient();
			}

			// The lobby object is destroyed after the network stops.
			Destroy(lobby.gameObject);
		}
	}

	[ClientRpc]
	private void RpcShutDownServer()
	{
		// Runs on every client when the host shuts down, removing its lobby object.
		lobby = GameObject.FindObjectOfType<UILobby>();
		Destroy(lobby.gameObject);
	}


	public void SetReady()
	{
		var networkManager = GameObject.Find("NetworkManager").GetComponent<NetworkManager>();
		CmdSetReady();
	}

	/// <summary>
	/// Runs on the server and toggles this player's ready flag in the lobby by netId, so calling it
	/// twice restores the old state.
	/// </summary>
	[Command]
	private void CmdSetReady()
	{
		//go through lobby and find me, and set my ready state to be the opposite of what it was
		UILobby.instance.TogglePlayerReady(netId);
	}

	[Command(requiresAuthority = false)]
	public void CmdSetPortrait(int i)
	{
		if (!lobby) lobby = FindObjectOfType<UILobby>();
		// Both netId and the caller's connection are passed, so the lobby gets the portrait index,
		// the player it belongs to, and the client that sent it.
		lobby.SetPlayerPortrait(i, netId, connectionToClient);
	}
}
