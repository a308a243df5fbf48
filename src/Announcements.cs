using System.Collections;
using Mirror;
using UnityEngine;

/// <summary>
/// Sends announcements to the players; each client shows them in ViewManager's announcement window.
/// </summary>
public class Announcements : NetworkBehaviour
{
    private ViewManager viewManager;
    private float announcementTimer = 4;

    private void Show(string text, bool showBustButton)
    {
        if (viewManager == null)
        {
            viewManager = FindObjectOfType<ViewManager>();
        }
        viewManager.ShowAnnouncement(text, showBustButton);
    }

    [ClientRpc]
    public void AnnounceCard(uint objectId, string text)
    {
        string cardName = NetworkClient.spawned[objectId].gameObject.GetComponent<Selectable>().cardName;
        Show(cardName + "\n" + text, false);
    }

    [ClientRpc]
    public void MakeAnnouncement(string type, string text)
    {
        Show(text, false);
    }

    [Command(requiresAuthority = false)]
    public void CmdMakeAnnouncement(string type, string text)
    {
        MakeAnnouncement(type, text);
    }

    [TargetRpc]
    public void TargetAnnouncement(NetworkConnection conn, string text, bool showBustButton)
    {
        if (conn != NetworkServer.localConnection) return;
        Show(text, showBustButton);
    }

    [TargetRpc]
    public void TargetedAnnouncementWithTimer(NetworkConnection conn, string text)
    {
        if (conn != NetworkServer.localConnection) return;
        Show(text, false);
        StartCoroutine(HideAnnouncement());
    }

    IEnumerator HideAnnouncement()
    {
        yield return new WaitForSeconds(announcementTimer);
        viewManager.EndAnnouncement();
    }
}
