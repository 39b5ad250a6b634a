/*
 * Shows a healing visual for the green member's effectTime and then hides it again. CreateInstance
 * builds an inactive copy, and Setup activates it and starts the timer.
 */
using UnityEngine;
using System.Collections;

public class B_HealingEffect : MonoBehaviour
{
    private float timer;
    private float effectTime;

    public static GameObject CreateInstance()
    {
        GameObject heal = Instantiate(B_AssetHandler.i.healingEffect).gameObject;
        heal.SetActive(false);
        return heal;
    }

    public void Setup()
    {
        this.gameObject.SetActive(true);

        effectTime = GameObject.Find("GreenMember").GetComponent<B_CharGreen>().effectTime;
        timer = 0; 

        StartCoroutine(VisualEffect());
    }

    IEnumerator VisualEffect()
    {
        while (timer < effectTime)
        {
            // Unscaled time keeps the effect's timing right while the game is paused.
            timer += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        this.gameObject.SetActive(false);
    }
}
