/*
 * Tracks enemies tagged "TopEnemy": how many remain, which are alive, and an enrageMeter that
 * rises by one for each kill made through AssignDamage. Every rebuild copies enrageMeter to each
 * living B_SingleEnemy and, if it exists, to the EnrageSlots B_ActivateEnrage before calling
 * Activate. Other scripts read the meter from here or from their own enemy to change behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class B_EnemyParty : MonoBehaviour
{
    private B_ActivateEnrage activateEnrage;

    public GameObject[] aliveEnemy;

    public int startingAmountOfEnemies;
    public int currentAmountOfEnemies;
    public int targetedEnemyNumber;

    public int enrageMeter;

    [HideInInspector]
    public List<GameObject> spawnPoints;

    private void Awake()
    {
        // Looked up by name, so a missing object adds a null entry.
        spawnPoints.Add(GameObject.Find("E_Spawn1"));
        spawnPoints.Add(GameObject.Find("E_Spawn2"));
        spawnPoints.Add(GameObject.Find("E_Spawn3"));
        spawnPoints.Add(GameObject.Find("E_Spawn4"));
    }

    // Start is called before the first frame update
    void Start()
    {
        startingAmountOfEnemies = GameObject.FindGameObjectsWithTag("TopEnemy").Length;
        currentAmountOfEnemies = startingAmountOfEnemies;

        if(GameObject.Find("EnrageSlots") != null)
        {
            activateEnrage = GameObject.Find("EnrageSlots").GetComponent<B_ActivateEnrage>();
        }
        
        makeAListOfAliveEnemies();
    }

    public Transform GetEnemyTransform()
    {
        return aliveEnemy[0].transform;
    }

    public void AssignDamage(float amount)
    {
        // Damage always goes to the first entry of the alive array as last rebuilt.
        targetedEnemyNumber = 0;
        aliveEnemy[targetedEnemyNumber].GetComponent<B_SingleEnemy>().TakeDamage(amount);
        Debug.Log("Enemy named " + aliveEnemy[targetedEnemyNumber].name + " took " + amount + " of damage!");

        if (aliveEnemy[targetedEnemyNumber].gameObject.GetComponent<B_SingleEnemy>().isDead)
        {
            Debug.Log("Enemy named " + aliveEnemy[targetedEnemyNumber].name + " DIED!");
            aliveEnemy[targetedEnemyNumber].gameObject.GetComponent<B_SingleEnemy>().DeathRotation();
            currentAmountOfEnemies--;
            // Only this path raises enrageMeter and restores MP. Deaths counted in Killem do
            // neither.
            enrageMeter++;
            B_MpBar.RestoreMpBar(1);
        }
        makeAListOfAliveEnemies();
    }
    
    public void Killem()
    {
        foreach (var enemy in aliveEnemy)
        {
            // Each enemy takes a zero-damage hit. Those reporting isDead afterwards get
            // DeathRotation and lower the count.
            enemy.GetComponent<B_SingleEnemy>().TakeDamage(0);
            if (enemy.GetComponent<B_SingleEnemy>().isDead)
            {
                Debug.Log("Enemy named " + enemy.name + " DIED!");
                enemy.GetComponent<B_SingleEnemy>().DeathRotation();
                currentAmountOfEnemies--;
            }
        }
        makeAListOfAliveEnemies();
    }

    public void makeAListOfAliveEnemies()
    {
        int arrayCounter = 0;
        // Sized from currentAmountOfEnemies, so that count must match the number of living
        // TopEnemy objects. For example, 3 enemies with one killed gives a 2-slot array filled in
        // FindGameObjectsWithTag order.
        aliveEnemy = new GameObject[currentAmountOfEnemies];
        foreach (var enemy in GameObject.FindGameObjectsWithTag("TopEnemy"))
        {
            if (!enemy.GetComponent<B_SingleEnemy>().isDead)
            {
                aliveEnemy[arrayCounter] = enemy;
                arrayCounter++;
            }
        }

        foreach (var enemy in aliveEnemy)
        {
            enemy.GetComponent<B_SingleEnemy>().enrageMeter = enrageMeter;
        }

        if(activateEnrage != null)
        {
            activateEnrage.enrage = enrageMeter;
            activateEnrage.Activate();
        }
        
    }

}
