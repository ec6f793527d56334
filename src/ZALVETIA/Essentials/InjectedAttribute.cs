using System;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// Marks a field that is filled with a service by GetService.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class InjectedAttribute : Attribute
    {
    }
}
