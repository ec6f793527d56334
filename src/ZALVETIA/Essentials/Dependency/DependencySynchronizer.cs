/*
 * Runs queued actions in priority order on a persistent game object created on first use. Add
 * returns a handle for Remove. RunQueue drains the queue in both Update and LateUpdate, so queued
 * work runs within the same frame. Priorities are relative: an action added while another runs is
 * offset from that running item's priority. With a zero or positive offset, follow-up work
 * therefore sorts no earlier than the work that queued it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVETIA.Essentials.Dependency
{
    public class DependencySynchronizer : InitializationBehaviour
    {
        private static int currentPriority = 0;
        private static bool hasInstance = false;
        private static bool appClosing = false;

        private static SimplePriorityQueue<DependencyItem> _queue = new SimplePriorityQueue<DependencyItem>();

        public static object Add(DependencyAction action, int priorityOffset = 0, int hierarchyDepth = 0, int dependencyDepth = 0)
        {
            // Once the application starts quitting, nothing is queued and null is returned instead
            // of a handle.
            if (appClosing)
                return null;
            if (!hasInstance)
                CreateInstance();
            var dependencyItem = new DependencyItem
            {
                Priority = currentPriority + priorityOffset,
                HierarchyDepth = hierarchyDepth,
                DependencyDepth = dependencyDepth,
                action = action
            };
            return _queue.Add(dependencyItem);
        }

        public static void Remove(object handle)
        {
            _queue.Remove(handle);
        }

        private static void CreateInstance()
        {
            var depType = typeof(DependencySynchronizer);
            DontDestroyOnLoad(new GameObject((depType.Name.GetInstanceName()), depType));
            Application.quitting += Application_quitting;
            hasInstance = true;
        }

        static void Application_quitting()
        {
            appClosing = true;
        }

        protected override void OnDestroyEx()
        {
            base.OnDestroyEx();
            // Cleared so the next Add creates a fresh instance.
            hasInstance = false;
        }

        private void Update()
        {
            RunQueue();
        }

        private void LateUpdate()
        {
            RunQueue();
        }

        private static readonly Dictionary<ProfileSampleKey, string> _cachedProfileSample = new Dictionary<ProfileSampleKey, string>(new CachedProfileSampleKey_EqualityComparer());
        /// <summary>
        /// Loops until the queue is empty, so actions added by running actions run in this same
        /// call. An exception from one action is logged against its target and the loop continues.
        /// currentPriority goes back to 0 when the call ends.
        /// </summary>
        public static void RunQueue()
        {
            try
            {
                while (true)
                {
                    if (_queue.IsEmpty)
                        return;
                    var item = _queue.Dequeue();
                    currentPriority = item.Priority;

                    UnityEngine.Object target = item.action.Target as UnityEngine.Object;
                    try
                    {
                        string profileString = "";
                        // With detailed profiling on and a Unity object as target, the sample name
                        // TypeName.MethodName() is built once per method and target type, then
                        // reused from the cache.
                        if (Config_Essentials.DetailedProfiling && target != null)
                        {
                            var key = new ProfileSampleKey(){ Method = item.action.Method, Type = target.GetType() };
                            if(!_cachedProfileSample.TryGetValue(key, out profileString))
                            {
                                profileString = key.Type.Name + "." + key.Method.Name + "()";
                                _cachedProfileSample[key] = profileString;
                            }
                        }
                        if (Config_Essentials.DetailedProfiling && target != null) UnityEngine.Profiling.Profiler.BeginSample(profileString, target);
                        item.action();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, item.action.Target as UnityEngine.Object);
                    }
                    finally
                    {
                        if (Config_Essentials.DetailedProfiling && target != null) UnityEngine.Profiling.Profiler.EndSample();
                    }
                }
            }
            finally
            {
                currentPriority = 0;
            }
        }
    }
}
