/*
 * Stores the last awoken object's Animator in a static so that the static calls can switch its
 * isFull flag on and off.
 */
using UnityEngine;

public class B_ATBBarAnimation : MonoBehaviour
{
    private static Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public static void PlayATBBarAnimation()
    {
        animator.SetBool("isFull", true);
    }

    public static void ATBBarAnimationDone()
    {
        animator.SetBool("isFull", false);
    }
}
