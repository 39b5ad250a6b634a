/*
 * Draws the HUD bars for the three party members' health and the ATB meter. Start finds the
 * members, the bars and the orb handler by name, records full-size scales, and draws once. The
 * refresh methods are public for callers to use when health or collected orbs change; Update does
 * nothing.
 */
using UnityEngine;

public class B_PlayerIconHandler : MonoBehaviour
{
    private B_PartyMember greenMember;
    private B_PartyMember redMember;
    private B_PartyMember blueMember;
    private GameObject greenHealthFill;
    private GameObject redHealthFill;
    private GameObject blueHealthFill;
    private GameObject ATBfill;

    private Vector3 startingScale;
    private Vector3 startingATBscale;

    private B_OrbHandler orbhandler;

    // Start is called before the first frame update
    void Start()
    {
        greenMember = GameObject.Find("GreenMember").gameObject.GetComponent<B_PartyMember>();
        redMember = GameObject.Find("RedMember").gameObject.GetComponent<B_PartyMember>();
        blueMember = GameObject.Find("BlueMember").gameObject.GetComponent<B_PartyMember>();
        greenHealthFill = GameObject.Find("GreenHealthBar").gameObject;
        redHealthFill = GameObject.Find("RedHealthBar").gameObject;
        blueHealthFill = GameObject.Find("BlueHealthBar").gameObject;
        ATBfill = GameObject.Find("ATBar").gameObject;
        orbhandler = GameObject.Find("OrbHandler").GetComponent<B_OrbHandler>();
        // All three health bars take the blue bar's starting scale as full width.
        startingScale = blueHealthFill.transform.localScale;
        startingATBscale = ATBfill.transform.localScale;

        RefreshAllBars();
        RefreshATBar();


    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RefreshAllBars()
    {
        RefreshOneHealthBar(redMember, redHealthFill);
        RefreshOneHealthBar(greenMember, greenHealthFill);
        RefreshOneHealthBar(blueMember, blueHealthFill);
    }


    /// <summary>
    /// Colours by the fraction of health left: green above 0.5, orange from above 0.3 up to 0.5,
    /// and red at 0.3 or below. It also sets the width to that fraction of the full width. Example:
    /// 40 of 100 gives 0.4, orange, at 40% width.
    /// </summary>
    void RefreshOneHealthBar(B_PartyMember member, GameObject bar)
    {
        float memberPrecentageLeft = member.currentHealth / member.maxHealth;
        if (memberPrecentageLeft > .5f)
        {
            bar.GetComponent<SpriteRenderer>().color = new Color(97f / 255f, 200f / 255f, 72f / 255f);
        }
        else if (memberPrecentageLeft <= .5f && memberPrecentageLeft > .3f)
        {
            bar.GetComponent<SpriteRenderer>().color = new Color(255f / 255f, 158f / 255f, 34f / 255f);
        }
        else
        {
            bar.GetComponent<SpriteRenderer>().color = new Color(229f / 255f, 26f / 255f, 26f / 255f);
        }
        bar.transform.localScale = new Vector3(memberPrecentageLeft * startingScale.x, startingScale.y, startingScale.z);
    }



    public void RefreshATBar()
    {
        // Casting to float avoids integer division. Example: 3 of 10 orbs gives 0.3 of the full
        // width, and counts above the target make the bar wider than full.
        float ATBprecentageLeft = (float)orbhandler.totalCollectedOrbs / (float)orbhandler.numberOfOrbsToFillATBMeter;

        ATBfill.transform.localScale = new Vector3(ATBprecentageLeft * startingATBscale.x, startingATBscale.y, startingATBscale.z);
    }


}
