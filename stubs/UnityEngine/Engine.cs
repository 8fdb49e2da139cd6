// Stands in for Unity's player loop: lifecycle messages, coroutines, Invoke, triggers, visibility, destruction, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.PlayerLoop;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();
        internal static readonly HashSet<GameObject> visible = new HashSet<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<string> guiText = new List<string>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static bool loading;
        internal static int suspendWake;
        internal static int? pendingScene;
        internal static int activeScene;
        internal static double time;
        internal static int frame;

        internal static void Clear()
        {
            foreach (GameObject go in all)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            foreach (var list in new IList[] { roots, all, behaviours, startQueue, coroutines, invokes, colliders, destroyQueue, guiText, nextFrame })
            {
                list.Clear();
            }
            overlaps.Clear();
            visible.Clear();
            scenes.Clear();
            loading = false;
            suspendWake = 0;
            pendingScene = null;
            activeScene = 0;
            time = 0;
            frame = 0;
        }

        // ---------- messages ----------

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo cached)) { return cached; }
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            }
            messages[(type, message)] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour b, string message) => FindMessage(b.GetType(), message) != null;

        internal static void Send(MonoBehaviour b, string message, object argument = null)
        {
            MethodInfo m = FindMessage(b.GetType(), message);
            if (m == null) { return; }
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { argument } : null);
                if (result is IEnumerator routine) { StartCoroutine(b, routine); }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException, b.GetType().Name + "." + message);
            }
        }

        internal static void Report(Exception e, string where)
        {
            string frameLine = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Host.Print("[exception] " + e.GetType().Name + " in " + where + ": " + e.Message + " " + frameLine);
        }

        // ---------- objects ----------

        internal static void Created(GameObject go)
        {
            all.Add(go);
            roots.Add(go);
        }

        internal static void Attach(GameObject go, Component component)
        {
            component.gameObject = go;
            go.components.Add(component);
            if (component is Collider2D c) { colliders.Add(c); }
        }

        internal static void WakeAdded(Component component)
        {
            if (component is MonoBehaviour b && suspendWake == 0 && !loading && b.gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                startQueue.Add(b);
                Send(b, "Awake");
            }
            if (b.enabledFlag && !b.onEnableCalled && b.gameObject.activeInHierarchy && !b.destroyed)
            {
                b.onEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        // Awake and OnEnable for everything that is active in this hierarchy and not yet woken.
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) { return; }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (go.activeInHierarchy) { Wake(b); }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Activate(child.gameObject);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                DisableBehaviour(b);
            }
            visible.Remove(go);
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelfFlag) { Deactivate(child.gameObject); }
            }
        }

        private static void DisableBehaviour(MonoBehaviour b)
        {
            StopCoroutines(b);
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value) { return; }
            bool was = go.activeInHierarchy;
            go.activeSelfFlag = value;
            if (loading || suspendWake > 0) { return; }
            if (!was && go.activeInHierarchy) { Activate(go); }
            else if (was && !go.activeInHierarchy) { Deactivate(go); }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value) { return; }
            b.enabledFlag = value;
            if (b is MonoBehaviour mb && !loading && suspendWake == 0 && mb.gameObject.activeInHierarchy)
            {
                if (value) { Wake(mb); }
                else if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Send(mb, "OnDisable");
                }
            }
        }

        internal static void SetParent(Transform t, Transform newParent, bool worldPositionStays)
        {
            GameObject go = t.gameObject;
            bool was = go.activeInHierarchy;
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            if (t.parentTransform != null) { t.parentTransform.children.Remove(t); }
            else { roots.Remove(go); }
            t.parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(t);
                go.prefab = newParent.gameObject.prefab;
            }
            else if (!go.prefab)
            {
                roots.Add(go);
            }
            if (worldPositionStays)
            {
                t.position = pos;
                t.rotation = rot;
            }
            if (loading || suspendWake > 0) { return; }
            if (!was && go.activeInHierarchy) { Activate(go); }
            else if (was && !go.activeInHierarchy) { Deactivate(go); }
        }

        internal static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Walk(roots))
            {
                T found = go.GetComponent<T>();
                if (found != null) { return found; }
            }
            return null;
        }

        // Active in-scene objects in hierarchy order.
        internal static IEnumerable<GameObject> Walk(IEnumerable<GameObject> from)
        {
            foreach (GameObject go in from.ToList())
            {
                if (!go.activeInHierarchy) { continue; }
                yield return go;
                foreach (GameObject child in Walk(go.transform.children.Select(c => c.gameObject)))
                {
                    yield return child;
                }
            }
        }

        // ---------- instantiate ----------

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) { throw new ArgumentException("Instantiate takes a GameObject or a Component"); }
            var map = new Dictionary<Object, Object>();
            suspendWake++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        Serialization.CopyFields(from, pair.Value, map);
                        if (from is Behaviour fb) { ((Behaviour)pair.Value).enabledFlag = fb.enabledFlag; }
                    }
                }
                if (parent != null) { SetParent(clone.transform, parent, false); }
                if (position.HasValue) { clone.transform.position = position.Value; }
                if (rotation.HasValue) { clone.transform.rotation = rotation.Value; }
            }
            finally
            {
                suspendWake--;
            }
            if (!loading && suspendWake == 0) { Activate(clone); }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.tag = source.tag;
            copy.activeSelfFlag = source.activeSelfFlag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, component);
                map[c] = component;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                SetParent(childCopy.transform, copy.transform, false);
            }
            return copy;
        }

        // ---------- destroy ----------

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) { return; }
            if (obj is GameObject || obj is Component) { destroyQueue.Add(obj); }
            else { obj.destroyed = true; }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) { return; }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) { Deactivate(go); }
                DestroyTree(go);
                if (go.transform.parentTransform != null) { go.transform.parentTransform.children.Remove(go.transform); }
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    DisableBehaviour(b);
                    if (b.awoken) { Send(b, "OnDestroy"); }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                StopCoroutines(b);
                if (b.awoken) { Send(b, "OnDestroy"); }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            all.Remove(go);
        }

        // ---------- coroutines and Invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Host.Print("[error] Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner) { c.done = true; }
            }
        }

        // Runs the routine until its next wait.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e, c.owner.GetType().Name + " coroutine");
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; }
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = wait;
                c.waitFrame = frame;
                if (wait is WaitForSeconds w) { c.resumeTime = time + w.seconds; }
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (c.waitFrame >= frame) { return false; }
            switch (c.wait)
            {
                case WaitForSeconds _: return time >= c.resumeTime - 1e-6;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case AsyncOperation operation: return operation.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, time + delay));

        // ---------- the frame ----------

        internal static void LoadScene(int index)
        {
            foreach (GameObject go in roots.Where(r => !r.persistent).ToList())
            {
                DestroyNow(go);
            }
            overlaps.Clear();
            startQueue.RemoveAll(b => b.destroyed);
            activeScene = index;
            loading = true;
            try
            {
                scenes[index]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in roots.ToList())
            {
                Activate(go);
            }
            Host.Print("[scene] " + index + " loaded");
        }

        internal static void Step()
        {
            frame++;
            time += Time.deltaTime;

            List<Action> actions = nextFrame.ToList();
            nextFrame.Clear();
            actions.ForEach(a => a());

            if (pendingScene.HasValue)
            {
                int index = pendingScene.Value;
                pendingScene = null;
                LoadScene(index);
            }

            // Start, in the order the behaviours woke; behaviours woken meanwhile start in the same pass.
            for (int i = 0; i < startQueue.Count; i++)
            {
                MonoBehaviour b = startQueue[i];
                if (b.destroyed || b.started || !b.isActiveAndEnabled) { continue; }
                b.started = true;
                Send(b, "Start");
            }
            startQueue.RemoveAll(b => b.started || b.destroyed);

            Triggers();

            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) { Send(b, "Update"); }
            }

            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && Ready(c)) { Advance(c); }
            }
            coroutines.RemoveAll(c => c.done);

            foreach (var call in invokes.Where(i => time >= i.time - 1e-6).ToList())
            {
                invokes.Remove(call);
                if (!call.target.destroyed)
                {
                    MethodInfo m = call.target.GetType().GetMethod(call.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    try { m?.Invoke(call.target, null); }
                    catch (TargetInvocationException e) { Report(e.InnerException, call.target.GetType().Name + "." + call.method); }
                }
            }

            Host.RaiseTweenPass();

            guiText.Clear();
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) { Send(b, "OnGUI"); }
            }

            Visibility();

            List<Object> doomed = destroyQueue.ToList();
            destroyQueue.Clear();
            doomed.ForEach(DestroyNow);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        private static void Triggers()
        {
            List<Collider2D> live = colliders.Where(c => !c.destroyed && c.isActiveAndEnabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // Colliders of one body (one root) do not meet, as with one Rigidbody2D in Unity.
                    if (a.transform.root == b.transform.root || !a.Overlaps(b.Center, b.WorldRadius)) { continue; }
                    now.Add((a, b));
                    if (!overlaps.Contains((a, b))) { entered.Add((a, b)); }
                }
            }
            overlaps.Clear();
            overlaps.UnionWith(now);
            foreach (var (a, b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        private static void SendTrigger(Collider2D self, Collider2D other)
        {
            foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (self.isActiveAndEnabled && other.isActiveAndEnabled && b.isActiveAndEnabled)
                {
                    Send(b, "OnTriggerEnter2D", other);
                }
            }
        }

        private static void Visibility()
        {
            Camera camera = Camera.main;
            if (camera == null) { return; }
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.destroyed || !b.isActiveAndEnabled || b.transform is RectTransform || !Has(b, "OnBecameInvisible")) { continue; }
                if (camera.view.Contains(b.transform.position))
                {
                    visible.Add(b.gameObject);
                }
                else if (visible.Remove(b.gameObject))
                {
                    Send(b, "OnBecameInvisible");
                }
            }
        }
    }
}
