/*
 * Moves a projectile spawner back and forth between two cloud markers and fires pooled projectiles
 * at a fixed interval. It fires only spikeballs, or alternates them with miracle babies, depending
 * on the enemy party's enrage meter. Awake detaches the spawner from its parent and builds both
 * pools, Start sets the route and begins shooting, and FixedUpdate moves it and hides it once the
 * former parent becomes inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class B_HogSpawner : MonoBehaviour
{
    private List<GameObject> spikeballPool;
    private List<GameObject> miraclebabyPool;
    [SerializeField] private int ProjectileToPool;

    [SerializeField] GameObject spikeballPrefab;
    [SerializeField] GameObject miraclebabyPrefab;

    [Range(0.01f, 5f)]
    [SerializeField] private float projectileSpawnInterval = 2.0f;
    public static int TotalNumberOfProjectiles;
    [SerializeField] private ObjectPool objectPool;


    public GameObject spawnPoint;
    public float moveSpeed = 2f;
    public Transform[] waypoints;
    public int currentIndex = 0;

    B_EnemyParty enemyParty;

    int spawnedAmount = 0;

    GameObject parent;

    private void Awake()
    {
        parent = transform.parent.gameObject;
        // Detaching lets the spawner move in world space on its own, which is why FixedUpdate
        // watches the stored parent to copy its deactivation.
        transform.SetParent(null);
        spawnPoint = transform.GetChild(0).gameObject;

        spikeballPool = new List<GameObject>();
        spikeballPool = objectPool.Create(spikeballPrefab, ProjectileToPool, spikeballPool);

        miraclebabyPool = new List<GameObject>();
        miraclebabyPool = objectPool.Create(miraclebabyPrefab, ProjectileToPool, miraclebabyPool);
    }

    private void Start()
    {
        waypoints = new Transform[2];
        waypoints[0] = GameObject.Find("CloudSpotLeft").transform;
        waypoints[1] = GameObject.Find("CloudSpotRight").transform;

        transform.position = waypoints[currentIndex].position;

        enemyParty = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>();

        StartCoroutine(Shooting());
    }

    private void FixedUpdate()
    {
        Vector2 targetPosition = waypoints[currentIndex].position;
        transform.position = Vector2.MoveTowards(transform.position, waypoints[currentIndex].position, moveSpeed * Time.fixedDeltaTime);
        if (Vector2.Distance(transform.position, targetPosition) < 0.05f)
        {
            // Within 0.05 units the target switches; with two waypoints the modulo alternates
            // between 0 and 1.
            currentIndex = (currentIndex + 1) % waypoints.Length;
        }

        if(parent.activeInHierarchy == false)
        {
            this.gameObject.SetActive(false);
        }
    }

    private IEnumerator Shooting()
    {

        while (this.gameObject.activeSelf == true) 
        {
            ShootProjectile();
            yield return new WaitForSeconds(projectileSpawnInterval);
        }
    }

    private void ShootProjectile()
    {
        if (enemyParty.enrageMeter <= 1)
        {
            GetFromPool(spikeballPrefab, spikeballPool);
        }
        
        // With enrage above 1 the counter makes the first shot a miracle baby, since 1 is odd, and
        // then alternates with spikeballs.
        if (enemyParty.enrageMeter > 1)
        {
            spawnedAmount++;

            if(spawnedAmount % 2 == 0)
            {
                GetFromPool(spikeballPrefab, spikeballPool);
            }
            else
            {
                GetFromPool(miraclebabyPrefab, miraclebabyPool);
            }
        }
    }

    void GetFromPool(GameObject Projectile, List<GameObject> pool)
    {
        // The prefab argument is replaced by the pooled instance, so the prefab itself is never
        // spawned. Each projectile is parented under the spawner and moves with it.
        Projectile = objectPool.GetPooledObject(pool);
        if (enabled == true)
        {
            Projectile.transform.rotation = transform.rotation;
            Projectile.transform.position = spawnPoint.transform.position;
            Projectile.transform.SetParent(transform);
            Projectile.SetActive(true);
        }
    }
}
