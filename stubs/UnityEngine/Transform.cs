// Stand-in for UnityEngine.Transform: the parent/child tree of game objects (positions in
// Transform.Spatial.cs).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A root gives 0 here; Unity gives its index among the scene's root objects, and
        /// SetSiblingIndex then reorders them rather than doing nothing.
        /// </summary>
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(System.Math.Min(index, parentTransform.children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
                return;
            var wasActive = gameObject.activeInHierarchy;
            var (worldPosition, worldRotation) = (position, rotation);
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            // Only position and rotation are kept here; Unity also changes localScale to keep the
            // world scale.
            if (worldPositionStays)
                SetPositionAndRotation(worldPosition, worldRotation);
            var isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive)
                gameObject.Activate();
            else if (wasActive && !isActive)
                gameObject.Deactivate();
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTransform)
                if (t == p)
                    return true;
            return false;
        }

        /// <summary>
        /// Finds a direct child by name, or a descendant by a path such as "Child/Grandchild".
        /// </summary>
        public Transform Find(string n)
        {
            var current = this;
            foreach (var part in n.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        public void DetachChildren()
        {
            foreach (var child in children.ToArray())
                child.SetParent(null);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return gameObject;
            foreach (var child in children.ToArray())
                foreach (var go in child.SelfAndDescendants())
                    yield return go;
        }

    }
}
