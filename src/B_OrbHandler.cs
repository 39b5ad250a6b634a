using UnityEngine;

public class B_OrbHandler : MonoBehaviour
{
    public int totalCollectedOrbs;
    public int numberOfOrbsToFillATBMeter;

    //the party member that died last
    public GameObject recentDeath;

    private B_TacticalMenu tacticalMenu;

    void Start()
    {
        tacticalMenu = FindObjectOfType<B_TacticalMenu>();
    }

    void Update()
    {
        //a full ATB meter opens the tactical menu, which pauses the game
        if (totalCollectedOrbs >= numberOfOrbsToFillATBMeter && Time.timeScale > 0f)
        {
            // Only while time runs, so the open menu is not started again each frame.
            tacticalMenu.StartTacticalMenu();
        }
    }
}
