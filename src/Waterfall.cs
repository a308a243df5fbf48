using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Mirror;

/// <summary>
/// Drives one waterfall round on screen: a start prompt, a five second countdown, one row per
/// player in seat order, a drinking timer and done markers.
/// </summary>
public class Waterfall : MonoBehaviour
{
    EventHandler eventHandler;

    [SerializeField]
    private GameObject waterfallWindow;
    [SerializeField]
    private GameObject playerItemPrefab;
    [SerializeField]
    private GameObject startButton;
    [SerializeField]
    private GameObject cancelButton;
    [SerializeField]
    private GameObject stopButton;
    [SerializeField]
    private GameObject statusText;
    [SerializeField]
    private GameObject drinkTimer;

    bool countdownActive = false;  // Controls if the countdown is active or not.
    bool drinkingInProgress = false;
    float timeLeft = 5f;        // Time you want for your countdown.
    float timePassed = 0f;
    EventPlayerInfo startingPlayer;

    List<GameObject> playerItemList = new List<GameObject>();    // Will be filled from the playerList

    [SerializeField]
    Sprite DONE;    // Sprite that changes depending on person

    int donePlayerCount = 0;
    int playerCount;
    bool isStartingPlayer = false;
                      

    void onStart()
    {
        eventHandler = FindObjectOfType<EventHandler>();
    }


    public void startWaterfall(List<EventPlayerInfo> playerList, int currentPlayer)
    {
        // Stored before the window is built, because the status text there shows this player's
        // name.
        startingPlayer = playerList[currentPlayer];
        setupWaterfallWindow(playerList, currentPlayer);
    }

    // The player that gets semi safe + swapcard will get a button to start drinking
    public void giveStartButton()
    {
        startButton.SetActive(true);
        isStartingPlayer = true;
    }

    // Set up the window. player position order.
    // The person to be selected to start drinks, the next person in queue, the person two in this line etc.
    void setupWaterfallWindow(List<EventPlayerInfo> playerList, int currentPlayer)
    {

        int itemListCounter = 0;
        
        playerCount = playerList.Count;

        Debug.Log("playerListCount: " + playerCount);

        // Runs through the playerList, from the selected player
        for (int i = currentPlayer; i < playerCount; i++)
        {
            Debug.Log("Test: " + playerList[i].playerId);
            setupPlayerListItem(playerList[i], itemListCounter);
            itemListCounter++;
        }

        // Cycles through the first part of the playerList, after the currentPlayer
        for (int i = 0; i < currentPlayer; i++)
        {
            Debug.Log("Test2: " + playerList[i].playerId);
            setupPlayerListItem(playerList[i], itemListCounter);
            itemListCounter++;
        }

        waterfallWindow.SetActive(true);
        statusText.GetComponent<Text>().fontSize = 40;
        statusText.GetComponent<Text>().text = "Waiting for " + startingPlayer.playerName + "\nto start the waterfall ...";
    }


    void setupPlayerListItem(EventPlayerInfo player, int playerNumber)
    {
        GameObject item = Instantiate(playerItemPrefab);
        item.transform.SetParent(waterfallWindow.transform);
        // Rows stay hidden until onCountdownFinished shows them all.
        item.SetActive(false);          // Hides them until the start button is pressed
        // turnEnded finds the row by this exact "WF" + id name, so both must stay in step.
        item.name = "WF" + player.playerId;
        item.transform.GetChild(0).GetComponent<Text>().text = player.playerName;

        // Setup posistion in list
        Vector2 position = new Vector2(0, 0);

        // Slots are 40 units apart, from y 135 down to -65. A sixth or later row (playerNumber 6
        // and up) keeps (0, 0).
        switch (playerNumber)
        {
            case 0:
                position = new Vector2(0, 135);
                break;
            case 1:
                position = new Vector2(0, 95);
                break;
            case 2:
                position = new Vector2(0, 55);
                break;
            case 3:
                position = new Vector2(0, 15);
                break;
            case 4:
                position = new Vector2(0, -25);
                break;
            case 5:
                position = new Vector2(0, -65);
                break;
        }

        item.transform.localPosition = position;
        playerItemList.Add(item);
    }

