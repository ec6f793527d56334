using System.IO;
using System.Threading.Tasks;
using ZALVETIA.Essentials;

namespace ZALVETIA.FileSystem
{
    /// <summary>
    /// Helpers built on FileSystem calls.
    /// </summary>
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Reads the whole file into memory and then writes it. If the read fails, the destination
        /// is left untouched.
        /// </summary>
        public static async Task<CallResult> CopyFileAsync(string source, string destination)
        {
            var readResponse = await FileSystem.ReadAllBytes(source);
            if (readResponse.Result == CallResult.Error)
                return CallResult.Error;

            if (await FileSystem.WriteAllBytes(destination, readResponse.Data) == CallResult.Error)
                return CallResult.Error;

            return CallResult.Success;
        }

        public static async Task<CallResult> MoveFileAsync(string source, string destination)
        {
            try
            {
                // Deletes the destination first, because File.Move throws when the destination
                // already exists; only when the source is there to move, so a failed move keeps it.
                // The DeleteFile result is ignored, so a missing destination does not stop the move.
                if (File.Exists(source))
                    await FileSystem.DeleteFile(destination);
                // File.Move bypasses the pluggable backend and works on the local disk directly.
                // When it throws, the copy-and-delete path below is used instead.
                File.Move(source, destination);
                return CallResult.Success;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogErrorFormat("[FileSystemExtensions]: Error moving file. Using Read-Write approach. {0}", e);
            }

            // read then delete approach
            if (await CopyFileAsync(source, destination) == CallResult.Success)
                return await FileSystem.DeleteFile(source);

            return CallResult.Error;
        }
    }
}
