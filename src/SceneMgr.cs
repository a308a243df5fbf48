/*
 * Routes two UI actions to scene objects looked up at runtime. Dealing hands off to the lady
 * script and then hides the deal button. Starting a race runs the race's setup once and a reset on
 * each later call.
 */
using UnityEngine;
using Mirror;

public class SceneMgr : MonoBehaviour
{
    bool firstRace = true;
    [SerializeField] private GameObject dealCardsButton;
    public Sprite[] cardFaces;
    TheLadyScript theLady;
    HorseRace race;

    private void Awake(){
        theLady = FindObjectOfType<TheLadyScript>();
        race = FindObjectOfType<HorseRace>();
    }

    public void onDealCardsButtonClicked(){
        if(!theLady){
            theLady = FindObjectOfType<TheLadyScript>();
        }
        theLady.onDealCardsButtonClicked();
        dealCardsButton.SetActive(false);
    }

    public void StartRaceScene(){
        if(!race){
            race = FindObjectOfType<HorseRace>();
        }
        // The first call sets the race up and clears firstRace, so later calls only reset it.
        if (firstRace){
            race.SetupRace();
            firstRace = false;
        }
        else{
            race.ResetRace();
        }
        if(!theLady){
            theLady = FindObjectOfType<TheLadyScript>();
        }
    }
}
