/*
 * Shows a slap button at one of thirteen preset screen spots and handles the press, which hides
 * the button and the dimmer and tells the drag-and-drop component the slap is done. ShowCanvas
 * brings up the dimmer on its own. GenerateSlapper relies on Start having cached the button's
 * RectTransform first.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlapperButton : MonoBehaviour
{
    DragNDrop dragNDrop;
    private bool _buttonPressed = false;
    private int randomPosition;
    RectTransform rectTransform;
    Vector3 _slapButtonPosition;
    Vector2 _slapButtonAnchor;

    [SerializeField] private GameObject slapperButton;
    [SerializeField] private GameObject slapperDimmer;

    void Start()
    {
        rectTransform = slapperButton.GetComponent<RectTransform>();
    }

    public void OnButtonSlap()
    {
        slapperButton.SetActive(false);
        slapperDimmer.SetActive(false);
        dragNDrop = FindObjectOfType<DragNDrop>();
        dragNDrop.SlapperCompleted();
    }

    public void GenerateSlapper()
    {
        // With int arguments Random.Range excludes the upper bound, so this picks 1 through 13,
        // one value for each case below.
        randomPosition = Random.Range(1,14);

        switch (randomPosition)
        {
            // Each case pairs an anchor point with an offset from it. Anchor (0,0) is the
            // bottom-left corner, so offset (160,30) puts the button 160 units right and 30 up
            // from there.
            case 1:
                _slapButtonPosition = new Vector2(160, 30);
                _slapButtonAnchor = new Vector2(0, 0);
                break;
            case 2:
                _slapButtonPosition = new Vector2(160, -30);
                _slapButtonAnchor = new Vector2(0, 1);
                break;
            case 3:
                _slapButtonPosition = new Vector2(0, -30);
                _slapButtonAnchor = new Vector2(0.5f, 1);
                break;
            case 4:
                _slapButtonPosition = new Vector2(0, 30);
                _slapButtonAnchor = new Vector2(0.5f, 0);
                break;
            case 5:
                _slapButtonPosition = new Vector2(80, 0);
                _slapButtonAnchor = new Vector2(0, 0.5f);
                break;
            case 6:
                _slapButtonPosition = new Vector2(-80, 0);
                _slapButtonAnchor = new Vector2(1, 0.5f);
                break;
            case 7:
                _slapButtonPosition = new Vector2(-80, 130);
                _slapButtonAnchor = new Vector2(1, 0);
                break;
            case 8:
                _slapButtonPosition = new Vector2(-80, -130);
                _slapButtonAnchor = new Vector2(1, 1);
                break;
            case 9:
                _slapButtonPosition = new Vector2(80, -130);
                _slapButtonAnchor = new Vector2(0, 1);
                break;
            // Cases 10 to 13 anchor to the centre, so their offsets move the button right, left,
            // up or down from the middle.
            case 10:
                _slapButtonPosition = new Vector2(100, 0);
                _slapButtonAnchor = new Vector2(0.5f, 0.5f);
                break;
            case 11:
                _slapButtonPosition = new Vector2(-200, 0);
                _slapButtonAnchor = new Vector2(0.5f, 0.5f);
                break;
            case 12:
                _slapButtonPosition = new Vector2(-50, 100);
                _slapButtonAnchor = new Vector2(0.5f, 0.5f);
                break;
            case 13:
                _slapButtonPosition = new Vector2(-50, -100);
                _slapButtonAnchor = new Vector2(0.5f, 0.5f);
                break;
        }

        // Setting anchorMin and anchorMax to the same point pins the button to that point instead
        // of stretching it, so anchoredPosition acts as a plain offset from the chosen anchor.
        rectTransform.anchorMin = _slapButtonAnchor;
        rectTransform.anchorMax = _slapButtonAnchor;
        rectTransform.anchoredPosition = _slapButtonPosition;

        slapperButton.SetActive(true);
    }

    public void ShowCanvas()
    {
        slapperDimmer.SetActive(true);
    }
}
