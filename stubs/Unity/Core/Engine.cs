// Stand-in for Unity: the engine's player loop (lifecycle messages, coroutines, fixed steps, destruction) and Time, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Unlike Unity, where WaitUntil is a CustomYieldInstruction, this one derives from
    /// YieldInstruction. The engine checks its predicate once per frame, after Update.
    /// </summary>
    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    /// <summary> The host's entry: runs frames as Unity's player loop would, and resets everything between runs. </summary>
    public static class Engine
    {
        private static readonly List<GameObject> _sceneObjects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static List<GameObject> _loading;
        private static float _fixedAccumulator;

        /// <summary> While true, new GameObjects are prefabs: kept out of the scene, never awake, never found. </summary>
        public static bool BuildingPrefabs { get; set; }

        /// <summary> Every GameObject in the scene, in creation order. </summary>
        public static IReadOnlyList<GameObject> SceneObjects => _sceneObjects;

        public static void Step(float dt = 1f / 60f)
        {
            Time.frameCount++;
            float scaled = dt * Time.timeScale;

            RunStarts();
            _fixedAccumulator += scaled;
            // Fixed steps catch up with no limit per frame, unlike Unity, which caps them by
            // Time.maximumDeltaTime. Step(1f) runs 50 FixedUpdates at the default 0.02, and the
            // 1e-6 tolerance keeps an accumulated 0.02 from missing its step.
            while (Time.timeScale > 0 && _fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                // Time.time still holds the previous frame's value during FixedUpdate here, unlike
                // Unity, which returns Time.fixedTime there.
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                RunStarts();
            }

            Time.deltaTime = scaled;
            Time.time += scaled;
            Send("Update");
            RunCoroutines();
            Send("LateUpdate");
            FlushDestroy();
            SceneManager.LoadPending();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += dt)
            {
                Step(dt);
            }
        }

        /// <summary> Forgets every object, coroutine and setting, as a fresh start of the player would. </summary>
        public static void Reset()
        {
            foreach (GameObject go in _sceneObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }

            _sceneObjects.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _loading = null;
            _fixedAccumulator = 0;
            BuildingPrefabs = false;
            Time.timeScale = 1;
            Time.time = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Physics.Reset();
            SceneManager.Reset();
            Shader.Clear();
            Cursor.Reset();
            Application.Reset();
            EventSystems.EventSystem.Reset();
        }

        #region Scene membership

        internal static void Register(GameObject go)
        {
            if (BuildingPrefabs)
            {
                return;
            }

            if (_loading != null)
            {
                _loading.Add(go);
                return;
            }

            go.inScene = true;
            _sceneObjects.Add(go);
        }

        /// <summary> Objects made inside build wake together afterwards, as a loaded scene does. </summary>
        internal static void Load(Action build)
        {
            _loading = new List<GameObject>();
            try
            {
                build();
            }
            finally
            {
                List<GameObject> loaded = _loading;
                _loading = null;
                foreach (GameObject go in loaded)
                {
                    foreach (Component c in go.components)
                    {
                        Serialization.Normalize(c);
                    }
                }

                Enter(loaded);
            }
        }

        /// <summary> Puts finished objects into the scene and wakes the active ones. </summary>
        internal static void Enter(List<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                go.inScene = true;
                _sceneObjects.Add(go);
            }

            foreach (GameObject go in objects)
            {
                if (go.activeInHierarchy && !go.destroyed)
                {
                    foreach (Component c in go.components.ToList())
                    {
                        Wake(c);
                    }
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.inScene && c.gameObject.activeInHierarchy)
            {
                Wake(c);
            }
        }

        private static void Wake(Component c)
        {
            if (c.destroyed)
            {
                return;
            }

            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }

            if (c is Behaviour b && b.enabled && !c.enableCalled && c.gameObject.activeInHierarchy && !c.destroyed)
            {
                c.enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (!go.inScene || go.activeInHierarchy == wasActive)
            {
                return;
            }

            List<GameObject> hierarchy = new List<GameObject>();
            Flatten(go, hierarchy);
            if (go.activeInHierarchy)
            {
                foreach (GameObject g in hierarchy.Where(g => g.activeInHierarchy))
                {
                    foreach (Component c in g.components.ToList())
                    {
                        Wake(c);
                    }
                }
            }
            else
            {
                foreach (GameObject g in hierarchy)
                {
                    foreach (Component c in g.components.ToList())
                    {
                        Sleep(c);
                        if (c is MonoBehaviour mb)
                        {
                            StopCoroutines(mb);
                        }
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.inScene || !b.awoken || !b.gameObject.activeInHierarchy)
            {
                return;
            }

            if (b.enabled)
            {
                Wake(b);
            }
            else
            {
                Sleep(b);
            }
        }

        private static void Flatten(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children.ToList())
            {
                Flatten(child.gameObject, list);
            }
        }

        #endregion

        #region Messages

        private static MethodInfo Find(Type type, string message, Type[] parameters)
        {
            if (_methods.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached;
            }

            MethodInfo found = null;
            for (Type t = type; t != null && found == null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, parameters, null);
            }

            _methods[(type, message)] = found;
            return found;
        }

        private static void Call(Component c, string message, object argument = null)
        {
            if (!(c is MonoBehaviour))
            {
                return;
            }

            Type[] parameters = argument == null ? Type.EmptyTypes : new[] { argument is Collider ? typeof(Collider) : argument.GetType() };
            MethodInfo method = Find(c.GetType(), message, parameters);
            if (method == null)
            {
                return;
            }

            try
            {
                object result = method.Invoke(c, argument == null ? null : new[] { argument });
                if (result is IEnumerator routine)
                {
                    ((MonoBehaviour)c).StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary> Sends a message with one argument to every MonoBehaviour of the object, enabled or not (as collision messages are). </summary>
        internal static void SendTo(GameObject go, string message, object argument)
        {
            foreach (Component c in go.components.ToList())
            {
                if (!c.destroyed && c.awoken)
                {
                    Call(c, message, argument);
                }
            }
        }

        private static IEnumerable<Behaviour> Running()
        {
            return _sceneObjects.Where(go => !go.destroyed && go.activeInHierarchy)
                .SelectMany(go => go.components).OfType<Behaviour>()
                .Where(b => !b.destroyed && b.awoken && b.enabled)
                .ToList();
        }

        private static void Send(string message)
        {
            foreach (Behaviour b in Running())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    Call(b, message);
                }
            }
        }

        private static void RunStarts()
        {
            foreach (Behaviour b in Running())
            {
                if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines.Where(co => co.owner == (object)owner))
            {
                co.done = true;
            }
        }

        private static void Advance(Coroutine co)
        {
            co.startFrame = Time.frameCount;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }

                if (co.done)
                {
                    return;
                }

                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }

                    continue;
                }

                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }

                co.waitFor = current;
                if (current is WaitForSeconds wait)
                {
                    co.resumeTime = Time.time + wait.seconds;
                }

                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case WaitForSeconds _:
                    return Time.time >= co.resumeTime - 1e-5f;
                case WaitUntil until:
                    return until.predicate();
                case Coroutine other:
                    return other.done;
                default:
                    return co.startFrame < Time.frameCount;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToList())
            {
                if (co.done)
                {
                    continue;
                }

                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }

                bool ready;
                try
                {
                    ready = Ready(co);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    continue;
                }

                if (ready)
                {
                    Advance(co);
                }
            }

            _coroutines.RemoveAll(co => co.done);
        }

        #endregion

        #region Destruction

        internal static void QueueDestroy(Object obj, float t)
        {
            _destroyQueue.Add((obj, Time.time + t));
        }

        private static void FlushDestroy()
        {
            foreach ((Object obj, float time) entry in _destroyQueue.ToList())
            {
                if (entry.time <= Time.time + 1e-5f)
                {
                    _destroyQueue.Remove(entry);
                    DestroyNow(entry.obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }

            if (obj is GameObject go)
            {
                List<GameObject> hierarchy = new List<GameObject>();
                Flatten(go, hierarchy);
                foreach (GameObject g in hierarchy)
                {
                    foreach (Component c in g.components.ToList())
                    {
                        Sleep(c);
                    }
                }

                foreach (GameObject g in hierarchy)
                {
                    foreach (Component c in g.components.ToList())
                    {
                        EndComponent(c);
                    }

                    g.destroyed = true;
                    _sceneObjects.Remove(g);
                }

                go.transform.DetachSilently();
            }
            else if (obj is Transform t)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform and logs an error.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                Sleep(c);
                EndComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void EndComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
            }

            if (c.awoken)
            {
                Call(c, "OnDestroy");
            }

            c.destroyed = true;
        }

        /// <summary> Destroys every scene object that DontDestroyOnLoad did not keep. </summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in _sceneObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
            {
                DestroyNow(go);
            }

            _destroyQueue.RemoveAll(e => e.obj.destroyed);
        }

        #endregion
    }
}
