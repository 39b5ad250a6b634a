/*
 * When the player touches it, revives the member chosen by nmbr at half its maxHealth, lets orbs
 * live again and revives every orb tagged Orb, then refreshes the bars and hides itself.
 */
using UnityEngine;

public class B_Reviveball : MonoBehaviour
{
    //which member this brings back: 1 red, 2 green, 3 blue
    public int nmbr;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            B_PartyMember member = null;
            if (nmbr == 1)
            {
                member = GameObject.Find("RedMember").GetComponent<B_PartyMember>();
            }
            if (nmbr == 2)
            {
                member = GameObject.Find("GreenMember").GetComponent<B_PartyMember>();
            }
            if (nmbr == 3)
            {
                member = GameObject.Find("BlueMember").GetComponent<B_PartyMember>();
            }

            member.isDead = false;
            member.currentHealth = member.maxHealth / 2;
            member.animator.SetBool("isDead", false);

            GameObject.Find("PlayerParty").GetComponent<B_PlayerParty>().orbWillBeAlive = true;
            // The orbs are revived only after the flag is set, because ReviveIt checks that flag.
            foreach (GameObject orb in GameObject.FindGameObjectsWithTag("Orb"))
            {
                orb.GetComponent<B_Orb>().ReviveIt();
            }

            FindObjectOfType<B_PlayerIconHandler>().RefreshAllBars();
            gameObject.SetActive(false);
        }
    }
}
