/*
 * Handler whose user path is the mount-style prefix "saveData:/", built once into a static field
 * from the mount name. Writing, reading, deleting and creating or deleting directories report
 * Failed. Both existence checks go through private helpers that return false, so they also end up
 * reporting Failed.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;

  public class SwitchFileSystemHandler : FileSystemImplementationBase
  {
    const string mountName = "saveData";
    /// <summary>
    /// Evaluated once per type, giving "saveData:/", which UserSpecificPath returns on every call.
    /// </summary>
    static string saveDataPath = mountName + ":/";
    public override string UserSpecificPath { get { return saveDataPath; } }

    public override void Initialize(Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override void DeInitialize(Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override void WriteAllBytes(string fileName, byte[] bytes, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override void ReadAllBytes(string fileName, Response_Data container)
    {
      container.Result = CallResult.Failed;
    }

    public override void DeleteFile(string path, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override void FileExists(string fileName, Response container)
    {
      // Maps the helper's bool onto the Succeeded/Failed convention that the other handlers use
      // for existence.
      container.Result = _Exists(fileName) ? CallResult.Succeeded : CallResult.Failed;
    }

    /// <summary>
    /// Returns false for every path, so FileExists always reports Failed.
    /// </summary>
    bool _Exists(string path)
    {
      return false;
    }

    public override void DirectoryCreate(string path, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override void DirectoryExists(string path, Response container)
    {
      // Same mapping as FileExists, here for directories.
      container.Result = _DirectoryExists(path) ? CallResult.Succeeded : CallResult.Failed;
    }

    /// <summary>
    /// Returns false for every path, so DirectoryExists always reports Failed.
    /// </summary>
    bool _DirectoryExists(string path)
    {
      return false;
    }

    public override void DirectoryDelete(string path, Response container)
    {
      container.Result = CallResult.Failed;
    }
  }
}
