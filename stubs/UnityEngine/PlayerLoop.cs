// Stand-in for the Unity engine (not Unity's code): the player loop that the host runs once a
// frame, in Unity's order: Awake, Start, Update, coroutines, then the frame's Destroy calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        /// <summary>What the scripts threw; Unity logs these and goes on with the frame.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static IReadOnlyList<Transform> Roots => roots;

        /// <summary>Unloads the scene, as a new start of the app does.</summary>
        public static void Clear()
        {
            roots.Clear();
            destroyed.Clear();
            coroutines.Clear();
            errors.Clear();
            Time.time = 0f;
            Input.Release();
            Application.quitRequested = false;
        }

        public static void RunFrame()
        {
            // Each frame lasts a fixed 1/60 s here, whereas Unity measures deltaTime from the real
            // time the frame took.
            Time.deltaTime = 1f / 60f;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (Transform root in roots.ToList())
                CollectActive(root, behaviours);

            // Awake runs at the next RunFrame here, together with Start, whereas Unity calls Awake
            // as soon as an object is created or first activated.
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                if (Send(behaviour, "Start") is IEnumerator routine)
                    StartCoroutine(behaviour, routine);
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy))
                Send(behaviour, "Update");

            foreach (KeyValuePair<MonoBehaviour, IEnumerator> coroutine in coroutines.ToList())
            {
                if (!coroutine.Key.gameObject.activeInHierarchy || !Step(coroutine.Value))
                    coroutines.Remove(coroutine);
            }

            foreach (GameObject gameObject in destroyed)
            {
                gameObject.isDestroyed = true;
                gameObject.transform.siblings().Remove(gameObject.transform);
            }
            destroyed.Clear();
            Input.Release();
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Step(routine))
                coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
        }

        /// <summary>A routine that yields a WWW waits until it is done; any other yield waits a frame.</summary>
        static bool Step(IEnumerator routine)
        {
            // A WaitForSeconds or any other yield instruction waits one frame here, unlike Unity,
            // which waits for the time the instruction names.
            if (routine.Current is WWW request && !request.isDone)
                return true;
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
        }

        static void CollectActive(Transform transform, List<MonoBehaviour> behaviours)
        {
            if (!transform.gameObject.activeInHierarchy)
                return;
            behaviours.AddRange(transform.gameObject.components.OfType<MonoBehaviour>());
            foreach (Transform child in transform.children.ToList())
                CollectActive(child, behaviours);
        }

        static object Send(MonoBehaviour behaviour, string message)
        {
            string key = behaviour.GetType().FullName + "." + message;
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            try
            {
                return method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }
}
