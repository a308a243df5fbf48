/*
 * Runs the start menu for hosting or joining a Mirror game. Start restores the saved player name
 * and address from PlayerPrefs and destroys a lobby UI left over from an earlier session. Host and
 * Join refuse to start without a name, save both fields, lock the join and host controls, then
 * start the host or client. Update runs a countdown that unlocks the controls again about five
 * seconds later.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIStartMenu : MonoBehaviour
{
    [SerializeField] private InputField nameInput = null;
    [SerializeField] private InputField joinMatchInput = null;
    [SerializeField] private Button joinButton = null;
    [SerializeField] private Button hostButton = null;
    [SerializeField] private GameObject nameAlert = null;

    public NetworkManager networkManager = null;

    /// <summary>
    /// Found in Start with Resources.FindObjectsOfTypeAll, which also returns inactive objects;
    /// only the first one found is destroyed.
    /// </summary>
    UILobby[] oldLobby;

    /// <summary>
    /// Set by Host and Join and cleared by Update once the countdown expires, which unlocks the
    /// controls.
    /// </summary>
    bool timerActive;

    // Start is called before the first frame update
    public void Start()
    {
        nameInput.text = PlayerPrefs.GetString("PlayerName");
        joinMatchInput.text = PlayerPrefs.GetString("IPAddress");
        
        PlayerPrefs.SetString("PlayerName", nameInput.text);

        oldLobby = Resources.FindObjectsOfTypeAll<UILobby>();

        if (oldLobby.Length != 0)
        {
            Destroy(oldLobby[0].gameObject);
        }
    }

    public void Host()
    {
        // An empty name shows the alert and returns before anything is saved, locked or started.
        if (nameInput.text.Length < 1)
        {
            ShowNameAlert();
            return;
        }

        PlayerPrefs.SetString("PlayerName", nameInput.text);
        PlayerPrefs.SetString("IPAddress", joinMatchInput.text);

        // The controls stay locked until the Update countdown ends, whatever the outcome of
        // StartHost.
        joinMatchInput.interactable = false;
        joinButton.interactable = false;
        hostButton.interactable = false;

        networkManager.StartHost();

        timerActive = true;
    }

    public void SetIP(string ip)
    {
        networkManager.networkAddress = ip;
    }

    public void Join()
    {
        if (nameInput.text.Length < 1)
        {
            ShowNameAlert();
            return;
        }

        joinMatchInput.interactable = false;
        joinButton.interactable = false;
        hostButton.interactable = false;

        timerActive = true;

        PlayerPrefs.SetString("PlayerName", nameInput.text);
        PlayerPrefs.SetString("IPAddress", joinMatchInput.text);

        networkManager.StartClient();
    }

    public void ShowNameAlert()
    {
        nameAlert.SetActive(true);
    }

    public void CloseNameAlert()
    {
        nameAlert.SetActive(false);
    }

    /// <summary>
    /// Seconds the controls stay locked. It is reset to 5 when it expires, so the next attempt
    /// waits the full time again.
    /// </summary>
    float timer = 5.0f;

    private void Update()
    {
        if (timerActive)
        {
            // The controls unlock on the first frame after the timer drops below zero, so slightly
            // after 5 seconds.
            if (timer >= 0.0f)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                timerActive = false;
                timer = 5.0f;

                joinMatchInput.interactable = true;
                joinButton.interactable = true;
                hostButton.interactable = true;
            }
        }
    }
}
