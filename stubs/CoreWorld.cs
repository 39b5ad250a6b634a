// Stand-in for Unity (the engine's player loop): the one world of objects, messages, coroutines, Invoke, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    internal static class World
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static int building;

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed && !g.IsAsset).ToList();
        internal static IEnumerable<MonoBehaviour> Behaviours() =>
            Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.IsAsset)
            {
                if (building > 0) pendingAwake.Add(mb);
                else Wake(mb);
            }
        }

        // Awake (once, on an active object) and OnEnable (when enabled) of one behaviour.
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.gameObject.IsAsset || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy)
            {
                mb.enableCalled = true;
                Messages.Call(mb, "OnEnable", null);
            }
        }

        internal static void FlushAwake()
        {
            while (pendingAwake.Count > 0)
            {
                var list = pendingAwake.ToList();
                pendingAwake.Clear();
                foreach (var mb in list) Wake(mb);
            }
        }

        internal static List<MonoBehaviour> ActiveBehaviours(GameObject go) =>
            go.GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();

        // After SetActive, enabled or SetParent: OnDisable for the ones that stopped, Awake/OnEnable for the ones that started.
        internal static void ActivationChanged(GameObject go, List<MonoBehaviour> before)
        {
            if (go.IsAsset || building > 0 && !objects.Contains(go)) return;
            var all = go.GetComponentsInChildren<MonoBehaviour>(true);
            foreach (var mb in all)
            {
                bool now = mb.enabled && mb.gameObject.activeInHierarchy;
                if (!mb.gameObject.activeInHierarchy) Coroutines.Stop(mb, c => true);
                if (!now && before.Contains(mb) && mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Messages.Call(mb, "OnDisable", null);
                }
            }
            foreach (var mb in all)
            {
                if (mb.gameObject.activeInHierarchy && !before.Contains(mb) || mb.enabled && !mb.enableCalled)
                {
                    if (building > 0) { if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb); }
                    else Wake(mb);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.SetActive(false); // as Unity: the whole object is disabled (OnDisable, its components all there) before it is destroyed
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            if (obj is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, c => true);
                Coroutines.CancelInvoke(mb);
                if (mb.enableCalled) { mb.enableCalled = false; Messages.Call(mb, "OnDisable", null); }
                if (mb.awoken) Messages.Call(mb, "OnDestroy", null);
            }
            obj.destroyed = true;
            if (obj is Component comp && !(obj is Transform)) comp.gameObject.components.Remove(comp);
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (cache.TryGetValue((type, name, args), out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                if (found != null) break;
            }
            return cache[(type, name, args)] = found;
        }


        // Calls a Unity message; an exception is logged, as Unity does, and the loop goes on.
        internal static void Call(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name, 1);
            object[] args = { arg };
            if (m == null || arg == null && m.GetParameters()[0].ParameterType.IsValueType) { m = Find(target.GetType(), name, 0); args = null; }
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, args);
                // Any message that returns an IEnumerator starts a coroutine here, Awake and
                // Update included. Unity does this for Start and event messages such as collision
                // callbacks, but it logs an error when Awake or Update is written as a coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}

namespace UnityEngine
{
    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; } }
    public class WaitUntil : YieldInstruction { internal Func<bool> predicate; public WaitUntil(Func<bool> predicate) { this.predicate = predicate; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }
}

namespace UnityStandIn
{
    internal enum Phase { Update, Fixed, EndOfFrame }

    internal static class Coroutines
    {
        internal static List<Coroutine> running = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || c.done) { Finish(c); return; }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.timeAsDouble + w.seconds;
            if (c.wait is WaitForSecondsRealtime r) c.until = Time.realtimeSinceStartupAsDouble + r.seconds;
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in running.Where(c => c.owner == (object)owner && which(c)).ToList()) Finish(c);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForSeconds _: return phase == Phase.Update && Time.timeAsDouble >= c.until - 1e-6;
                case WaitForSecondsRealtime _: return phase == Phase.Update && Time.realtimeSinceStartupAsDouble >= c.until - 1e-6;
                case WaitUntil u: return phase == Phase.Update && u.predicate();
                // Any other yielded value waits only until the first Update phase of a later
                // frame. That includes null, a started Coroutine and a nested IEnumerator. Unity
                // waits for a yielded Coroutine to finish and runs a yielded IEnumerator as a
                // nested coroutine, so chained coroutines resume earlier here than in Unity.
                default: return phase == Phase.Update && Time.frameCount > c.frame;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (var c in running.ToList())
                if (!c.done && running.Contains(c) && !c.owner.destroyed && Ready(c, phase)) Step(c);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.timeAsDouble + delay));
        internal static void CancelInvoke(MonoBehaviour owner) => invokes.RemoveAll(i => i.owner == (object)owner);

        internal static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => Time.timeAsDouble >= i.at - 1e-6).OrderBy(i => i.at).ToList())
            {
                invokes.Remove(i);
                // The call goes through Messages.Call with a null argument. So a method with one
                // reference-type parameter is chosen over a parameterless one, and it gets null.
                // Unity's Invoke calls only a method that takes no parameters.
                if (!i.owner.destroyed) Messages.Call(i.owner, i.method, null);
            }
        }
    }

    // Instantiate: copies the hierarchy and the fields that Unity serializes, pointing references inside it at the copies.
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>();
            World.building++;
            GameObject clone;
            try
            {
                clone = CopyTree(source, map);
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, false);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, pair.Value, map, !(c is MonoBehaviour));
                        if (c is Behaviour b) ((Behaviour)pair.Value).enabledValue = b.enabledValue;
                    }
            }
            finally { World.building--; }
            if (World.building == 0) World.FlushAwake();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            go.transform.localPositionValue = source.transform.localPositionValue;
            go.transform.localRotationValue = source.transform.localRotationValue;
            go.transform.localScaleValue = source.transform.localScaleValue;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in source.transform)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        // Unity's serializer never leaves a serialized string, list, array or [Serializable] object null.
        internal static void InitSerialized(object target)
        {
            foreach (var f in Fields(target.GetType(), false))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType || typeof(Delegate).IsAssignableFrom(t)) continue;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsSerializable || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var value = Activator.CreateInstance(t, true);
                    if (!(value is IList)) InitSerialized(value);
                    f.SetValue(target, value);
                }
            }
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (all ? f.DeclaringType.Assembly == typeof(World).Assembly && !f.IsDefined(typeof(NonCopiedAttribute))
                            : (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                        yield return f;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            foreach (var f in Fields(from.GetType(), all)) f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Map(a.GetValue(i), map), i);
                    return arr;
                case IDictionary d:
                    var dict = (IDictionary)Activator.CreateInstance(d.GetType());
                    foreach (DictionaryEntry e in d) dict[e.Key] = e.Value;
                    return dict;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var e in l) list.Add(Map(e, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsClass && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, false);
                return copy;
            }
            return value;
        }
    }

    // Marks a stand-in field that Instantiate leaves to the new component (its owner, its live state).
    [AttributeUsage(AttributeTargets.Field)] internal sealed class NonCopiedAttribute : Attribute { }
}
