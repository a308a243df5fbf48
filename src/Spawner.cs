using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;

public class Spawner : NetworkBehaviour
{
    [SerializeField] public GameObject theLadyPrefab;
    [SerializeField] public GameObject horseRacePrefab;
    [SyncVar] public bool TheLadySpawned = false;
    GameObject spawnableLady;
    GameObject spawnableRace;

    void OnEnable()
    {
    }

    /// <summary>
    /// Runs only on the server; clients receive both objects through network spawning.
    /// </summary>
    [Server]
    public void SpawnScriptObjects()
    {
        // Create the object that holds the script for TheLady and spawn it on the network
        spawnableLady = Instantiate(theLadyPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        NetworkServer.Spawn(spawnableLady);

        // This adds the created object to the lobby's list of spawned objects.
        UILobby lobby = FindObjectOfType<UILobby>();
        // The flag is set after the lady is spawned and registered, so clients seeing true can
        // expect the object to exist.
        lobby.AddSpawnedObjectToList(spawnableLady);
        TheLadySpawned = true;
        // Same for the race object
        spawnableRace = Instantiate(horseRacePrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        NetworkServer.Spawn(spawnableRace);
        FindObjectOfType<UILobby>().AddSpawnedObjectToList(spawnableRace);
    }

    [Server]
    void OnSceneLoaded(Scene scene, LoadSceneMode mode){
    }

    /// <summary>
    /// Waits three seconds before invoking the callback; a null callback is skipped.
    /// </summary>
    IEnumerator WaitForInitialization(System.Action callback)
    {
        yield return new WaitForSeconds(3);
        if (callback != null)
            callback();
        StopCoroutine("WaitForInitialization");
    }
}
