/*
 * Base asset type for per-platform user back ends; Deinitialize defaults to immediate Success,
 * while each subclass must fill in Initialize's response itself.
 */
using System;
using ZALVETIA.Essentials;
using UnityEngine;

namespace ZALVETIA.UserHandling
{
    public abstract class AUserHandlingImplementation : ScriptableObject, IUserHandlingImplementation
    {
        public abstract void Initialize(Response_User response);
        public virtual void Deinitialize(Response response)
        {
            response.Result = Essentials.CallResult.Success;
        }
        public virtual event Action ActiveUserChanged;
    }
}
