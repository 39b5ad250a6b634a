/*
 * Loads the scene named in whichSceneToGo when an object tagged Player enters the trigger. It
 * first fires the animator's "Enter" trigger when an animator is assigned, then waits one second
 * of scaled time, so the wait stalls while Time.timeScale is 0.
 */
using System.Collections;
using UnityEngine;

using UnityEngine.SceneManagement;

using Cinemachine;

public class L_EnterLocation : MonoBehaviour
{
    
    public string whichSceneToGo;
   
    [SerializeField] private float cameraY;
   
    public Vector3 teleportPosition;
   
    public Animator transitionAnimation;
   
    GameObject player;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            StartCoroutine(Transition());
        }
    }

    IEnumerator Transition() 
    {
        if (transitionAnimation != null) 
        { 
            transitionAnimation.SetTrigger("Enter");
        }

        yield return new WaitForSeconds(1f);

        SceneManager.LoadScene(whichSceneToGo);
    }
}
