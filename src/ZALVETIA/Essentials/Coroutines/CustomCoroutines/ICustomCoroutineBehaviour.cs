using System;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    /// <summary>
    /// A container behaviour that tells its CustomCoroutines when it is disabled, so they stop at once.
    /// </summary>
    public interface ICustomCoroutineBehaviour
    {
        event Action<ICustomCoroutineBehaviour> OnDisabled;
    }
}
