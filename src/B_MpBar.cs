/*
 * Keeps the mp in a static counter that the static calls spend one at a time or refill up to
 * maxMp, and scales the bar's x to the share left: 3 of 4 mp gives three quarters of the starting
 * width.
 */
using UnityEngine;

public class B_MpBar : MonoBehaviour
{
    public int maxMp;

    private static int currentMp;
    private static B_MpBar mpBar;

    private Vector3 startingScale;

    private void Awake()
    {
        mpBar = this;
        currentMp = maxMp;
        startingScale = transform.localScale;
        RefreshMpBar();
    }

    public static bool CanUseMp()
    {
        return currentMp > 0;
    }

    public static void UseMp()
    {
        currentMp--;
        mpBar.RefreshMpBar();
    }

    public static void RestoreMpBar(int amount)
    {
        currentMp = Mathf.Min(currentMp + amount, mpBar.maxMp);
        mpBar.RefreshMpBar();
    }

    //the bar's width shows the mp left
    private void RefreshMpBar()
    {
        float mpPrecentageLeft = (float)currentMp / (float)maxMp;
        transform.localScale = new Vector3(mpPrecentageLeft * startingScale.x, startingScale.y, startingScale.z);
    }
}
