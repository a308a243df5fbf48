/*
 * Clears the linked InputField by setting its text to an empty string.
 */
using UnityEngine;
using UnityEngine.UI; 

public class InputHelper : MonoBehaviour
{
    public InputField field;

    public void clearInput()
    {
        field.text = "";
    }
}
