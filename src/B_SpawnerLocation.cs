using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//a projectile spawn location, it and the locations parallel to it are occupied for a while after something spawns there
public class B_SpawnerLocation : MonoBehaviour
{
    public bool isOccupied;
    public List<B_SpawnerLocation> parallelSpawnpoints;
    public float occupiedTime = 2f;

    public void SetParallerSpawnpointsOccupied()
    {
        StartCoroutine(Occupy());
    }

    IEnumerator Occupy()
    {
        isOccupied = true;
        foreach (B_SpawnerLocation spawnpoint in parallelSpawnpoints)
        {
            spawnpoint.isOccupied = true;
        }

        yield return new WaitForSeconds(occupiedTime);

        isOccupied = false;
        foreach (B_SpawnerLocation spawnpoint in parallelSpawnpoints)
        {
            spawnpoint.isOccupied = false;
        }
    }
}
