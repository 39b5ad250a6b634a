using UnityEngine;
using UnityEngine.SceneManagement;

//carries the enemy encounter that the overworld or a grass zone chose into the battle scene
public class U_BattleInfo : MonoBehaviour
{
    public U_EnemyEncounterData enemyEncounter;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "StrategyMenuSoltemex")
        {
            return;
        }

        //the enemies are placed after B_EnemyParty.Awake has found the spawn points and before its Start counts them
        if (enemyEncounter != null)
        {
            B_EnemyParty enemyParty = GameObject.Find("EnemyParty").GetComponent<B_EnemyParty>();
            for (int i = 0; i < enemyEncounter.battleEnemies.Count; i++)
            {
                Instantiate(enemyEncounter.battleEnemies[i].battleEnemyPrefab, enemyParty.spawnPoints[i].transform.position, Quaternion.identity);
            }
        }

        //the job is done, the next overworld scene brings its own BattleInfo
        SceneManager.sceneLoaded -= OnSceneLoaded;
        Destroy(gameObject);
    }
}
