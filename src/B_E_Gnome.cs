/*
 * Gnome enemy that grows its plant hazards. Awake creates all floor spikes at once under a new
 * "FloorSpikeParent" object and runs each spike's FloorSpikeSmoothDamp coroutine on the gnome. The
 * first physics step with enrageMeter at 1 or more starts a coroutine that adds vertical plants
 * one by one. Both kinds are kept in lists so OnDisable can call StartDeathDecay on each of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class B_E_Gnome : B_SingleEnemy
{

    [SerializeField]
    private GameObject spikePrefab;
    private B_E_GnomeSpikesFloor gnomeSpikesFloor;

    public int maxNumberOfFloorSpikes;

    private SpriteRenderer spikesSpriteRenderer;
    private GameObject parentObject;
    private int numberOfFloorSpikes = 0;
    private int orderInSortingLayer;

    public List<GameObject> listOfFloorSpikes = new List<GameObject>();
    private Transform spikeSpawnLocation;

    public List<GameObject> listOfVerticalSpikes = new List<GameObject>();
    public GameObject verticalPlantPrefab;
    private B_E_GnomeVerticalSpikes gnomeSpikesVertical;
    public int maxNumberOfVerticalSpikes;
    private int numberOfVerticalSpikes = 0;
    public float newPlantInstantiationWait;
    private bool softEnraged = false;

    private void Awake()
    {
        // Must come before InstantiateFloorSpike, which parents spikes to this object and reads
        // the spawn location.
        parentObject = new GameObject("FloorSpikeParent");
        spikeSpawnLocation = GameObject.Find("SpikeSpawnLocation").transform;
        InstantiateFloorSpike();
    }

    protected override void Start()
    {
        base.Start();

        SfxManager.sfxManager.PlayOneShot("PlantGrow");
    }

    private void Update()
    {

    }

    private void FixedUpdate()
    {
        // softEnraged makes this a one-time start for each gnome.
        if (enrageMeter >= 1 && softEnraged == false)
        {
            StartCoroutine(InstantiateVerticalPlant());
            softEnraged = true;
        }
    }

    private void InstantiateFloorSpike()
    {
        while (numberOfFloorSpikes < maxNumberOfFloorSpikes)
        {
            GameObject spike = Instantiate(spikePrefab, parentObject.transform);
            gnomeSpikesFloor = spike.GetComponent<B_E_GnomeSpikesFloor>();
            gnomeSpikesFloor.Gnome = this;

            numberOfFloorSpikes++;
            // Sorting order runs -1, -2, -3…, so each new spike draws behind the ones made before
            // it.
            orderInSortingLayer--;

            // The parent is a new object at the origin, so this local position equals the spawn
            // location's world position.
            spike.transform.localPosition = spikeSpawnLocation.transform.position;
            spikesSpriteRenderer = spike.GetComponent<SpriteRenderer>();
            spikesSpriteRenderer.sortingOrder = orderInSortingLayer;
            listOfFloorSpikes.Add(spike);
            // These coroutines are started on the gnome, so they stop if the gnome's GameObject is
            // deactivated.
            StartCoroutine(gnomeSpikesFloor.FloorSpikeSmoothDamp());
        }
    }

    private System.Collections.IEnumerator InstantiateVerticalPlant()
    {
        while (numberOfVerticalSpikes < maxNumberOfVerticalSpikes)
        {
            // Spawned far away at (-100, -100). VerticalPlantNewPosition moves it into play after
            // newPlantInstantiationWait seconds.
            GameObject plant = Instantiate(verticalPlantPrefab, new Vector2(-100f, -100f), Quaternion.Euler(0, 0, 0));
            gnomeSpikesVertical = plant.GetComponent<B_E_GnomeVerticalSpikes>();
            gnomeSpikesVertical.Gnome = this;

            // The counter is never reset, so maxNumberOfVerticalSpikes caps plants over the
            // gnome's lifetime.
            numberOfVerticalSpikes++;
            listOfVerticalSpikes.Add(plant);

            yield return new WaitForSeconds(newPlantInstantiationWait);

            gnomeSpikesVertical.VerticalPlantNewPosition();
        }
    }

    private void OnDisable()
    {
        foreach(var plant in listOfVerticalSpikes)
        {
            plant.GetComponent<B_E_GnomeVerticalSpikes>().StartDeathDecay();
        }
        foreach (var plant in listOfFloorSpikes)
        {
            plant.GetComponent<B_E_GnomeSpikesFloor>().StartDeathDecay();
        }
    }

}
