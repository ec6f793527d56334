using System;

namespace ZALVETIA.GameSDK.Profiles
{
    /// <summary>
    /// Marks a protobuf model with the version written into its header; a file whose header holds
    /// another version is reported as upgraded when it is read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class ProtoBufHeaderAttribute : Attribute
    {
        public string Version { get; }

        public ProtoBufHeaderAttribute(string version)
        {
            Version = version;
        }
    }
}
