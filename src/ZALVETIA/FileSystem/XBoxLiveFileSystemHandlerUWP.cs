/*
 * Implements the storage contract directly instead of through the ScriptableObject base, so it is
 * an ordinary internal class rather than a Unity asset. Its user path and UserID are empty.
 * Initialize, DeInitialize and the file read, write, delete and existence calls report Failed.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;
  using System;

  class XBoxLiveFileSystemHandlerUWP : IFileSystemImplementation
  {
    /// <summary>
    /// Empty, so names given to the handler are not prefixed.
    /// </summary>
    public string UserSpecificPath { get { return ""; } }

    /// <summary>
    /// Like UserSpecificPath, this is an empty string.
    /// </summary>
    public string UserID { get { return ""; } }

    public bool Locked { get { throw new NotImplementedException(); } }

    public void Initialize(Response container)
    {
      container.Result = CallResult.Failed;
    }

    public void DeInitialize(Response container)
    {
      container.Result = CallResult.Failed;
    }

    public void WriteAllBytes(string fileName, byte[] bytes, Response container)
    {
      container.Result = CallResult.Failed;
    }

    /// <summary>
    /// Data is left unset and Failed is reported.
    /// </summary>
    public void ReadAllBytes(string fileName, Response_Data container)
    {
      container.Result = CallResult.Failed;
    }

    public void DeleteFile(string fileName, Response container)
    {
      container.Result = CallResult.Failed;
    }

    /// <summary>
    /// Existence is reported as Failed, the same answer as "file missing".
    /// </summary>
    public void FileExists(string fileName, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public void DirectoryCreate(string path, Response container)
    {
      throw new NotImplementedException();
    }

    public void DirectoryExists(string path, Response container)
    {
      throw new NotImplementedException();
    }

    public void DirectoryDelete(string path, Response container)
    {
      throw new NotImplementedException();
    }
  }
}
