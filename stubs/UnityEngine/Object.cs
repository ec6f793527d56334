// Stand-in for UnityEngine.Object: names, instance ids, the "== null" of destroyed objects, Destroy,
// DestroyImmediate, DontDestroyOnLoad, Instantiate (a deep copy of a GameObject tree) and the
// FindObject(s)OfType look-ups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId = nextInstanceId++;
        private string objectName;

        internal bool isDestroyed;

        /// <summary>
        /// Still gives the name after destruction; Unity throws on a destroyed object.
        /// </summary>
        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public int GetInstanceID() => instanceId;

        /// <summary>
        /// Uses the short type name, as in "Cube (GameObject)", where Unity prints the full one,
        /// "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => instanceId;

        private static bool IsNull(Object o) => (object)o == null || o.isDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            var aNull = IsNull(a);
            var bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Destroys the object at the end of the frame, or after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
                return;
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            isDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)InstantiateObject(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)InstantiateObject(original, parent, false);

        /// <summary>
        /// instantiateInWorldSpace is ignored: the clone is always parented keeping its local
        /// position, rotation and scale, which Unity does only for false.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)InstantiateObject(original, parent, instantiateInWorldSpace);

        public static Object Instantiate(Object original) => InstantiateObject(original, null, false);

        private static Object InstantiateObject(Object original, Transform parent, bool worldSpace)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return ObjectCloner.Clone(go, parent);
            if (original is Component component)
            {
                var clone = ObjectCloner.Clone(component.gameObject, parent);
                return clone.GetComponents<Component>()[Array.IndexOf(component.gameObject.GetComponents<Component>(), component)];
            }
            return ObjectCloner.CloneAsset(original);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var result = new List<T>();
            foreach (var go in GameObject.All.ToArray())
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                if (go is T t)
                    result.Add(t);
                foreach (var c in go.ComponentList)
                    if (c is T tc)
                        result.Add(tc);
            }
            return result.ToArray();
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
