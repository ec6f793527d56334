// Stand-in for Unity.Burst: the [BurstCompile] attribute, which has no effect here.
using System;

namespace Unity.Burst
{
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute
    {
        public bool CompileSynchronously { get; set; }
    }
}
