using UnityEngine;

public class PauseTestScript : MonoBehaviour
{
    [SerializeField] private bool isPaused;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(isPaused)
        {
            // Writing every frame overrides any other script's timeScale change while this
            // component is active.
            Time.timeScale = 0f;
        }

        if(!isPaused)
        {
            Time.timeScale = 1f;
        }
    }
}
