// Stand-in for UnityEngine.ScriptableObject: a data asset (not on a GameObject) that scene objects
// reference through serialized fields; CreateInstance makes one.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
