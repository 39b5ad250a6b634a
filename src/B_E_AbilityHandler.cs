/*
 * Gives an enemy a set of projectile spawners and switches one on at random intervals while the
 * enemy lives. Start clones the spawner prefab under every scene object tagged for each enabled
 * side and leaves the clones inactive. It then loops, calling ActivateRandomSpawner roughly every
 * attackInterval seconds. Activation picks only a clone whose parent B_SpawnerLocation is not
 * occupied, and for an enraged "Bird" it alternates between the regular and the additional
 * spawners.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class B_E_AbilityHandler : MonoBehaviour
{
    //Inspector Driven 
    public float attackInterval = 2f;
    
    //private
    private B_SingleEnemy enemy;
    private B_EnemyParty enemyParty;
    private GameObject[] ProjectileSpawnerLocation;
    private List<GameObject> instantiatedSpawners;
    private List<GameObject> additionalSpawners;
    /// <summary>
    /// Upper limit on random picks per activation. If all 20 land on occupied locations, nothing
    /// fires that interval.
    /// </summary>
    private int availableTries = 20;

    //Public
    public GameObject ProjectileSpawner;
    public GameObject additionalProjectileSpawner;
    public bool spawnFromTop;
    public bool spawnFromBottom;
    public bool spawnFromLeft;
    public bool spawnFromRight;
    public bool startShooting = true;

    private B_SpawnerLocation spawnerLocation;
    private int tryToSpawnCounter = 0;
    /// <summary>
    /// Turn flag for the enraged Bird: true means the next activation tries an additional spawner.
    /// </summary>
    private bool isButtTurn;

    // Start is called before the first frame update
    void Start()
    {
        enemy = GetComponent<B_SingleEnemy>();
        enemyParty = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>();
        instantiatedSpawners = new List<GameObject>();
        additionalSpawners = new List<GameObject>();

        if(spawnFromTop == true)
        {
            ProjectileSpawnLocationSetUp("E_SpawnerTop");
        }
        if (spawnFromBottom == true)
        {
            ProjectileSpawnLocationSetUp("E_SpawnerBottom");
        }
        if (spawnFromLeft == true)
        {
            ProjectileSpawnLocationSetUp("E_SpawnerLeft");
        }
        if (spawnFromRight == true)
        {
            ProjectileSpawnLocationSetUp("E_SpawnerRight");
        }

        StartCoroutine(InstantiateSpawners());
    }

    //This makes an array with parents of the projectilespawning locations i set in a positino i wanted
    //it instantiates copys of the projectilespawners to all of the parents
    //this will make my code independant of amount of spawners, thus i wont need more code for another enemy with different spawners
    private void ProjectileSpawnLocationSetUp(string tag)
    {
        // Overwritten on each call, so it holds only the locations of the last tag processed.
        ProjectileSpawnerLocation = GameObject.FindGameObjectsWithTag(tag);

        for (int i = 0; i < ProjectileSpawnerLocation.Length; i++)
        {
            GameObject spawner = Instantiate(ProjectileSpawner, ProjectileSpawnerLocation[i].transform.position, ProjectileSpawnerLocation[i].transform.rotation);
            spawner.transform.parent = ProjectileSpawnerLocation[i].transform;
            instantiatedSpawners.Add(spawner);
            spawner.SetActive(false);
            // Clones of a prefab named DeerSpawner are pushed 1 unit along their own x axis from
            // the location.
            if(spawner.name == "DeerSpawner(Clone)")
            {
                spawner.transform.Translate(Vector3.right * 1f);
            }

            // Built in the same loop, so when this prefab is set both lists have one entry per
            // location in the same order, and a given index points at the same parent in each.
            if(additionalProjectileSpawner != null)
            {
                GameObject spawner2 = Instantiate(additionalProjectileSpawner, ProjectileSpawnerLocation[i].transform.position, ProjectileSpawnerLocation[i].transform.rotation);
                spawner2.transform.parent = ProjectileSpawnerLocation[i].transform;
                additionalSpawners.Add(spawner2);
                spawner2.SetActive(false);
            }
        }
    }

    private System.Collections.IEnumerator InstantiateSpawners()
    {
        while (!enemy.isDead)
        {
            ActivateRandomSpawner();
            // With attackInterval 2 the wait falls between 1.5 and 2.5 seconds. isDead is checked
            // only between waits.
            yield return new WaitForSeconds(attackInterval + Random.Range(-0.5f, 0.5f));
        }
    }

    //im just checking if the spawner is occupied, not realy where to spawn randomly
    public void ActivateRandomSpawner()
    {
        // On success the counter is set to availableTries and then incremented, which ends the
        // loop. It is reset to 0 at the end for the next call.
        while (tryToSpawnCounter < availableTries)
        {
            int randomSpawner;
            if (enemy.enemyName == "Bird" && enemy.enrageMeter >= 1 && startShooting)
            {
                if(isButtTurn)
                {
                    // If this additional spawner's location is occupied, control falls to the
                    // shared check below with the same index into instantiatedSpawners. That entry
                    // sits under the same occupied location, so nothing activates and the try is
                    // used up.
                    randomSpawner = Random.Range(0, additionalSpawners.Count);
                    spawnerLocation = additionalSpawners[randomSpawner].transform.parent.GetComponent<B_SpawnerLocation>();

                    if (!spawnerLocation.isOccupied && startShooting)
                    {
                        isButtTurn = false;
                        additionalSpawners[randomSpawner].SetActive(true);
                        spawnerLocation.SetParallerSpawnpointsOccupied();
                        tryToSpawnCounter = availableTries;
                        break;
                    }
                }
                else
                {
                    // A free regular spawner found here flips the turn. The shared check below
                    // then recomputes the same location from the same index and activates it.
                    randomSpawner = Random.Range(0, instantiatedSpawners.Count);
                    spawnerLocation = instantiatedSpawners[randomSpawner].transform.parent.GetComponent<B_SpawnerLocation>();
                    if(!spawnerLocation.isOccupied)
                    {
                        isButtTurn = true;
                    }
                }
            }
            else
            {
                randomSpawner = Random.Range(0, instantiatedSpawners.Count);
            }

            spawnerLocation = instantiatedSpawners[randomSpawner].transform.parent.GetComponent<B_SpawnerLocation>();

            if (!spawnerLocation.isOccupied && startShooting)
            {
                instantiatedSpawners[randomSpawner].SetActive(true);
                spawnerLocation.SetParallerSpawnpointsOccupied();
                tryToSpawnCounter = availableTries;
            }
            tryToSpawnCounter++;
        }
        tryToSpawnCounter = 0;
    }
}
