/*
 * A clickable counter icon: clicks go to the EventHandler only while no event is in progress. For
 * a count above zero it shows itself with text like "x3"; otherwise it hides both.
 */
using UnityEngine;
using TMPro;

public class Maneeri : MonoBehaviour
{
    Transform text;

    public void OnMouseDown()
    {
        if(!FindObjectOfType<EventHandler>().eventInProgress)
            FindObjectOfType<EventHandler>().ManeeriClicked();
    }

    public void UpdateCounter(int amount)
    {
        if(amount > 0)
        {
            gameObject.SetActive(true);

            if(!text)
            {
                // The counter text is found once under the parent's fourth child and then cached.
                text = transform.parent.GetChild(3).Find("Counter8");
            }

            text.gameObject.SetActive(true);
            text.GetComponent<TMP_Text>().text = "x" + amount;
        } else
        {
            gameObject.SetActive(false);

            if(!text)
            {
                text = transform.parent.GetChild(3).Find("Counter8");
            }

            text.gameObject.SetActive(false);
        }
    }
}
