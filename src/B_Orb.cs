/*
 * An orb that the player collects by touching it while it has no parent. Collecting counts it
 * toward the orb handler's total, refreshes the AT bar and hides the orb, which shows again after
 * respawnTime unless it was killed in the meantime. KillIt and ReviveIt turn collecting off and
 * on, and a revive only happens while the player party allows it.
 */
using System.Collections;
using UnityEngine;

public class B_Orb : MonoBehaviour
{
    public bool hasBeenCaptured;
    public bool hasBeenPickedUp;
    public bool dontCheckIt;

    public float respawnTime;

    private SpriteRenderer spriteRenderer;
    private B_OrbHandler orbHandler;
    private B_PlayerIconHandler iconHandler;
    private B_PlayerParty playerParty;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        orbHandler = GameObject.Find("OrbHandler").GetComponent<B_OrbHandler>();
        iconHandler = FindObjectOfType<B_PlayerIconHandler>();
        playerParty = GameObject.Find("PlayerParty").GetComponent<B_PlayerParty>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        //the player collects a free orb
        if (collision.tag == "Player" && transform.parent == null && !hasBeenPickedUp && !dontCheckIt)
        {
            hasBeenPickedUp = true;
            spriteRenderer.enabled = false;
            orbHandler.totalCollectedOrbs++;
            iconHandler.RefreshATBar();
            StartCoroutine(Respawn());
        }
    }

    IEnumerator Respawn()
    {
        // Both flags clear after the wait even if the orb was killed; only its sprite stays hidden
        // then, and a later ReviveIt shows it.
        yield return new WaitForSeconds(respawnTime);
        hasBeenPickedUp = false;
        hasBeenCaptured = false;
        if (!dontCheckIt)
        {
            spriteRenderer.enabled = true;
        }
    }

    //the orb is dead: hidden and not collectable
    public void KillIt()
    {
        dontCheckIt = true;
        spriteRenderer.enabled = false;
    }

    public void ReviveIt()
    {
        if (playerParty.orbWillBeAlive)
        {
            dontCheckIt = false;
            if (!hasBeenPickedUp)
            {
                spriteRenderer.enabled = true;
            }
        }
    }
}
