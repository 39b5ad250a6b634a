/*
 * Scrolls six background layers against a camera's x position. The first LateUpdate shows only the
 * child picked by bgPhase, which the overworld manager sets, and collects that child's own
 * children as layers. Every LateUpdate then places each layer at -cameraX times its speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class O_ParallaxEffect : MonoBehaviour
{
    private List<GameObject> bgLayers = new List<GameObject>();
    public GameObject followPartyCam;
    public float bg1Speed;
    public float bg2Speed;
    public float bg3Speed;
    public float bg4Speed;
    public float mg1Speed;
    public float fgSpeed;

    public int bgPhase;

    private float followPartyCamXPos;

    private bool doneUpdateOnce = false;
    private bool doneLateUpdateOnce = false;

    // Start is called before the first frame update
    void Start()
    {
    }



    // Update is called once per frame
    void Update()
    {
        if (!doneUpdateOnce)
        {
            doneUpdateOnce = true;
        }
    }

    private void LateUpdate()
    {
        // Setup waits for LateUpdate so that bgPhase, set in another object's Update, is already
        // in place; bgPhase must be a valid child index.
        if(!doneLateUpdateOnce)
        {
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                gameObject.transform.GetChild(i).gameObject.SetActive(false);
            }
            gameObject.transform.GetChild(bgPhase).gameObject.SetActive(true);
            for (int i = 0; i < gameObject.transform.GetChild(bgPhase).childCount; i++)
            {
                bgLayers.Add(gameObject.transform.GetChild(bgPhase).GetChild(i).gameObject);
            }

            doneLateUpdateOnce = true;
        }

        followPartyCamXPos = followPartyCam.transform.position.x;

        // Layers 0 to 5 map to bg1, bg2, bg3, bg4, mg1 and fg in that order, so the active phase
        // needs at least six children. With camera x 10 and speed 0.2 the layer sits at x -2, and
        // speed 0 pins it at x 0.
        bgLayers[0].transform.position = new Vector3(-followPartyCamXPos * bg1Speed, bgLayers[0].transform.position.y, bgLayers[0].transform.position.z);
        bgLayers[1].transform.position = new Vector3(-followPartyCamXPos * bg2Speed, bgLayers[1].transform.position.y, bgLayers[1].transform.position.z);
        bgLayers[2].transform.position = new Vector3(-followPartyCamXPos * bg3Speed, bgLayers[2].transform.position.y, bgLayers[2].transform.position.z);
        bgLayers[3].transform.position = new Vector3(-followPartyCamXPos * bg4Speed, bgLayers[3].transform.position.y, bgLayers[3].transform.position.z);
        bgLayers[4].transform.position = new Vector3(-followPartyCamXPos * mg1Speed, bgLayers[4].transform.position.y, bgLayers[4].transform.position.z);
        bgLayers[5].transform.position = new Vector3(-followPartyCamXPos * fgSpeed, bgLayers[5].transform.position.y, bgLayers[5].transform.position.z);
    }
}
