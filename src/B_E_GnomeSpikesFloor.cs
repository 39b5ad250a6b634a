/*
 * Drives one floor spike of the gnome enemy: it damages the player party while touching it, slides
 * to a spawn marker picked by its place in the gnome's spike list, and fades out and deactivates
 * when the gnome dies. Start caches the renderer, collider and starting colour that the death fade
 * relies on. The Gnome setter must be called before FloorSpikeSmoothDamp runs, because that
 * coroutine reads the gnome's list.
 */
using System.Collections;
using UnityEngine;

public class B_E_GnomeSpikesFloor : MonoBehaviour
{
    [SerializeField]
    float growTime;
    public float amountOfDamage;
    float timer;
    B_E_Gnome gnome;
    public float smoothTimeForFloorSpikes;
    Color targetColor;
    BoxCollider2D boxCollider;
    public float decayFadeDuration;
    Color startColor;
    SpriteRenderer spriteRenderer;

    private void Start()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        boxCollider = gameObject.GetComponent<BoxCollider2D>();
        startColor = spriteRenderer.color;
    }

    /// <summary>
    /// This runs on every physics step of contact, so damage repeats for as long as a Player-tagged
    /// object keeps touching the spikes, not once per touch.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            FindObjectOfType<B_PlayerParty>().AssignDamageToPartyMember(amountOfDamage);
        }
    }

    /// <summary>
    /// Movement stops when growTime has elapsed, not when the target is reached, so a
    /// smoothTimeForFloorSpikes that is large next to growTime can leave the spike short of its end
    /// position.
    /// </summary>
    public IEnumerator FloorSpikeSmoothDamp()
    {
        Vector2 endPosition = Vector2.zero;
        Vector2 velocity = Vector2.zero;

        // Index 0 keeps the current position, as does any index not listed, including -1 when this
        // object is absent from the list; indexes 1 to 10 alternate between the right and left
        // spawn markers by number.
        switch (gnome.listOfFloorSpikes.IndexOf(gameObject))
        {
            case 0:
                endPosition = transform.position;
                break;

            case 1:
                endPosition = GameObject.Find("SpikeSpawnLocationRight 1").transform.position;
                break;

            case 2:
                endPosition = GameObject.Find("SpikeSpawnLocationLeft 1").transform.position;
                break;

            case 3:
                endPosition = GameObject.Find("SpikeSpawnLocationRight 2").transform.position;
                break;

            case 4:
                endPosition = GameObject.Find("SpikeSpawnLocationLeft 2").transform.position;
                break;

            case 5:
                endPosition = GameObject.Find("SpikeSpawnLocationRight 3").transform.position;
                break;
            case 6:
                endPosition = GameObject.Find("SpikeSpawnLocationLeft 3").transform.position;
                break;

            case 7:
                endPosition = GameObject.Find("SpikeSpawnLocationRight 4").transform.position;
                break;

            case 8:
                endPosition = GameObject.Find("SpikeSpawnLocationLeft 4").transform.position;
                break;

            case 9:
                endPosition = GameObject.Find("SpikeSpawnLocationRight 5").transform.position;
                break;

            case 10:
                endPosition = GameObject.Find("SpikeSpawnLocationLeft 5").transform.position;
                break;

            default:
                endPosition = transform.position;
                Debug.Log("Switch case for list of gnome spikes returned default path");
                break;
        }

        timer = 0;

        // The do-while always moves at least one frame, even when growTime is zero or less.
        do
        {
            transform.position = Vector2.SmoothDamp(transform.position, endPosition, ref velocity, smoothTimeForFloorSpikes);

            timer += Time.deltaTime;

            yield return null;

        } while (timer < growTime);
    }

    public B_E_Gnome Gnome
    {
        set { gnome = value; }
    }

    public void StartDeathDecay()
    {
        StartCoroutine(DecayOnGnomeDeath());
        print("Started coroutine in floor spikes");
    }

    /// <summary>
    /// The collider is disabled first, so no more damage is dealt during the fade. There are two
    /// stages, each lasting decayFadeDuration: start colour to black, then black to fully
    /// transparent black. With 2 seconds, t is 0.25 half a second into a stage, and the object
    /// deactivates after 2 + 2 + 1 = 5 seconds. A duration of 0 skips both loops, so no division by
    /// zero runs.
    /// </summary>
    IEnumerator DecayOnGnomeDeath()
    {
        float startTime = Time.time;
        targetColor = Color.black;

        boxCollider.enabled = false;

        while (Time.time < startTime + decayFadeDuration)
        {
            float t = (Time.time - startTime) / decayFadeDuration;
            spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
            yield return null;
        }

        startTime = Time.time;
        // startColor is overwritten with black, so a later fade would begin from black rather than
        // the renderer's original colour.
        startColor = targetColor;
        targetColor = new Color(targetColor.r, targetColor.g, targetColor.b, 0);

        while (Time.time < startTime + decayFadeDuration)
        {
            float t = (Time.time - startTime) / decayFadeDuration;
            spriteRenderer.color = Color.Lerp(startColor, targetColor, t);
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops a rise or fade that is still running if the object is disabled partway through.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
