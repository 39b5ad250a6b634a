/*
 * Saves the game whenever a collider tagged Player enters this trigger; its load and save hooks do
 * nothing.
 */
using UnityEngine;

public class L_SavePoint : MonoBehaviour, U_IDataPersistence
{
    public U_DataPersistenceManager dataPersistenceManager;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            dataPersistenceManager.SaveGame();
        }
    }

    public void LoadData(U_GameData data)
    {
    }

    public void SaveData(ref U_GameData data)
    {
    }
}
