using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;
using UnityStandIn;

// The builders the test classes share (`using static Scenes;`).
static class Scenes
{
    // An object at (x, y) in the world, under its parent.
    internal static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, string tag = "Untagged", bool active = true)
    {
        var go = new GameObject(name) { tag = tag };
        // Parent first, then position. Position is in world space, so the object ends at (x, y)
        // whatever the parent's place.
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, 0);
        // Made inactive last, after the object is placed.
        go.SetActive(active);
        return go;
    }

    // Fields the inspector sets (private [SerializeField] ones included).
    internal static void Set(object o, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        var prefab = Host.Prefab(name);
        // Components are added in the order given.
        foreach (var c in components) prefab.AddComponent(c);
        return prefab;
    }

    // The effects' prefabs on the asset handler, with the effect handler that pools them; the sound manager and its sounds.
    internal static void Effects(params string[] sounds)
    {
        var assets = Obj("Assets").AddComponent<B_AssetHandler>();
        assets.damagePopup = Prefab("DamagePopup", typeof(TextMeshPro), typeof(B_DamagePopup));
        assets.healingEffect = Prefab("Heal", typeof(B_HealingEffect));
        assets.swordSlash = Prefab("Slash", typeof(SpriteRenderer), typeof(B_SwordSlash));
        assets.spellEffect = Prefab("Spell", typeof(B_SpellEffect));
        assets.gameObject.AddComponent<B_EffectHandler>();
        Obj("SfxManager").AddComponent<SfxManager>().sounds = sounds
            .Select(n => new Sound { name = n, clip = new AudioClip { name = n }, volume = 1, pitch = 1 }).ToArray();
    }

    // A battle: effects, orb handler, the enemy party, the party (each member with its health bar and three children, a label
    // first and an animated one last), ATB bar, icons, the tactical menu (or, when the battle talks, the dialogue box) and a
    // kinematic player at (0, -4), returned.
    internal static GameObject Battle(int enrage = 0, bool talk = false)
    {
        Effects();
        Obj("OrbHandler").AddComponent<B_OrbHandler>().numberOfOrbsToFillATBMeter = 10;
        Obj("EnemyParty").AddComponent<B_EnemyParty>().enrageMeter = enrage;
        var party = Obj("PlayerParty");
        foreach (var (color, type) in new[] { ("Red", typeof(B_CharRed)), ("Green", typeof(B_CharGreen)), ("Blue", typeof(B_CharBlue)) })
        {
            Obj(color + "HealthBar").AddComponent<SpriteRenderer>();
            var m = Obj(color + "Member", party.transform);
            // Three children: 0 gets the label and 2 the Animator. Child 1 stays bare.
            for (int i = 0; i < 3; i++) Obj("Part", m.transform);
            m.transform.GetChild(0).gameObject.AddComponent<TextMeshPro>();
            m.transform.GetChild(2).gameObject.AddComponent<Animator>();
            // Each member type must derive from B_PartyMember, or the cast throws.
            var member = (B_PartyMember)m.AddComponent(type);
            member.maxHealth = member.currentHealth = 100;
        }
        party.AddComponent<B_PlayerParty>();
        Obj("ATBar");
        Obj("Icons").AddComponent<B_PlayerIconHandler>();
        // A battle has either the tactical menu or the dialogue box, never both.
        if (!talk) Obj("TacticalMenu").AddComponent<B_TacticalMenu>();
        else
        {
            var ui = Obj("DialogueBox");
            ui.AddComponent<UIDocument>().visualTreeAsset = Host.Uxml("UI/DialogueBox.uxml");
            ui.AddComponent<DialogueManager>();
        }
        var player = Obj("Player", null, 0, -4, "Player");
        // Kinematic, so gravity and collisions do not move it.
        player.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        player.AddComponent<BoxCollider2D>();
        return player;
    }
}
