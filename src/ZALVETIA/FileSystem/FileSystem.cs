/*
 * Routes file and directory operations from static entry points to one serialized backend on the
 * singleton instance. Each call gets a fresh Response, which the backend fills in and the caller
 * either awaits or polls. Every awaitable entry point first runs InitializeAsync, which moves the
 * shared State from Uninitialized through Initializing to Operational after waiting on the user
 * context. It then reads State again and returns Error unless State reached Operational. Callback
 * forms only wrap the awaitable forms, and Sync forms check State once and spin on the Response's
 * Result. While State is Operational, the Locked flag holds back awaitable calls.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZALVETIA.Essentials;
using ZALVETIA.Essentials.CheatGui;
using ZALVETIA.UserHandling;
using UnityEngine;

namespace ZALVETIA.FileSystem
{
    /// <summary>
    /// Serializes calls to a pluggable storage backend. Each API has a callback form, an awaitable
    /// form and a blocking Sync form. The blocking forms never initialize the system; they fail if
    /// it is not already Operational.
    /// </summary>
    public class FileSystem : SingletonSystem<FileSystem>
    {
        /// <summary>
        /// Backend that performs every operation, set in the Unity inspector. If it is left empty,
        /// InitializeAsync sets FatalError, and from then on every call in this class returns Error
        /// without trying to initialize again.
        /// </summary>
        [SerializeField]
        FileSystemImplementationBase implementation;

        /// <summary>
        /// When true, every WriteAllBytes and WriteAllBytesSync call creates the parent directory
        /// first, whatever the caller passed as ensureDirectoryExists.
        /// </summary>
        [SerializeField]
        bool alwaysEnsureDirectoriesExists;

        /// <summary>
        /// A cooperative flag that is polled on the main thread, not a thread lock.
        /// </summary>
        public static bool Locked { get; internal set; }

        /// <summary>
        /// Waits until the flag is clear and then takes it. The check and the set are not atomic,
        /// so this is only reliable when all callers run on one thread.
        /// </summary>
        internal static async Task AwaitLock()
        {
            // Task.Yield hands control back to the awaiting context before each re-check, so other
            // code on the same thread gets a turn to clear the flag. Without the yield, this loop
            // would hold that thread and the flag could never change.
            while (Locked)
            {
                await Task.Yield();
            }

            // Once taken, the flag also makes InitializeAsync's Operational branch wait, so
            // awaitable file calls started after this point hold until Locked is false again. Sync
            // calls never read the flag.
            Locked = true;
        }

        /// <summary>
        /// Override of the base initializer. Because it is async void, it returns at the first
        /// await, and any exception from InitializeAsync does not reach whoever called it.
        /// </summary>
        protected override async void Initialize(bool userAction)
        {
            await InitializeAsync();
        }

        /// <summary>
        /// Can be called any number of times. Concurrent callers while Initializing wait for the
        /// first one to finish, and a failure sets the state back to Uninitialized, so the next
        /// call retries.
        /// </summary>
        private async Task InitializeAsync()
        {
            // State is read once on entry. The branches below update it, and every caller reads it
            // again after this method returns to decide whether to touch the backend.
            switch (State)
            {
                // Nothing is tried again from here. Callers find State is not Operational and
                // return Error.
                case SystemState.FatalError:
                    break;
                // Already initialized, so the only wait is for the cooperative Locked flag taken
                // by AwaitLock.
                case SystemState.Operational:
                    //wait until unlocked
                    while (Locked)
                        await Task.Yield();
                    break;
                case SystemState.Uninitialized:
                    // Set before the first await, so a caller that arrives while this branch is
                    // suspended takes the Initializing case and waits instead of starting a second
                    // initialization.
                    State = SystemState.Initializing;
                    {
                        //wait for UserContext first for setting path etc.
                        if(UserContext.DoesSingletonInstanceExist(false))
                        {
                            // The user context is initialized and polled until it leaves
                            // Initializing. Its final state is not checked, so file initialization
                            // goes on whether it succeeded or failed.
                            UserContext.instance.Initialize();
                            while (UserContext.instance.State == SystemState.Initializing)
                                await Task.Yield();
                        }
                        
                        // Checked only after the user context wait. Returning here skips the break
                        // but leaves State at FatalError, which the caller reads next.
                        if (implementation == null)
                        {
                            UnityEngine.Debug.LogError("[FileSystem] No FileSystemImplementation selected!");
                            State = SystemState.FatalError;
                            return; //error: no FileSystemImplementation selected
                        }

                        // The backend reports completion by setting this Response's Result, and
                        // awaiting the Response resumes once that result is set.
                        var initFSResponse = new Response();
                        implementation.Initialize(initFSResponse);
                        await initFSResponse;

                        // Only Success counts. Any other result, not just Error, takes the else
                        // branch.
                        if (initFSResponse.Result == CallResult.Success)
                        {
                            if (DebugLog)
                                UnityEngine.Debug.Log("[FileSystem] Initialized FileSystemImplementation " + implementation.Quoted() + " successfully.");

                            State = SystemState.Operational; //successfully initialized
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("[FileSystem] Error Initializing FileSystemImplementation " + implementation.Quoted() + ".");
                            // Unlike a missing implementation, which is FatalError for good, a
                            // failed backend initialization is left retryable.
                            State = SystemState.Uninitialized; //error!
                        }
                    }
                    break;
                // A concurrent caller waits here for the first one to finish but does not retry
                // itself. If the first one fails, this caller returns with State Uninitialized and
                // its caller returns Error; the next new call starts over.
                case SystemState.Initializing:
                    while (State == SystemState.Initializing)
                        await Task.Yield();
                    break;
                // Reached during ShuttingDown or any state not listed above. After the log, the
                // caller finds State is not Operational and returns Error.
                default:
                    UnityEngine.Debug.LogError($"[FileSystem] Tried to acces FileSystem while in State {State}.");
                    break;
            }
          
        }

        /// <summary>
        /// Outside callers can see ShuttingDown until the backend finishes. After that the state is
        /// Uninitialized, so the next file call initializes again.
        /// </summary>
        public override async void DeInitialize()
        {
            // Set first, so awaitable calls made during shutdown land in InitializeAsync's default
            // case and return Error, and Sync calls fail their Operational check.
            State = SystemState.ShuttingDown;
            var response = new Response();
            implementation.DeInitialize(response);
            await response;
            State = SystemState.Uninitialized;
        }

        #region FilesAPI

        /// <summary>
        /// Callback form. The callback runs on the awaiting context, and exceptions in async void
        /// are not returned to the caller.
        /// </summary>
        public static async void ReadAllBytes(string filePath, Action<Response_Data> callback)
        {
            // Awaits the Task form, so initialization and logging happen there. The callback
            // receives the same Response_Data, including Data.
            var response = await ReadAllBytes(filePath);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Initializes the system if needed. A failed initialization returns Error without touching
        /// the backend.
        /// </summary>
        public static async Task<Response_Data> ReadAllBytes(string filePath)
        {
            // InitializeAsync returns no result, so success is learned by reading State
            // afterwards. FatalError, a failed retry, a waiter on a failed initialization and
            // ShuttingDown all end at the Error return below, with Data left null.
            await instance.InitializeAsync();
            if(instance.State != SystemState.Operational)
                return new Response_Data() { Result = CallResult.Error };

            // Response_Data carries a Data field next to the result, and the backend puts the
            // file's bytes there.
            var response = new Response_Data();

            instance.implementation.ReadAllBytes(filePath, response);

            await response;

            // Only Error is logged as an error. Every other result goes to the debug log when
            // DebugLog is on.
            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(string.Format("[FileSystem] Error in ReadAllBytes. Result: {0} filePath: {1}",
                                                         response.Result, filePath));
            else if (DebugLog)
                UnityEngine.Debug.Log(string.Format("[FileSystem] ReadAllBytes done. Result: {0} filePath: {1}",
                                                         response.Result, filePath));
            return response;
        }

        /// <summary>
        /// Spins with Thread.Sleep(0) until the backend sets a result. If the backend completes
        /// through the main thread's continuations, calling this on the main thread never returns.
        /// </summary>
        public static CallResult ReadAllBytesSync(string filePath, out byte[] bytes)
        {
            // Unlike the awaitable form, this does not wait on Locked, so it can run while a
            // holder of AwaitLock is still working.
            if(instance.State != SystemState.Operational)
            {
                UnityEngine.Debug.LogError("[FileSystem] Filesystem not initialized");
                bytes = null;
                return  CallResult.Error;
            }
            var response = new Response_Data();

            instance.implementation.ReadAllBytes(filePath, response);

            // Any result other than Waiting ends the loop, so Success and Error both stop it.
            while (response.Result == CallResult.Waiting)
                Thread.Sleep(0);


            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(string.Format("[FileSystem] Error in ReadAllBytesSync. Result: {0} filePath: {1}",
                                                         response.Result, filePath));
            else if (DebugLog)
                UnityEngine.Debug.Log(string.Format("[FileSystem] ReadAllBytesSync done. Result: {0} filePath: {1}",
                                                    response.Result, filePath));

            // bytes may be null or partial when the result is Error.
            bytes = response.Data;
            return response.Result;
        }


        /// <summary>
        /// Callback form of WriteAllBytes. The callback gets only the CallResult, and
        /// ensureDirectoryExists defaults to false as in the Task form.
        /// </summary>
        public static async void WriteAllBytes(string filePath, byte[] bytes, Action<CallResult> callback, bool ensureDirectoryExists = false)
        {
            var response = await WriteAllBytes(filePath, bytes, ensureDirectoryExists);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Shares one Response between the directory and write steps. It is reset to Waiting
        /// between them, otherwise the second await would complete at once with the directory's
        /// result.
        /// </summary>
        public static async Task<CallResult> WriteAllBytes(string filePath, byte[] bytes, bool ensureDirectoryExists = false)
        {
            // Same initialization gate as ReadAllBytes: anything short of Operational returns
            // Error before the backend is called.
            await instance.InitializeAsync();
            if(instance.State != SystemState.Operational)
                return CallResult.Error;

            var response = new Response();

            // Either switch turns the directory step on. With both false, the write goes straight
            // to the backend, and a missing folder is left for the backend to report.
            if (ensureDirectoryExists || instance.alwaysEnsureDirectoriesExists)
            {
                // GetDirectoryName returns the containing folder, for example "saves/slot1.dat"
                // gives "saves". A bare file name gives an empty string.
                instance.implementation.DirectoryCreate(System.IO.Path.GetDirectoryName(filePath), response);
                await response;

                // A directory error ends the call before any write happens. Any other result is
                // cleared so the Response can be used again.
                if (response.Result == CallResult.Error)
                {
                    UnityEngine.Debug.LogError(string.Format("[FileSystem] Error in WriteAllBytes -> DirectoryCreate. Result: {0} filePath: {1}",
                                                             response.Result, filePath));
                    return response.Result;
                }
                else
                    response.Result = CallResult.Waiting;
            }

            // The same Response object is passed again, now holding Waiting, so the backend's
            // write result replaces the directory result.
            instance.implementation.WriteAllBytes(filePath, bytes, response);

            await response;
            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(string.Format("[FileSystem] Error in WriteAllBytes. Result: {0} filePath: {1}",
                            response.Result, filePath));
            else if (DebugLog)
                UnityEngine.Debug.Log(string.Format("[FileSystem] WriteAllBytes done. Result: {0} filePath: {1}",
                                                     response.Result, filePath));
            return response.Result;
        }

        /// <summary>
        /// Blocking form with the same reuse of the Response. It has the same spin-wait risk as
        /// ReadAllBytesSync.
        /// </summary>
        public static CallResult WriteAllBytesSync(string filePath, byte[] bytes, bool ensureDirectoryExists = false)
        {
            // Checked once with no initialization and no Locked wait. A system that has never been
            // initialized, or is shutting down, returns Error here.
            if(instance.State != SystemState.Operational)
            {
                UnityEngine.Debug.LogError("[FileSystem] Filesystem not initialized");
                return CallResult.Error;
            }

            var response = new Response();

            if (ensureDirectoryExists || instance.alwaysEnsureDirectoriesExists)
            {
                // Path.GetDirectoryName returns null for a null or root path, and that value is
                // passed to the backend as it is.
                instance.implementation.DirectoryCreate(System.IO.Path.GetDirectoryName(filePath), response);

                // Spins for the directory step. The same kind of loop then runs for the write
                // after Result is set back to Waiting; without that reset, the second loop would
                // end at once.
                while (response.Result == CallResult.Waiting)
                    Thread.Sleep(0);

                if (response.Result == CallResult.Error)
                {
                    UnityEngine.Debug.LogError(string.Format("[FileSystem] Error in WriteAllBytesSync -> DirectoryCreate. Result: {0} filePath: {1}",
                                                             response.Result, filePath));
                    // Returns the literal Error, which equals response.Result at this point.
                    return CallResult.Error;
                }
                else
                    response.Result = CallResult.Waiting;
            }

            instance.implementation.WriteAllBytes(filePath, bytes, response);

            while (response.Result == CallResult.Waiting)
                Thread.Sleep(0);

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in WriteAllBytesSync. Result: {0} filePath: {1}",
                                                         response.Result, filePath));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] WriteAllBytesSync done. Result: {0} filePath: {1}",
                                                         response.Result, filePath));
            return response.Result;
        }

        /// <summary>
        /// Callback form. The callback receives the raw CallResult, so it must know which value the
        /// backend uses for a missing file.
        /// </summary>
        public static async void Exists(string path, Action<CallResult> callback)
        {
            var response = await Exists(path);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Existence is reported through CallResult: the backend decides which value means missing.
        /// A not-Operational system also returns Error, so that case looks like a failed check.
        /// </summary>
        public static async Task<CallResult> Exists(string path)
        {
            // Same initialization gate as the other awaitable calls. A not-Operational system
            // returns Error, the same value a backend might use for a missing file.
            await instance.InitializeAsync();
            if(instance.State != SystemState.Operational)
                return CallResult.Error;

            var response = new Response();

            instance.implementation.FileExists(path, response);

            await response;

            // Unlike the other calls, an Error result is not logged here, since it may just mean
            // the file does not exist.
            if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] Exists done. Result: {0} filePath: {1}",
                                                    response.Result, path));

            // Returned unchanged, so the caller's comparison against the backend's value for a
            // missing file decides the outcome.
            return response.Result;
        }

        /// <summary>
        /// Blocking form of Exists. Like Exists, it logs no error for an Error result; only the
        /// not-initialized case writes an error line.
        /// </summary>
        public static CallResult ExistsSync(string path)
        {
             if(instance.State != SystemState.Operational)
            {
                UnityEngine.Debug.LogError("[FileSystem] Filesystem not initialized");
                return CallResult.Error;
            }
            var response = new Response();

            instance.implementation.FileExists(path, response);

            while (response.Result == CallResult.Waiting)
                Thread.Sleep(0);

            if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] ExistsSync done. Result: {0} filePath: {1}",
                                                    response.Result, path));

            return response.Result;
        }

        /// <summary>
        /// Callback form of DeleteFile, which passes the backend's CallResult straight through.
        /// </summary>
        public static async void DeleteFile(string path, Action<CallResult> callback)
        {
            var response = await DeleteFile(path);
            callback?.Invoke(response);
        }

        /// <summary>
        /// An Error from the backend is logged as an error. If the backend reports a missing file
        /// as Error, deleting an absent file therefore also writes an error line.
        /// </summary>
        public static async Task<CallResult> DeleteFile(string path)
        {
            await instance.InitializeAsync();
            if(instance.State != SystemState.Operational)
                return CallResult.Error;

            var response = new Response();

            instance.implementation.DeleteFile(path, response);
            await response;

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DeleteFile. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DeleteFile done. Result: {0} filePath: {1}",
                                                    response.Result, path));
            return response.Result;
        }

        /// <summary>
        /// Blocking delete that checks only State, without the Locked wait, then polls until the
        /// backend sets a result.
        /// </summary>
        public static CallResult DeleteFileSync(string path)
        {
            if(instance.State != SystemState.Operational)
            {
                UnityEngine.Debug.LogError("[FileSystem] Filesystem not initialized");
                return CallResult.Error;
            }

            var response = new Response();

            instance.implementation.DeleteFile(path, response);

            while (response.Result == CallResult.Waiting)
                Thread.Sleep(0);

           if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DeleteFileSync. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DeleteFileSync done. Result: {0} filePath: {1}",
                                                    response.Result, path));
            return response.Result;
        }

        #endregion

        #region DirectoriesAPI

        /// <summary>
        /// Callback form of DirectoryCreate. The path is handed on unchanged.
        /// </summary>
        public static async void DirectoryCreate(string path, Action<CallResult> callback)
        {
            var response = await DirectoryCreate(path);
            callback?.Invoke(response);
        }

        /// <summary>
        /// The path goes to the backend exactly as given. Unlike WriteAllBytes, no GetDirectoryName
        /// is applied, so callers pass the folder itself, not a file inside it.
        /// </summary>
        public static async Task<CallResult> DirectoryCreate(string path)
        {
            await instance.InitializeAsync();
            if(instance.State != SystemState.Operational)
                return CallResult.Error;

            var response = new Response();

            instance.implementation.DirectoryCreate(path, response);

            await response;

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DirectoryCreate. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DirectoryCreate done. Result: {0} filePath: {1}",
                                                    response.Result, path));

            return response.Result;
        }

        /// <summary>
        /// Blocking form of DirectoryCreate. It fails at once unless State is already Operational.
        /// </summary>
        public static CallResult DirectoryCreateSync(string path)
        {
            if(instance.State != SystemState.Operational)
            {
                UnityEngine.Debug.LogError("[FileSystem] Filesystem not initialized");
                return CallResult.Error;
            }
            var response = new Response();

            instance.implementation.DirectoryCreate(path, response);

            while (response.Result == CallResult.Waiting)
                Thread.Sleep(0);

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DirectoryCreateSync. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DirectoryCreateSync done. Result: {0} filePath: {1}",
                                                    response.Result, path));
            return response.Result;
        }

        /// <summary>
        /// Callback form of DirectoryExists, which passes the raw CallResult to the callback.
        /// </summary>
        public static async void DirectoryExists(string path, Action<CallResult> callback)
        {
            var response = await DirectoryExists(path);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Unlike Exists, an Error result here is logged as an error. A backend that reports a
        /// missing folder as Error therefore produces an error line for a plain existence check.
        /// </summary>
        public static async Task<CallResult> DirectoryExists(string path)
        {
            await instance.InitializeAsync();
            if(instance.State != SystemState.Operational)
                return CallResult.Error;

            var response = new Response();

            instance.implementation.DirectoryExists(path, response);

            await response;

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DirectoryExists. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DirectoryExists done. Result: {0} filePath: {1}",
                                                    response.Result, path));

            return response.Result;
        }

        /// <summary>
        /// Blocking form that, unlike ExistsSync, logs an Error result as an error.
        /// </summary>
        public static CallResult DirectoryExistsSync(string path)
        {
            if(instance.State != SystemState.Operational)
            {
                UnityEngine.Debug.LogError("[FileSystem] Filesystem not initialized");
                return CallResult.Error;
            }

            var response = new Response();

            instance.implementation.DirectoryExists(path, response);

            while (response.Result == CallResult.Waiting)
                Thread.Sleep(0);

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DirectoryExistsSync. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DirectoryExistsSync done. Result: {0} filePath: {1}",
                                                    response.Result, path));

            return response.Result;
        }

        /// <summary>
        /// Callback form of DirectoryDelete, with the CallResult passed straight through.
        /// </summary>
        public static async void DirectoryDelete(string path, Action<CallResult> callback)
        {
            var response = await DirectoryDelete(path);
            callback?.Invoke(response);
        }

        /// <summary>
        /// Whether the folder's contents are removed along with it is decided by the backend. This
        /// method only relays and logs the result.
        /// </summary>
        public static async Task<CallResult> DirectoryDelete(string path)
        {
            await instance.InitializeAsync();
            if(instance.State != SystemState.Operational)
                return CallResult.Error;

            var response = new Response();

            instance.implementation.DirectoryDelete(path, response);

            await response;

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DirectoryDelete. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DirectoryDelete done. Result: {0} filePath: {1}",
                                                    response.Result, path));
            return response.Result;
        }

        /// <summary>
        /// Blocking form of DirectoryDelete. It fails at once unless State is already Operational,
        /// and it does not wait on Locked.
        /// </summary>
        public static CallResult DirectoryDeleteSync(string path)
        {
             if(instance.State != SystemState.Operational)
            {
                UnityEngine.Debug.LogError("[FileSystem] Filesystem not initialized");
                return CallResult.Error;
            }
            var response = new Response();

            instance.implementation.DirectoryDelete(path, response);

            while (response.Result == CallResult.Waiting)
                Thread.Sleep(0);

            if (response.Result == CallResult.Error)
                UnityEngine.Debug.LogError(String.Format("[FileSystem] Error in DirectoryDeleteSync. Result: {0} filePath: {1}",
                                                         response.Result, path));
            else if (DebugLog)
                UnityEngine.Debug.Log(String.Format("[FileSystem] DirectoryDeleteSync done. Result: {0} filePath: {1}",
                                                    response.Result, path));
            return response.Result;
        }
        #endregion
    }
}
