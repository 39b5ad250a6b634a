/*
 * Moves the overworld party with physics forces from Input System move values, starts random
 * battles in grass zones, and starts or advances dialogue in dialogue zones. LoadData fills
 * lastPosition, and the first Update teleports the party there and opens a five-second window in
 * which no battle can start. Engage saves the current position before loading the battle scene.
 * Trigger enter and exit events set the flags that FixedUpdate and OnInteract read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using Cinemachine;

public class L_Player : MonoBehaviour, U_IDataPersistence
{
    int health;
    bool canStartConvo = false;
    Conversation convo = null;
    public Vector3 lastPosition;
    public bool battleCanStart;
    public float moveSpeed;
    public Vector2 moveVal;

    Rigidbody2D rb;

    public U_DataPersistenceManager dataPersistenceManager;
    public DialogueManager dialogueManager;
    public Tester tester;
    bool hasDoneUpdate = false;
    bool battleCooldown = false;

    U_EnemyEncounterData[] possibleRandomEncounters;
    public U_BattleInfo battleInfo;

    void Start()
    {
        battleInfo = GameObject.Find("BattleInfo").GetComponent<U_BattleInfo>();

        rb = GetComponent<Rigidbody2D>();
    }

    public void LoadData(U_GameData data)
    {
        health = data.member1HP;
        lastPosition = data.overworldLocation;
    }

    public void SaveData(ref U_GameData data)
    {
        Debug.Log(data.overworldLocation);
        data.overworldLocation = transform.position;
        Debug.Log(data.overworldLocation);
    }

    void OnInteract()
    {
        // Starts a conversation only inside a dialogue zone while no dialogue box is showing;
        // while one is showing, interacting advances it instead.
        if (canStartConvo && !GameObject.Find("UIDocument").GetComponent<DialogueManager>().dialogueBox.visible)
        {
            GameObject.Find("UIDocument").GetComponent<Tester>().StartConvo();
        }
        else if (GameObject.Find("UIDocument").GetComponent<DialogueManager>().dialogueBox.visible)
        {
            dialogueManager.ReadNext();
        }
    }

    void OnMove(InputValue value)
    {
        moveVal = value.Get<Vector2>();
    }

    void FixedUpdate()
    {
        // Applies force rather than setting velocity, so the resulting speed depends on the
        // Rigidbody2D's mass and drag.
        rb.AddForce(moveVal * moveSpeed);

        // Each physics step spent moving in grass calls Engage, which starts a battle at once
        // unless the post-load cooldown is active.
        if (battleCanStart && moveVal != Vector2.zero)
        {
            StartCoroutine("Engage");
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Grass")
        {
            // The encounter table comes from the grass zone entered, so with overlapping zones the
            // last one entered is in effect.
            possibleRandomEncounters = collision.gameObject.GetComponent<AttackZone>().possibleEnemyEncounters;
            battleCanStart = true;
        }
        if (collision.tag == "Dialogue")
        {
            GameObject.Find("UIDocument").GetComponent<Tester>().convo = collision.GetComponent<StartDialogue>().convo;
            canStartConvo = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Grass")
        {
            battleCanStart = false;
        }
        if (collision.tag == "Dialogue")
        {
            convo = null;
            canStartConvo = false;
        }
    }

    IEnumerator Engage()
    {
        if (battleCanStart && !battleCooldown)
        {
            // Integer Random.Range excludes the upper bound, so any index from 0 to Length − 1 can
            // be picked.
            battleInfo.enemyEncounter = possibleRandomEncounters[Random.Range(0, possibleRandomEncounters.Length)];
            Debug.LogWarning("Battle Started!!!!");
            lastPosition = transform.position;
            // Saving before the scene load makes SaveData record the position at the moment the
            // battle starts.
            dataPersistenceManager.SaveGame();
            SceneManager.LoadScene("StrategyMenuSoltemex");
        }
        return null;
    }

    void Back()
    {
        transform.position = lastPosition;
    }

    void Update() {
        if (!hasDoneUpdate) {
            StartCoroutine(Cooldown());
            transform.position = lastPosition;
            hasDoneUpdate = true;
        }
    }

    IEnumerator Cooldown()
    {
        battleCooldown = true;
        yield return new WaitForSeconds(5);
        battleCooldown = false;
    }
}
