/*
 * Shows the local player's windows and passes the player's choices on to EventHandler. One event
 * window is reused: ShowWindow resets it and turns on only the controls that an event type needs,
 * and it records that type in gameType. SendText and the agree buttons read gameType later to
 * decide which EventHandler call gets the answer. Player-choice buttons are rebuilt from UILobby's
 * active players, and each button's callback receives the chosen playerId. Update runs a countdown
 * that, when it runs out during a category round, closes the window and reports the timeout to
 * EventHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the local player's windows: announcements, the event window (SelectPlayerWindow), the
/// race bets, the timer, the event log, the snitching window and the game over screen.
/// </summary>
public class ViewManager : MonoBehaviour
{
    public GameObject eventCanvas;
    public GameObject raceVoteWindow;
    /// <summary>
    /// The type of the window opened last, EventResults included. It decides what SendText,
    /// SendAgreement and a timeout do.
    /// </summary>
    public string gameType = "";

    [SerializeField] private GameObject announcementWindow;
    [SerializeField] private Text announcementText;
    [SerializeField] private GameObject bustButton;

    // The object named "SelectPlayerWindow"; its first Text (child 0) is headerText, which
    // eventWindowRender also writes.
    [SerializeField] private GameObject eventWindow;
    [SerializeField] private Text headerText;
    [SerializeField] private Transform playerList;
    [SerializeField] private InputField inputField;
    [SerializeField] private GameObject sendButton;
    [SerializeField] private GameObject agreeButton;
    [SerializeField] private GameObject disagreeButton;
    [SerializeField] private GameObject closeButton;
    [SerializeField] private GameObject playerButtonPrefab;

    [SerializeField] private Text timerText;
    [SerializeField] private Text eventLogText;

    [SerializeField] private GameObject gameOverWindow;
    [SerializeField] private Text gameOverText;

    [SerializeField] private Transform snitchPlayerList;
    [SerializeField] private InputField snitchRuleField;
    [SerializeField] private InputField snitchTimesField;

    private EventHandler eventHandler;
    private List<GameObject> playerButtons = new List<GameObject>();
    private List<GameObject> snitchButtons = new List<GameObject>();
    /// <summary>
    /// 0 means no player has been picked yet, and SendSnitch refuses to send while it is 0.
    /// </summary>
    private uint snitchTargetId;
    /// <summary>
    /// Seconds given for a category answer. StartTimer resets the countdown to this value.
    /// </summary>
    private float timerLength = 20f;
    private float timeLeft;
    private bool timerActive;

    void Start()
    {
        eventHandler = FindObjectOfType<EventHandler>();
    }

    void Update()
    {
        if (!timerActive)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        if (timeLeft > 0)
        {
            // The floor of the time left is shown, so 19.7 shows "19" and the last fraction of a
            // second shows "0".
            timerText.text = Mathf.FloorToInt(timeLeft).ToString();
            return;
        }
        // The timer stops whatever window is open. Only the two category types also close the
        // window and report the timeout.
        StopTimer();
        if (gameType == "CategoryFirstAnswer" || gameType == "CategoryAnswer")
        {
            HideWindow();
            eventHandler.CategoryTimeUp();
        }
    }

    #region Announcements

    public void ShowAnnouncement(string text, bool showBustButton)
    {
        announcementWindow.SetActive(true);
        announcementText.text = text;
        // Every announcement sets the bust button, so it stays hidden unless the caller asks for
        // it.
        bustButton.SetActive(showBustButton);
    }

    public void EndAnnouncement()
    {
        announcementWindow.SetActive(false);
    }

    public void CloseAnnouncement()
    {
        EndAnnouncement();
    }

    public void HideBustButton()
    {
        bustButton.SetActive(false);
    }

    // Bust button
    public void Bust()
    {
        // The button is hidden before the call, so a second click cannot call BustPlayer again.
        HideBustButton();
        eventHandler.BustPlayer();
    }

    #endregion

    #region Event window

    public void ShowWindow(string eventType, int amount, string input, string input2)
    {
        // This resets every control first, so each case below only switches on what it needs.
        OpenEventWindow(eventType);

        switch (eventType)
        {
            case "GiveDrinks":
                // For GiveDrinks, eventWindowRender writes the header instead of headerText.
                eventWindow.GetComponent<eventWindowRender>().updateText(eventType, amount);
                FillPlayerButtons(playerList, playerButtons, id => { HideWindow(); eventHandler.GiveDrinks(id, amount); });
                break;
            case "ReceiveDrinks":
                headerText.text = "Drink " + amount;
                closeButton.SetActive(true);
                break;
            case "FailedTask":
                headerText.text = input;
                closeButton.SetActive(true);
                break;
            case "Voting":
                headerText.text = "Vote for a player";
                FillPlayerButtons(playerList, playerButtons, id => { HideWindow(); eventHandler.GiveVotes(id); });
                break;
            case "SplitLadies":
                headerText.text = "Choose the first Lady";
                FillPlayerButtons(playerList, playerButtons, id => { HideWindow(); eventHandler.ChooseLady(id); });
                break;
            // Both Lady choices call the same ChooseLady, and the header is the only difference on
            // this side.
            case "SplitLadies2":
                headerText.text = "Choose the second Lady";
                FillPlayerButtons(playerList, playerButtons, id => { HideWindow(); eventHandler.ChooseLady(id); });
                break;
            case "KingRule":
                ShowTextField("Give a new rule");
                break;
            case "Categories":
                ShowTextField("Choose a category");
                break;
            case "CategoryFirstAnswer":
                ShowTextField("Category: " + input);
                StartTimer();
                break;
            case "CategoryAnswer":
                // For CategoryAnswer, input is the last answer and input2 the category, which is
                // the reverse of how CategoryFirstAnswer uses input.
                ShowTextField("Category: " + input2 + "\nLast answer: " + input);
                StartTimer();
                break;
            case "Snitch":
                headerText.text = input;
                ShowAgreeButtons();
                break;
        }
    }

    public void ShowEventResults(List<string> answers, string lastAnswer, string lastPlayerName)
    {
        HideBustButton();
        OpenEventWindow("EventResults");
        // For example, answers Cat and Dog, last answer Dog by Ann, give "Answers: Cat, Dog", then
        // "Last answer: Dog by Ann", then the question.
        headerText.text = "Answers: " + string.Join(", ", answers) + "\nLast answer: " + lastAnswer + " by " + lastPlayerName + "\nAgree with the bust?";
        ShowAgreeButtons();
    }

    public void HideWindow()
    {
        // Stopping the timer here means that an answer sent in time, or a closed window, cancels
        // the CategoryTimeUp call.
        StopTimer();
        eventWindow.SetActive(false);
    }

    // Send button of the event window
    public void SendText()
    {
        // The text is read before clearInput runs, so the value sent is what the player typed.
        string text = inputField.text;
        InputHelper inputHelper = inputField.GetComponent<InputHelper>();
        if (inputHelper != null)
        {
            inputHelper.clearInput();
        }
        HideWindow();

        // Text sent for any other gameType is dropped after the window closes.
        switch (gameType)
        {
            case "KingRule":
                eventHandler.AddRule(text);
                break;
            case "Categories":
                eventHandler.ChooseCategory(text);
                break;
            case "CategoryFirstAnswer":
            case "CategoryAnswer":
                eventHandler.SubmitAnswer(text);
                break;
        }
    }

    // Agree and disagree buttons of the event window
    public void Agree()
    {
        SendAgreement(true);
    }

    public void Disagree()
    {
        SendAgreement(false);
    }

    private void SendAgreement(bool agreement)
    {
        string type = gameType;
        HideWindow();
        // Only Snitch and EventResults windows send an agreement; for any other gameType the click
        // just closes the window.
        if (type == "Snitch")
        {
            eventHandler.SnitchVote(agreement);
        }
        else if (type == "EventResults")
        {
            eventHandler.BustAgreement(agreement);
        }
    }

    private void OpenEventWindow(string eventType)
    {
        // Every window records its type here, and that is what later replies are routed by.
        gameType = eventType;
        StopTimer();
        eventCanvas.SetActive(true);
        eventWindow.SetActive(true);
        // Choice buttons from the previous event are destroyed, so a stale button cannot answer
        // the new event.
        ClearPlayerButtons(playerButtons);
        inputField.gameObject.SetActive(false);
        sendButton.SetActive(false);
        agreeButton.SetActive(false);
        disagreeButton.SetActive(false);
        closeButton.SetActive(false);
    }

    private void ShowTextField(string header)
    {
        headerText.text = header;
        inputField.gameObject.SetActive(true);
        sendButton.SetActive(true);
    }

    private void ShowAgreeButtons()
    {
        agreeButton.SetActive(true);
        disagreeButton.SetActive(true);
    }

    private void FillPlayerButtons(Transform list, List<GameObject> buttons, System.Action<uint> onClick)
    {
        // Each list is cleared on its own, so the event window and the snitching window keep
        // separate button sets.
        ClearPlayerButtons(buttons);
        foreach (PlayerData player in FindObjectOfType<UILobby>().getPlayerList())
        {
            // Players marked inactive get no button, so they cannot be chosen.
            if (!player.isActive)
            {
                continue;
            }
            // The id is taken when the button is built, and each listener keeps its own player's
            // id.
            uint id = player.playerId;
            GameObject button = Instantiate(playerButtonPrefab);
            button.transform.SetParent(list);
            button.GetComponent<playerSelectButton>().setPlayer((int)id, player.playerName);
            button.GetComponent<Button>().onClick.AddListener(() => onClick(id));
            buttons.Add(button);
        }
    }

    private void ClearPlayerButtons(List<GameObject> buttons)
    {
        foreach (GameObject button in buttons)
        {
            Destroy(button);
        }
        // The list is emptied after the destroy calls, so it never keeps references to destroyed
        // buttons.
        buttons.Clear();
    }

    #endregion

    #region Timer

    public void StartTimer()
    {
        // Each start gives the full time again, even if a countdown was already running.
        timeLeft = timerLength;
        timerActive = true;
        timerText.gameObject.SetActive(true);
        timerText.text = Mathf.FloorToInt(timeLeft).ToString();
    }

    private void StopTimer()
    {
        timerActive = false;
        timerText.gameObject.SetActive(false);
    }

    #endregion

    #region Race bets

    // Bet buttons of raceVoteWindow, one per suit: "H", "S", "D", "C"
    public void PlaceBet(string suit)
    {
        // A bet stops any running countdown before the bet is passed on.
        StopTimer();
        raceVoteWindow.SetActive(false);
        eventHandler.PlaceBets(suit);
    }

    #endregion

    #region Event log and game over

    public void UpdateEventLog(string entry)
    {
        // The first entry gets no leading newline: "A" and then "B" give "A\nB".
        eventLogText.text = eventLogText.text == "" ? entry : eventLogText.text + "\n" + entry;
    }

    public void ShowGameOverScreen(List<PlayerStats> stats)
    {
        UILobby lobby = FindObjectOfType<UILobby>();
        string text = "";
        foreach (PlayerStats player in stats)
        {
            text += player.playerName + ": total drinks " + player.totalDrinks
                + ", drinks given " + player.drinksGiven
                + ", drinks received " + player.drinksReceived
                + ", drinks as Lady " + player.drinksAsLady
                + ", rounds as Lady " + player.roundsAsLady
                + ", rules broken " + player.rulesBroken
                + ", times snitched " + player.timesSnitched
                + ", votes received " + player.votesReceived;
            // 0 is what MostOf returns when no count is above 0, so the nemesis is listed only if
            // someone gave this player drinks.
            if (player.nemesis != 0)
            {
                text += ", nemesis " + lobby.getPlayerByPlayerId(player.nemesis).playerName;
            }
            if (player.target != 0)
            {
                text += ", target " + lobby.getPlayerByPlayerId(player.target).playerName;
            }
            text += "\n";
        }
        // The last player's newline is trimmed, so the text ends with that player's line.
        gameOverText.text = text.TrimEnd('\n');
        gameOverWindow.SetActive(true);
    }

    #endregion

    #region Snitching

    public void SetupSnitchingWindow()
    {
        snitchTargetId = 0;
        // A click only records the chosen id, and a later click replaces it. Nothing is sent until
        // SendSnitch.
        FillPlayerButtons(snitchPlayerList, snitchButtons, id => snitchTargetId = id);
    }

    // Send button of the snitching window
    public void SendSnitch()
    {
        int rule;
        int times;
        // A player must be chosen, and both fields must parse as whole numbers ("3" parses,
        // "three" does not). Otherwise nothing is sent and the fields stay as they are.
        if (snitchTargetId == 0 || !int.TryParse(snitchRuleField.text, out rule) || !int.TryParse(snitchTimesField.text, out times))
        {
            return;
        }
        eventHandler.Snitch(snitchTargetId, rule, times);
    }

    #endregion
}
