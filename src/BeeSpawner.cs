/*
 * Fires pooled homing projectiles from random spawn points. Start fills a pool of 15 copies
 * through the inherited Create and then begins Shooting. Shooting takes one object from the pool
 * every 3.25 seconds, moves it to a random entry of spawnPositions and activates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeeSpawner : ObjectPool
{
    public Transform[] spawnPositions;
    public GameObject homingProjectile;
    private List<GameObject> projectilePool;
    public float minInterval;
    public float maxInterval;

    // Start is called before the first frame update
    void Start()
    {
        projectilePool = new List<GameObject>();
        projectilePool = Create(homingProjectile, 15, projectilePool);

        int positionIndex = UnityEngine.Random.Range(0, spawnPositions.Length);
        Transform randomSpawnPosition = spawnPositions[positionIndex];

        StartCoroutine("Shooting");
    }

    /// <summary>
    /// Waits a random time between minInterval and maxInterval, spawns a fresh instance instead of
    /// a pooled one, then restarts itself, so once started it repeats indefinitely.
    /// </summary>
    IEnumerator SpawnObject()
    {
        float spawnInterval = Random.Range(minInterval, maxInterval);

        yield return new WaitForSeconds(spawnInterval);

        int positionIndex = UnityEngine.Random.Range(0, spawnPositions.Length);
        Transform randomSpawnPosition = spawnPositions[positionIndex];

        Instantiate(homingProjectile, randomSpawnPosition.position, Quaternion.identity);
        Debug.Log("Went through");
        StartCoroutine("SpawnObject");
    }

    IEnumerator Shooting()
    {
        ShootProjectile();
        yield return new WaitForSeconds(3.25f);
        // Each run starts a new coroutine instead of looping; the chain ends only when the
        // GameObject is deactivated or destroyed.
        StartCoroutine("Shooting");
    }

    private void ShootProjectile()

    {
        GetFromPool(homingProjectile, projectilePool);
    }

    private void GetFromPool(GameObject Projectile, List<GameObject> pool)
    {
        Projectile = GetPooledObject(pool);

        // When this component is disabled, the pooled object is fetched but neither moved nor
        // activated.
        if (enabled)
        {
            // The integer Range excludes its upper bound, so the index is valid for any non-empty
            // spawnPositions.
            int positionIndex = Random.Range(0, spawnPositions.Length);
            Transform randomSpawnPosition = spawnPositions[positionIndex];

            Projectile.transform.position = randomSpawnPosition.position;
            Projectile.SetActive(true);
        }
    }
}
