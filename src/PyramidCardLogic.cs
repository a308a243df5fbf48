using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Animates a card toward either the discard pile or a pyramid slot, one target per frame;
/// discarding takes priority when both flags are set.
/// </summary>
public class PyramidCardLogic : MonoBehaviour {
    private int position;
    private Vector3 discardPosition = new Vector3(-90.0f, 45.0f, 0.0f);
    private Vector3 pyramidPosition = new Vector3(-90.0f, 45.0f, 0.0f);
    private const float speed = 25.0f;
    private bool discarding = false;
    private bool movingToPyramid = false;
    private Pyramid pyramid;

    void Awake(){
        //This finds the pyramid in the scene
        pyramid = FindObjectOfType<Pyramid>();
    }

    public void setPosition(int pos){
        position = pos;
    }
    public int getPosition(){
        return position;
    }
    
    public void OnMouseDown() {
        //Only a card that is not marked face up can be selected
        if(GetComponent<Selectable>().faceUp == false){
            //Pass the card and its position to the pyramid
            pyramid.SelectCard(this.gameObject, position);
        }
    }

    public void Discard(float discardPileHeight){
            // Only the depth changes between discards; x and y stay at the pile's fixed spot so
            // cards stack by height.
            discardPosition = new Vector3(discardPosition.x, discardPosition.y, discardPileHeight);
            discarding = true;
            // A discarded card no longer holds a pyramid slot, so its position is cleared to zero.
            position = 0;
    }

    public void MoveToPyramid(Vector3 position){
        pyramidPosition = position;
        movingToPyramid = true;
    }

    void Update(){
        if(discarding){
            //Move the card to the discard pile.
            if (transform.position != discardPosition){
                // Frame-rate independent step: at 25 units per second and 60 fps each frame moves
                // about 0.42 units.
                float step = speed * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, discardPosition, step);
            }
            else{
                // MoveTowards lands exactly on the target, so the equality test ends the
                // animation.
                discarding = false;
            }
        }else if(movingToPyramid){
            //Move the card to the pyramid
            if (transform.position != pyramidPosition){
                float step = speed * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, pyramidPosition, step);
            }
            else{
                movingToPyramid = false;
            }
        }
    }
}
