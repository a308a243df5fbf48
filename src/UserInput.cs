/*
 * Lets the player click race cards and moves a card to the race discard pile. Awake caches the
 * race, the lady script, the local player's PlayerManager and the discard pile position.
 * OnMouseDown converts the mouse position through the lady's race camera, raycasts at that point,
 * and sends the clicked race card's netId to the server through CmdClickRaceCard.
 * RpcFlipRaceStackCard runs on clients: it turns a deck pile card face up and sets cardMoving.
 * Update then moves this object to the pile and lowers the stack depth for the next card.
 */
using Mirror;
using UnityEngine;

public class UserInput : NetworkBehaviour
{
    Vector3 _currentMousePos;
    bool mouseButtonDown;

    string _clickedObject;
    [SyncVar]
    GameObject clickedCard;
    HorseRace race;
    Vector3 _discardPilePos;
    [SerializeField] GameObject raceDiscardPile;
    bool cardMoving;
    float speed = 10f;

    TheLadyScript theLady;
    PlayerManager playerManager;

    private void Awake()
    {
        race = FindObjectOfType<HorseRace>();
        theLady = FindObjectOfType<TheLadyScript>();
        raceDiscardPile = GameObject.Find("RaceDiscardPile");
        // Needs an active client connection whose local player identity has already spawned,
        // because PlayerManager comes from it.
        NetworkIdentity netID = NetworkClient.connection.identity;
        playerManager = netID.GetComponent<PlayerManager>();
        // The z is set to 0 here; Update replaces it with the stack depth after the first card
        // arrives.
        _discardPilePos = new Vector3(raceDiscardPile.transform.position.x, raceDiscardPile.transform.position.y, 0);
    }

    private void OnMouseDown()
    {
        _currentMousePos = GetMousePos();
        // A zero-direction 2D raycast only returns a collider that lies under the point itself.
        RaycastHit2D hit = Physics2D.Raycast(_currentMousePos, Vector2.zero);

        // Clicks are ignored while a card is still moving.
        if (hit && !cardMoving)
        {
            // Clicks that land on UI elements are ignored.
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;

            // Clicked on a race card
            if (hit.collider.CompareTag("RaceCard"))
            {
                clickedCard = hit.collider.gameObject;
                playerManager.CmdClickRaceCard(clickedCard.GetComponent<NetworkIdentity>().netId);
            }
        }
    }

    Vector3 GetMousePos()
    {
        if (!theLady)
        {
            theLady = FindObjectOfType<TheLadyScript>();
        }
        Vector3 p = theLady.raceCamera.ScreenToWorldPoint(Input.mousePosition);
        p.z = -10;

        return p;
    }

    [ClientRpc]
    public void RpcFlipRaceStackCard(uint objectId)
    {
        // A netId missing from NetworkClient.spawned makes the dictionary lookup throw.
        Selectable card = findGOByNetId(objectId).GetComponent<Selectable>();
        // Only cards still in the deck pile flip, so a repeated RPC for the same card does
        // nothing.
        if (card.inDeckPile)
        {
            card.faceUp = true;
            card.inDeckPile = false;

            if (!race)
            {
                race = FindObjectOfType<HorseRace>();
            }

            // Move card to discard pile
            cardMoving = true;
        }
    }

    GameObject findGOByNetId(uint objectId)
    {
        GameObject GO = NetworkClient.spawned[objectId].gameObject;
        return GO;
    }

    private void Update()
    {
        if (cardMoving)
        {
            // For example, at speed 10 and 60 frames per second this moves about 0.167 units per
            // frame.
            float step = speed * Time.deltaTime; // calculate distance to move

            transform.position = Vector3.MoveTowards(transform.position, _discardPilePos, step);

            if (Vector3.Distance(transform.position, _discardPilePos) < 0.001f)
            {
                transform.position = new Vector3(_discardPilePos.x, _discardPilePos.y, race.discardPileStack);
                GetComponent<Selectable>().inDiscardPile = true;

                // Each arrival lowers the shared depth by 0.03 (0, -0.03, -0.06), so the next card
                // lands at a smaller z.
                race.discardPileStack = race.discardPileStack - 0.03f;
                _discardPilePos = new Vector3(_discardPilePos.x, _discardPilePos.y, race.discardPileStack);

                cardMoving = false;
            }
        }
    }
}
