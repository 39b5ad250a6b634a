/*
 * Runs one overworld stage chosen by gameProgress. On the first frame it stages the scene from the
 * matching O_OverworldPhaseData, then it drives a six-step sequence held in overworldEvents. The
 * steps hand off to other components through shared fields: cutscene start flags on O_Cutscenes,
 * isWalking and DistanceTraveled on O_Party, and vsScreenActive on O_VSScreen, which later calls
 * back into LoadStrategyScreen or LoadFinalBossScene. gameProgress comes from the save data
 * through LoadData and is written back by SaveData.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class O_OverworldManager : MonoBehaviour, U_IDataPersistence
{
    public GameObject partyObject;
    public O_Party partyScript;
    public U_DataPersistenceManager dataPersistenceManager;
    public GameObject noMoreContentMessage;
	public GameObject enemyLocation1;
    public GameObject[] vsScreenEnemyLocations;
    public O_OverworldPhaseData[] overworldPhases;
    public O_Cutscenes cutsceneScript;
    public GameObject bgImages;
    public GameObject finalBoss;

    public float partyDistanceToEnemy;
    public float startWaitingTimeBeforeWalk;
    public float waitingTimeAfterWalk;
    [HideInInspector]
    public U_BattleInfo battleInfo;
    [HideInInspector]
    public bool finishedPlayingOpeningCutscenes;
    public bool finishedPlayingLateCutscenes;
    [HideInInspector]
    public GameObject instatiatedEnemyOnTheRoad;
    [HideInInspector]
    public int gameProgress;

   
    GameObject tmpInstantiatedEnemy;
    public O_VSScreen vsScreen;
    private int overworldEvents = 0;
    private float timer = 0;
    private bool skipUpdate = false;
    private bool hasDoneUpdateOnce = false;

    void Start()
    {
        vsScreen = GameObject.Find("VSScreen").GetComponent<O_VSScreen>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasDoneUpdateOnce)
        {
            // Relies on gameProgress already holding its loaded value on the first Update; a value
            // at or past the number of phases shows the end message and, through skipUpdate, halts
            // every later frame.
            if (overworldPhases.Length <= gameProgress)
            {
                noMoreContentMessage.SetActive(true);
                skipUpdate = true;
                bgImages.SetActive(false);
                return;
            }
            battleInfo = GameObject.Find("BattleInfo").GetComponent<U_BattleInfo>();
            // Update runs before any LateUpdate in a frame, so when both start on the same frame,
            // the parallax already sees this phase on its first LateUpdate.
            GameObject.Find("BG").GetComponent<O_ParallaxEffect>().bgPhase = overworldPhases[gameProgress].bgPhase;
            tmpInstantiatedEnemy = Instantiate(overworldPhases[gameProgress].enemyEncounterData.battleEnemies[0].overworldEnemyPrefab);
            tmpInstantiatedEnemy.transform.position = enemyLocation1.transform.position;
            // Lowers the enemy by its second child's local height so that, at unit scale, that
            // child sits level with enemyLocation1.
            tmpInstantiatedEnemy.transform.position += new Vector3(0,-tmpInstantiatedEnemy.transform.GetChild(1).localPosition.y, 0);
            tmpInstantiatedEnemy.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sortingOrder = 45;
            tmpInstantiatedEnemy.transform.localScale = new Vector2(tmpInstantiatedEnemy.transform.localScale.x, tmpInstantiatedEnemy.transform.localScale.y);
            instatiatedEnemyOnTheRoad = tmpInstantiatedEnemy;

            // Progress 8 reuses the finalBoss object on the first VS slot instead of spawning the
            // encounter's enemies.
            if(gameProgress == 8)
			{
                finalBoss.transform.position = vsScreenEnemyLocations[0].transform.position;
                finalBoss.GetComponent<SpriteRenderer>().sortingLayerName = "UIObjects";
                finalBoss.GetComponent<SpriteRenderer>().sortingOrder = (120);
                finalBoss.GetComponent<Animator>().enabled = false;
                finalBoss.transform.localScale = new Vector2(finalBoss.transform.localScale.x * 1.5f, finalBoss.transform.localScale.y * 1.5f);
                finalBoss.transform.parent = vsScreenEnemyLocations[0].transform;

            }
			else
			{
                // Needs at least as many vsScreenEnemyLocations as encounter enemies; sorting
                // order 120 - i draws earlier enemies in front, giving orders 120, 119 and 118 for
                // three enemies.
                for (int i = 0; i < overworldPhases[gameProgress].enemyEncounterData.battleEnemies.Count; i++)
                {
                    tmpInstantiatedEnemy = Instantiate(overworldPhases[gameProgress].enemyEncounterData.battleEnemies[i].overworldEnemyPrefab);
                    tmpInstantiatedEnemy.transform.position = vsScreenEnemyLocations[i].transform.position;
                    tmpInstantiatedEnemy.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "UIObjects";
                    tmpInstantiatedEnemy.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = (120 - i);
                    tmpInstantiatedEnemy.transform.GetChild(0).GetComponent<Animator>().enabled = false;
                    tmpInstantiatedEnemy.transform.localScale = new Vector2(tmpInstantiatedEnemy.transform.localScale.x * 1.5f, tmpInstantiatedEnemy.transform.localScale.y * 1.5f);
                    tmpInstantiatedEnemy.transform.parent = vsScreenEnemyLocations[i].transform;
                }
            }
			
			

			

			cutsceneScript.cutsceneIndex = overworldPhases[gameProgress].cutscene;

			hasDoneUpdateOnce = true;
        }

        if(skipUpdate)
		{
            return;
		}

        // Each step waits for its condition and then calls MoveToNextOverworldEvent, which also
        // restarts timer, so timer measures only the time spent in the current step.
        if(overworldEvents == 0)
        {
            // Nothing here sets finishedPlayingOpeningCutscenes; this step only raises the
            // cutscene start flag once and waits until that field turns true.
            if (!finishedPlayingOpeningCutscenes)
            {
                if (!cutsceneScript.startedPlayingOpeningCutscenes)
                {
                    cutsceneScript.startedPlayingOpeningCutscenes = true;
                }
            }
            else
            {
                MoveToNextOverworldEvent();
            }
        }
        else if (overworldEvents == 1)
        {
			if(timer > startWaitingTimeBeforeWalk)
			{
                partyScript.isWalking = true;
                MoveToNextOverworldEvent();
            }
        }
        else if (overworldEvents == 2)
        {
			// Distance is measured from the party's x at its Start: starting at 2 and now at 9
			// gives 7, which passes a partyDistanceToEnemy of 6.
			if(partyScript.DistanceTraveled() > partyDistanceToEnemy)
			{
                partyScript.isWalking = false;
                MoveToNextOverworldEvent();
            }
        }
        else if (overworldEvents == 3)
        {
            if (!finishedPlayingLateCutscenes)
            {
                if (!cutsceneScript.startedPlayingLateCutscenes)
                {
                    cutsceneScript.startedPlayingLateCutscenes = true;
                }
            }
            else
            {
                MoveToNextOverworldEvent();

            }
        }
        else if (overworldEvents == 4)
        {
            if(timer > waitingTimeAfterWalk)
            {
                MoveToNextOverworldEvent();
            }
        }
        else if (overworldEvents == 5)
        {
            // The last step never advances; it re-activates the VS screen and keeps it on the
            // party's position every frame.
            vsScreen.vsScreenActive = true;
            vsScreen.gameObject.transform.position = partyObject.transform.position;
        }
        timer += Time.deltaTime;
    }

    public void LoadData(U_GameData data)
	{
        gameProgress = data.quest1;
    }

    public void SaveData(ref U_GameData data)
    {
        data.quest1 = gameProgress;
    }


    public void LoadStrategyScreen()
    {
        // Stores the current phase's encounter on battleInfo, which was found on the first frame,
        // before the strategy scene is loaded.
        battleInfo.enemyEncounter = overworldPhases[gameProgress].enemyEncounterData;
        SceneManager.LoadScene("StrategyMenuSoltemex");
    }
    public void LoadFinalBossScene()
	{
        SceneManager.LoadScene("FinalBattleSoltemexScreen1");
	}

	
   
    void MoveToNextOverworldEvent()
    {
        overworldEvents++;
        timer = 0;
    }
}
