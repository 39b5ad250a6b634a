/*
 * Bounces a body that lands on the trampoline by replacing its vertical velocity and keeping its
 * horizontal velocity, and plays a "Boing" sound at the set pitch. Only a body that is falling or
 * still (y velocity of 0 or less) bounces. The player gets jumpingForce while its spacePressed
 * flag is set and notJumpingForce otherwise; any other body always gets notJumpingForce.
 */
using UnityEngine;

public class B_TrampolineScript : MonoBehaviour
{
    [SerializeField] private float notJumpingForce = 10f;
    [SerializeField] private float jumpingForce = 20f;

    public float pitch;
   
    private GameObject bouncer;
    void Start()
    {
        
    }  
    
    void Update()
    {
    }
    
    private void OnCollisionEnter2D(Collision2D collision)
    {
        
    	bouncer = collision.gameObject;
        // The colliding object needs a Rigidbody2D, since its velocity is read here and
        // overwritten in Jump.
        if(collision.gameObject.GetComponent<Rigidbody2D>().velocity.y <= 0) 
        {
            Jump();
        }
    }
    private void Jump() 
    {
        SfxManager.sfxManager.PlayOneShot("Boing", pitch);
        //här ska kroppen få upp hastigheten
        if (bouncer.GetComponent<B_Player>() != null)
        {
            if (!bouncer.GetComponent<B_Player>().spacePressed)
            {
                bouncer.GetComponent<Rigidbody2D>().velocity = new Vector2(bouncer.GetComponent<Rigidbody2D>().velocity.x, notJumpingForce);
            }
            else 
            {
                bouncer.GetComponent<Rigidbody2D>().velocity = new Vector2(bouncer.GetComponent<Rigidbody2D>().velocity.x, jumpingForce);
            }
        }        
        else 
        {
            bouncer.GetComponent<Rigidbody2D>().velocity = new Vector2(bouncer.GetComponent<Rigidbody2D>().velocity.x, notJumpingForce);
        }

    }
}
