using System.Collections;
using UnityEngine;

public class B_SpellEffect : MonoBehaviour
{
    private float timer;
    private float effectTime = 0.5f;

    private Vector3 startPosition;
    private Vector3 endPosition;

    public static GameObject CreateInstance()
    {
        GameObject spellEffect = Instantiate(B_AssetHandler.i.spellEffect).gameObject;
        spellEffect.SetActive(false);

        return spellEffect;
    }
    public void Setup(Vector3 end)
    {
        gameObject.SetActive(true);

        timer = 0;
        startPosition = transform.position;
        endPosition = end;

        StartCoroutine(VisualEffect());
    }

    //travels from where it was placed to the end, in unscaled time because the game is paused in the tactical menu
    IEnumerator VisualEffect()
    {
        while (timer < effectTime)
        {
            timer += Time.unscaledDeltaTime;
            transform.position = Vector3.Lerp(startPosition, endPosition, timer / effectTime);

            yield return new WaitForEndOfFrame();
        }
        gameObject.SetActive(false);
    }
}
