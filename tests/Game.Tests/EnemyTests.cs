/*
 * Tests enemy attacks in a battle scene built in code, stepping time between checks. Helpers add a
 * damageable player to the battle from Scenes, spawner locations, enemies with an ability handler,
 * a deer with its shards, and a gnome with its spike and plant prefabs. Each test runs frames and
 * checks positions, active states, location occupancy, log lines and the party's summed health.
 * One 10-damage hit takes that health from 300 to 290. Dispose makes every test also fail on any
 * logged exception or error.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Scenes;
using Object = UnityEngine.Object;

public class EnemyTests : IDisposable
{
    public EnemyTests() => Host.Reset();

    /// <summary>
    /// xUnit calls Dispose after each test, so a test passes only if no log line starts with
    /// "Exception" or "Error", even when its own asserts hold.
    /// </summary>
    public void Dispose() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));

    static float PartyHealth() => Object.FindObjectsOfType<B_PartyMember>().Sum(m => m.currentHealth);

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so pooled objects count only while active.
    /// </summary>
    static int Active(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    // The battle (see Scenes) with the player that the attacks hurt: its layer, sprite and dash clouds.
    static GameObject Battle(int enrage = 0)
    {
        var player = Scenes.Battle(enrage);
        player.layer = 10; // Player
        player.AddComponent<SpriteRenderer>();
        var clouds = Obj("Clouds", player.transform);
        clouds.AddComponent<Animator>();
        var p = player.AddComponent<B_Player>();
        Set(p, ("rigTransform", player.transform), ("clouds", clouds.AddComponent<ParticleSystem>()));
        return player;
    }

    /// <summary>
    /// occupiedTime is 4 unless a test lowers it. The first test waits 8 s, twice that, before
    /// expecting every location to be free.
    /// </summary>
    static B_SpawnerLocation Location(string side, float x, float y)
    {
        var location = Obj(side, null, x, y, side).AddComponent<B_SpawnerLocation>();
        location.occupiedTime = 4;
        return location;
    }

    /// <summary>
    /// ProjectileSpawner is the prefab the handler copies under each side it spawns from.
    /// spawnFromTop is on for every enemy built here.
    /// </summary>
    static B_E_AbilityHandler Enemy(string name, GameObject spawner)
    {
        var enemy = Obj(name, tag: "TopEnemy").AddComponent<B_SingleEnemy>();
        enemy.enemyName = name;
        var handler = enemy.gameObject.AddComponent<B_E_AbilityHandler>();
        (handler.spawnFromTop, handler.ProjectileSpawner) = (true, spawner);
        return handler;
    }

    [Fact]
    public void AbilityHandler_CopiesItsSpawnerToItsSides_AndFiresAtAFreeLocationEachInterval_WhileAlive()
    {
        B_SpawnerLocation top = null, bottom = null, left = null;
        B_E_AbilityHandler deer = null;
        Host.Build(() =>
        {
            Battle();
            (top, bottom, left) = (Location("E_SpawnerTop", 0, 5), Location("E_SpawnerBottom", 0, -5), Location("E_SpawnerLeft", -9, 0));
            (top.parallelSpawnpoints, bottom.parallelSpawnpoints) = (new() { bottom }, new() { top });
            deer = Enemy("Deer", Host.Prefab("DeerSpawner"));
            deer.spawnFromLeft = true;
        });
        Host.Frame();
        // One copy was placed under each used side, top and left. Bottom gets none, even though it
        // is top's parallel location.
        var copies = new[] { top, left }.Select(l => l.transform.GetChild(0).gameObject).ToArray();
        Assert.Equal(0, bottom.transform.childCount);
        Assert.Equal(new[] { 1f, -8f }, copies.Select(c => c.transform.position.x)); // a deer runs in from one unit further
        Assert.Single(copies, c => c.activeSelf);
        // Exactly one copy fired on the first frame. The location it used is occupied, and bottom
        // mirrors top's occupancy through parallelSpawnpoints.
        Assert.True(top.isOccupied != left.isOccupied && top.isOccupied == bottom.isOccupied);

        // By 2.6 s the other copy has fired too, so all three locations are occupied.
        Host.Run(2.6f);
        Assert.All(copies, c => Assert.True(c.activeSelf));
        Assert.True(top.isOccupied && bottom.isOccupied && left.isOccupied);

        deer.GetComponent<B_SingleEnemy>().isDead = true;
        foreach (var c in copies) c.SetActive(false);
        // After the enemy dies and both copies are switched off, 8 s lets occupancy lapse, and no
        // copy is sent again.
        Host.Run(8f);
        Assert.True(!top.isOccupied && !bottom.isOccupied && !left.isOccupied);
        Assert.All(copies, c => Assert.False(c.activeSelf));
    }

    [Fact]
    public void AbilityHandler_EnragedBird_TakesTurnsWithItsAdditionalSpawner()
    {
        B_SpawnerLocation top = null;
        Host.Build(() =>
        {
            Battle(1);
            top = Location("E_SpawnerTop", 0, 5);
            // Lowered to 1 s so that top is free again before the next attack, 4 s later.
            top.occupiedTime = 1;
            var bird = Enemy("Bird", Host.Prefab("Feathers"));
            (bird.attackInterval, bird.additionalProjectileSpawner) = (4, Host.Prefab("ButtFeathers"));
        });
        Host.Frame();
        // Both prefabs are copied under the same top location, the main one first. Child 0 is the
        // feathers and child 1 the butt feathers.
        GameObject feathers = top.transform.GetChild(0).gameObject, butt = top.transform.GetChild(1).gameObject;
        Assert.Equal((true, false), (feathers.activeSelf, butt.activeSelf));
        feathers.SetActive(false);
        // With attackInterval 4, the next attack comes within 4.6 s and uses the additional
        // spawner; the one after that switches back.
        Host.Run(4.6f);
        Assert.Equal((false, true), (feathers.activeSelf, butt.activeSelf));
        butt.SetActive(false);
        Host.Run(4.5f);
        Assert.Equal((true, false), (feathers.activeSelf, butt.activeSelf));
    }

    /// <summary>
    /// Child 0 is an active Body, and children 1 to 3 are inactive Shards with unsimulated bodies.
    /// Passing a prefab fits the same parts to it.
    /// </summary>
    internal static B_DeerSpawn Deer(float speed, GameObject deer = null)
    {
        deer ??= Obj("DeerSpawner");
        deer.AddComponent<SpriteRenderer>();
        deer.AddComponent<AudioSource>();
        deer.AddComponent<BoxCollider2D>().isTrigger = true;
        for (int i = 0; i < 4; i++)
        {
            var part = Obj(i == 0 ? "Body" : "Shard", deer.transform);
            if (i > 0) part.AddComponent<Rigidbody2D>().simulated = false;
            part.SetActive(i == 0);
        }
        var d = deer.AddComponent<B_DeerSpawn>();
        (d.moveSpeed, d.turnBackAcceleration, d.amountOfDamage) = (speed, 1, 10);
        Set(d, ("explosionForce", 1f));
        return d;
    }

    [Fact]
    public void Deer_RunsAcrossHurtingThePlayerItMeets_AndIsGoneAfter24Units()
    {
        B_DeerSpawn deer = null;
        Host.Build(() => { Battle().transform.position = new Vector3(6, 0); deer = Deer(12); });
        // At speed 12, 1 s carries the deer about 12 units, past the player at x = 6, who loses 10
        // health once.
        Host.Run(1f);
        Assert.InRange(deer.transform.position.x, 11.5f, 12.5f);
        Assert.Equal(290, PartyHealth());
        Host.Run(0.9f);
        // 1.9 s gives 22.8 units, still short of 24. By 2.1 s it has passed 24 and switched off.
        Assert.InRange(deer.transform.position.x, 22.5f, 23f);
        Host.Run(0.2f);
        Assert.False(deer.gameObject.activeSelf);
        Assert.Equal(0, deer.transform.position.x); // back where it started, for its next run
    }

    [Fact]
    public void AbilityHandler_SendsItsDeerCopyAgain_FromWhereItPlacedIt_AndItHitsAgain()
    {
        B_SpawnerLocation location = null;
        Host.Build(() =>
        {
            Battle();
            location = Location("E_SpawnerTop", -10, -4);
            Enemy("Deer", Deer(12, Host.Prefab("DeerSpawner")).gameObject);
        });
        Host.Frame();
        var copy = location.transform.GetChild(0).gameObject;
        // The copy finishes its 24-unit run in 2 s at speed 12, hitting the player once on the
        // way.
        Host.Run(2.1f);
        Assert.False(copy.activeSelf);
        Assert.Equal(290, PartyHealth());
        // Waits up to 300 frames for the handler to send the copy again, which restarts it at the
        // location's x plus one.
        for (int i = 0; i < 300 && !copy.activeSelf; i++) Host.Frame();
        Assert.Equal(-9f, copy.transform.position.x, 3);
        Host.Run(1f);
        // The second run hits again, down to 280, at 10 per hit.
        Assert.Equal(280, PartyHealth());
    }

    [Theory]
    [InlineData(1.5f)]
    [InlineData(-1.5f)]
    public void Deer_Enrage1_TurnsBackUnderOrOverThePlayer(float playerY)
    {
        B_DeerSpawn deer = null;
        Host.Build(() => { Battle(1).transform.position = new Vector3(6, playerY); deer = Deer(12); });
        // At enrage 1, with the player 1.5 units above or below its path, the deer turns back
        // before x = 4 with a negative x scale. It never touches the player.
        Host.Run(1.5f);
        Assert.True(deer.transform.position.x < 4 && deer.transform.localScale.x < 0);
        Assert.Equal(300, PartyHealth());
        Host.Run(3f);
        Assert.False(deer.gameObject.activeSelf);
        // Its flipped scale is reset to one once the run ends.
        Assert.Equal(Vector3.one, deer.transform.localScale);
    }

    [Fact]
    public void Deer_Enrage2_RunsRedAndTwiceAsFast_ThenBurstsIntoShardsAtTheWall()
    {
        B_DeerSpawn deer = null;
        Host.Build(() => { Battle(2).transform.position = new Vector3(0, 9); deer = Deer(10); });
        // Enrage 2 doubles speed 10, so 0.5 s covers about 10 units, and the sprite is tinted red.
        Host.Run(0.5f);
        Assert.InRange(deer.transform.position.x, 9.5f, 10.5f);
        Assert.Equal(new Color(1f, 0.3f, 0.3f), deer.GetComponent<SpriteRenderer>().color);
        // By 1.7 s its sprite is hidden, and all three shards are active and thrown more than half
        // a unit behind it.
        Host.Run(1.2f);
        var shards = Enumerable.Range(1, 3).Select(i => deer.transform.GetChild(i)).ToArray();
        Assert.False(deer.GetComponent<SpriteRenderer>().enabled);
        Assert.All(shards, s => Assert.True(s.gameObject.activeSelf && s.position.x < deer.transform.position.x - 0.5f));
        // Three seconds later the deer and its last shard are off, and the first shard is back at
        // a fixed local position.
        Host.Run(3f);
        Assert.False(deer.gameObject.activeSelf);
        Assert.False(shards[2].gameObject.activeSelf);
        Assert.Equal(new Vector3(0.508f, -0.88f, 0f), shards[0].localPosition);
    }

    [Fact]
    public void ButtFeather_FliesHurtingThePlayer_AndIsGoneAfter4s()
    {
        GameObject feather = null;
        Host.Build(() =>
        {
            Battle().transform.position = new Vector3(4, 0);
            feather = Obj("ButtFeather");
            feather.AddComponent<Rigidbody2D>().gravityScale = 0;
            feather.AddComponent<BoxCollider2D>().isTrigger = true;
            var shard = feather.AddComponent<B_E_DeerShard>();
            (shard.isButtFeather, shard.amountOfDamage) = (true, 10);
        });
        // The feather starts at x = 0 and flies right through the player at x = 4. It ends near x
        // = 5 after 1 s, having hit once.
        Host.Run(1f);
        Assert.InRange(feather.transform.position.x, 4.5f, 5.5f);
        Assert.Equal(290, PartyHealth());
        // It switches itself off once 4 s have passed.
        Host.Run(3.1f);
        Assert.False(feather.activeSelf);
    }

    [Fact]
    public void BeeSpawner_SendsAPooledBeeFromASpawnPositionEvery3_25s()
    {
        Host.Build(() =>
        {
            var hive = Obj("BeeSpawner").AddComponent<BeeSpawner>();
            hive.homingProjectile = Host.Prefab("Bee");
            hive.spawnPositions = new[] { Obj("A", null, -5, 3).transform, Obj("B", null, 5, 3).transform };
        });
        // The first bee appears on the first frame at one of the two spawn positions, x = ±5, y =
        // 3.
        Host.Frame();
        var bee = GameObject.Find("Bee(Clone)");
        Assert.Equal(1, Active("Bee(Clone)"));
        Assert.True(Mathf.Abs(bee.transform.position.x) == 5 && bee.transform.position.y == 3);
        // There is still one bee at 3.2 s and two at 3.3 s, which brackets the 3.25 s interval.
        Host.Run(3.2f);
        Assert.Equal(1, Active("Bee(Clone)"));
        Host.Run(0.1f);
        Assert.Equal(2, Active("Bee(Clone)"));
        bee.SetActive(false);
        // The switched-off bee is the one sent next, so the pool reuses it rather than making a
        // third.
        Host.Run(3.25f);
        Assert.True(bee.activeSelf && Active("Bee(Clone)") == 2);
    }

    [Theory]
    [InlineData(0, 2, 0)]
    [InlineData(2, 1, 1)]
    public void HogSpawner_FliesBetweenCloudSpots_DroppingSpikeballs_AndBabiesInTurnWhenEnraged(int enrage, int spikeballs, int babies)
    {
        B_HogSpawner hog = null;
        GameObject enemy = null;
        Host.Build(() =>
        {
            new GameObject("EnemyParty").AddComponent<B_EnemyParty>().enrageMeter = enrage;
            (enemy, _, _) = (Obj("Hog"), Obj("CloudSpotLeft", null, -5, 3), Obj("CloudSpotRight", null, 5, 3));
            var spawner = Obj("HogSpawner", enemy.transform);
            Obj("SpawnPoint", spawner.transform, 0, -1);
            hog = spawner.AddComponent<B_HogSpawner>();
            hog.moveSpeed = 4;
            Set(hog, ("objectPool", spawner.AddComponent<ObjectPool>()), ("ProjectileToPool", 3),
                ("spikeballPrefab", Host.Prefab("Spikeball")), ("miraclebabyPrefab", Host.Prefab("MiracleBaby")));
        });
        // The hog moves between the cloud spots at x = -5 and 5. It is near x = -1 after 1 s and
        // near x = 1 after 3.5 s.
        Host.Run(1f);
        Assert.InRange(hog.transform.position.x, -1.1f, -0.9f);
        Host.Run(2.5f);
        Assert.InRange(hog.transform.position.x, 0.9f, 1.1f);
        // Enrage 0 drops two spikeballs. Enrage 2 alternates drops, giving one spikeball and one
        // baby.
        Assert.Equal((spikeballs, babies), (Active("Spikeball(Clone)"), Active("MiracleBaby(Clone)")));
        // Skipping the spawner and its SpawnPoint, every other child Transform sits at the
        // SpawnPoint's local offset (0, -1).
        Assert.All(hog.GetComponentsInChildren<Transform>().Skip(2), t => Assert.Equal(new Vector3(0, -1), t.localPosition));

        // The test checks activeSelf, not the parent's state, so the spawner must switch itself
        // off after its enemy goes.
        enemy.SetActive(false);
        Host.Run(0.05f);
        Assert.False(hog.gameObject.activeSelf);
    }

    /// <summary>
    /// The floor spike grows in 1 s, and the plant carries one spike projectile under SpikeParent.
    /// Both prefabs deal 10 damage.
    /// </summary>
    static B_E_Gnome Gnome(int floorSpikes, int plants)
    {
        Obj("SpikeSpawnLocation", null, 0, -4);
        var spike = Host.Prefab("FloorSpike");
        spike.AddComponent<SpriteRenderer>();
        spike.AddComponent<BoxCollider2D>();
        var floor = spike.AddComponent<B_E_GnomeSpikesFloor>();
        (floor.smoothTimeForFloorSpikes, floor.decayFadeDuration, floor.amountOfDamage) = (0.1f, 0.5f, 10);
        Set(floor, ("growTime", 1f));

        var plant = Host.Prefab("Plant");
        var spikeParent = Obj("SpikeParent", plant.transform, 0, 2, "SpikeParentLocations");
        var plantSpike = Obj("Spike", spikeParent.transform, 0, 2, "Spikes");
        plantSpike.AddComponent<SpriteRenderer>();
        plantSpike.AddComponent<Rigidbody2D>().gravityScale = 0;
        plantSpike.AddComponent<PolygonCollider2D>().isTrigger = true;
        plantSpike.AddComponent<B_E_GnomeProjectile>().shootForce = 5;
        plant.AddComponent<SpriteRenderer>();
        var box = plant.AddComponent<BoxCollider2D>();
        (box.isTrigger, box.size) = (true, new Vector2(1, 4));
        var vertical = plant.AddComponent<B_E_GnomeVerticalSpikes>();
        (vertical.lerpDuration, vertical.maxGrowthHeight, vertical.squeezeDuration, vertical.squeezeReturnDuration) = (10, -2, 0.2f, 0.2f);
        (vertical.grownPlantLifeTime, vertical.decayFadeDuration, vertical.spikeProjectileWaitTime, vertical.amountOfDamage) = (0.5f, 0.1f, 1, 10);
        Set(vertical, ("plantGrowTime", 0.5f));

        var gnome = Obj("Gnome", tag: "TopEnemy").AddComponent<B_E_Gnome>();
        Set(gnome, ("spikePrefab", spike));
        (gnome.maxNumberOfFloorSpikes, gnome.maxNumberOfVerticalSpikes, gnome.verticalPlantPrefab, gnome.newPlantInstantiationWait) = (floorSpikes, plants, plant, 1);
        return gnome;
    }

    [Fact]
    public void Gnome_GrowsFloorSpikesToTheirPlaces_ThatHurt_AndDecayWhenItGoes()
    {
        B_E_Gnome gnome = null;
        Host.Build(() =>
        {
            Battle().transform.position = new Vector3(4, -4);
            Obj("SpikeSpawnLocationRight 1", null, 4, -4);
            Obj("SpikeSpawnLocationLeft 1", null, -4, -4);
            gnome = Gnome(3, 0);
        });
        Host.Run(1f);
        var spikes = gnome.listOfFloorSpikes;
        // Floor spikes stand at the base location, then the right and left ones, each drawn one
        // sorting order further back.
        Assert.Equal(new[] { 0.0, 4, -4 }, spikes.Select(s => Math.Round(s.transform.position.x, 2)));
        Assert.Equal(new[] { -1, -2, -3 }, spikes.Select(s => s.GetComponent<SpriteRenderer>().sortingOrder));
        Assert.Equal(290, PartyHealth());

        // After DeathRotation the gnome is gone within 1.2 s, and every spike's collider is off. 2
        // s later the spikes have faded and switched off.
        gnome.DeathRotation();
        Host.Run(1.2f);
        Assert.False(gnome.gameObject.activeSelf);
        Assert.All(spikes, s => Assert.False(s.GetComponent<BoxCollider2D>().enabled));
        Host.Run(2f);
        Assert.All(spikes, s => Assert.True(!s.activeSelf && s.GetComponent<SpriteRenderer>().color.a < 0.1f));
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(2, true)]
    public void Gnome_Enraged_GrowsAPlantUnderThePlayer_ThatSqueezes_ShootsAtEnrage2_AndDecaysWhenItGoes(int enrage, bool shoots)
    {
        B_E_Gnome gnome = null;
        Host.Build(() => { Battle(enrage).transform.position = new Vector3(3, 0); gnome = Gnome(0, 1); });
        Host.Run(1.5f);
        var plant = gnome.listOfVerticalSpikes.Single().transform;
        // At 1.5 s the plant stands under the player at x = 3, with its position near y = -2.
        Assert.Equal(3, plant.position.x);
        Assert.InRange(plant.position.y, -2.2f, -2f);
        Host.Run(0.4f);
        // By 1.9 s it squeezes, narrowed in x, with its collider on, and it has hit the player
        // once.
        Assert.True(plant.localScale.x < 1 && plant.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(290, PartyHealth());

        Host.Run(1.1f);
        var spike = plant.GetComponentInChildren<B_E_GnomeProjectile>(true).transform;
        // At 3 s its spike has been shot clear of the plant only at enrage 2.
        Assert.Equal(shoots, spike.position.x > plant.position.x + 0.5f);
        Host.Run(0.8f);
        gnome.DeathRotation(); // gone at 4.8 s, between two regrowths (a regrowth stops the plant's coroutines, its decay too)
        Host.Run(1.5f);
        Assert.False(plant.gameObject.activeSelf);
        Assert.True(plant.GetComponent<SpriteRenderer>().color.a < 0.2f);
    }

    [Fact]
    public void Gnome_GoneWhileItsPlantDecays_ThePlantStillDecaysAndStaysGone()
    {
        B_E_Gnome gnome = null;
        Host.Build(() => { Battle(1).transform.position = new Vector3(3, 0); gnome = Gnome(0, 1); });
        // By 2.5 s the plant has squeezed once and begun decaying.
        Host.Run(2.5f);
        Assert.Single(Host.Logs, l => l.Contains("Branch")); // one sound for its squeeze
        var plant = gnome.listOfVerticalSpikes.Single();
        // Switching the gnome off mid-decay must not stop the plant from finishing its decay.
        gnome.gameObject.SetActive(false);
        Host.Run(1.5f);
        Assert.False(plant.activeSelf);
    }

    [Fact]
    public void Trident_TurnsTowardThePlayer()
    {
        Transform trident = null;
        Host.Build(() =>
        {
            Obj("Player", null, 5, 0, "Player");
            trident = Obj("Trident").transform;
            trident.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Set(trident.gameObject.AddComponent<B_TridentScript>(), ("rotationSpeed", 90f));
        });
        // At 90 degrees per second, 0.5 s turns it 45 degrees, from 0 to about 315.
        Host.Run(0.5f);
        Assert.InRange(trident.eulerAngles.z, 313f, 317f);
        Host.Run(1f);
        // Full speed for 1.5 s would reach 225, but it stops at 270, the angle toward the player.
        Assert.InRange(trident.eulerAngles.z, 269.9f, 270.1f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void WaypointController_FollowsItsWaypoints_ThenLoopsOrLeaves(bool looping)
    {
        U_WaypointController flyer = null;
        Host.Build(() =>
        {
            flyer = Obj("Flyer").AddComponent<U_WaypointController>();
            flyer.waypoints = new[] { Obj("WP1", null, 4, 0), Obj("WP2", null, 4, 4) };
            (flyer.looping, flyer.moveSpeed, flyer.waypointHitAccuracy, flyer.rotationSpeed) = (looping, 4, 0.5f, 20);
        });
        // At speed 4 the flyer covers the 4 units to WP1 within 1 s. It counts WP1 as reached
        // within 0.5 units and targets WP2.
        Host.Run(1f);
        Assert.Equal(1, flyer.currentWP);
        Host.Run(1.5f);
        // After WP2, a looping flyer wraps back to index 0 and stays active; otherwise it switches
        // off. The second value is 0 either way.
        Assert.Equal((looping, 0), (flyer.gameObject.activeSelf, looping ? flyer.currentWP : 0));
    }
}
