using UnityEngine;

//everything that is saved, a new game is all zero
[System.Serializable]
public class U_GameData
{
    public int member1HP;
    public Vector3 overworldLocation;
    public int quest1;
}
