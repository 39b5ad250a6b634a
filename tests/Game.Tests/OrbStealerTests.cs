/*
 * One test of the orb stealer inside a battle arena. Arena builds four corners, a respawning orb,
 * and the stealer with its OrbHolder and HitBox children. The test then checks that the stealer
 * captures the orb, keeps its distance from the player while roaming toward the corners, drops the
 * orb when the player touches its hitbox, and hunts again after the orb is collected.
 */
using System;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Scenes;

public class OrbStealerTests : IDisposable
{
    public OrbStealerTests() => Host.Reset();

    public void Dispose() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));

    static T Trigger<T>(GameObject go) where T : Component
    {
        // The trigger collider is added before T, so it already exists on the object when T is
        // attached.
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        return go.AddComponent<T>();
    }

    // The arena: a battle (see Scenes) with its corners, its player, an orb, and the orb stealer.
    static (Transform player, B_Orb orb, B_OrbStealer2 stealer) Arena()
    {
        var player = Battle();
        // Corners 1 to 4 are (-8, 4), (8, 4), (8, -4) and (-8, -4).
        for (int i = 0; i < 4; i++) Obj("Corner" + (i + 1), null, i == 0 || i == 3 ? -8 : 8, i < 2 ? 4 : -4);

        var orbObject = Obj("Orb", null, 0, -1, "Orb");
        orbObject.AddComponent<SpriteRenderer>();
        var orb = Trigger<B_Orb>(orbObject);
        orb.respawnTime = 1;

        var body = Obj("OrbStealer", Obj("StealerSpawn").transform);
        body.AddComponent<Rigidbody2D>().gravityScale = 0;
        Obj("OrbHolder", body.transform);
        Trigger<B_OrbStealerHitBox>(Obj("HitBox", body.transform, 0, 1));
        var stealer = Trigger<B_OrbStealer2>(body);
        Set(stealer, ("speed", 6f), ("rotationSpeed", 360f), ("distanceFromPlayer", 3f));
        return (player.transform, orb, stealer);
    }

    [Fact]
    public void OrbStealer_TakesTheOrb_CarriesItRoundTheCornersAwayFromThePlayer_DropsItWhenHit_AndHuntsAgain10sLater()
    {
        (Transform player, B_Orb orb, B_OrbStealer2 stealer) = (null, null, null);
        Host.Build(() => (player, orb, stealer) = Arena());
        // Children 0 and 1 are OrbHolder and HitBox, in the order Arena creates them.
        Transform body = stealer.transform, holder = body.GetChild(0), hitBox = body.GetChild(1);
        Host.Run(2.5f);
        Assert.True(orb.transform.parent == holder && orb.hasBeenCaptured);

        float nearest = 99, farthestX = 0;
        // Over 300 frames the stealer must never come within 1.5 of the player (distanceFromPlayer
        // is 3), and at some point it must pass |x| 7.5, near the corners at x = ±8.
        for (int i = 0; i < 300; i++, Host.Frame())
        {
            nearest = Math.Min(nearest, Vector2.Distance(body.position, player.position));
            farthestX = Math.Max(farthestX, Mathf.Abs(body.position.x));
        }
        Assert.True(orb.transform.parent == holder && nearest > 1.5f && farthestX > 7.5f, $"{nearest} {farthestX}");

        // Touching the hitbox makes the stealer drop the orb; touching the orb then collects it,
        // hiding it and counting 1 in OrbHandler.
        player.position = hitBox.position;
        Host.Run(0.05f);
        Assert.Null(orb.transform.parent);
        player.position = orb.transform.position;
        Host.Run(0.05f);
        Assert.False(orb.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(1, GameObject.Find("OrbHandler").GetComponent<B_OrbHandler>().totalCollectedOrbs);

        // With the player moved away, 10 s later the stealer is roaming high (y above 3.5) without
        // the orb; 3 s more and it is carrying the respawned orb again.
        player.position = new Vector3(0, -4);
        Host.Run(10f);
        Assert.True(!stealer.hasTakenOrb && body.position.y > 3.5f && Mathf.Abs(body.position.x) < 10);
        Host.Run(3f);
        Assert.Equal(holder, orb.transform.parent);
        body.gameObject.SetActive(false); // it lets go of the orb it carries
        Assert.Null(orb.transform.parent);
    }
}
