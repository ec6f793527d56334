/*
 * Takes and restores numbered snapshots of every snapshot component across all loaded scenes.
 * Creating a step gathers the components, remembers that list under the step and hands each
 * component to ComponentSnapshots; restoring replays the same remembered list. CreatedSnapshots
 * holds the steps that can still be restored.
 */
using System.Collections.Generic;
using ZALVETIA.Serializer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZALVETIA.Snapshots
{
    public class ComponentSnapshotSystem
    {
        /// <summary>
        /// Valid steps in creation order; creating a step first drops that step and every higher
        /// one from this list.
        /// </summary>
        public static List<int> CreatedSnapshots { get; private set; } = new List<int>();

        static Dictionary<int, List<Component>> createdSnapshotComponents = new Dictionary<int, List<Component>>();

        /// <summary>
        /// Creates a snapshot of all components in the scene(s).
        /// This might be slow to execute with a lot of components.
        /// </summary>
        public static void CreateSnapshot(int step)
        {
            var components = GetSnapshotComponents();

            createdSnapshotComponents[step] = components;

            foreach (var c in components)
            {
                ComponentSnapshots.CreateComponentSnapshot(c, step);
            }

            // Example: with steps 1, 2 and 3 created, CreateSnapshot(2) leaves [1, 2]; step 3's
            // component list stays in the dictionary, but RestoreSnapshot(3) now refuses it.
            CreatedSnapshots.RemoveAll(x => x >= step);
            CreatedSnapshots.Add(step);
        }

        private static List<Component> GetSnapshotComponents()
        {
            using (TordeRelProfiling.Profile("[ComponentSnapshotSystem] GetSnapshotComponents()"))
            {
                int sceneCount = SceneManager.sceneCount;
                List<GameObject> rootObjects = new List<GameObject>();
                List<ISnapshotComponent> onceStore = new List<ISnapshotComponent>();
                List<Component> components = new List<Component>();

                for (int i = 0; i < sceneCount; i++)
                {
                    SceneManager.GetSceneAt(i).GetRootGameObjects(rootObjects);
                    foreach (var root in rootObjects)
                    {
                        // Includes inactive objects and collects only components that implement
                        // ISnapshotComponent; the same lists are reused across roots and scenes.
                        root.GetComponentsInChildren(true, onceStore);

                        if (onceStore != null)
                        {
                            foreach (var os in onceStore)
                            {
                                components.Add(os as Component);
                            }
                        }
                    }
                }

                return components;
            }
        }

        public static void RestoreSnapshot(int step, bool logMissingWarning)
        {
            if (!CreatedSnapshots.Contains(step))
            {
                if (logMissingWarning)
                    Debug.LogWarning($"[SceneObjectsSnapshotRegistry] Tried to restore invalid snapshot {step}");
                return;
            }

            // Uses the component list captured when the step was created, so components added
            // since then are not restored.
            foreach (var c in createdSnapshotComponents[step])
            {
                ComponentSnapshots.RestoreComponentSnapshot(c, step);
            }
        }

        public static void ClearSnapshots()
        {
            // Drops only the step bookkeeping; the per-component data held by ComponentSnapshots
            // stays until ClearComponentSnapshots is called for each component.
            CreatedSnapshots.Clear();
            createdSnapshotComponents.Clear();
        }
    }
}