    public void onStartWaterfall()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        startButton.SetActive(false);
        cancelButton.SetActive(true);
        // The countdown runs through EventHandler rather than being started here directly.
        eventHandler.StartCountdown();
    }


    public void startCountdown()
    {
        countdownActive = true;
        // Starts at "5" to match the five seconds in timeLeft.
        statusText.GetComponent<Text>().text = "5";
        statusText.GetComponent<Text>().fontSize = 70;

    }

    public void onCountdownFinished()
    {
        cancelButton.SetActive(false);
        statusText.SetActive(false);

        foreach (GameObject playerItem in playerItemList)
        {
            playerItem.SetActive(true);
        }

        drinkTimer.SetActive(true);
        drinkingInProgress = true;

        // Only the player who got the start button also gets the stop button.
        if (isStartingPlayer)
        {
            stopButton.SetActive(true);
        }
    }


    public void onCountdownCanceled()
    {
        cancelButton.SetActive(false);
        startButton.SetActive(true);
        eventHandler.CancelCountdown();
    }

    public void CancelCountdown()
    {
        countdownActive = false;
        // Reset to the full five seconds so a restarted countdown runs its whole length.
        timeLeft = 5;
        statusText.GetComponent<Text>().text = "Countdown canceled. \nWaiting for " + startingPlayer.playerName + "\nto start the waterfall ...";
        statusText.GetComponent<Text>().fontSize = 40;
    }

    public void onStopDrinking()
    {
        if (!eventHandler)
        {
            eventHandler = FindObjectOfType<EventHandler>();
        }
        eventHandler.StopWaterfallTurn();
        stopButton.SetActive(false);
    }

    public void turnEnded(uint playerId)
    {
        waterfallWindow.transform.Find("WF"+playerId).GetChild(1).GetComponent<Image>().sprite = DONE;

        // Check is we are at the last drinking person (playerCount - 1), since Mirror always regisiters that the host is the last one when spawning.
        // Hence why (playerCount - 2) has to be used to avoid these issues.
        
        donePlayerCount++;
        // With 4 players, drinking stops after the third turnEnded call.
        if (donePlayerCount > playerCount - 2){
            drinkingInProgress = false;
        }
    }
    
    public void nextPlayerInTurn()
    {
        stopButton.SetActive(true);
    }



    public void WaterfallEnded()
    {
        // Move or delete the gameObjects in the playerlist. 

        waterfallWindow.SetActive(false);
        foreach (GameObject playerItem in playerItemList)
        {
            Destroy(playerItem);
        }
        playerItemList.Clear();

        // Reset all variables
        timeLeft = 5f;
        // Cleared so the next round's drinking timer starts from 00 : 00.
        timePassed = 0f;
        donePlayerCount = 0;
        statusText.SetActive(true);
        drinkTimer.SetActive(false);
        stopButton.SetActive(false);
        startButton.SetActive(false);
        isStartingPlayer = false;
    }


    // Update is called once per frame
    void Update()
    {
         if (countdownActive)   // If there is a countdown active, run this.
         {
             if (timeLeft > 0)  // If there are seconds left in the timer
             {
                timeLeft -= Time.deltaTime;
                updateTimer(timeLeft);
             }
             else       // If there is no time left
             {
                // Clamped and switched off together, so onCountdownFinished runs only once.
                timeLeft = 0;     
                countdownActive = false;
                onCountdownFinished();
             }
         }

         if (drinkingInProgress){
            timePassed += Time.deltaTime;
            updateDrinkingTime(timePassed);
         }

    }

    // Convert the time into seconds
    void updateTimer(float currentTime)
    {
	    // Adds one so the display counts 5 down to 1 rather than 4 down to 0. For example, 4.3
	    // seconds left shows "5".
	    currentTime += 1;
	    float seconds = Mathf.FloorToInt(currentTime % 60);
	    statusText.GetComponent<Text>().text = seconds.ToString();
    }

    // Set formatting as 00 : 00
    void updateDrinkingTime(float timePassed)
    {
       
	    // For example, 75.4 seconds shows "01 : 15".
	    float minutes = Mathf.FloorToInt(timePassed / 60);  
	    float seconds = Mathf.FloorToInt(timePassed % 60);
	
	    drinkTimer.GetComponent<Text>().text = string.Format("{0:00} : {1:00}", minutes,seconds);
    }


}
