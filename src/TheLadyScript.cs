using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// Holds the table deck: deals the shuffled cards face down into the deck pile and counts the
/// cards left.
/// </summary>
public class TheLadyScript : NetworkBehaviour
{
    [SyncVar] public int cardsLeftInDeck = 52;
    public int NetworkcardsLeftInDeck { get => cardsLeftInDeck; set => cardsLeftInDeck = value; }

    public GameObject cardPrefab;
    public Camera mainCamera;
    public Camera raceCamera;

    // z of the next card put on the discard pile; each discard goes 0.03 nearer the camera.
    public float discardPileStack = 0;

    private Vector3 deckPosition = new Vector3(-31.5f, 19.5f, 0);

    public void setCameras()
    {
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        raceCamera = GameObject.Find("RaceCamera").GetComponent<Camera>();
    }

    /// <summary>
    /// Same order as HorseRace: suit then value, clubs, diamonds, hearts, spades. updateSprite
    /// indexes SceneMgr.cardFaces by it.
    /// </summary>
    public static List<string> GenerateDeck()
    {
        List<string> deck = new List<string>();
        foreach (string s in HorseRace.suits)
        {
            foreach (string v in HorseRace.values)
            {
                deck.Add(s + v);
            }
        }
        return deck;
    }

    public void onDealCardsButtonClicked()
    {
        CmdPlayCards();
    }

    [Command(requiresAuthority = false)]
    private void CmdPlayCards()
    {
        PlayCards();
    }

    [Server]
    public void PlayCards()
    {
        List<string> deck = GenerateDeck();
        HorseRace.Shuffle(deck);

        // Each card sits 0.03 further back in z than the one before, so the last dealt is on top.
        float stackZ = 0.03f;
        foreach (string cardName in deck)
        {
            GameObject card = Instantiate(cardPrefab, new Vector3(deckPosition.x, deckPosition.y, transform.position.z - stackZ), Quaternion.identity);
            card.name = cardName;
            stackZ += 0.03f;
            card.GetComponent<Selectable>().NetworkcardName = cardName;
            NetworkServer.Spawn(card);
        }

        discardPileStack = 0;
        NetworkcardsLeftInDeck = 52;
    }
}
