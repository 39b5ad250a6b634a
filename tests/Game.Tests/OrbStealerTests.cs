using System;
using System.Reflection;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class OrbStealerTests : IDisposable
{
    public OrbStealerTests() => Host.Reset();

    public void Dispose() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));

    static GameObject Obj(string name, float x = 0, float y = 0, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static T Trigger<T>(GameObject go) where T : Component
    {
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        return go.AddComponent<T>();
    }

    // The arena: its corners, the player, an orb, and what collecting an orb fills (orb handler and ATB bar).
    static (Transform player, B_Orb orb, B_OrbStealer2 stealer) Arena()
    {
        new GameObject("OrbHandler").AddComponent<B_OrbHandler>().numberOfOrbsToFillATBMeter = 10;
        new GameObject("EnemyParty");
        var party = new GameObject("PlayerParty");
        foreach (var color in new[] { "Red", "Green", "Blue" })
        {
            new GameObject(color + "HealthBar").AddComponent<SpriteRenderer>();
            var m = Obj(color + "Member", parent: party.transform);
            for (int i = 0; i < 3; i++) Obj("Part", parent: m.transform);
            m.transform.GetChild(2).gameObject.AddComponent<Animator>();
            m.AddComponent<B_PartyMember>().maxHealth = 1;
        }
        new GameObject("ATBar");
        new GameObject("Icons").AddComponent<B_PlayerIconHandler>();
        for (int i = 0; i < 4; i++) Obj("Corner" + (i + 1), i == 0 || i == 3 ? -8 : 8, i < 2 ? 4 : -4);

        var player = Obj("Player", 0, -4);
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        player.AddComponent<BoxCollider2D>();

        var orbObject = Obj("Orb", 0, -1);
        orbObject.tag = "Orb";
        orbObject.AddComponent<SpriteRenderer>();
        var orb = Trigger<B_Orb>(orbObject);
        orb.respawnTime = 1;

        var body = Obj("OrbStealer", 0, 0, Obj("StealerSpawn").transform);
        body.AddComponent<Rigidbody2D>().gravityScale = 0;
        Obj("OrbHolder", parent: body.transform);
        Trigger<B_OrbStealerHitBox>(Obj("HitBox", 0, 1, body.transform));
        var stealer = Trigger<B_OrbStealer2>(body);
        foreach (var (field, value) in new (string, object)[] { ("speed", 6f), ("rotationSpeed", 360f), ("distanceFromPlayer", 3f) })
            typeof(B_OrbStealer2).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stealer, value);
        return (player.transform, orb, stealer);
    }

    [Fact]
    public void OrbStealer_TakesTheOrb_CarriesItRoundTheCornersAwayFromThePlayer_DropsItWhenHit_AndHuntsAgain10sLater()
    {
        (Transform player, B_Orb orb, B_OrbStealer2 stealer) = (null, null, null);
        Host.Build(() => (player, orb, stealer) = Arena());
        Transform body = stealer.transform, holder = body.GetChild(0), hitBox = body.GetChild(1);
        Host.Run(2.5f);
        Assert.True(orb.transform.parent == holder && orb.hasBeenCaptured);

        float nearest = 99, farthestX = 0;
        for (int i = 0; i < 300; i++, Host.Frame())
        {
            nearest = Math.Min(nearest, Vector2.Distance(body.position, player.position));
            farthestX = Math.Max(farthestX, Mathf.Abs(body.position.x));
        }
        Assert.True(orb.transform.parent == holder && nearest > 1.5f && farthestX > 7.5f, $"{nearest} {farthestX}");

        player.position = hitBox.position;
        Host.Run(0.05f);
        Assert.Null(orb.transform.parent);
        player.position = orb.transform.position;
        Host.Run(0.05f);
        Assert.False(orb.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(1, GameObject.Find("OrbHandler").GetComponent<B_OrbHandler>().totalCollectedOrbs);

        player.position = new Vector3(0, -4);
        Host.Run(10f);
        Assert.True(!stealer.hasTakenOrb && body.position.y > 3.5f && Mathf.Abs(body.position.x) < 10);
        Host.Run(3f);
        Assert.Equal(holder, orb.transform.parent);
    }
}
