// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the engine calls the life-cycle
// messages (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy …) by name,
// private ones included, and runs coroutines (see Coroutines.cs and EngineHost.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        private GameObject owner;
        internal bool awoken;
        internal bool onEnableCalled;

        internal void Attach(GameObject go) => owner = go;

        public GameObject gameObject => owner;

        public Transform transform => owner?.transform;

        public override string name
        {
            get => owner?.name;
            set => owner.name = value;
        }

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();

        public Component GetComponent(Type type) => owner.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);

        public T[] GetComponents<T>() => owner.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => owner.GetComponents(results);

        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => owner.GetComponentsInChildren(includeInactive, results);

        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);

        public bool CompareTag(string tag) => owner.CompareTag(tag);

        internal virtual bool IsEnabledFlag => true;

        /// <summary>
        /// The component's object became active in the hierarchy: Awake once, then OnEnable.
        /// </summary>
        internal void EnterActiveHierarchy()
        {
            if (isDestroyed)
                return;
            if (!awoken)
            {
                awoken = true;
                EngineHost.Register(this);
                Messages.Send(this, "Awake");
            }
            if (IsEnabledFlag && !onEnableCalled && !isDestroyed && owner.activeInHierarchy)
            {
                onEnableCalled = true;
                Messages.Send(this, "OnEnable");
            }
        }

        internal void LeaveActiveHierarchy()
        {
            if (!onEnableCalled)
                return;
            onEnableCalled = false;
            if (this is MonoBehaviour mono && !owner.activeInHierarchy)
                mono.StopAllCoroutines();
            Messages.Send(this, "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (isDestroyed)
                return;
            LeaveActiveHierarchy();
            if (this is MonoBehaviour mono)
                mono.StopAllCoroutines();
            if (awoken)
                Messages.Send(this, "OnDestroy");
            isDestroyed = true;
            owner.ComponentList.Remove(this);
            EngineHost.Unregister(this);
        }
    }

    public partial class Behaviour : Component
    {
        private bool enabledFlag = true;

        internal override bool IsEnabledFlag => enabledFlag;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                    return;
                enabledFlag = value;
                if (gameObject == null || !gameObject.activeInHierarchy || !awoken)
                    return;
                if (value)
                    EnterActiveHierarchy();
                else
                    LeaveActiveHierarchy();
            }
        }

        public bool isActiveAndEnabled => enabledFlag && gameObject != null && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool started;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!", this);
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var coroutine in coroutines.Where(c => c.Routine == routine).ToArray())
                coroutine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
                coroutine.Stop();
        }

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>
    /// Calls a message method by name, as the engine does: the most derived declaration, private
    /// ones included; exceptions are logged and do not stop the caller.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string message, int parameterCount = 0)
        {
            if (cache.TryGetValue((type, message + parameterCount), out var method))
                return method;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == parameterCount && !m.IsAbstract);
            if (!typeof(MonoBehaviour).IsAssignableFrom(type))
                method = null;
            cache[(type, message + parameterCount)] = method;
            return method;
        }

        public static bool Has(Component component, string message) => Find(component.GetType(), message) != null;

        public static void Send(Component component, string message, object argument = null)
        {
            // With an argument, only a one-parameter method is looked up, so a parameterless
            // OnCollisionEnter2D is skipped here; Unity calls the message in either form.
            var method = Find(component.GetType(), message, argument == null ? 0 : 1);
            if (method == null)
                return;
            try
            {
                var result = method.Invoke(component, argument == null ? null : new[] { argument });
                // A message written as a coroutine (IEnumerator Start) runs as one.
                if (result is IEnumerator routine && component is MonoBehaviour mono && mono.gameObject.activeInHierarchy)
                    mono.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, component);
            }
        }
    }
}
