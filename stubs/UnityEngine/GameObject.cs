// Stand-in for UnityEngine.GameObject: the component list, the active flags with the engine's
// life-cycle calls (Awake, OnEnable, OnDisable) when the object enters or leaves the active
// hierarchy, and the component look-ups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> ComponentList = new List<Component>();
        private bool activeSelfFlag = true;
        internal bool dontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            ComponentList.Add(transform);
            All.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here; the engine throws a UnityException when the tag is set to
        /// one not defined in its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public HideFlags hideFlags { get; set; }

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy => !isDestroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void SetActiveWithoutNotify(bool value) => activeSelfFlag = value;

        public void SetActive(bool value)
        {
            // A destroyed object is passed over silently here; in the engine, calling SetActive on
            // a destroyed GameObject throws a MissingReferenceException.
            if (activeSelfFlag == value || isDestroyed)
                return;
            var wasActive = activeInHierarchy;
            activeSelfFlag = value;
            if (!wasActive && activeInHierarchy)
                Activate();
            else if (wasActive && !activeInHierarchy)
                Deactivate();
        }

        /// <summary>
        /// The tree below this object just became active: Awake (once) and OnEnable for each
        /// component, parents first.
        /// </summary>
        internal void Activate()
        {
            foreach (var go in transform.SelfAndDescendants().ToArray())
            {
                foreach (var component in go.ComponentList.ToArray())
                {
                    if (!go.activeInHierarchy)
                        break;
                    component.EnterActiveHierarchy();
                }
            }
        }

        internal void Deactivate()
        {
            foreach (var go in transform.SelfAndDescendants().ToArray())
                foreach (var component in go.ComponentList.ToArray())
                    component.LeaveActiveHierarchy();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return transform;
            var component = (Component)Activator.CreateInstance(componentType, true);
            AddComponentInstance(component);
            return component;
        }

        internal void AddComponentInstance(Component component)
        {
            component.Attach(this);
            ComponentList.Add(component);
            foreach (RequireComponent require in component.GetType().GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var type in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (type != null && GetComponent(type) == null)
                        AddComponent(type);
            if (activeInHierarchy)
                component.EnterActiveHierarchy();
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => ComponentList.FirstOrDefault(c => !c.isDestroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => ComponentList.Where(c => !c.isDestroyed).OfType<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.SelfAndDescendants()
                .Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.GetComponents<T>())
                .ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Finds an active object by name, or by a path such as "Parent/Child".
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                var root = All.FirstOrDefault(go => go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy);
                var found = root?.transform.Find(string.Join("/", parts.Skip(1)));
                return parts.Length == 1 ? root : (found != null && found.gameObject.activeInHierarchy ? found.gameObject : null);
            }
            return All.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        internal override void DestroyNow()
        {
            if (isDestroyed)
                return;
            if (activeInHierarchy)
                Deactivate();
            foreach (var go in transform.SelfAndDescendants().ToArray())
            {
                foreach (var component in go.ComponentList.ToArray())
                    component.DestroyNow();
                go.isDestroyed = true;
                All.Remove(go);
            }
            transform.SetParent(null);
        }
    }
}
