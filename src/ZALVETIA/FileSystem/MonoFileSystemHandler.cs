/*
 * Handler backed by System.IO under Unity's persistent data folder. RootPath joins relative names
 * to that folder and passes rooted paths through unchanged. Each operation runs synchronously and
 * reports its outcome through the response's Result. Initialize and DeInitialize need no setup, so
 * they simply succeed.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;
  using System;
  using System.IO;
  using UnityEngine;

  public class MonoFileSystemHandler : FileSystemImplementationBase
  {
    /// <summary>
    /// The trailing '/' lets RootPath join a relative name by plain concatenation.
    /// </summary>
    public override string UserSpecificPath { get { return Application.persistentDataPath + "/"; } }

    public override void Initialize(Response container)
    {
      container.Result = CallResult.Succeeded; 
    }

    public override void DeInitialize(Response container)
    {
      container.Result = CallResult.Succeeded;
    }

    /// <summary>
    /// For example, "saves/slot1.dat" becomes the data path plus "/saves/slot1.dat", while
    /// "/tmp/x.dat" is returned as given.
    /// </summary>
    private string RootPath(string path)
    {
      if (!Path.IsPathRooted(path))
      {
        return (UserSpecificPath + path);
      }

      return path;
    }

    public override void WriteAllBytes(string fileName, byte[] bytes, Response container)
    {
      fileName = RootPath(fileName);
      // File.WriteAllBytes does not create missing folders, so the parent folder is made first.
      var folder = System.IO.Path.GetDirectoryName(fileName);
      if (!System.IO.Directory.Exists(folder))
        System.IO.Directory.CreateDirectory(folder);

      System.IO.File.WriteAllBytes(RootPath(fileName), bytes);
      container.Result = CallResult.Succeeded;
    }

    public override void ReadAllBytes(string fileName, Response_Data container)
    {
      try
      {
        // On any failure, such as a missing file, the error is logged and Failed is reported, and
        // Data keeps whatever value it had before.
        container.Data = System.IO.File.ReadAllBytes(RootPath(fileName));
        container.Result = CallResult.Succeeded;
      }
      catch (System.Exception ex)
      {
        Debug.LogError(string.Format("[MonoFileSystemHandler]: {0}", ex));
        container.Result = CallResult.Failed;
      }
    }

    public override void DeleteFile(string fileName, Response container)
    {
      // File.Delete does not throw for a missing file in an existing folder, so deleting an absent
      // file still reports success.
      System.IO.File.Delete(RootPath(fileName));
      container.Result = CallResult.Succeeded;
    }

    public override void FileExists(string path, Response container)
    {
      container.Result = System.IO.File.Exists(RootPath(path)) ? CallResult.Succeeded : CallResult.Failed;
    }

    public override void DirectoryCreate(string path, Response container)
    {
      path = RootPath(path);

      // Any I/O error becomes Failed, and a directory that already exists counts as success.
      try
      {
        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }

        container.Result = CallResult.Succeeded;
      }
      catch (Exception)
      {
        container.Result = CallResult.Failed;
      }

    }

    public override void DirectoryExists(string path, Response container)
    {
      path = RootPath(path);
      container.Result = Directory.Exists(path) ? CallResult.Succeeded : CallResult.Failed;
    }

    public override void DirectoryDelete(string path, Response container)
    {
      path = RootPath(path);
      // Passing true removes the folder together with all its files and subfolders.
      Directory.Delete(path, true);
      container.Result = CallResult.Succeeded;
    }
  }
}
