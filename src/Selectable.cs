/*
 * Holds a card's network-synced face state and identity. For card tags, Start splits cardName into
 * suit and value: the first character becomes suit and the rest becomes valueString, so a name
 * "H10" gives suit "H" and value "10".
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class Selectable : NetworkBehaviour
{
    [SyncVar] public bool faceUp = false;
    public bool inDeckPile = true;
    public bool inDiscardPile = false;
    [SyncVar] public string suit;
    [SyncVar] public string cardName;
    [SyncVar] public string valueString;
    public bool NetworkfaceUp { get => faceUp; set => faceUp = value; }
    public string NetworkcardName { get => cardName; set => cardName = value; }

    void Start() {
        // Card objects take their suit and value from the card name
        if(tag == "Card" || tag == "RaceCard" || tag == "PyramidCard"){    
            suit = cardName[0].ToString();
            valueString = cardName.ToString().Remove(0,1);
        }
    }

    void Update(){

    }
}
