using UnityEngine;

//holds the effect prefabs so the effects can make their instances
public class B_AssetHandler : MonoBehaviour
{
    public static B_AssetHandler i;

    public GameObject damagePopup;
    public GameObject healingEffect;
    public GameObject swordSlash;
    public GameObject spellEffect;

    private void Awake()
    {
        i = this;
    }
}
