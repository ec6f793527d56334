using System;
using System.IO;
using System.Reflection;
using Example;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that run game objects: each test starts from an empty scene with its own
    /// data folder, as a fresh start of the program would.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(DataPath);
            EngineHost.Reset(DataPath);
            // Static listeners a former test's objects left waiting for a level (as the start's
            // rigidbody checker does) are not there on a fresh start.
            typeof(SceneDeserializer).GetField("SceneDeserialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // A fresh start has no systems registered (one still initializing when its object is
            // gone stays in the static registry).
            ZALVETIA.Essentials.SingletonSystemRegistry.SingletonSystems.Clear();
            // Nor is the consistent physics loop running.
            ZALVETIA.GameSDK.ConsistentPhysics.PhysicsStepper.StopSimulation();
        }

        public virtual void Dispose()
        {
            EngineHost.Reset(DataPath);
            Directory.Delete(DataPath, true);
        }

        protected static void Frames(int count)
        {
            for (var i = 0; i < count; i++)
                EngineHost.Frame();
        }

        /// <summary>
        /// A game object with a component whose serialized fields are set before it wakes up.
        /// </summary>
        protected static T Make<T>(string name, Transform parent = null, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null)
                go.transform.SetParent(parent, false);
            var component = SceneBuilder.Add<T>(go, fields);
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// As Make, on an object that holds another component first (e.g. the Button it drives).
        /// </summary>
        protected static T MakeWith<T>(string name, Type other, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent(other);
            var component = SceneBuilder.Add<T>(go, fields);
            go.SetActive(true);
            return component;
        }
    }
}
