/*
 * Stores and restores, for each component and each numbered id, the values of its members marked
 * with ComponentSnapshotAttribute. Each component gets one ComponentSnapshot keyed by its snapshot
 * id, and the marked members of each component type are found by reflection once and cached. A
 * snapshot reads each marked field and property and either keeps the object itself, for members
 * marked as references, or serializes it with UnitySerializer; restore writes the kept object or a
 * deserialized copy back. IComplexComponentSnapshot callbacks run before a snapshot is taken and
 * after a restore finishes.
 */
using ZALVETIA.Serializer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ZALVETIA.Snapshots
{
    public static class ComponentSnapshots
    {
        /// <summary>
        /// One entry per component id from GetComponentId; entries are created on the first
        /// snapshot and nothing in this class removes them.
        /// </summary>
        static Dictionary<int, ComponentSnapshot> componentSnapshots = new Dictionary<int, ComponentSnapshot>();

        /// <summary>
        /// Holds the stored values of one component across all snapshot ids.
        /// </summary>
        private class ComponentSnapshot
        {
            /// <summary>
            /// Fixed at construction from whether the component implements
            /// IComplexComponentSnapshot.
            /// </summary>
            bool isComplexComponent;

            /// <summary>
            /// Shared across all instances: one reflection result per concrete component type.
            /// </summary>
            static Dictionary<Type, ComponentFieldsAndProperties> componentDefinitions = new Dictionary<Type, ComponentFieldsAndProperties>();

            /// <summary>
            /// Maps member to snapshot id to stored value, which is either the raw object or a
            /// UnitySerializer holding it.
            /// </summary>
            readonly Dictionary<FieldInfo, Dictionary<int, object>> fieldsData = new Dictionary<FieldInfo, Dictionary<int, object>>();
            readonly Dictionary<PropertyInfo, Dictionary<int, object>> propertiesData = new Dictionary<PropertyInfo, Dictionary<int, object>>();

            /// <summary>
            /// Static and shared by every component; holds the values saved by reference.
            /// </summary>
            static readonly HashSet<object> referenceGCPrevent = new HashSet<object>();

            private class ComponentFieldsAndProperties
            {
                internal List<ReflectionExtensions.FieldAttributePair<ComponentSnapshotAttribute>> fields;
                internal List<ReflectionExtensions.PropertyAttributePair<ComponentSnapshotAttribute>> properties;
            }

            public ComponentSnapshot(Component component)
            {
                isComplexComponent = component is IComplexComponentSnapshot;
            }

            /// <summary>
            /// Fills the type cache ahead of time, so the reflection cost is not paid during the
            /// first snapshot.
            /// </summary>
            public static void Prewarm(Component component)
            {
                TryGetComponentDefinition(component.GetType(), true);
            }

            /// <summary>
            /// Snapshot passes true so the cache gets filled; restore passes false and gets null
            /// for a type that was never snapshotted.
            /// </summary>
            private static ComponentFieldsAndProperties TryGetComponentDefinition(Type componentType, bool createWhenMissing)
            {
                if (!componentDefinitions.TryGetValue(componentType, out var fieldsAndProps))
                {
                    if (createWhenMissing)
                    {
                        fieldsAndProps = new ComponentFieldsAndProperties
                        {
                            fields = componentType
                                .GetFieldsWithAttribute<ComponentSnapshotAttribute>(true)
                                .ToList(),
                            properties = componentType
                                .GetPropertiesWithAttribute<ComponentSnapshotAttribute>(true)
                                .ToList(),
                        };

                        componentDefinitions.Add(componentType, fieldsAndProps);
                    }
                }

                return fieldsAndProps;
            }

            /// <summary>
            /// BeforeSnapshot runs first, on components that have it, so the component can fetch
            /// the engine objects its attributed getters read.
            /// </summary>
            internal void Snapshot(Component component, int id)
            {
                (component as ISnapshotComponent)?.BeforeSnapshot();

                // Resolved after BeforeSnapshot and before the complex callback; fields are then
                // stored before properties.
                var componentDefinition = TryGetComponentDefinition(component.GetType(), true);

                if (isComplexComponent)
                    (component as IComplexComponentSnapshot).BeforeCreateSnapshot?.Invoke(id);

                // The attribute's Reference flag chooses the storage path for each member.
                componentDefinition.fields
                    .ForEach(x => SnapshotField(x.field, component, id, x.attribute.Reference));
                componentDefinition.properties
                    .ForEach(x => SnapshotProperty(x.property, component, id, x.attribute.Reference));
            }

            private void SnapshotField(FieldInfo fInfo, Component component, int id, bool reference)
            {
                // The per-id map for a member is created the first time that member is saved.
                if (!fieldsData.TryGetValue(fInfo, out var valuesDict))
                {
                    valuesDict = new Dictionary<int, object>();
                    fieldsData.Add(fInfo, valuesDict);
                }

                var p = TordeRelProfiling.Profile("GettingFieldValue");
                var value = fInfo.GetValue(component);
                p.Dispose();

                if (reference)
                    SnapshotData_SaveReferenced(id, value, valuesDict);
                else
                    SnapshotData_SaveSerialized(id, value, valuesDict);
            }

            private void SnapshotProperty(PropertyInfo pInfo, Component component, int id, bool reference)
            {
                if (!propertiesData.TryGetValue(pInfo, out var valuesDict))
                {
                    valuesDict = new Dictionary<int, object>();
                    propertiesData.Add(pInfo, valuesDict);
                }

                var p = TordeRelProfiling.Profile("GettingPropValue");
                var value = pInfo.GetValue(component);
                p.Dispose();

                if (reference)
                    SnapshotData_SaveReferenced(id, value, valuesDict);
                else
                    SnapshotData_SaveSerialized(id, value, valuesDict);
            }

            private void SnapshotData_SaveReferenced(int id, object value, Dictionary<int, object> valuesDict)
            {
                using (TordeRelProfiling.Profile("HashsetAdd"))
                    referenceGCPrevent.Add(value);

                // Saving the same id again overwrites the earlier object.
                if (!valuesDict.ContainsKey(id))
                    valuesDict.Add(id, value);
                else
                    valuesDict[id] = value;
            }

            private void SnapshotData_SaveSerialized(int id, object value, Dictionary<int, object> valuesDict)
            {
                UnitySerializer serializer;

                // A new id gets its own serializer; an existing one is cleared and refilled, so
                // snapshotting step 3 twice keeps one serializer holding only the second value.
                if (!valuesDict.ContainsKey(id))
                {
                    serializer = new UnitySerializer();
                    valuesDict.Add(id, serializer);
                }
                else
                {
                    using (TordeRelProfiling.Profile("[ComponentSnapshots] serializer Cast"))
                        serializer = valuesDict[id] as UnitySerializer;

                    using (TordeRelProfiling.Profile("[ComponentSnapshots] serializer clear"))
                        serializer.Clear();
                }

                using (TordeRelProfiling.Profile("[ComponentSnapshots] serializer serialize"))
                    UnitySerializer.Serialize(serializer, value);
            }

            /// <summary>
            /// Does not call BeforeSnapshot, so the setters use the engine references cached during
            /// this component's last snapshot.
            /// </summary>
            internal void RestoreSnapshot(Component component, int id)
            {
                var componentDefinition = TryGetComponentDefinition(component.GetType(), false);

                // A type that was never snapshotted has no definition, so nothing is restored and
                // the complex callback is skipped too.
                if (componentDefinition == null)
                    return;

                componentDefinition.fields
                    .ForEach(x => RestoreField(x.field, component, id, x.attribute.Reference));
                componentDefinition.properties
                    .ForEach(x => RestoreProperty(x.property, component, id, x.attribute.Reference));

                // Runs after all members are written, so the callback sees the restored state.
                if (isComplexComponent)
                    (component as IComplexComponentSnapshot).AfterRestoreSnapshot?.Invoke(id);
            }

            private void RestoreField(FieldInfo fInfo, Component component, int id, bool reference)
            {
                // A member or id with no stored data is skipped, leaving the component's current
                // value in place.
                if (!fieldsData.TryGetValue(fInfo, out var valuesDict))
                    return;

                if (!valuesDict.TryGetValue(id, out var snapshotData))
                    return;

                // Reference data is assigned as is; serialized data is deserialized to the field's
                // declared type.
                if (reference)
                    fInfo.SetValue(component, snapshotData);
                else
                    fInfo.SetValue(component,
                        UnitySerializer.Deserialize(snapshotData as UnitySerializer, fInfo.FieldType, null, true));
            }

            private void RestoreProperty(PropertyInfo pInfo, Component component, int id, bool reference)
            {
                if (!propertiesData.TryGetValue(pInfo, out var valuesDict))
                    return;

                if (!valuesDict.TryGetValue(id, out var snapshotData))
                    return;

                // Same two paths as RestoreField, using the property's declared type and its
                // setter.
                if (reference)
                    pInfo.SetValue(component, snapshotData);
                else
                    pInfo.SetValue(component,
                        UnitySerializer.Deserialize(snapshotData as UnitySerializer, pInfo.PropertyType, null, true));
            }

            /// <summary>
            /// Forgets every stored step for this component but keeps its entry in
            /// componentSnapshots.
            /// </summary>
            public void ClearSnapshots()
            {
                fieldsData.Clear();
                propertiesData.Clear();
                // The set is static, so this empties it for all components, not only this one.
                referenceGCPrevent.Clear();
            }
        }

        /// <summary>
        /// Creates the component's ComponentSnapshot on first use, then stores its current values
        /// under id, replacing any earlier data for that id.
        /// </summary>
        public static void CreateComponentSnapshot(Component component, int id = 0)
        {
            var instanceID = GetComponentId(component);
            if (!componentSnapshots.TryGetValue(instanceID, out ComponentSnapshot cSnapshot))
            {
                cSnapshot = new ComponentSnapshot(component);
                componentSnapshots.Add(instanceID, cSnapshot);
            }

            cSnapshot.Snapshot(component, id);
        }

        /// <summary>
        /// Does nothing for a component that was never snapshotted.
        /// </summary>
        public static void RestoreComponentSnapshot(Component component, int id = 0)
        {
            var instanceID = GetComponentId(component);
            if (!componentSnapshots.TryGetValue(instanceID, out ComponentSnapshot cSnapshot))
            {
                return;
            }
        
            cSnapshot.RestoreSnapshot(component, id);
        }

        /// <summary>
        /// A component that implements ICustomSnapshotInstanceId supplies its own key instead of
        /// Unity's instance ID; two components returning the same key share one stored snapshot.
        /// </summary>
        private static int GetComponentId(Component component)
        {
            return component is ICustomSnapshotInstanceId customInstanceIdComp
                ? customInstanceIdComp.InstanceID
                : component.GetInstanceID();
        }

        /// <summary>
        /// Components with no entry are ignored.
        /// </summary>
        public static void ClearComponentSnapshots(Component component)
        {
            var instanceID = GetComponentId(component);
            if (!componentSnapshots.TryGetValue(instanceID, out ComponentSnapshot cSnapshot))
            {
                return;
            }

            cSnapshot.ClearSnapshots();
        }
    }
}
