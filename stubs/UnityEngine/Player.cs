// Stands in for the Unity player, which can't be had here: it loads the scene by running the
// scripts' [RuntimeInitializeOnLoadMethod] methods and steps frames: Start before the first
// Update, Update on active enabled scripts, coroutines, then Destroy at the end of the frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// The one entry the example host and the tests drive the engine through.
    /// </summary>
    public static class Player
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<GameObject> doomed = new List<GameObject>();

        public static void Load(Assembly scripts)
        {
            foreach (var type in scripts.GetTypes())
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                        method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public static void Step(float seconds)
        {
            Time.unscaledTime += seconds;
            foreach (var behaviour in Objects.ToArray().SelectMany(go => go.Components.OfType<MonoBehaviour>().ToArray()))
            {
                if (!behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call("Update");
            }
            foreach (var routine in routines.ToArray())
            {
                if (routine.owner.gameObject.activeInHierarchy && routine.Ready) routine.Advance();
                if (routine.done || !routine.owner.gameObject.activeInHierarchy) routines.Remove(routine);
            }
            foreach (var go in doomed.ToArray()) DestroyNow(go);
            doomed.Clear();
        }

        /// <summary>
        /// Empties the scene, so the next Load starts from nothing.
        /// </summary>
        public static void Clear()
        {
            foreach (var go in Objects.ToArray()) DestroyNow(go);
            routines.Clear();
            doomed.Clear();
        }

        /// <summary>
        /// A tap on an object: pointer down, up and click, delivered to its handlers in that order,
        /// as the event system does.
        /// </summary>
        public static void Click(GameObject target)
        {
            var data = new PointerEventData(Object.FindObjectOfType<EventSystem>());
            foreach (var handler in target.Components.OfType<IPointerDownHandler>().ToArray()) handler.OnPointerDown(data);
            foreach (var handler in target.Components.OfType<IPointerUpHandler>().ToArray()) handler.OnPointerUp(data);
            foreach (var handler in target.Components.OfType<IPointerClickHandler>().ToArray()) handler.OnPointerClick(data);
        }

        internal static void Destroy(GameObject go) { doomed.Add(go); }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            go.destroyed = true;
            foreach (var child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
            go.transform.SetParent(null, false);
            Objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            // Runs to its first yield at once, as in the engine.
            coroutine.Advance();
            if (!coroutine.done) routines.Add(coroutine);
            return coroutine;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        internal System.Threading.Tasks.Task task;

        public bool isDone { get { return task.IsCompleted; } }
    }

    /// <summary>
    /// A running routine. A yielded IEnumerator runs nested until it ends; WaitForSeconds, an
    /// AsyncOperation or another Coroutine holds it until they are over; anything else, one frame.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;
        private float until;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (waitingFor is WaitForSeconds) return Time.unscaledTime >= until;
                if (waitingFor is AsyncOperation operation) return operation.isDone;
                if (waitingFor is Coroutine other) return other.done;
                return true;
            }
        }

        internal void Advance()
        {
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                waitingFor = top.Current;
                if (waitingFor is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (waitingFor is WaitForSeconds wait) until = Time.unscaledTime + wait.seconds;
                return;
            }
            done = true;
        }
    }
}
