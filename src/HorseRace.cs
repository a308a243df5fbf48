/*
 * Runs a server-driven card race in which four aces, one per suit, advance as cards of their suit
 * flip. The server builds, shuffles and spawns a 52-card deck, then client RPCs set up five
 * checkpoint cards, switch to the race camera and open a betting window. CardFlip moves a suit's
 * ace forward and ends the race when that suit reaches six steps. CheckPointCheck flips a
 * checkpoint once every suit passes its level, which pushes that card's suit back a step.
 * EndRaceEvent returns players to the main view and reports the winning suit, and ResetRace clears
 * cards and counters before dealing again.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI; 

public class HorseRace : NetworkBehaviour
{
    public Sprite[] cardFaces;
    public GameObject cardPrefab;

    Announcements announcements;
    TheLadyScript theLady;

    EventHandler eventHandler;
    ViewManager viewManager;

    [SerializeField] GameObject basicUI;

    [SerializeField] GameObject eventCanvas;
    [SerializeField] public GameObject bettingwindow;

    /// <summary>
    /// Set back to the full 52 after each deal in SetupRace and ResetRace.
    /// </summary>
    public int cardsLeftInDeck = 52;
    public int playerAmount = 5;

    public static string[] suits =  new string[] {"C", "D", "H", "S"};

    public static string[] values =  new string[] {"A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K"};

    public List<string> deck;

    public List<GameObject> cardsInDeck;

    public float discardPileStack = 0.03f;

    /// <summary>
    /// Steps each suit's ace has taken. Reaching six wins, and a flipped checkpoint card takes one
    /// step away from its own suit.
    /// </summary>
    private int spadePosition = 0;
    private int heartPosition = 0;
    private int diamondPosition = 0;
    private int clubPosition = 0;
    /// <summary>
    /// Set as soon as a win is found, so CardFlip ignores later flips until ResetRace clears it.
    /// </summary>
    private bool raceWon = false;

    /// <summary>
    /// Found by name in Start. Each must carry a MoveAce component for forward, backward and reset
    /// moves.
    /// </summary>
    private GameObject AceHearts;
    private GameObject AceSpades;
    private GameObject AceDiamonds;
    private GameObject AceClubs;

    // Checkpoints //

    private bool checkpoint1Claimed = false;
    private bool checkpoint2Claimed = false;
    private bool checkpoint3Claimed = false;
    private bool checkpoint4Claimed = false;
    private bool checkpoint5Claimed = false;

    /// <summary>
    /// Filled by RpcAssignCheckPoints: Checkpoint1 is cardsInDeck[47], down to Checkpoint5 at
    /// cardsInDeck[43].
    /// </summary>
    public GameObject Checkpoint1;
    public GameObject Checkpoint2;
    public GameObject Checkpoint3;
    public GameObject Checkpoint4;
    public GameObject Checkpoint5;

    private GameObject[] PlayerList;

    /// <summary>
    /// Caches the four aces and the scene managers, and takes the betting window and event canvas
    /// from ViewManager.
    /// </summary>
    void Start()
    {
        AceHearts = GameObject.Find("AceOfHearts");
        AceSpades = GameObject.Find("AceOfSpades");
        AceDiamonds = GameObject.Find("AceOfDiamonds");
        AceClubs = GameObject.Find("AceOfClubs");

        announcements = FindObjectOfType<Announcements>();

        eventHandler = FindObjectOfType<EventHandler>();

        viewManager = FindObjectOfType<ViewManager>();

        bettingwindow = viewManager.raceVoteWindow;
        eventCanvas = viewManager.eventCanvas;
    }
    /// <summary>
    /// Order matters here. The deck is generated and shuffled before RaceDeal spawns it, and the
    /// cards exist before clients switch to the race camera and betting opens.
    /// </summary>
    [Server]
    public void SetupRace()
    {
        
        deck = GenerateDeck();

        Shuffle(deck);

        RaceDeal();
        
        cardsLeftInDeck = 52;

        RpcMoveToRaceScene();

        RpcStartBetting();
    }

    [ClientRpc]
    private void RpcStartBetting()
    { 
        // If either reference is missing on this client, both are taken again from ViewManager.
        if(!bettingwindow || !eventCanvas)
        {
            bettingwindow = viewManager.raceVoteWindow;
            eventCanvas = viewManager.eventCanvas;
        }

        eventCanvas.SetActive(true);

        bettingwindow.SetActive(true);
        // The view manager enters its voting mode before its timer starts.
        viewManager.gameType = "Voting";
        viewManager.StartTimer();
    }

    /// <summary>
    /// Destroys every object tagged RaceCard and empties cardsInDeck, so the checkpoint indices
    /// point into the new deal. It then resets aces, checkpoints and step counts on clients and
    /// repeats SetupRace's deal sequence.
    /// </summary>
    [Server]
    public void ResetRace()
    {
        foreach(GameObject card in GameObject.FindGameObjectsWithTag("RaceCard"))
        {
            Destroy(card);
        }


        cardsInDeck.Clear();
        
        RpcResetCheckPointsAndAces();
        raceWon = false;

        deck = GenerateDeck();

        Shuffle(deck);

        RaceDeal();
        
        cardsLeftInDeck = 52;

        RpcMoveToRaceScene();
        RpcStartBetting();
    }

    /// <summary>
    /// Builds 52 codes in a fixed order, suit letter then value: clubs A to K, then diamonds,
    /// hearts and spades. For example, "C10" sits at index 9 and "SK" at index 51.
    /// HorseCardRenderer relies on this order to pick sprites.
    /// </summary>
    public List<string> GenerateDeck()
    {
        List<string> deck = new List<string>();

        foreach (string s in suits)
        {
            foreach (string v in values)
            {
                deck.Add(s + v);
            }
        }

        return deck;
    }

    /// <summary>
    /// Runs on each client: it puts every ace back at the start and clears the claimed flags and
    /// step counts there.
    /// </summary>
    [ClientRpc]
    private void RpcResetCheckPointsAndAces()
    {
        AceHearts.GetComponent<MoveAce>().ResetAce();
        AceSpades.GetComponent<MoveAce>().ResetAce();
        AceDiamonds.GetComponent<MoveAce>().ResetAce();
        AceClubs.GetComponent<MoveAce>().ResetAce();

        checkpoint1Claimed = false;
        checkpoint2Claimed = false;
        checkpoint3Claimed = false;
        checkpoint4Claimed = false;
        checkpoint5Claimed = false;

        spadePosition = 0;
        heartPosition = 0;
        diamondPosition = 0;
        clubPosition = 0;
    }

    [ClientRpc]
    private void RpcMoveToRaceScene()
    {
        if(!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }

        if(!basicUI)
        {
            basicUI = GameObject.Find("BasicUI");
        }

        theLady.setCameras();

        // Swapping the cameras and hiding BasicUI shows the race view; RpcMoveOutOfRaceScene
        // undoes both.
        theLady.mainCamera.enabled = false;
        theLady.raceCamera.enabled = true;
        basicUI.SetActive(false);

    }
    [ClientRpc]
    private void RpcMoveOutOfRaceScene()
    {
        if(!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }

        if(!basicUI)
        {
            basicUI = GameObject.Find("BasicUI");
        }

        theLady.mainCamera.enabled = true;
        theLady.raceCamera.enabled = false;

        basicUI.SetActive(true);
    }

    /// <summary>
    /// Fisher–Yates shuffle in place, working from the end: each slot i-1 swaps with a random index
    /// below i. For 3 items, slot 2 swaps with one of 0–2, then slot 1 with 0 or 1, and the loop
    /// stops at i = 1. Lists of 0 or 1 items stay unchanged.
    /// </summary>
    [Server]
    public static void Shuffle<T>(List<T> list)
    {
        System.Random rng = new System.Random();
        int i = list.Count;
        while (i > 1)
        {
            int k = rng.Next(i);
            i--;
            T tempVal = list[k];
            list[k] = list[i];
            list[i] = tempVal;
        }
    }

    [Server]
    private void RaceDeal()
    {
        float stackZ = 0.03f; // Used to stack cards on top of each other

        int cardNum = 1;

        foreach(string cardName in deck)
        {
            // Every card starts at the deck pile spot, each 0.03 further toward negative z than
            // the one before. The 52nd card ends 1.56 below the transform's z.
            GameObject thisCard = Instantiate(cardPrefab, new Vector3(-84.9f, 14.4f, transform.position.z - stackZ), Quaternion.identity);
            thisCard.name = cardName;

            stackZ += 0.03f;

            // The name goes through the network setter before Spawn, so clients receive it with
            // the spawned card.
            thisCard.GetComponent<Selectable>().NetworkcardName = cardName;
            thisCard.GetComponent<Selectable>().inDeckPile = true;

            NetworkServer.Spawn(thisCard);

            cardsInDeck.Add(thisCard);
            cardNum++;
        }

        // Sends the spawned cards to clients, which turn five of them into checkpoints.
        RpcAssignCheckPoints(cardsInDeck);
    }

    /// <summary>
    /// Needs at least 48 cards. Indices 47 down to 43 become checkpoints 1 to 5, laid left to right
    /// 2.5 apart at y 21.9 and turned 90 degrees.
    /// </summary>
    [ClientRpc]
    private void RpcAssignCheckPoints(List<GameObject> cardsInDeck)
    {
        cardsInDeck[47].transform.position = new Vector3(-90.4f, 21.9f, 0);
        cardsInDeck[47].transform.Rotate(0, 0, 90, Space.Self);
        Checkpoint1 = cardsInDeck[47];

        cardsInDeck[46].transform.position = new Vector3(-87.9f, 21.9f, 0);
        cardsInDeck[46].transform.Rotate(0, 0, 90, Space.Self);
        Checkpoint2 = cardsInDeck[46];

        cardsInDeck[45].transform.position = new Vector3(-85.4f, 21.9f, 0);
        cardsInDeck[45].transform.Rotate(0, 0, 90, Space.Self);
        Checkpoint3 = cardsInDeck[45];

        cardsInDeck[44].transform.position = new Vector3(-82.9f, 21.9f, 0);
        cardsInDeck[44].transform.Rotate(0, 0, 90, Space.Self);
        Checkpoint4 = cardsInDeck[44];

        cardsInDeck[43].transform.position = new Vector3(-80.4f, 21.9f, 0);
        cardsInDeck[43].transform.Rotate(0, 0, 90, Space.Self);
        Checkpoint5 = cardsInDeck[43];
    }

    /// <summary>
    /// Takes the suit letter of a flipped card. The ace moves on clients first, then the server's
    /// count for that suit rises. For example, with hearts at 5, a flipped heart makes
    /// heartPosition 6 and starts the end coroutine. Letters other than H, S, C or D change no
    /// count.
    /// </summary>
    [Server]
    public void CardFlip(string cardSuit)
    {
        // Once an ace has won, further cards of this race change nothing, so the end starts once.
        if(raceWon) return;

        RpcMoveAceForwards(cardSuit);
        
        if(!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        
        switch (cardSuit)
        {
            case "H":
                heartPosition++;
                if(heartPosition == 6)
                {
                    string announcementText = "Hearts win!";

                    StartCoroutine(EndRaceEvent(cardSuit, announcementText));
                }
                break;
            case "S":
                spadePosition++;
                if(spadePosition == 6)
                {
                    string announcementText = "Spades win!";

                    StartCoroutine(EndRaceEvent(cardSuit, announcementText));
                }
                break;
            case "C":
                clubPosition++;
                if(clubPosition == 6)
                {
                    string announcementText = "Clubs win!";

                    StartCoroutine(EndRaceEvent(cardSuit, announcementText));
                }
                break;
            case "D":
                diamondPosition++;
                if(diamondPosition == 6)
                {
                    string announcementText = "Diamonds win!";

                    StartCoroutine(EndRaceEvent(cardSuit, announcementText));
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// raceWon is set before the 2-second wait, so flips during the pause are ignored. After the
    /// wait, the race view closes, the result is announced and the winning suit goes to the event
    /// handler.
    /// </summary>
    IEnumerator EndRaceEvent(string cardSuit, string announcementText)
    {
        raceWon = true;
        yield return new WaitForSeconds(2f);
        RpcMoveOutOfRaceScene();
        announcements.MakeAnnouncement("RaceResults", announcementText);
        eventHandler.raceEndedResults(cardSuit);
        StopCoroutine("EndRaceEvent");
    }

    [ClientRpc]
    public void RpcMoveAceForwards(string cardSuit)
    {
        // Moves the matching ace one step forward on every client; an unknown letter moves
        // nothing.
        switch (cardSuit)
        {
            case "H":
                AceHearts.GetComponent<MoveAce>().moveAceForwards();
                break;
            case "S":
                AceSpades.GetComponent<MoveAce>().moveAceForwards();
                break;
            case "D":
                AceDiamonds.GetComponent<MoveAce>().moveAceForwards();
                break;
            case "C":
                AceClubs.GetComponent<MoveAce>().moveAceForwards();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Checkpoint n flips once all four suits have at least n steps, and its claimed flag keeps it
    /// to one flip per race. Several can flip in one call: with every suit at 2 and neither
    /// checkpoint 1 nor 2 claimed, both flip.
    /// </summary>
    public void CheckPointCheck()
    {
        Debug.Log("Checking checkpoints");
        if(clubPosition >= 1 && diamondPosition >= 1 && heartPosition >= 1 && spadePosition >= 1)
        {
            if(!checkpoint1Claimed)
            {
                checkpoint1Claimed = true;
                
                RpcCheckPointFlip(Checkpoint1);
            }
        }
        if(clubPosition >= 2 && diamondPosition >= 2 && heartPosition >= 2 && spadePosition >= 2)
        {
            if(!checkpoint2Claimed)
            {
                checkpoint2Claimed = true;
                
                RpcCheckPointFlip(Checkpoint2);
            }
        }
        if(clubPosition >= 3 && diamondPosition >= 3 && heartPosition >= 3 && spadePosition >= 3)
        {
            if(!checkpoint3Claimed)
            {
                checkpoint3Claimed = true;

                RpcCheckPointFlip(Checkpoint3);
            }
        }
        if(clubPosition >= 4 && diamondPosition >= 4 && heartPosition >= 4 && spadePosition >= 4)
        {
            if(!checkpoint4Claimed)
            {
                checkpoint4Claimed = true;
                
                RpcCheckPointFlip(Checkpoint4);
            }
        }
        if(clubPosition >= 5 && diamondPosition >= 5 && heartPosition >= 5 && spadePosition >= 5)
        {
            if(!checkpoint5Claimed)
            {
                checkpoint5Claimed = true;
                
                RpcCheckPointFlip(Checkpoint5);
            }
        }
    }
    /// <summary>
    /// On each client, turns the checkpoint card face up, then moves back the ace of that card's
    /// suit.
    /// </summary>
    [ClientRpc]
    private void RpcCheckPointFlip(GameObject checkpoint)
    {
        Debug.Log("Flipping checkpoint");

        checkpoint.GetComponent<Selectable>().NetworkfaceUp = true;

        CheckPointMove(checkpoint.GetComponent<Selectable>().suit);
    }
    /// <summary>
    /// Takes one step off the matching suit's count and moves its ace back; a suit letter matching
    /// none of the four changes nothing.
    /// </summary>
    private void CheckPointMove(string checkpointSuit)
    {
        Debug.Log("Moving card after checkpoint");
        if(checkpointSuit == "H")
        {
            heartPosition--;
            AceHearts.GetComponent<MoveAce>().moveAceBackwards();     
        }
        if(checkpointSuit == "S")
        {
            spadePosition--;
            AceSpades.GetComponent<MoveAce>().moveAceBackwards();          
        }
        if(checkpointSuit == "C")
        {
            clubPosition--;
            AceClubs.GetComponent<MoveAce>().moveAceBackwards();          
        }
        if(checkpointSuit == "D")
        {
            diamondPosition--;
            AceDiamonds.GetComponent<MoveAce>().moveAceBackwards();     
        }
    }
}
