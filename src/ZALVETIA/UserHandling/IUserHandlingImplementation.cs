/*
 * The contract UserContext drives: fill a user response, tear down, and signal active-user
 * changes.
 */
using ZALVETIA.Essentials;
using System;

namespace ZALVETIA.UserHandling
{
    public interface IUserHandlingImplementation
    {
        event Action ActiveUserChanged;

        void Initialize(Response_User response);
        void Deinitialize(Response response);
    }
}
