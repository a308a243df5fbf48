/*
 * Opens and closes the snitching view. Opening asks the view manager to prepare the window, then
 * shows it together with the king rules while hiding the basic rules and the king-rules close
 * button. Closing hides the snitching and king-rules windows again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnitchingButton : MonoBehaviour
{
    [SerializeField] private GameObject _kingRulesWindow;
    [SerializeField] private GameObject _snitchingWindow;
    [SerializeField] private GameObject _closeKingRulesButton;
    [SerializeField] private GameObject _basicRulesWindow;
    // Variable to change when button is "pressed"
    private Vector3 _clickedButtonPos;
    // Only handle being held when it's held 
    private bool _buttonIsHeld = false;
    private bool snitchWindowReady;
    public void OpenSnitchWindow()
    {
        ViewManager viewManager = FindObjectOfType<ViewManager>();
        viewManager.SetupSnitchingWindow();
        _snitchingWindow.SetActive(true);
        _kingRulesWindow.SetActive(true);
        _basicRulesWindow.SetActive(false);
        _closeKingRulesButton.SetActive(false);
    }

    public void CloseSnitchWindow()
    {
        // The basic rules window and the close button keep whatever state OpenSnitchWindow left
        // them in.
        _snitchingWindow.SetActive(false);
        _kingRulesWindow.SetActive(false);
    }

    void Update()
    {
        if(_buttonIsHeld)
        {
            if(!Input.GetMouseButton(0))
            {
                _clickedButtonPos = new Vector3(_clickedButtonPos.x, 15f ,_clickedButtonPos.z);
                _buttonIsHeld = false;
            }
        }
    }
}
