/*
 * Button handlers for a card-game UI that switch rule and snitching panels on and off, pass drink
 * and category choices to the shared announcement system, restart the deal, and give one large
 * button a pressed look. Start caches the ViewManager and Announcements found in the scene, so
 * GiveDrinks, SubmitText and CloseWindow rely on it having run first. bigButtonClicked and Update
 * work as a pair through _buttonIsHeld and _clickedButtonPos.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class UIButtons : MonoBehaviour
{
    private ViewManager viewManager;
    private Announcements announcements;

    [SerializeField] private GameObject _kingRulesWindow;
    [SerializeField] private GameObject _snitchingWindow;
    [SerializeField] private GameObject _closeKingRulesButton;
    [SerializeField] private GameObject _basicRulesWindow;

    private bool _buttonIsHeld;
    private Vector3 _clickedButtonPos;

    private void Start()
    {
        viewManager = FindObjectOfType<ViewManager>();
        announcements = FindObjectOfType<Announcements>();
    }

    public void ResetScene()
    {
        // Every updateSprite object is destroyed before PlayCards runs, so the new deal starts
        // with no old cards left in the scene.
        foreach (updateSprite s in FindObjectsOfType<updateSprite>())
        {
            Destroy(s.gameObject);
        }
        FindObjectOfType<TheLadyScript>().PlayCards();
    }

    public void GiveDrinks()
    {
        viewManager.HideWindow();
        announcements.CmdMakeAnnouncement("GivenDrink", $"Player X drink Y");
    }

    public void SubmitText()
    {
        viewManager.HideWindow();
        announcements.CmdMakeAnnouncement("CategorySelected", "Category");
    }

    public void CloseWindow()
    {
        viewManager.CloseAnnouncement();
    }

    public void OpenKingRules()
    {
        _kingRulesWindow.SetActive(true);
        // The close button is turned back on here because OpenSnitchWindow hides it.
        _closeKingRulesButton.SetActive(true);
        _basicRulesWindow.SetActive(false);
        _snitchingWindow.SetActive(false);
    }

    public void CloseKingRules()
    {
        _kingRulesWindow.SetActive(false);
    }

    public void OpenBasicRules()
    {   
        _basicRulesWindow.SetActive(true);        
        _kingRulesWindow.SetActive(false);
        _snitchingWindow.SetActive(false);
    }

    public void OpenSnitchWindow()
    {
        _snitchingWindow.SetActive(true);
        // The king rules window stays visible behind the snitching panel, but its close button is
        // hidden, so CloseSnitchWindow is the way out.
        _kingRulesWindow.SetActive(true);
        _basicRulesWindow.SetActive(false);
        _closeKingRulesButton.SetActive(false);
        FindObjectOfType<ViewManager>().SetupSnitchingWindow();
    }

    public void CloseSnitchWindow()
    {
        _snitchingWindow.SetActive(false);
        _kingRulesWindow.SetActive(false);
    }

    public void CloseBasicRules()
    {
        _basicRulesWindow.SetActive(false);
    }

    public void bigButtonClicked()
    {
        // The child Text's world y is set to 0 and the button is marked held. For example, a label
        // at (40, 15, 0) drops to (40, 0, 0).
        _clickedButtonPos = gameObject.GetComponentInChildren<Text>().transform.position;
        _clickedButtonPos = new Vector3(_clickedButtonPos.x, 0, _clickedButtonPos.z);
        gameObject.GetComponentInChildren<Text>().transform.position = _clickedButtonPos;
        _buttonIsHeld = true;
    }


    void Update()
    {
        // Update waits for mouse button 0 to be released, then lifts the label to world y 15 at
        // the stored x and z. This returns (40, 0, 0) to (40, 15, 0).
        if (_buttonIsHeld && !Input.GetMouseButton(0))
        {
            _clickedButtonPos = new Vector3(_clickedButtonPos.x, 15, _clickedButtonPos.z);
            gameObject.GetComponentInChildren<Text>().transform.position = _clickedButtonPos;
            _buttonIsHeld = false;
        }

    }
}
