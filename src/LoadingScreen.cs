using UnityEngine;

/// <summary>
/// Hides itself after three seconds and asks the local player to spawn the game objects.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    bool timerActive;
    float timer;
    float maxTimer = 3f;

    // Start is called before the first frame update
    void Start()
    {
        timerActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (timerActive)
        {
            if (timer < maxTimer)
                timer += Time.deltaTime;
            else
            {
                // Cleared first so the spawn command is sent only once.
                timerActive = false;
                gameObject.SetActive(false);

                // PlayerManager.localPlayer must already be set when the timer runs out.
                PlayerManager.localPlayer.CmdSpawnObjects();
                
            }

        }
    }
}
