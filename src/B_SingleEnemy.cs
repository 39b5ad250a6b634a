using System.Collections;
using UnityEngine;

public class B_SingleEnemy : B_TopEntity
{
    public int enrageMeter;
    public string enemyName;
    public float deathRotationTime = 1f;

    //enemies that derive from this call base.Start()
    protected virtual void Start()
    {
    }

    public override void TakeDamage(float amount)
    {
        base.TakeDamage(amount);
        SfxManager.sfxManager.PlayOneShot(takeDamageSound);
    }

    //the dead enemy turns over and is then gone
    public void DeathRotation()
    {
        StartCoroutine(TurnOver());
    }

    //unscaled time, the tactical menu has paused the game
    IEnumerator TurnOver()
    {
        float timer = 0;
        Vector3 startAngles = transform.eulerAngles;

        while (timer < deathRotationTime)
        {
            timer += Time.unscaledDeltaTime;
            transform.eulerAngles = new Vector3(startAngles.x, startAngles.y, startAngles.z + Mathf.Lerp(0, 180, timer / deathRotationTime));
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
