/*
 * Shows a race card's face or back sprite each frame from its Selectable face-up flag. At start it
 * finds the card's name in a freshly generated, unshuffled deck and takes the cardFaces sprite at
 * the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class HorseCardRenderer : MonoBehaviour
{
    public Sprite cardFace;  
    public Sprite cardBack;
    [SerializeField]
    private SpriteRenderer spriteRenderer; 
    [SerializeField]
    private Selectable selectable;

    HorseRace race;

    void Start()
    {
        race = FindObjectOfType<HorseRace>();

        List<string> deck = race.GenerateDeck();

        int i = 0;
        // This match needs cardFaces in GenerateDeck's order. For example, "D3" comes after the 13
        // clubs, so i reaches 15 and cardFaces[15] is used.
        foreach(string card in deck)
        {
            if(GetComponent<Selectable>().cardName == card)
            {
                cardFace = race.cardFaces[i];
                break;
            }
            i++;
        }

        spriteRenderer = GetComponent<SpriteRenderer>();
        selectable = GetComponent<Selectable>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!selectable || !spriteRenderer)
        {
            selectable = GetComponent<Selectable>();
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        // The choice is remade every frame, so a change to faceUp shows on the next frame.
        if(selectable.faceUp)
        {
            spriteRenderer.sprite = cardFace;
        } else { spriteRenderer.sprite = cardBack; }
    }
}
