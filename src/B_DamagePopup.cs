/*
 * Makes a hidden copy of the asset handler's damage popup. Setup then shows the copy with an
 * amount and two colors, and raises it by riseSpeed per unscaled second (one unit over the
 * one-second effectTime) before hiding it again. Setup resets the timer each time, so the same
 * copy can be shown again.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class B_DamagePopup : MonoBehaviour
{
    private float timer;
    private float effectTime = 1f;
    private float riseSpeed = 1f;

    private TextMeshPro textMesh;

    public static GameObject CreateInstance()
    {
        GameObject damagePopup = Instantiate(B_AssetHandler.i.damagePopup).gameObject;
        damagePopup.SetActive(false);
        return damagePopup;
    }

    public void Setup(float amount, Color color, Color outlineColor)
    {
        this.gameObject.SetActive(true);

        textMesh = GetComponentInChildren<TextMeshPro>();
        textMesh.text = amount.ToString();
        textMesh.color = color;
        textMesh.outlineColor = outlineColor;
        timer = 0;

        StartCoroutine(VisualEffect());
    }

    //rises and hides, in unscaled time because the game is paused in the tactical menu
    IEnumerator VisualEffect()
    {
        while (timer < effectTime)
        {
            timer += Time.unscaledDeltaTime;
            transform.position += new Vector3(0, riseSpeed * Time.unscaledDeltaTime, 0);
            yield return new WaitForEndOfFrame();
        }

        this.gameObject.SetActive(false);
    }
}
