using UnityEngine;
using UnityEngine.UI;

public class playerSelectButton : MonoBehaviour
{
    // The name of the player, to show on button
    public string PlayerName;
    public int PlayerId;
    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Writes the name into the first Text component found on this object or its children.
    /// </summary>
    public void setPlayer(int id, string name)
    {
        this.gameObject.GetComponentInChildren<Text>().text = name;
    }


    

}
