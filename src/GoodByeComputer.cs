using UnityEngine;

/// <summary>
/// Counts physics steps and spawns one copy of the prefab at the origin on each step.
/// </summary>
public class GoodByeComputer : MonoBehaviour
{
    public int counter;
    public GameObject instantableGameObject;


    void Start()
    {
        
    }

    void Update()
    {
        // Logs once per rendered frame, so the counter can advance by zero, one or several between
        // logs.
        Debug.LogWarning("Counter in update: " + counter);
    }

    // FixedUpdate is called once for every physics frame (50 times per second)
    void FixedUpdate()
    {
        counter++;
        Instantiate(instantableGameObject, new Vector2(0, 0), Quaternion.identity);
        Debug.Log("Counter in fixed update: " + counter);
    }

}
