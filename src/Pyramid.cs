using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// The pyramid event: the player in turn turns 15 cards in 5 rows one by one, guessing red or
/// black; each wrong guess adds its row's drinks (1 on the bottom row of five up to 5 on top).
/// </summary>
public class Pyramid : NetworkBehaviour
{
    public GameObject pyramidCardPrefab;
    [SerializeField] private GameObject choiceWindow;

    private const int pyramidSize = 15;
    private NetworkConnection playerConn;
    private GameObject selectedCard;
    private int selectedPosition;
    private int cardsDone = 0;
    private int drinks = 0;
    private float discardPileHeight = 0;

    [Server]
    public void startPyramid(NetworkConnection conn)
    {
        // The cards of the last pyramid are cleared before the new deal.
        foreach (GameObject oldCard in GameObject.FindGameObjectsWithTag("PyramidCard"))
        {
            Destroy(oldCard);
        }

        List<string> deck = TheLadyScript.GenerateDeck();
        HorseRace.Shuffle(deck);

        playerConn = conn;
        selectedCard = null;
        cardsDone = 0;
        drinks = 0;
        discardPileHeight = 0;

        // Positions 1-5 are the bottom row, 6-9, 10-12 and 13-14 the next rows, 15 the top.
        int position = 1;
        for (int row = 0; row < 5; row++)
        {
            int cardsInRow = 5 - row;
            for (int i = 0; i < cardsInRow; i++)
            {
                Vector3 slot = new Vector3(-90.0f + (i - (cardsInRow - 1) / 2.0f) * 3.0f, 30.0f + row * 3.0f, 0);
                GameObject card = Instantiate(pyramidCardPrefab, slot, Quaternion.identity);
                card.name = deck[position - 1];
                card.GetComponent<Selectable>().NetworkcardName = deck[position - 1];
                NetworkServer.Spawn(card);
                RpcPlaceCard(card, position, slot);
                position++;
            }
        }
    }

    [ClientRpc]
    private void RpcPlaceCard(GameObject card, int position, Vector3 slot)
    {
        card.GetComponent<PyramidCardLogic>().setPosition(position);
        card.GetComponent<PyramidCardLogic>().MoveToPyramid(slot);
    }

    public void SelectCard(GameObject card, int position)
    {
        PlayerManager.localPlayer.CmdSelectCard(card.GetComponent<NetworkIdentity>().netId, position);
    }

    /// <summary>
    /// Only the player in turn may pick, one card at a time, a face-down card still in the
    /// pyramid.
    /// </summary>
    [Server]
    public void CardSelected(uint objectId, int position, NetworkConnection conn)
    {
        if (playerConn == null || conn != playerConn || selectedCard || position < 1 || position > pyramidSize)
        {
            return;
        }
        GameObject card = NetworkClient.spawned[objectId].gameObject;
        if (!card.GetComponent<PyramidCardLogic>() || card.GetComponent<Selectable>().faceUp)
        {
            return;
        }
        selectedCard = card;
        selectedPosition = position;
        TargetAskColour(conn);
    }

    [TargetRpc]
    private void TargetAskColour(NetworkConnection conn)
    {
        if (conn != NetworkServer.localConnection) return;
        choiceWindow.SetActive(true);
    }

    public void ChooseRed()
    {
        choiceWindow.SetActive(false);
        PlayerManager.localPlayer.CmdMakePyramidChoice(true);
    }

    public void ChooseBlack()
    {
        choiceWindow.SetActive(false);
        PlayerManager.localPlayer.CmdMakePyramidChoice(false);
    }

    [Server]
    public void MakeBet(bool isRed)
    {
        if (!selectedCard)
        {
            return;
        }
        Selectable selectable = selectedCard.GetComponent<Selectable>();
        selectable.NetworkfaceUp = true;

        bool cardIsRed = selectable.suit == "H" || selectable.suit == "D";
        if (cardIsRed != isRed)
        {
            drinks += RowDrinks(selectedPosition);
        }

        discardPileHeight -= 0.03f;
        RpcDiscard(selectedCard, discardPileHeight);
        selectedCard = null;
        cardsDone++;

        if (cardsDone == pyramidSize)
        {
            int totalDrinks = drinks;
            playerConn = null;
            cardsDone = 0;
            drinks = 0;
            FindObjectOfType<EventHandler>().EventEnded("Pyramid", totalDrinks);
        }
    }

    /// <summary>
    /// Bottom row of five 1, then 2, 3, 4, and the top card 5.
    /// </summary>
    private int RowDrinks(int position)
    {
        if (position <= 5) return 1;
        if (position <= 9) return 2;
        if (position <= 12) return 3;
        if (position <= 14) return 4;
        return 5;
    }

    [ClientRpc]
    private void RpcDiscard(GameObject card, float height)
    {
        card.GetComponent<PyramidCardLogic>().Discard(height);
    }
}
