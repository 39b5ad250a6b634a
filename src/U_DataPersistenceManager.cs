using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class U_DataPersistenceManager : MonoBehaviour
{
    public string fileName;

    private U_GameData gameData;

    //reads the save file, or starts a new game when there is none, and hands it to every script that uses it
    void Start()
    {
        string fullPath = Path.Combine(Application.persistentDataPath, fileName);

        if (File.Exists(fullPath))
        {
            gameData = JsonUtility.FromJson<U_GameData>(File.ReadAllText(fullPath));
        }
        else
        {
            gameData = new U_GameData();
        }

        foreach (U_IDataPersistence dataPersistenceObject in FindAllDataPersistenceObjects())
        {
            dataPersistenceObject.LoadData(gameData);
        }
    }

    //every script that uses the data puts its part in, then it is written to the save file
    public void SaveGame()
    {
        foreach (U_IDataPersistence dataPersistenceObject in FindAllDataPersistenceObjects())
        {
            dataPersistenceObject.SaveData(ref gameData);
        }

        string fullPath = Path.Combine(Application.persistentDataPath, fileName);
        File.WriteAllText(fullPath, JsonUtility.ToJson(gameData));
    }

    private List<U_IDataPersistence> FindAllDataPersistenceObjects()
    {
        return FindObjectsOfType<MonoBehaviour>().OfType<U_IDataPersistence>().ToList();
    }
}
