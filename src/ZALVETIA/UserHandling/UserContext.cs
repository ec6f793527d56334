/*
 * Singleton system that owns the current User, taken from a back end asset assigned in the
 * inspector. Initialize moves State from Uninitialized through InitializationPending, awaits the
 * back end's response, and on Success subscribes to active-user changes and stores the user; on
 * failure it returns to Uninitialized so a later call can try again. DeInitialize reverses this:
 * unsubscribe, await the back end's teardown, clear the user. The static UserChanged event fires
 * on each change of CurrentUser, including the reset to null.
 */
using ZALVETIA.Essentials;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace ZALVETIA.UserHandling
{
    public class UserContext : SingletonSystem<UserContext>
    {
        [SerializeField] AUserHandlingImplementation _implementation;
        [SerializeField] bool restartAppOnActiveUserChange = true;
       
        User _currentUser;

        public IUserHandlingImplementation Implementation { get => _implementation; }

        public static event Action UserChanged;

        public User CurrentUser
        {
            get { return _currentUser; }
            private set
            {
                // Compares references, so assigning the same User object raises no events;
                // UserChanged fires before SetChanged.
                if (_currentUser == value)
                    return;

                _currentUser = value;
                UserChanged?.Invoke();
                SetChanged();
            }
        }

        protected override async void Initialize(bool userAction)
        {
            switch (State)
            {
                case SystemState.UnInitializable:
                case SystemState.Initialized:
                    return;
                case SystemState.Uninitialized:
                    // Marking the state pending first makes concurrent callers take the waiting
                    // branch below instead of starting a second initialization.
                    State = SystemState.InitializationPending;

                    if (_implementation == null)
                    {
                        State = SystemState.UnInitializable;                        
                        if(DebugLog) Debug.Log("[UserContext] No UserContextImplementation defined. Disabling system");
                        return;
                    }

                    if (DebugLog) Debug.Log("[UserContext] Initializing UserContextImplementation " + _implementation.Quoted() + " started.");
                    var response = new Response_User();
                    _implementation.Initialize(response);
                    // The response is awaited rather than the call, since back ends such as
                    // SteamUser finish asynchronously from an async void method.
                    await response;

                    if (response.Result == Essentials.CallResult.Success)
                    {
                        _implementation.ActiveUserChanged += Implementation_ActiveUserChanged;
                        CurrentUser = response.User;

                        if (DebugLog) Debug.Log("[UserContext] Initialized UserContextImplementation " + _implementation.Quoted() + " successfully.");
                        State = SystemState.Initialized;
                    }
                    else
                    {
                        Debug.LogError("[UserContext] Error Initializing UserContextImplementation " + _implementation.Quoted() + ".");
                        // Going back to Uninitialized rather than UnInitializable leaves room for
                        // a retry.
                        State = SystemState.Uninitialized;
                    }
                    return;
                case SystemState.InitializationPending:
                    // Callers arriving mid-initialization only return once the first caller has
                    // settled State, whatever the outcome.
                    while (State == SystemState.InitializationPending)
                        await Task.Yield();
                    return;
            }
            // Reached for any state the switch does not handle, such as DeinitializationPending.
            Debug.LogError($"[UserContext] Tried to acces UserContext while in State {State}.");
        }

        public override async void DeInitialize()
        {
            State = SystemState.DeinitializationPending;

            // Unsubscribing before teardown keeps a user change raised during Deinitialize from
            // triggering an app restart.
            _implementation.ActiveUserChanged -= Implementation_ActiveUserChanged;

            var response = new Response();
            _implementation.Deinitialize(response);
            await response;

            CurrentUser = null;

            State = SystemState.Uninitialized;
        }

        private void Implementation_ActiveUserChanged()
        {
            // Restarting is the only reaction to an active-user change; with the flag off the
            // event is ignored and CurrentUser keeps the old user.
            if (restartAppOnActiveUserChange)
                AppRestarter.Restart(0);
        }
    }
}
