/// <summary>
/// Contract for objects that read U_GameData and write it back by reference.
/// </summary>
public interface U_IDataPersistence
{
    void LoadData(U_GameData data);
    void SaveData(ref U_GameData data);
}
