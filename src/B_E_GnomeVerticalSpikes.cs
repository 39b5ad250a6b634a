/*
 * Runs a repeating attack cycle for the gnome's vertical spike plant. The plant appears below the
 * player, rises to a fixed height, and squeezes to switch on its collider and child spike
 * projectiles. When the gnome's enrage meter is 2 or more it squeezes again and fires the spikes
 * before decaying; otherwise it decays directly. Each stage starts the next as a coroutine, and
 * Decay ends in BeforeNewPosition, which resets the plant and calls VerticalPlantNewPosition, so
 * the cycle restarts until StartDeathDecay stops it. Start must run first, and the Gnome setter
 * must be called before Squeeze reads the enrage meter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_E_GnomeVerticalSpikes : MonoBehaviour
{
    B_E_Gnome gnome;
    [SerializeField]
    float plantGrowTime;
    SpriteRenderer[] allChildSpriteRenderers;
    SpriteRenderer[] plantSegmentSpriteRenderers;
    BoxCollider2D boxCollider;

    float timeElapsed;
    float growTimer;

    public float lerpDuration;
    public float decayFadeDuration;

    public Vector2 playerPosition;
    public Vector2 spikePlantGrowPosition;
    public Vector2 growtEndPosition;
    public float maxGrowthHeight;
    public float squeezeDuration;
    public float squeezeReturnDuration;

    Color startColor;
    Color originalColor;
    Color targetColor;

    public float grownPlantLifeTime;

    public float amountOfDamage;

    public List<GameObject> spikeProjectilePrefabs;
    public List<SpriteRenderer> plantSegmentSpriteRenderersList;
    public List<SpriteRenderer> spikeProjectilePrefabsSpirteRenderers;

    public float spikeProjectileWaitTime;

    bool isSqueezeAndShootDone = false;

    Vector2 originalScale;

    private void Start()
    {
        boxCollider = GetComponent<BoxCollider2D>();

        allChildSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        originalColor = new Color(1, 1, 1, 100);

        startColor = originalColor;

        originalScale = this.transform.localScale;

        // The collider stays off until the squeeze, so the rising plant does no damage.
        boxCollider.enabled = false;

        // Every child SpriteRenderer, including one on this object itself, goes to the spike list
        // if its object is tagged "Spikes" and to the plant-segment list otherwise. The lists are
        // appended to and never cleared.
        foreach (SpriteRenderer spriteRenderer in allChildSpriteRenderers)
        {
            if (!spriteRenderer.gameObject.CompareTag("Spikes"))
            {
                plantSegmentSpriteRenderersList.Add(spriteRenderer);
            }

            else
            {
                spikeProjectilePrefabsSpirteRenderers.Add(spriteRenderer);
            }
        }

        plantSegmentSpriteRenderers = plantSegmentSpriteRenderersList.ToArray();

        spikeProjectilePrefabs = new List<GameObject>();

        // Projectiles are collected only from beneath objects tagged "SpikeParentLocations".
        // GetComponentsInChildren skips inactive objects by default, so only projectiles active at
        // this point are included.
        foreach (Transform child in GetComponentsInChildren<Transform>())
        {
            if (child.gameObject.CompareTag("SpikeParentLocations"))
            {
                foreach (B_E_GnomeProjectile projectile in child.GetComponentsInChildren<B_E_GnomeProjectile>())
                {
                    spikeProjectilePrefabs.Add(projectile.gameObject);
                }
            }
        }
    }

    public B_E_Gnome Gnome
    {
        set { gnome = value; }
    }

    /// <summary>
    /// The plant starts 12 units below the player. Its end point keeps the player's x but uses
    /// maxGrowthHeight as an absolute y, so the rise is straight up. A player at (3, 1) with
    /// maxGrowthHeight 4 gives a start of (3, -11) and an end of (3, 4). Each spike is moved back
    /// to its parent's position and hidden before growth.
    /// </summary>
    public void VerticalPlantNewPosition()
    {
        playerPosition = FindObjectOfType<B_Player>().transform.position;
        spikePlantGrowPosition = new Vector2(playerPosition.x, playerPosition.y - 12); // Move the plant down
        gameObject.transform.position = spikePlantGrowPosition; // Set the new position

        growtEndPosition = new Vector2(playerPosition.x, maxGrowthHeight); // Set the end point for the plant to move towards

        foreach (GameObject spike in spikeProjectilePrefabs)
        {
            B_E_GnomeProjectile projectile = spike.GetComponent<B_E_GnomeProjectile>();

            Transform parentTransform = spike.transform.parent;

            projectile.transform.position = parentTransform.position;

            spike.SetActive(false);
        }

        StartCoroutine(GrowVerticalPlant());
    }

    IEnumerator GrowVerticalPlant()
    {
        SfxManager.sfxManager.PlayOneShot("GrassSpike");

        growTimer = 0f;

        do
        {
            // Each frame covers the fraction lerpDuration * deltaTime of the remaining distance,
            // so the plant slows as it nears the end. At 60 frames a second with lerpDuration 6
            // that is 10 percent per frame, and the plant may not reach the end point before
            // plantGrowTime runs out.
            transform.position = Vector2.Lerp(transform.position, growtEndPosition, lerpDuration * Time.deltaTime);

            growTimer += Time.deltaTime;

            // The frame that reaches plantGrowTime starts Squeeze, and the loop condition then
            // ends this coroutine, so Squeeze starts once per growth.
            if (growTimer >= plantGrowTime)
            {
                StartCoroutine(Squeeze());
            }

            yield return null;

        } while (growTimer < plantGrowTime);
    }

    IEnumerator Squeeze()
    {
        print("Started squeeze coroutine");

        Vector2 initialScale = transform.localScale;

        // The x scale is set to 0.5 outright rather than halved, so the squeezed width does not
        // depend on the original scale.
        Vector2 squeezeScale = new Vector2(0.5f, initialScale.y);

        float startTime = Time.time;

        while (Time.time < startTime + squeezeDuration)
        {
            float t = (Time.time - startTime) / squeezeDuration;
            transform.localScale = Vector2.Lerp(initialScale, squeezeScale, t);
            yield return null;
        }

        transform.localScale = squeezeScale;

        SfxManager.sfxManager.PlayOneShot("Branch");
        startTime = Time.time;
        // The collider and spikes are switched on only inside this loop, again on every frame. If
        // squeezeReturnDuration is 0 the loop never runs, and the grown plant stays harmless with
        // its spikes hidden.
        while (Time.time < startTime + squeezeReturnDuration)
        {
            float t = (Time.time - startTime) / squeezeReturnDuration;
            transform.localScale = Vector2.Lerp(squeezeScale, initialScale, t);
            boxCollider.enabled = true;

            foreach (GameObject spikes in spikeProjectilePrefabs)
            {
                B_E_GnomeProjectile projectile = spikes.GetComponent<B_E_GnomeProjectile>();

                spikes.SetActive(true);

                projectile.EnableProjectileCollision();
            }

            yield return null;
        }

        transform.localScale = initialScale;

        // Both branches wait grownPlantLifeTime, but the enrage check comes before the wait, so a
        // change in the meter during the wait does not change the branch.
        if (gnome.enrageMeter >= 2)
        {
            yield return new WaitForSeconds(grownPlantLifeTime);
            StartCoroutine(SqueezeAndShoot());
        }

        else
        {
            yield return new WaitForSeconds(grownPlantLifeTime);
            StartCoroutine(Decay());
        }
    }

    /// <summary>
    /// Damage is applied once each time a Player-tagged collider enters, not on every frame of
    /// overlap.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            FindObjectOfType<B_PlayerParty>().AssignDamageToPartyMember(amountOfDamage);
        }
    }

    /// <summary>
    /// Repeats the squeeze without touching the collider or spike activation, and fires every
    /// projectile only after the return to full size completes. The flag set afterwards tells Decay
    /// that the spikes have left the plant.
    /// </summary>
    IEnumerator SqueezeAndShoot()
    {
        isSqueezeAndShootDone = false;

        Vector2 initialScale = transform.localScale;

        Vector2 squeezeScale = new Vector2(0.5f, initialScale.y);

        float startTime = Time.time;

        while (Time.time < startTime + squeezeDuration)
        {
            float t = (Time.time - startTime) / squeezeDuration;
            transform.localScale = Vector2.Lerp(initialScale, squeezeScale, t);

            yield return null;
        }

        transform.localScale = squeezeScale;

        startTime = Time.time;
        while (Time.time < startTime + squeezeReturnDuration)
        {
            float t = (Time.time - startTime) / squeezeReturnDuration;
            transform.localScale = Vector2.Lerp(squeezeScale, initialScale, t);

            yield return null;
        }

        foreach (GameObject spikes in spikeProjectilePrefabs)
        {
            B_E_GnomeProjectile projectile = spikes.GetComponent<B_E_GnomeProjectile>();
            projectile.ShootSpikeProjectile();
        }

        transform.localScale = initialScale;


        isSqueezeAndShootDone = true;
        StartCoroutine(Decay());
    }

    IEnumerator Decay()
    {
        float startTime = Time.time;
        targetColor = Color.black;

        boxCollider.enabled = false;

        // After a shot only the plant segments fade, leaving the fired spikes untouched. The extra
        // wait of spikeProjectileWaitTime delays BeforeNewPosition, which calls ReturnSpikes on
        // every projectile. Otherwise the still-attached spikes lose collision and fade with the
        // plant through allChildSpriteRenderers.
        if (isSqueezeAndShootDone == true && gnome.enrageMeter >= 2)
        {
            while (Time.time < startTime + decayFadeDuration)
            {
                float t = (Time.time - startTime) / decayFadeDuration;
                foreach (SpriteRenderer spriteRenderer in plantSegmentSpriteRenderers)
                {
                    spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
                }
                yield return null;
            }

            startTime = Time.time;
            startColor = targetColor;
            targetColor = new Color(targetColor.r, targetColor.g, targetColor.b, 0);

            while (Time.time < startTime + decayFadeDuration)
            {
                float t = (Time.time - startTime) / decayFadeDuration;
                foreach (SpriteRenderer spriteRenderer in plantSegmentSpriteRenderers)
                {
                    spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
                }
                yield return null;
            }

            yield return new WaitForSeconds(spikeProjectileWaitTime);
        }

        else
        {
            foreach (GameObject spikes in spikeProjectilePrefabs)
            {
                B_E_GnomeProjectile projectile = spikes.GetComponent<B_E_GnomeProjectile>();

                projectile.DisableProjectileCollision();
            }

            while (Time.time < startTime + decayFadeDuration)
            {
                float t = (Time.time - startTime) / decayFadeDuration;
                foreach (SpriteRenderer spriteRenderer in allChildSpriteRenderers)
                {
                    spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
                }
                yield return null;
            }

            startTime = Time.time;
            startColor = targetColor;
            targetColor = new Color(targetColor.r, targetColor.g, targetColor.b, 0);

            while (Time.time < startTime + decayFadeDuration)
            {
                float t = (Time.time - startTime) / decayFadeDuration;
                foreach (SpriteRenderer spriteRenderer in allChildSpriteRenderers)
                {
                    spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
                }
                yield return null;
            }
        }

        // The colours are restored so the next cycle's fade starts from originalColor.
        startTime = 0f;
        targetColor = Color.black;
        startColor = originalColor;

        BeforeNewPosition();
    }

    void BeforeNewPosition()
    {
        // This is called from inside Decay, so it stops the running Decay chain. The new
        // GrowVerticalPlant started by VerticalPlantNewPosition below comes after the stop and
        // keeps running.
        StopAllCoroutines();

        foreach (GameObject spike in spikeProjectilePrefabs)
        {
            spike.GetComponent<B_E_GnomeProjectile>().ReturnSpikes();
        }

        foreach (SpriteRenderer spriteRenderer in allChildSpriteRenderers)
        {
            spriteRenderer.color = originalColor;
        }

        // Parked off-screen at (-100, -100) until VerticalPlantNewPosition moves it under the
        // player.
        gameObject.transform.position = new Vector2(-100, -100);

        gameObject.transform.localScale = originalScale;

        VerticalPlantNewPosition();
    }

    public void StartDeathDecay()
    {
        // Stopping first breaks the repeating cycle, so BeforeNewPosition cannot reposition the
        // plant after death.
        StopAllCoroutines();
        StartCoroutine(DecayOnGnomeDeath());
        print("Started coroutine in vertical spikes");
    }

    /// <summary>
    /// Fades only the plant segments, starting from whatever startColor holds; that is black if
    /// Decay was interrupted between its two stages. The spikes lose collision but keep their
    /// colour. Unlike Decay, this ends by deactivating the object instead of restarting.
    /// </summary>
    IEnumerator DecayOnGnomeDeath()
    {
        float startTime = Time.time;
        targetColor = Color.black;

        boxCollider.enabled = false;

        foreach (GameObject spikes in spikeProjectilePrefabs)
        {
            B_E_GnomeProjectile projectile = spikes.GetComponent<B_E_GnomeProjectile>();

            projectile.DisableProjectileCollision();
        }

        while (Time.time < startTime + decayFadeDuration)
        {
            float t = (Time.time - startTime) / decayFadeDuration;
            foreach (SpriteRenderer spriteRenderer in plantSegmentSpriteRenderers)
            {
                spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
            }
            yield return null;
        }

        startTime = Time.time;
        startColor = targetColor;
        targetColor = new Color(targetColor.r, targetColor.g, targetColor.b, 0);

        while (Time.time < startTime + decayFadeDuration)
        {
            float t = (Time.time - startTime) / decayFadeDuration;
            foreach (SpriteRenderer spriteRenderer in plantSegmentSpriteRenderers)
            {
                spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
            }
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
