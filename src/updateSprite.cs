/*
 * Gives a card its face sprite in Start by finding the Selectable's cardName in the generated deck
 * and taking the SceneMgr face at that index. Each frame it then shows the face or the back,
 * depending on faceUp.
 */
using System.Collections.Generic;
using UnityEngine;

public class updateSprite: MonoBehaviour
{
    public Sprite cardFace;
    public Sprite cardBack;
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Selectable selectable;

    private SceneMgr sceneMgr;

    // Start is called before the first frame update
    void Start()
    {
        List<string> names = TheLadyScript.GenerateDeck();
        sceneMgr = (SceneMgr)FindObjectOfType(typeof(SceneMgr));
        int index = 0;
        foreach (string indexName in names)
        {
            // The index only lines up if cardFaces is in GenerateDeck's order. If no name matches,
            // cardFace keeps its inspector value.
            if (GetComponent<Selectable>().cardName == indexName)
            {
                if (!sceneMgr)
                {
                    sceneMgr = FindObjectOfType<SceneMgr>();
                }
                cardFace = sceneMgr.cardFaces[index];
                break;
            }
            index++;
        }
        // Update reads these components, so they must be set here.
        spriteRenderer = GetComponent<SpriteRenderer>();
        selectable = GetComponent<Selectable>();
    }

    // Update is called once per frame
    void Update()
    {
        if (selectable.faceUp == true)
        {
            spriteRenderer.sprite = cardFace;
        }
        else
        {
            spriteRenderer.sprite = cardBack;
        }
        
    }
}
