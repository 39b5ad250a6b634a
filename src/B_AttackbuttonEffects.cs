using UnityEngine;

public class B_AttackbuttonEffects : MonoBehaviour
{
    public void PlayBlingAnimation()
    {
        //the tactical menu hides this for a member that cannot act
        gameObject.SetActive(true);
        GetComponent<Animator>().SetTrigger("bling");
    }
}
