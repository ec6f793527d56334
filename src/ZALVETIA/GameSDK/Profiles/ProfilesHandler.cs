/*
 * Saves and restores a single profile made of byte blocks from registered data handlers, each
 * block keyed by its handler id. At Awake it reads the stored file, unwraps a protobuf
 * SerializedProfile and then a UnitySerializer ProfileContainer, and feeds each handler its block;
 * Awake finishes only once loading is over. Saves go the other way: each handler's bytes replace
 * its entry, the container is packed twice and written through ProfileStorage, and the state stays
 * at Saving until the write callback runs. App pause and quit notifications trigger saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using ZALVETIA.GameSDK.DataProfile;
using UnityEngine;

namespace ZALVETIA.GameSDK.Profiles
{
    public class ProfilesHandler : SingletonInitializationBehaviour<ProfilesHandler>, IAppStateListener
    {
        /// <summary>
        /// Only Loaded allows a save; a second save during Saving returns false.
        /// </summary>
        public enum State { Unloaded, Loading, Loaded, Saving }
        private State _profileState;
        public State ProfileState
        {
            get => _profileState;
            private set
            {
                // Equal assignments return early, so SetChanged runs only on a real change.
                if (_profileState == value) return;
                _profileState = value;
                SetChanged();
            }
        }

        public int Order => 999;

        private List<AProfileDataHandler> profileDataHandlers = new List<AProfileDataHandler>();

        private int lastResumeFrame = -1;
        private ProfileContainer serializedProfile;
        /// <summary>
        /// Set when the stored profile exists but could not be read; saves are skipped until a new
        /// profile is created, so the stored file is not written over.
        /// </summary>
        private bool profileUnreadable;

        /// <summary>
        /// Top-level block of the stored file: the list of per-handler entries.
        /// </summary>
        private struct ProfileContainer : ICustomUnitySerialization
        {
            private List<ProfileHandlerDataContainer> _profileHandlersData;

            /// <summary>
            /// The getter below creates the list when it is missing, so Valid is true for every
            /// container, including a new default one.
            /// </summary>
            public bool Valid => ProfileHandlersData != null;
            public List<ProfileHandlerDataContainer> ProfileHandlersData
            {
                get
                {
                    // Lazy creation matters because a default struct, as set by
                    // CreateInitialProfile, holds no list.
                    if(_profileHandlersData == null) _profileHandlersData = new List<ProfileHandlerDataContainer>();
                    return _profileHandlersData;
                }
                private set => _profileHandlersData = value;
            }
            
            public void Serialize(UnitySerializer serializer)
            {
                // Writes only the list; Deserialize must read that same single value back.
                UnitySerializer.Serialize(serializer, ProfileHandlersData);
            }

            public void Deserialize(UnitySerializer serializer)
            {
                ProfileHandlersData = (List<ProfileHandlerDataContainer>)UnitySerializer.Deserialize(serializer, typeof(List<ProfileHandlerDataContainer>));
            }
        }

        /// <summary>
        /// One handler's entry: its id followed by its bytes, read back in the same order.
        /// </summary>
        private struct ProfileHandlerDataContainer : ICustomUnitySerialization
        {
            public string ProfileHandlerId { get; private set; }
            public byte[] ProfileHandlerData { get; private set; }

            public ProfileHandlerDataContainer(string profileHandlerId, byte[] profileData)
            {
                ProfileHandlerId = profileHandlerId;
                ProfileHandlerData = profileData;
            }

            public void Serialize(UnitySerializer serializer)
            {
                UnitySerializer.Serialize(serializer, ProfileHandlerId);
                UnitySerializer.Serialize(serializer, ProfileHandlerData);
            }

            public void Deserialize(UnitySerializer serializer)
            {
                ProfileHandlerId = UnitySerializer.DeserializeString(serializer);
                ProfileHandlerData = UnitySerializer.DeserializeByteArray(serializer);
            }
        }

        /// <summary>
        /// LoadOrCreateProfileFile returns to this caller at its first unfinished await, so this
        /// loop is what holds Awake until the finally block sets Loaded.
        /// </summary>
        protected override IEnumerable AwakeEx()
        {
            yield return base.AwakeEx();
            LoadOrCreateProfileFile();
            while (ProfileState == State.Loading)
            {
                yield return null;
            }
        }

        protected override void OnEnableEx()
        {
            base.OnEnableEx();
            AppStateHandler.RegisterOnStateChange(this);
        }

        protected override void OnDisableEx()
        {
            base.OnDisableEx();
            AppStateHandler.UnRegisterOnStateChange(this);
        }

        public static void Register(AProfileDataHandler profileDataHandler)
        {
            // Duplicate registrations are ignored; a new handler immediately gets its stored block
            // or, if none is stored, CreateInitialProfile.
            if(instance.profileDataHandlers.Contains(profileDataHandler)) return;
            instance.profileDataHandlers.Add(profileDataHandler);
            instance.DeserializeProfileHandlerData(profileDataHandler);
        }

        public static void UnRegister(AProfileDataHandler profileDataHandler)
        {
            if(!DoesSingletonInstanceExist(false)) return;
            
            instance.profileDataHandlers.Remove(profileDataHandler);
        }

        private void DeserializeProfileHandlerData(AProfileDataHandler dataHandler)
        {
            // Valid is always true here, so an empty container, as before loading finishes, sends
            // every handler to CreateInitialProfile; the load later runs this again for all
            // registered handlers.
            if(!serializedProfile.Valid) return;
            for (int i = 0; i < serializedProfile.ProfileHandlersData.Count; i++)
            {
                ProfileHandlerDataContainer profileHandlerData = serializedProfile.ProfileHandlersData[i];
                // Only the first entry with a matching id is read.
                if(profileHandlerData.ProfileHandlerId != dataHandler.ProfileDataHandlerId) continue;
                dataHandler.Deserialize(profileHandlerData.ProfileHandlerData);
                return;
            }
            dataHandler.CreateInitialProfile();
        }

        public bool ApplicationStateChange(AppStateHandler.ApplicationState stateChange)
        {
            // For five frames after a resume, every notification is ignored and reported as
            // handled: a resume at frame 100 silences frames 100 to 104, and frame 105 is
            // processed again. With the initial -1, this covers frames 0 to 3.
            if (lastResumeFrame + 5 > Time.frameCount) return true;

            switch (stateChange)
            {
                case AppStateHandler.ApplicationState.Resumed:
                    lastResumeFrame = Time.frameCount;
                    break;
                case AppStateHandler.ApplicationState.Quit:
                    return SaveProfile();
                case AppStateHandler.ApplicationState.Paused:
                    // When AppStateHandler reports JustPaused, the pause is passed over without
                    // saving.
                    if (AppStateHandler.JustPaused) return true;
                    return SaveProfile();
            }
            return true;
        }

        /// <summary>
        /// The finally block marks the profile Loaded whether reading succeeded, failed or no file
        /// existed. A file that cannot be read is kept: the handlers keep their initial data.
        /// </summary>
        private async void LoadOrCreateProfileFile()
        {
            // Loading here keeps AwakeEx waiting and makes SaveProfile refuse until the finally
            // block runs.
            ProfileState = State.Loading;
            try
            {
                //Check if exits
                if(await ProfileStorage.DoesProfileExist())
                {
                    byte[] serializedProfileFile = await ProfileStorage.Read();
                    // Only a null result counts as unreadable; a read that returns bytes but fails
                    // to decode goes down the path below and is replaced.
                    profileUnreadable = serializedProfileFile == null;
                    if (profileUnreadable) return;
                    // The file is an outer protobuf SerializedProfile whose profileData bytes hold
                    // the UnitySerializer stream of the ProfileContainer.
                    var result = ProtoBufModelsSerializer.Deserialize<SerializedProfile>(new DataProfileSerializer(), serializedProfileFile, out SerializedProfile profileData, out var hints);
                    if (result != ProtoBufModelsSerializer.DeSerializationStatus.Success)
                    {
                        Debug.LogError($"[{nameof(ProfilesHandler)}] Profile Deserialization failed: {result}");
                        // A file that fails to decode is replaced: CreateInitialProfile clears all
                        // handlers and saves a new profile over it.
                        CreateInitialProfile();
                        return;
                    }

                    UnitySerializer unitySerializer = new UnitySerializer(profileData.profileData);
                    serializedProfile = (ProfileContainer)UnitySerializer.Deserialize(unitySerializer, typeof(ProfileContainer));
                    
                    // Handlers that registered before the file was read get their stored block
                    // now.
                    for (int i = 0; i < profileDataHandlers.Count; i++)
                    {
                        DeserializeProfileHandlerData(profileDataHandlers[i]);
                    }
                    return;
                }
                    
                Debug.Log($"[{nameof(ProfilesHandler)}] No profile-file exists. Creating new.");
                CreateInitialProfile();
            }
            finally
            {
                ProfileState = State.Loaded;
            }
        }

        /// <summary>
        /// Resets to an empty container, clears every registered handler, then saves; the Loading
        /// step in between makes SaveProfile refuse until the reset is done.
        /// </summary>
        public void CreateInitialProfile()
        {
            ProfileState = State.Loading;
            profileUnreadable = false;
            serializedProfile = new ProfileContainer();
            for (int i = 0; i < profileDataHandlers.Count; i++)
            {
                profileDataHandlers[i].ClearData();
            }
            ProfileState = State.Loaded;
            SaveProfile();
        }

        public bool SaveProfile()
        {
            // Returning false here is the only refusal; every other path, even a skipped or failed
            // save, returns true.
            if (ProfileState == State.Saving) return false;
            // The stored profile could not be read at the start: it is not written over.
            if (profileUnreadable) return true;
            if (ProfileState != State.Loaded)
            {
                Debug.LogError($"[{nameof(ProfilesHandler)}] Status is {ProfileState}. Saving profile is not allwed and will be skipped");
                return true;
            }
            ProfileState = State.Saving;

            foreach (AProfileDataHandler handler in profileDataHandlers)
            {
                byte[] profileData = null;
                try
                {
                    // A handler whose Serialize throws is logged and skipped, so its previously
                    // stored entry stays in the file.
                    profileData = handler.Serialize();
                }
                catch (Exception exception)
                {
                    Debug.LogError($"[{nameof(ProfilesHandler)}] Error serializing ProfileDataHandler {handler.GetType().FullName} occured!\n{exception}");
                    continue;
                }

                // Remove-then-add keeps one entry per id and moves it to the end; entries of
                // handlers not currently registered are kept as loaded.
                serializedProfile.ProfileHandlersData.RemoveAll(x => x.ProfileHandlerId == handler.ProfileDataHandlerId);
                serializedProfile.ProfileHandlersData.Add(new ProfileHandlerDataContainer(handler.ProfileDataHandlerId, profileData));
            }
            
            UnitySerializer unitySerializer = new UnitySerializer();
            UnitySerializer.Serialize(unitySerializer, serializedProfile);

            var result = ProtoBufModelsSerializer.Serialize<SerializedProfile>(new DataProfileSerializer(), 
                                                                               new SerializedProfile { profileData = unitySerializer.ByteArray }, 
                                                                               null, 
                                                                               true, 
                                                                               out byte[] serializedProfileFile);
            if (result != ProtoBufModelsSerializer.DeSerializationStatus.Success)
            {
                Debug.LogError($"[{nameof(ProfilesHandler)}] Error saving profile. Result: {result}");
                // On a packing failure the state goes back to Loaded so later saves can try again;
                // nothing is written.
                ProfileState = State.Loaded;
                return true;
            }
            // The write completes through its callback; until that runs, the state stays Saving
            // and further saves return false.
            ProfileStorage.Write(serializedProfileFile, () => ProfileState = State.Loaded);
            return true;
        }


        /// <summary>
        /// Cheat menu entry: in debug builds it replaces the profile, waits until the save has left
        /// Saving, then restarts the app.
        /// </summary>
        [CheatGuiInvokable(includeInBuild:true, persistentEntry:true)]
        private async void CreateNewProfile()
        {
            if (!Config_Essentials.DebugBuild) return;
            CreateInitialProfile();
            while (ProfileState == State.Saving)
            {
                await Task.Yield();
            }
            AppRestarter.Restart();
        }
    }
}
