using UnityEngine;
using Mirror;

/// <summary>
/// Input on a table card: a click on a face-down card in the deck pile draws it; a drag moves it.
/// </summary>
public class DragNDrop : MonoBehaviour
{
    private void OnMouseDown()
    {
        Selectable selectable = GetComponent<Selectable>();
        // Only cards still in the deck pile can be drawn; the server refuses while an event runs.
        if (selectable.inDeckPile && !selectable.faceUp && !selectable.inDiscardPile)
        {
            PlayerManager.localPlayer.FlipCard(GetComponent<NetworkIdentity>().netId);
        }
    }

    private void OnMouseDrag()
    {
        Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The card keeps its z, so it stays at its depth on the table.
        PlayerManager.localPlayer.CmdDragCard(GetComponent<NetworkIdentity>().netId, new Vector3(point.x, point.y, transform.position.z));
    }

    public void moveToDiscardPile(GameObject card)
    {
        PlayerManager.localPlayer.CmdDiscardCard(card.GetComponent<NetworkIdentity>().netId);
    }

    public void SlapperCompleted()
    {
        PlayerManager.localPlayer.SlapperCompleted();
    }
}
