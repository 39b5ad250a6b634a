using UnityEngine;

//shows one enrage slot for each point of the enemies' enrage
public class B_ActivateEnrage : MonoBehaviour
{
    public int enrage;

    public void Activate()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i < enrage);
        }
    }
}
