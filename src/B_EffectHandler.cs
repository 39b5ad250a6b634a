/*
 * Pools damage popups, sword slashes, healing effects and spell effects in static lists, so any
 * code can get one through the static Create methods. Start fills the pools with inactive copies:
 * 10 popups and 2 of each other kind. A Create call takes the first copy that is not active in the
 * hierarchy, places it and calls its Setup. The Create methods work only after Start has made the
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class B_EffectHandler : MonoBehaviour
{
    /// <summary>
    /// Static, so every B_EffectHandler shares them and each one's Start replaces them.
    /// </summary>
    private static List<GameObject> dmgPopupPool;
    private static List<GameObject> healingEffectPool;
    private static List<GameObject> swordSlashPool;
    private static List<GameObject> spellEffectPool;
    public static GameObject CreateDmgPopup(Vector3 position, float damageAmount, Color color, Color outlineColor)
    {
        // GetFromPool does not activate the object. An entry counts as taken only once something
        // makes it active.
        GameObject DmgPopUp = GetFromPool(dmgPopupPool);
        DmgPopUp.transform.position = position;
        DmgPopUp.GetComponent<B_DamagePopup>().Setup(damageAmount, color, outlineColor);

        return DmgPopUp;
    }

    public static GameObject CreateSwordslash(Vector3 position)
    {
        GameObject swordslash = GetFromPool(swordSlashPool);
        swordslash.transform.position = position;
        swordslash.GetComponent<B_SwordSlash>().Setup();

        return swordslash;
    }

    public static GameObject CreateHealingEffect(Vector3 position)
    {
        GameObject healingEffect = GetFromPool(healingEffectPool);
        healingEffect.transform.position = position;
        healingEffect.GetComponent<B_HealingEffect>().Setup();

        return healingEffect;
    }

    public static GameObject CreateSpell(Vector3 startPosition, Vector3 endPosition)
    {
        GameObject spellEffect = GetFromPool(spellEffectPool);
        spellEffect.transform.position = startPosition;
        spellEffect.GetComponent<B_SpellEffect>().Setup(endPosition);

        return spellEffect;
    }

    // Start is called before the first frame update
    void Start()
    {
        dmgPopupPool = new List<GameObject>();
        swordSlashPool = new List<GameObject>();
        healingEffectPool = new List<GameObject>();
        spellEffectPool = new List<GameObject>();

        CreatePool(B_DamagePopup.CreateInstance(), 10, dmgPopupPool);
        CreatePool(B_SwordSlash.CreateInstance(), 2, swordSlashPool);
        CreatePool(B_HealingEffect.CreateInstance(), 2, healingEffectPool);
        CreatePool(B_SpellEffect.CreateInstance(), 2, spellEffectPool);
    }

    /// <summary>
    /// Clones poolableObject amountToPool times and deactivates each clone before adding it.
    /// Returns the same list it was given.
    /// </summary>
    private List<GameObject> CreatePool(GameObject poolableObject, int amountToPool, List<GameObject> pooledList)
    {
        for (int i = 0; i < amountToPool; i++)
        {
            GameObject createdObject = Instantiate(poolableObject);
            createdObject.SetActive(false);
            pooledList.Add(createdObject);
        }
        return pooledList;
    }

    //if we need to get specific pools
    private static GameObject GetDmgPopup()
    {
        return GetFromPool(dmgPopupPool);
    }

    private static GameObject GetSwordSlash()
    {
        return GetFromPool(swordSlashPool);
    }

    private static GameObject GetHealingEffect()
    {
        return GetFromPool(healingEffectPool);
    }

    private static GameObject GetSpellEffect()
    {
        return GetFromPool(spellEffectPool);
    }

    /// <summary>
    /// Scans for the first inactive entry. If every entry is active, pool[0] is cloned and
    /// appended, so an 11th popup on screen at once grows that list to 11.
    /// </summary>
    private static GameObject GetFromPool(List<GameObject> pool)
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].activeInHierarchy)
            {
                return pool[i];
            }
        }

        // Needs at least one entry, which Start provides for every pool.
        GameObject createdObject = Instantiate(pool[0]);
        pool.Add(createdObject);
        return createdObject;
    }
}
