/*
 * Declares an empty singleton behaviour keyed to its own type.
 */
using ZALVETIA.Essentials;

namespace ZALVETIA.UserHandling
{
    public class XBoxLiveUserUWP : SingletonInitializationBehaviour<XBoxLiveUserUWP>
    {
    }
}
