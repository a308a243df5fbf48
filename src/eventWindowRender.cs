/*
 * Fills the player selection window's header: Awake caches the window's first child Text, and
 * updateText writes give-drinks messages into it.
 */
using UnityEngine;
using UnityEngine.UI;
public class eventWindowRender : MonoBehaviour
{
    string header;
    Text HeaderText;
    void Awake()
    {
        HeaderText = GameObject.Find("SelectPlayerWindow").GetComponentInChildren<Text>();
    }

    public void updateText(string eventType, int amount)
    {
        
        // Any other event type leaves the last built header in place.
        if (eventType == "GiveDrinks")
        {
            header = "Give " + amount + " drinks to a player.";
             
        }
        HeaderText.text = header;
    }
}
