// Part of the engine stand-in: Instantiate's copy. As the engine does, a clone of a game object tree
// gets new components whose serialized fields (public ones and [SerializeField] ones, lists, arrays
// and [Serializable] classes deeply) are copied from the original; references to objects inside the
// copied tree point at their clones, other references stay. The stand-ins' own components copy all
// their state but the engine's bookkeeping and [NonSerialized] fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly HashSet<Type> BookkeepingTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour) };
        private static readonly HashSet<string> TreeFields = new HashSet<string> { "children", "parentTransform" };

        public static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component original, Component clone)>();
            var root = CloneTree(original, map, pairs);
            foreach (var (source, clone) in pairs)
                CopyFields(source, clone, map);
            root.transform.SetParent(parent, false);
            root.SetActiveWithoutNotify(true);
            if (original.activeSelf && root.activeInHierarchy)
                root.Activate();
            else
                root.SetActiveWithoutNotify(original.activeSelf);
            return root;
        }

        public static Object CloneAsset(Object original)
        {
            var clone = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, clone, new Dictionary<Object, Object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var clone = new GameObject(map.Count == 0 ? original.name + "(Clone)" : original.name, true);
            clone.SetActiveWithoutNotify(false);
            map[original] = clone;
            map[original.transform] = clone.transform;
            pairs.Add((original.transform, clone.transform));
            foreach (var component in original.ComponentList.Where(c => !(c is Transform) && !c.isDestroyed))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                clone.ComponentList.Add(copy);
                map[component] = copy;
                pairs.Add((component, copy));
            }
            for (var i = 0; i < original.transform.childCount; i++)
            {
                var child = original.transform.GetChild(i).gameObject;
                var childClone = CloneTree(child, map, pairs);
                childClone.transform.SetParent(clone.transform, false);
                childClone.SetActiveWithoutNotify(child.activeSelf);
            }
            clone.layer = original.layer;
            clone.tag = original.tag;
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (BookkeepingTypes.Contains(type))
                    continue;
                var engineType = type.Assembly == EngineAssembly;
                foreach (var field in type.GetFields(InstanceFields))
                {
                    if (field.IsNotSerialized || field.IsInitOnly && !engineType || typeof(Delegate).IsAssignableFrom(field.FieldType) || type == typeof(Transform) && TreeFields.Contains(field.Name))
                        continue;
                    if (!engineType && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    if (!engineType && !IsSerializable(field.FieldType))
                        continue;
                    field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray)
                return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            // Any struct counts here, even one without [Serializable], so its value is copied;
            // Unity serializes only [Serializable] structs, leaving the clone's field at its own
            // initial value.
            return type.IsValueType || type.IsSerializable && !typeof(IDictionary).IsAssignableFrom(type);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field of a [Serializable] class stays null in the clone; Unity's
                // serializer, which holds no nulls for such classes, gives a new instance.
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var clone) ? clone : obj;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        listCopy.Add(CopyValue(item, map, depth));
                    return listCopy;
            }
            var type = value.GetType();
            // Past depth 10 the original nested object is shared with the clone, whereas Unity's
            // serializer stops at that depth and copies nothing further.
            if (type.IsPrimitive || type.IsEnum || depth > 10 || !(type.IsValueType || type.IsSerializable) || value is IDictionary || type.IsValueType && type.Assembly == EngineAssembly)
                return value;
            // As the engine's serializer, a class without a parameterless constructor is made without one.
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
