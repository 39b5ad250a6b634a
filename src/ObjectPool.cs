/*
 * Builds pools of inactive clones, hands them out and counts the active ones. Each pool is a list
 * the caller owns and passes back in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ObjectPool : MonoBehaviour
{
    GameObject objectToPool;

    public List<GameObject> Create(GameObject poolableObject, int amountToPool, List<GameObject> pooledList)
    {
        objectToPool = poolableObject;
        GameObject tmp;

        for (int i = 0; i < amountToPool; i++)
        {
            tmp = Instantiate(objectToPool);
            tmp.SetActive(false); 
            // Appends to the caller's list, which is also returned, so existing entries stay.
            pooledList.Add(tmp);
        }

        return pooledList;
    }

    public GameObject GetPooledObject(List<GameObject> pooledList)
    {
        for (int i = 0; i < pooledList.Count; i++)
        {
            if (!pooledList[i].activeInHierarchy) return pooledList[i];
        }
        // Reached when every object is active. The list must not be empty, because the message
        // reads its first entry.
        Debug.LogError("no more inactive pooled " + pooledList[0].name + " to make active!!");
        return null;
    }

    public int HowManyActiveEnemiesInPool(List<GameObject> pooledList)
    {
        int enemiesAlive = 0;
        for (int i = 0; i < pooledList.Count; i++)
        {
            if (pooledList[i].activeInHierarchy) enemiesAlive++;
        }
        return enemiesAlive;
    }
}
