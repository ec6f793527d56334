using System;
using System.Reflection;

namespace ZALVETIA.Essentials.Dependency
{
    public delegate void DependencyAction();

    /// <summary>
    /// Key of a cached profiler label: the method of a queued action and its target's type.
    /// </summary>
    public struct ProfileSampleKey
    {
        public MethodInfo Method;
        public Type Type;
    }
}
