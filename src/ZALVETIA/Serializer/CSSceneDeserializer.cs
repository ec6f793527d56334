/*
 * Rebuilds a saved scene under a fresh deserialization root. It loads the scene data, then
 * recursively instantiates each saved prefab, placing it under folder objects taken from its name
 * and restoring its transform and name. It then writes the saved values into components whose type
 * carries SerializeWithSceneAttribute. Members marked as references are pushed onto shared stacks
 * and resolved by ID only after every component has registered its own ID. The required order is
 * tree creation, value deserialization, ResolveReferences, activation of the root, and finally the
 * OnSceneDeserialized callbacks; a static flag picks the Task-based or the synchronous value pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace ZALVETIA.Serializer
{
    public static class CSSceneDeserializer
    {
        private static CancellationTokenSource deserializerCancellationTokenSource;

        #region Async Handling
        /// <summary>
        /// One node of the instantiated tree: the spawned instance, the saved data it was built
        /// from, the listeners and attributed components found in its own hierarchy, and the nodes
        /// for the prefabs saved inside it.
        /// </summary>
        private struct DeserializingPrefab
        {
            public GameObject prefabRootObject;
            public SceneDataPrefab serializedPrefabData;

            public List<ICSSceneDeserializationListener> deserializationListeners;
            public List<DeserializingPrefabComponent> componentsWithDeserializeAttribute;
            public List<DeserializingPrefab> childPrefabs;

            /// <summary>
            /// Pairs an attributed component with the GameObject that holds it; that object is
            /// later used to build the component's relative lookup path.
            /// </summary>
            public struct DeserializingPrefabComponent
            {
                public Component component;
                public GameObject correspondingObject;
            }
        }

        /// <summary>
        /// Selects DeserializeAllPrefabData (true) or DeserializeAllPrefabDataSync (false) in
        /// DeserializeAsync; with the initializer false, the synchronous pass is the one taken.
        /// </summary>
        private static bool runAsync = false;
        #endregion

        /// <summary>
        /// Reflection results per component type, filled on first use and never cleared, so later
        /// loads reuse them; DeserializeAsync resets the reference stacks but not these caches.
        /// </summary>
        private static ConcurrentDictionary<Type, List<ReflectionExtensions.FieldAttributePair<SerializeDataWithSceneAttribute>>> componentFieldsCache = new ConcurrentDictionary<Type, List<ReflectionExtensions.FieldAttributePair<SerializeDataWithSceneAttribute>>>();
        private static ConcurrentDictionary<Type, List<ReflectionExtensions.PropertyAttributePair<SerializeDataWithSceneAttribute>>> componentPropertiesCache = new ConcurrentDictionary<Type, List<ReflectionExtensions.PropertyAttributePair<SerializeDataWithSceneAttribute>>>();
        private static ConcurrentDictionary<Type, List<ReflectionExtensions.FieldAttributePair<SerializeReferenceWithSceneAttribute>>> referenceComponentFieldsCache = new ConcurrentDictionary<Type, List<ReflectionExtensions.FieldAttributePair<SerializeReferenceWithSceneAttribute>>>();
        private static ConcurrentDictionary<Type, List<ReflectionExtensions.PropertyAttributePair<SerializeReferenceWithSceneAttribute>>> referenceComponentPropertiesCache = new ConcurrentDictionary<Type, List<ReflectionExtensions.PropertyAttributePair<SerializeReferenceWithSceneAttribute>>>();

        /// <summary>
        /// Pending reference assignments, pushed during value deserialization and drained by
        /// ResolveReferences; being stacks, they are resolved in reverse push order.
        /// </summary>
        private static ConcurrentStack<ReferenceField> resolveReferenceFields = new ConcurrentStack<ReferenceField>();
        private static ConcurrentStack<ReferenceProperty> resolveReferenceProperties = new ConcurrentStack<ReferenceProperty>();

        /// <summary>
        /// One pending assignment: the saved ID (-1 means the member is set to null), the target
        /// component and the member to write.
        /// </summary>
        private struct ReferenceProperty
        {
            public int refID;
            public Component component;
            public PropertyInfo propertyInfo;
        }

        private struct ReferenceField
        {
            public int refID;
            public Component component;
            public FieldInfo fieldInfo;
        }

        /// <summary>
        /// Captured from Application.isPlaying at the start of each load; it decides whether
        /// created folder objects get the runtime flag component and is the argument passed to both
        /// listener callbacks.
        /// </summary>
        private static bool isPlaying = false;
        /// <summary>
        /// Collects each listener's OnSceneDeserialized during the value pass; it is raised once,
        /// after references are resolved and the root is activated.
        /// </summary>
        private static event Action<bool> OnAllDeserializationComplete;
        /// <summary>
        /// Serializes subscriptions to OnAllDeserializationComplete in the synchronous pass, since
        /// adding a delegate to an event field is not atomic.
        /// </summary>
        private static readonly object deserializationCompleteLock = new object();

        /// <summary>
        /// Entry point for loading a scene. On success onDone runs after the completion event has
        /// fired. Any exception is logged, onError runs and onDone is skipped, which leaves the
        /// root in whatever state it had reached.
        /// </summary>
        public async static void DeserializeAsync(string sceneName, ACSSceneDeserializerDataProvider dataProvider, ACSSceneDeserializerPrefabsProvider prefabsProvider, Action onDone = null, Action onError = null)
        {
            try
            {
                using (TordeRelProfiling.MeasureTime("[CSSceneDeserializer] Scene loaded in {0} ms"))
                {
                    // Reference caches, pending stacks and the completion event are reset first so
                    // nothing from an earlier load is resolved against or notified again.
                    CSSceneReferences.ClearCache();
                    resolveReferenceFields.Clear();
                    resolveReferenceProperties.Clear();
                    isPlaying = Application.isPlaying;

                    OnAllDeserializationComplete = null;

                    //Get data for scene
                        var sceneData = await dataProvider.LoadSceneData(sceneName)
                            .ConfigureAwait(true);


                    //Get or Create Serialize Root Object
                    var serializationRootObject = CSSceneSerialization.GetDeserializationRootObject();
                    //and delete it if it has already data!
                    if (serializationRootObject != null)
                    {
                        // Content from a previously loaded scene is discarded before the root is
                        // recreated empty.
                        serializationRootObject.DestroyImmediate();
                    }

                    //recreate empty root object!
                    serializationRootObject = CSSceneSerialization.GetDeserializationRootObject(true);

                    //disable it while deserializing
                    serializationRootObject.SetActive(false);




                    // Top level of the instantiated tree; CreateSceneTree fills it and the value
                    // pass walks it.
                    List<DeserializingPrefab> deserializingPrefabs = new List<DeserializingPrefab>();

                    //Create Prefab GameObject Tree/Copy of all prefabs
                    //Normally all data gets serialized with one PrefabRootObject so we need to iterate over all of this
                    using (TordeRelProfiling.MeasureTime("[CSSceneDeserializer] Created SceneTree ... {0} ms"))
                    {
                        // Every prefab is instantiated while the root is inactive, so no component
                        // scripts start before their saved values are written.
                        await CreateSceneTree(sceneData, prefabsProvider,
                                serializationRootObject.transform, deserializingPrefabs)
                            .ConfigureAwait(true);
                    }

                    //Deserialize Prefab Property Values (Change Values of Component)
                    using (TordeRelProfiling.MeasureTime($"[CSSceneDeserializer] Deserialized all data into SceneTree ({(runAsync ? "async" : "sync")}) ... {{0}} ms"))
                    {
                        // Either branch writes values and pushes pending references;
                        // ResolveReferences relies on both having finished.
                        if (runAsync)
                        {
                            await DeserializeAllPrefabData(deserializingPrefabs).ConfigureAwait(true);
                        }
                        else
                        {
                            DeserializeAllPrefabDataSync(deserializingPrefabs);
                        }
                    }

                    // Must run after the value pass, because references can only be resolved once
                    // every ISerializableReference has cached its loaded RefID.
                    ResolveReferences();

                    // Activating the root is what starts the components' scripts, so they first
                    // see loaded values and resolved references here.
                    using (TordeRelProfiling.MeasureTime($"[CSSceneDeserializer] Started scripts ... {{0}} ms"))
                    {
                        //Start Scripts in Scene
                        serializationRootObject.SetActive(true);
                    }


                    // Listeners learn here that the whole scene, including cross-prefab
                    // references, is in place; OnObjectDeserialized ran earlier, before references
                    // were resolved.
                    OnAllDeserializationComplete?.Invoke(isPlaying);
                }
            }
            catch (Exception e)
            {
                // Errors are handled here because an async void method offers callers no Task to
                // observe.
                Debug.LogError($"[CSSceneDeserializer] Error loading scene: {e}");
                onError?.Invoke();
                return;
            }

            onDone?.Invoke();
        }

        /// <summary>
        /// Drains both pending stacks and writes each resolved component into its member. For
        /// example, a field pushed with refID 12 receives whatever CSSceneReferences cached under
        /// 12. An unknown ID is only logged, with the component as context, and nothing is
        /// assigned.
        /// </summary>
        private static void ResolveReferences()
        {
            using (TordeRelProfiling.MeasureTime($"[CSSceneDeserializer] Resolved references in {{0}} ms"))
            {

                while (resolveReferenceFields.TryPop(out var f))
                {
                    // -1 is the ID DeserializeReferenceField stores when no saved entry exists, so
                    // the member is explicitly cleared.
                    if (f.refID == -1)
                    {
                        f.fieldInfo.SetValue(f.component, null);
                        continue;
                    }

                    // The lookup succeeds only if a component with this ID was cached by the value
                    // pass of this load.
                    var reference = CSSceneReferences.ResolveReference(f.refID);

                    if (reference != null)
                    {
                        f.fieldInfo.SetValue(f.component, reference);
                    }
                    else
                    {
                        Debug.LogError($"Referenced Component of Type \"{f.fieldInfo.FieldType}\" with RefID \"{f.refID}\" not found. Reference will be null on Component {f.component}", f.component);
                    }
                }

                // Properties are handled exactly like fields, after all fields have been
                // processed.
                while (resolveReferenceProperties.TryPop(out var p))
                {
                    if (p.refID == -1)
                    {
                        p.propertyInfo.SetValue(p.component, null);
                        continue;
                    }

                    var reference = CSSceneReferences.ResolveReference(p.refID);
                    if (reference != null)
                    {
                        p.propertyInfo.SetValue(p.component, reference);
                    }
                    else
                    {
                        Debug.LogError($"Referenced Component of Type \"{p.propertyInfo.PropertyType}\" with RefID \"{p.refID}\" not found. Reference will be null on Component {p.component}", p.component);
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates every saved prefab listed by the provider under parent and appends a node
        /// for each to deserializingPrefabs. It then recurses with the prefab's own saved data as
        /// provider, so nested prefabs end up under their parent instance. Prefabs load one after
        /// another.
        /// </summary>
        private async static Task CreateSceneTree(IPrefabsDataProvider prefabsDataProvider, ACSSceneDeserializerPrefabsProvider prefabsProvider, Transform parent, List<DeserializingPrefab> deserializingPrefabs)
        {
            foreach (var serializedPrefabData in prefabsDataProvider.sceneDataPrefabs)
            {
                // The asset key is the part after the last '/': "Animals/Hunter" loads
                // "Hunter.prefab", while a name without '/' gives LastIndexOf -1, start index 0
                // and the whole name.
                var prefabKeyName = serializedPrefabData.prefabName.Substring(serializedPrefabData.prefabName.LastIndexOf("/") + 1);

                var prefab = await prefabsProvider.LoadPrefab($"{prefabKeyName}.prefab").ConfigureAwait(true);

                // The asset is deactivated only for the duration of Instantiate, so the copy
                // starts inactive and the asset keeps its own state. Even after the copy is
                // activated below, it stays inactive in the hierarchy because the root is
                // inactive.
                var active = prefab.activeSelf;
                prefab.SetActive(false);
                GameObject go = UnityEngine.Object.Instantiate(prefab);
                prefab.SetActive(active);
                string[] prefabParentObject = null;

                //Check for Pathname
                if (serializedPrefabData.prefabName.Contains("/"))
                {
                    // Everything before the last '/' becomes folder names: "Animals/Hunter" gives
                    // ["Animals"], and "A/B/C" gives ["A", "B"].
                    prefabParentObject =
                        serializedPrefabData.prefabName.Substring(0, serializedPrefabData.prefabName.LastIndexOf("/"))
                            .Split('/');
                }

                //Create dummy Objects if Path exists in prefab name (like "Prefabs/Character/Animals/Hunter" -> "Animals/Hunter"
                var parentObject = parent;
                if (prefabParentObject != null)
                {
                    foreach (var s in prefabParentObject)
                    {
                        // An existing direct child with the same name is reused, so prefabs saved
                        // under the same path share one folder object.
                        var p = parentObject.Find(s);
                        if (p != null)
                        {
                            parentObject = p;
                            continue;
                        }

                        var obj = new GameObject(s);
                        obj.transform.SetParent(parentObject, false);
                        if (isPlaying)
                        {
                            // Only folder objects created in play mode get this flag component.
                            obj.AddComponent<CSSceneSerializerRuntimeHierarchyObjectFlag>();
                        }
                        parentObject = obj.transform;
                    }
                }

                //set transform data
                go.transform.SetParent(parentObject);
                // The saved transform is applied in local space, relative to the folder object or
                // parent instance; the rotation is stored as Euler angles.
                go.transform.localPosition = serializedPrefabData.position;
                go.transform.localRotation = Quaternion.Euler(serializedPrefabData.rotation);
                go.transform.localScale = serializedPrefabData.scale;

                //restore name from serialized data
                go.gameObject.name = serializedPrefabData.displayName;

                //and make game object visible in scene
                go.SetActive(true);


                // Includes inactive children and skips null entries. Because IsDefined is called
                // with inherit true, subclasses of an attributed type also qualify.
                var imported =
                    go
                        .GetComponentsInChildren<Component>(true)
                        .Where(cmp => cmp != null && cmp.GetType().IsDefined(typeof(SerializeWithSceneAttribute), true));

                //Local caching for deserialization

                var componentsWithDeserializeAttribute = new List<DeserializingPrefab.DeserializingPrefabComponent>();
                // The query is enumerated here, before the recursive call below adds child prefabs
                // under go, so each component lands only in its own prefab's node.
                foreach (var component in imported)
                {
                    var co = component.gameObject;

                    var prefabComponent = new DeserializingPrefab.DeserializingPrefabComponent
                    {
                        component = component,
                        correspondingObject = co
                    };

                    componentsWithDeserializeAttribute.Add(prefabComponent);
                }

                // Listeners are gathered before child prefabs are instantiated under go, so each
                // listener belongs to exactly one node.
                DeserializingPrefab res = new DeserializingPrefab()
                {
                    prefabRootObject = go,
                    serializedPrefabData = serializedPrefabData,
                    deserializationListeners = go.GetComponentsInChildren<ICSSceneDeserializationListener>(true).ToList(),
                    componentsWithDeserializeAttribute = componentsWithDeserializeAttribute,
                    childPrefabs = new List<DeserializingPrefab>()
                };

                // The node is a struct and is copied into the list here. Its childPrefabs list is
                // shared by reference, so the recursive call below still fills the stored copy.
                deserializingPrefabs.Add(res);

                //Go one layer deeper -> Recursive!
                await CreateSceneTree(serializedPrefabData, prefabsProvider, go.transform, res.childPrefabs).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Runs DeserializePrefabTree for each node through Parallel.For with an async delegate.
        /// Each node's listeners get OnObjectDeserialized and subscribe to the completion event
        /// once that node's tree has been awaited.
        /// </summary>
        private async static Task DeserializeAllPrefabData(List<DeserializingPrefab> deserializingPrefabs)
        {
            var result = Parallel.For(0, deserializingPrefabs.Count, async i =>
            {
                var deserializingPrefab = deserializingPrefabs[i];
                await DeserializePrefabTree(deserializingPrefab).ConfigureAwait(true);
                foreach (var deserializationListener in deserializingPrefab.deserializationListeners)
                {
                    deserializationListener.OnObjectDeserialized(isPlaying);
                    OnAllDeserializationComplete += deserializationListener.OnSceneDeserialized;
                }
            });

            // Polls the loop result, yielding between checks, instead of blocking the calling
            // thread.
            while (!result.IsCompleted)
            {
                await Task.Yield();
            }
        }

        /// <summary>
        /// Synchronous counterpart that walks the nodes in list order.
        /// </summary>
        private static void DeserializeAllPrefabDataSync(List<DeserializingPrefab> deserializingPrefabs)
        {
            deserializingPrefabs.ForEach(x => {
                DeserializePrefabTreeSync(x);
            });
        }

        /// <summary>
        /// A node's own components are deserialized before its child prefabs.
        /// </summary>
        private async static Task DeserializePrefabTree(DeserializingPrefab deserializingPrefab)
        {
            await DeserializeSceneObjectComponentsValues(deserializingPrefab).ConfigureAwait(true);
            await DeserializeAllPrefabData(deserializingPrefab.childPrefabs).ConfigureAwait(true);
        }

        /// <summary>
        /// Order within one node: its own component values, then the whole subtree of child
        /// prefabs, then its own listeners. Listeners of nested prefabs are therefore notified
        /// before those of the prefab containing them.
        /// </summary>
        private static void DeserializePrefabTreeSync(DeserializingPrefab deserializingPrefab)
        {
            DeserializeSceneObjectComponentsValuesSync(deserializingPrefab);
            
            DeserializeAllPrefabDataSync(deserializingPrefab.childPrefabs);

            // OnObjectDeserialized runs while the root is still inactive and references are still
            // pending; OnSceneDeserialized is only queued here.
            foreach (var deserializationListener in deserializingPrefab.deserializationListeners)
            {
                deserializationListener.OnObjectDeserialized(isPlaying);
                // The lock keeps concurrent subscribers from losing each other's handlers.
                lock (deserializationCompleteLock)
                {
                    OnAllDeserializationComplete += deserializationListener.OnSceneDeserialized;
                }
            }
        }

        /// <summary>
        /// Deserializes each attributed component of the node through Parallel.For, then waits by
        /// polling as in DeserializeAllPrefabData.
        /// </summary>
        private async static Task DeserializeSceneObjectComponentsValues(DeserializingPrefab deserializingPrefab)
        {

            var result = Parallel.For(0, deserializingPrefab.componentsWithDeserializeAttribute.Count, async i =>
            {
                var res = deserializingPrefab.componentsWithDeserializeAttribute[i];
                await DeserializeComponentValues(res.component, res.correspondingObject, deserializingPrefab.prefabRootObject, deserializingPrefab.serializedPrefabData.prefabComponentsWithSerializedFields).ConfigureAwait(false);
            });

            while (!result.IsCompleted)
            {
                await Task.Yield();
            }
        }

        private static void DeserializeSceneObjectComponentsValuesSync(DeserializingPrefab deserializingPrefab)
        {
            deserializingPrefab.componentsWithDeserializeAttribute.ToList().ForEach(x => {
                DeserializeComponentValuesSync(x.component, x.correspondingObject, deserializingPrefab.prefabRootObject, deserializingPrefab.serializedPrefabData.prefabComponentsWithSerializedFields);
            });
        }

        /// <summary>
        /// Task-based variant of DeserializeComponentValuesSync with the same lookup, caching and
        /// RefID registration. The one difference is that member writes run through Task.Run.
        /// </summary>
        private async static Task DeserializeComponentValues(Component component, GameObject componentGameObject, GameObject prefabRootObject, List<SceneDataPrefabComponent> serializedComponents)
        {
            var componentType = component.GetType();
            // The exact key is the component's relative path, its full type name and its postfix
            // concatenated.
            var serializedComponent =
                serializedComponents.Find(
                    x =>
                        x.internalComponentPath.Equals(CSSceneSerialization.GetRelativePathFromOutermostPrefabRoot(componentGameObject,prefabRootObject) + componentType.ToString() + CSSceneSerialization.GetPostFixValue(component)));

            bool hasExpectedNamespaceError = false;

            //Not found? Maybe the data does not match the component namespace...try to find it another way!
            if (serializedComponent == null)
            {
                // Falls back to a match that ignores the namespace; if that also fails the
                // component keeps its prefab values, no reference members are queued and no RefID
                // is cached.
                serializedComponent = serializedComponents.Find(x => ComponentMatch(x, componentGameObject, prefabRootObject, component));
                if (serializedComponent == null)
                {
                    return;
                }
                else
                {
                    hasExpectedNamespaceError = true;
                }
            }

            if (hasExpectedNamespaceError)
            {
                Debug.LogWarning($"[CSSceneDeserializer] Data for component {componentType} was not found in serializedComponents but there was data for componenent {componentType.Name} which is in another namespace ({serializedComponent.internalComponentPath}). Let's try to use this type instead. Get sure this is right!");
            }
            // Each of the four reflection lists is built once per type and stored for later
            // components of that type.
            if (!componentFieldsCache.TryGetValue(componentType, out var fields))
            {
                fields = ReflectionExtensions.GetFieldsWithAttribute<SerializeDataWithSceneAttribute>(
                    componentType).ToList();
                componentFieldsCache[componentType] = fields;
            }

            if (!componentPropertiesCache.TryGetValue(componentType, out var props))
            {
                props =
                    ReflectionExtensions.GetPropertiesWithAttribute<SerializeDataWithSceneAttribute>(componentType)
                        .ToList();

                componentPropertiesCache[componentType] = props;
            }

            if (!referenceComponentFieldsCache.TryGetValue(componentType, out var referenceComponentFields))
            {
                referenceComponentFields =
                    ReflectionExtensions.GetFieldsWithAttribute<SerializeReferenceWithSceneAttribute>(
                        componentType).ToList();

                referenceComponentFieldsCache[componentType] = referenceComponentFields;
            }

            if (!referenceComponentPropertiesCache.TryGetValue(componentType, out var referenceComponentProperties))
            {
                referenceComponentProperties =
                    ReflectionExtensions.GetPropertiesWithAttribute<SerializeReferenceWithSceneAttribute>(
                        componentType).ToList();

                referenceComponentPropertiesCache[componentType] = referenceComponentProperties;
            }

            //Deserialize all values for fields and properties
            var fieldDeserializationTasks =
                fields.Select(x => Task.Run(() => DeserializeField(component, x.field, serializedComponent)));
            // Select is lazy, so each group's tasks start only when its Task.WhenAll enumerates
            // them. The four groups therefore run one after another, and members inside a group
            // run concurrently.
            var propertyDeserializationTasks =
                props.Select(x => Task.Run(() => DeserializeProperty(component, x.property, serializedComponent)));

            var referenceFieldDeserializationTasks =
                referenceComponentFields.Select(x => Task.Run(() => DeserializeReferenceField(component, x.field, serializedComponent)));

            var referencePropertyDeserializationTasks =
                referenceComponentProperties.Select(
                    x => Task.Run(() => DeserializeReferenceProperty(component, x.property, serializedComponent)));

            //Wait for deserialization of all values
            await Task.WhenAll(fieldDeserializationTasks).ConfigureAwait(false);
            await Task.WhenAll(propertyDeserializationTasks).ConfigureAwait(false);
            await Task.WhenAll(referenceFieldDeserializationTasks).ConfigureAwait(false);
            await Task.WhenAll(referencePropertyDeserializationTasks).ConfigureAwait(false);

            // Registration happens after the values are written, so the RefID read here is the
            // loaded one, not the prefab default.
            if (component is ISerializableReference sRef)
            {
                var refIDProperty =
                    props.FirstOrDefault(x => x.property.Name == "RefID")
                        .property;

                if (refIDProperty == null)
                {
                    Debug.LogError($"Property \"RefID\" on Component \"{component.name}\" must have \"SerializeDataWithSceneAttribute\". References to this Component will be null!", component);
                    return;
                }


                // This cache is what ResolveReferences looks IDs up in.
                CSSceneReferences.CacheReference((int)refIDProperty.GetValue(component), sRef);
            }

        }

        /// <summary>
        /// Finds the saved entry for one component, writes its data members, queues its reference
        /// members and, for an ISerializableReference, registers it under its loaded RefID.
        /// </summary>
        private static void DeserializeComponentValuesSync(Component component, GameObject componentGameObject, GameObject prefabRootObject, List<SceneDataPrefabComponent> serializedComponents)
        {
            var componentType = component.GetType();
            // With a relative path P, a type X.Y.Health and a postfix "/2", the key looked up is P
            // + "X.Y.Health" + "/2".
            var serializedComponent =
                serializedComponents.Find(
                    x =>
                        x.internalComponentPath.Equals(CSSceneSerialization.GetRelativePathFromOutermostPrefabRoot(componentGameObject, prefabRootObject) + componentType.ToString() + CSSceneSerialization.GetPostFixValue(component)));

            bool hasExpectedNamespaceError = false;

            //Not found? Maybe the data does not match the component namespace...try to find it another way!
            if (serializedComponent == null)
            {
                // A match here means the saved data was stored under a different namespace or
                // declaring type; it is still applied, with the warning below.
                serializedComponent = serializedComponents.Find(x => ComponentMatch(x, componentGameObject, prefabRootObject, component));
                if (serializedComponent == null)
                {
                    return;
                }
                else
                {
                    hasExpectedNamespaceError = true;
                }
            }

            if (hasExpectedNamespaceError)
            {
                Debug.LogWarning($"[CSSceneDeserializer] Data for component {componentType} was not found in serializedComponents but there was data for componenent {componentType.Name} which is in another namespace ({serializedComponent.internalComponentPath}). Let's try to use this type instead. Get sure this is right!");
            }
            // Reading and then assigning through the indexer means two threads can both build the
            // list, but the stored result is the same for a given type.
            if (!componentFieldsCache.TryGetValue(componentType, out var fields))
            {
                fields = ReflectionExtensions.GetFieldsWithAttribute<SerializeDataWithSceneAttribute>(
                    componentType).ToList();
                componentFieldsCache[componentType] = fields;
            }

            if (!componentPropertiesCache.TryGetValue(componentType, out var props))
            {
                props =
                    ReflectionExtensions.GetPropertiesWithAttribute<SerializeDataWithSceneAttribute>(componentType)
                        .ToList();

                componentPropertiesCache[componentType] = props;
            }

            if (!referenceComponentFieldsCache.TryGetValue(componentType, out var referenceComponentFields))
            {
                referenceComponentFields =
                    ReflectionExtensions.GetFieldsWithAttribute<SerializeReferenceWithSceneAttribute>(
                        componentType).ToList();

                referenceComponentFieldsCache[componentType] = referenceComponentFields;
            }

            if (!referenceComponentPropertiesCache.TryGetValue(componentType, out var referenceComponentProperties))
            {
                referenceComponentProperties =
                    ReflectionExtensions.GetPropertiesWithAttribute<SerializeReferenceWithSceneAttribute>(
                        componentType).ToList();

                referenceComponentPropertiesCache[componentType] = referenceComponentProperties;
            }


            //Deserialize all values for fields and properties
            fields.ForEach(x => DeserializeField(component, x.field, serializedComponent));
            // Members are processed in list order: data fields, data properties, then reference
            // fields and reference properties, which are only queued.
            props.ForEach(x => DeserializeProperty(component, x.property, serializedComponent));
            referenceComponentFields.ForEach(x => DeserializeReferenceField(component, x.field, serializedComponent));
            referenceComponentProperties.ForEach(x => DeserializeReferenceProperty(component, x.property, serializedComponent));

            //cache reference
            if (component is ISerializableReference sRef)
            {
                // The RefID is looked up among the data properties, so it must carry
                // SerializeDataWithSceneAttribute.
                var refIDProperty =
                    props.FirstOrDefault(x => x.property.Name == "RefID")
                        .property;

                if (refIDProperty == null)
                {
                    Debug.LogError($"Property \"RefID\" on Component \"{component.name}\" must have \"SerializeDataWithSceneAttribute\". References to this Component will be null!", component);
                    return;
                }

                // The property value is cast directly to int. Without this registration every
                // reference to the component fails in ResolveReferences and is logged there.
                CSSceneReferences.CacheReference((int)refIDProperty.GetValue(component), sRef);
            }
        }

        /// <summary>
        /// Accepts a saved entry when it starts with the component's relative path, its type
        /// segment names the short type name (alone or after a '.' or '+') and its "/..." postfix,
        /// if any, equals the component's.
        /// </summary>
        private static bool ComponentMatch(SceneDataPrefabComponent x, GameObject componentGameObject, GameObject prefabRootObject, Component component)
        {
            // Every candidate must start with the component's own relative path; this prefix is
            // then cut off.
            string relativeSearch = CSSceneSerialization.GetRelativePathFromOutermostPrefabRoot(componentGameObject, prefabRootObject);
            if (!x.internalComponentPath.StartsWith(relativeSearch))
            {
                return false;
            }

            // The remainder has the form type or type + "/postfix", split at the first '/'.
            var serComponentName = x.internalComponentPath.Substring(relativeSearch.Length);
            var postfixIndex = serComponentName.IndexOf("/");

            string serializedType = serComponentName;
            // With remainder "Old.Ns.Health/2" and component type Health: the type part is
            // "Old.Ns.Health", which ends with ".Health", and "/2" must equal
            // GetPostFixValue(component).
            if (postfixIndex != -1)
            {
                serializedType = serComponentName.Substring(0, postfixIndex);
            }

            var componentType = component.GetType();
            //prüfen auf  Type
            if (serializedType != componentType.Name && !serializedType.EndsWith("." + componentType.Name) && !serializedType.EndsWith("+" + componentType.Name))
            {
                return false;
            }

            //prüfen auf Postfix "/X"
            if (postfixIndex != -1)
            {
                // The postfix comparison keeps the leading '/'. An entry without any '/' skips
                // this check, whatever postfix the component has.
                if (serComponentName.Substring(postfixIndex) != CSSceneSerialization.GetPostFixValue(component))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the saved entry whose internalFieldID equals the attribute's internalID and
        /// deserializes its bytes as the field's declared type.
        /// </summary>
        private static void DeserializeField(Component component, FieldInfo field, SceneDataPrefabComponent serializedComponent)
        {
            var finfoAttr = Attribute.GetCustomAttribute(field, typeof(SerializeDataWithSceneAttribute)) as SerializeDataWithSceneAttribute;
            //search for internal ID = field Index saved with unity build-in serializer
            var fieldData = serializedComponent.serializedComponentFields.Find(x => x.internalFieldID == finfoAttr.internalID);
            // A missing entry leaves the field with its prefab value, unlike a reference member,
            // which is cleared.
            if (fieldData == null)
            {
                //was field added or removed?
                return;
            }
            // The stored bytes are wrapped in a UnitySerializer and read back as the field's
            // declared type.
            var propS = new UnitySerializer(fieldData.fieldData);
            field.SetValue(component, UnitySerializer.Deserialize(propS, field.FieldType, null, false));
        }

        /// <summary>
        /// Same as DeserializeField, with the property's type and setter.
        /// </summary>
        private static void DeserializeProperty(Component component, PropertyInfo property, SceneDataPrefabComponent serializedComponent)
        {
            var pinfoAttr = Attribute.GetCustomAttribute(property, typeof(SerializeDataWithSceneAttribute)) as SerializeDataWithSceneAttribute;
            //search for internal ID = property field Index saved with unity build-in serializer
            var fieldData = serializedComponent.serializedComponentFields.Find(x => x.internalFieldID == pinfoAttr.internalID);
            if (fieldData == null)
            {
                //was property added or removed?
                return;
            };
            var propS = new UnitySerializer(fieldData.fieldData);
            var valueOfProperty = UnitySerializer.Deserialize(propS, property.PropertyType, null, false);
            property.SetValue(component, valueOfProperty, null);
        }
        /// <summary>
        /// Reads only the saved integer ID and queues the field for ResolveReferences instead of
        /// assigning anything now, because the target component may not have been deserialized yet.
        /// </summary>
        private static void DeserializeReferenceField(Component component, FieldInfo field, SceneDataPrefabComponent serializedComponent)
        {
            var finfoAttr = Attribute.GetCustomAttribute(field, typeof(SerializeReferenceWithSceneAttribute)) as SerializeReferenceWithSceneAttribute;
            //search for internal ID = field Index saved with unity build-in serializer
            var fieldData = serializedComponent.serializedComponentFields.Find(x => x.internalFieldID == finfoAttr.internalID);
            // -1 is used when no saved entry matches, so ResolveReferences sets the field to null.
            int referenceID = -1;
            if (fieldData != null)
            {
                var propS = new UnitySerializer(fieldData.fieldData);
                referenceID = (int)UnitySerializer.Deserialize(propS, typeof(int), null, false);
            }

            // ConcurrentStack allows pushes from the concurrent tasks of the Task-based path.
            resolveReferenceFields.Push(new ReferenceField()
            {
                component = component,
                fieldInfo = field,
                refID = referenceID
            });
        }

        /// <summary>
        /// Property counterpart of DeserializeReferenceField: the ID is read and the property is
        /// queued, or -1 is queued when no saved entry exists.
        /// </summary>
        private static void DeserializeReferenceProperty(Component component, PropertyInfo property, SceneDataPrefabComponent serializedComponent)
        {
            var pinfoAttr = Attribute.GetCustomAttribute(property, typeof(SerializeReferenceWithSceneAttribute)) as SerializeReferenceWithSceneAttribute;
            //search for internal ID = property field Index saved with unity build-in serializer
            var fieldData = serializedComponent.serializedComponentFields.Find(x => x.internalFieldID == pinfoAttr.internalID);
            int referenceID = -1;
            if (fieldData != null)
            {
                var propS = new UnitySerializer(fieldData.fieldData);
                referenceID = (int)UnitySerializer.Deserialize(propS, typeof(int), null, false);
            }

            resolveReferenceProperties.Push(new ReferenceProperty()
            {
                component = component,
                propertyInfo = property,
                refID = referenceID
            });
        }
    }
}
