/*
 * Drives one lobby slot's portrait picker and player display. EditPortrait opens browsing, and
 * Next and Previous cycle through the lobby's portraits with wraparound. Each move checks the
 * browsed index against portraits held by other players, showing either a reserved overlay or the
 * select button. SelectPortrait asks the lobby for the browsed portrait, and PortraitChanged
 * receives the answer. UpdatePlayerCard and DisablePlayerCard fill or blank the slot from
 * PlayerData.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.UI;

public class LobbyPlayerCard : MonoBehaviour
{
    [SerializeField]
    private GameObject playerBackground;

    [SerializeField]
    private GameObject playerNameText;
    
    [SerializeField]
    public List<Sprite> portraitList;

    List<int> reservedPortraits;

    UILobby lobby;

    uint currentPlayer;

    Image playerPortraitImage;

    public Sprite defaultSprite;

    /// <summary>
    /// 99 means no portrait yet. currentPortraitIndex is the one being browsed and currentPortrait
    /// is the one confirmed; EditPortrait turns a 99 browse index into 0 before browsing starts.
    /// </summary>
    int currentPortraitIndex = 99;
    int currentPortrait = 99; // For turning off editing button because you chose a portrait that was the same as in your card

    GameObject selectButton;
    GameObject editButton;
    GameObject nextButton;
    GameObject previousButton;
    GameObject readyOverlay;
    GameObject reservedOverlay;

    private void Awake() {
        reservedPortraits = new List<int>();

        playerPortraitImage = GetComponent<Image>();
        lobby = FindObjectOfType<UILobby>();
        lobby.getPlayerList();
        portraitList = lobby.getPortraits();
        // Child order is fixed: 1 edit, 2 next, 3 previous, 4 select, 5 reserved overlay, 6 ready
        // overlay. All start hidden.
        editButton = transform.GetChild(1).gameObject;
        selectButton = transform.GetChild(4).gameObject;
        nextButton = transform.GetChild(2).gameObject;
        previousButton = transform.GetChild(3).gameObject;
        reservedOverlay = transform.GetChild(5).gameObject;
        readyOverlay = transform.GetChild(6).gameObject;

        editButton.SetActive(false);
        selectButton.SetActive(false);
        nextButton.SetActive(false);
        previousButton.SetActive(false);
        reservedOverlay.SetActive(false);            
        readyOverlay.SetActive(false);
    }

    public void GiveControls() 
    {
        editButton.SetActive(true);
    }

    public void SelectPortrait() 
    {
        if(!lobby)
        {
            lobby = FindObjectOfType<UILobby>();
        }

        lobby.SelectPortrait(currentPortraitIndex);
    }

    /// <summary>
    /// Handles the lobby's answer to a portrait request. On success the browsed index becomes this
    /// player's portrait and the browsing controls close. On failure the reserved list is rebuilt
    /// and the browsed portrait is checked again against the latest claims.
    /// </summary>
    public void PortraitChanged(int portraitNum, bool result)
    {
        Debug.Log("Portrait changed: " + result);

        if(result)
        {
            currentPortraitIndex = portraitNum;
            currentPortrait = portraitNum;
            selectButton.SetActive(false);
            editButton.SetActive(true);
            nextButton.SetActive(false);
            previousButton.SetActive(false);
            
            

        } else
        {
            
            UpdatePortraitAvailability();            
            CheckPortraitAvailability(currentPortraitIndex);
        }
    }

    /// <summary>
    /// Wraps forward: with 4 portraits, index 3 steps to 4 and resets to 0.
    /// </summary>
    public void NextPortrait()
    {
        currentPortraitIndex++;
        
        if(currentPortraitIndex ==  portraitList.Count)
        {
            currentPortraitIndex = 0;
        }
        
        playerPortraitImage.sprite = portraitList[currentPortraitIndex];

        CheckPortraitAvailability(currentPortraitIndex);
    }
    /// <summary>
    /// Wraps backward: index 0 steps to -1 and becomes the last index, Count-1.
    /// </summary>
    public void PreviousPortrait()
    {
        currentPortraitIndex--;
        if(currentPortraitIndex ==  -1)
        {
            currentPortraitIndex = portraitList.Count-1;
        }
        playerPortraitImage.sprite = portraitList[currentPortraitIndex];

        CheckPortraitAvailability(currentPortraitIndex);
    }

    /// <summary>
    /// A reserved index hides the select button, so only portraits nobody else holds can be
    /// requested.
    /// </summary>
    private void CheckPortraitAvailability(int currentPortraitIndex)
    {
        if(reservedPortraits.Contains(currentPortraitIndex))
        {
            reservedOverlay.SetActive(true);
            selectButton.SetActive(false);
        } else
        {
            reservedOverlay.SetActive(false);  
            selectButton.SetActive(true);
        }
    }

    /// <summary>
    /// Reloads the portraits if the list is empty, then shows the browsed portrait with the
    /// browsing controls and its availability.
    /// </summary>
    public void EditPortrait() 
    {
        if(portraitList.Count == 0)
        {
            portraitList = lobby.getPortraits();
        }

        if(currentPortraitIndex == 99)
        {
            currentPortraitIndex = 0;
        }
        
        playerPortraitImage.sprite = portraitList[currentPortraitIndex];
        
        editButton.SetActive(false);
        selectButton.SetActive(true);
        nextButton.SetActive(true);
        previousButton.SetActive(true);

        UpdatePortraitAvailability();
        CheckPortraitAvailability(currentPortraitIndex);
    }

    private void UpdatePortraitAvailability()
    {
        // Rebuilt from scratch on each call, so the list reflects only the lobby's current player
        // data.
        List<PlayerData> list = lobby.getPlayerList();

        reservedPortraits.Clear();

        for(int i = 0; i < list.Count; i++)
        {
            // The player's own portrait (currentPortrait) is left off the reserved list.
            if(list[i].portraitNumber != currentPortrait) // All portraits are not this players current portrait
            {
                reservedPortraits.Add(list[i].portraitNumber);
            }
        }
    }

    public void UpdatePlayerCard(PlayerData playerData)
    {
        // Also refreshes the reserved list at the end, so an open picker sees new claims on its
        // next check.
        currentPlayer = playerData.playerId;

        if(playerData.playerName != null)
        {
            playerNameText.GetComponent<Text>().text = ""+playerData.playerName;
        }

        if(playerData.isReady)
        {
            readyOverlay.SetActive(true);
        } else
        {
            readyOverlay.SetActive(false);
        }

        // 99 leaves the current sprite in place; players marked isLady index into the lobby's lady
        // portraits instead of portraitList.
        if(playerData.portraitNumber != 99)
        {
            if(playerData.isLady)
            {
                playerPortraitImage.sprite = lobby.ladyPortraits[playerData.portraitNumber];
            } else
            {
                playerPortraitImage.sprite = portraitList[playerData.portraitNumber];
            }
        }

        UpdatePortraitAvailability();
    }

    public void DisablePlayerCard()
    {
        playerNameText.GetComponent<Text>().text = "Waiting..";

        // Fetches the Image here if it has not been cached yet.
        if(!playerPortraitImage)
        {
            playerPortraitImage = GetComponent<Image>();
        }

        playerPortraitImage.sprite = defaultSprite;
    }
}
