using UnityEngine;

/*    Assign to enemy prefab / 
 *    moveSpeed : How fast the enemy moves between points
 *    waypointHitAccuracy : How close the enemy must get to a waypoint before the current waypoint is incremented */
public class U_WaypointController : MonoBehaviour
{
    public bool looping = false;

    [Range(0.1f, 10)]
    public float waypointHitAccuracy = 3;
    [Range(0.1f, 50f)]
    public float moveSpeed = 3;
    [Range(0.1f, 20f)]
    public float rotationSpeed = 3;

    public GameObject[] waypoints;

    public int currentWP;

    public int amountOfWaypoints;

    void Start()
    {
        // Counts child transforms, which need not match the length of the waypoints array.
        amountOfWaypoints = transform.childCount;
    }

    void Update()
    {
        //When the enemy gets within waypointHitAccuracy of the current waypoint, increments the current waypoint
        if (Vector3.Distance(transform.position, waypoints[currentWP].transform.position) < waypointHitAccuracy)
        {
            currentWP++;
        }

        //If they reach the end or go past it, either reset, or remove the enemy from the scene
        if (currentWP >= waypoints.Length)
        {
            if (looping == true)
            {
                currentWP = 0;
            }
            else
            {
                this.gameObject.SetActive(false);
                return;
            }
        }


        //Rotation toward the current waypoint, rotation speed can be set in inspector
        var lookPos = waypoints[currentWP].transform.position - transform.position;
        // Angle in the XY plane, so the local +x axis points at the waypoint.
        var angle = Mathf.Atan2(lookPos.y, lookPos.x) * Mathf.Rad2Deg;
        var offset = Quaternion.AngleAxis(angle, Vector3.forward);
        // Eases toward the target each frame: rotationSpeed 3 at 60 fps turns about 5% of the
        // remaining angle per frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, offset, rotationSpeed * Time.deltaTime);

        // Moves along local x, so the path follows the current facing rather than heading straight
        // at the waypoint.
        transform.Translate(moveSpeed * Time.deltaTime, 0, 0);
    }
}
