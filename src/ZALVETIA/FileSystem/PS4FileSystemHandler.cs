/*
 * Handler with an empty user path whose operations all report Failed. The async void overrides
 * contain no await, so each one sets Result synchronously and returns only after doing so; callers
 * can read the response immediately.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;


  public class PS4FileSystemHandler : FileSystemImplementationBase
  {
    /// <summary>
    /// Empty, so any name joined to it stays unchanged.
    /// </summary>
    public override string UserSpecificPath { get { return ""; } }


    public override void Initialize(Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override void DeInitialize(Response container)
    {
      container.Result = CallResult.Failed;
    }

    /// <summary>
    /// No await inside, so the method completes before returning, and Data is never set.
    /// </summary>
    public override async void ReadAllBytes(string filePath, Response_Data container)
    {
      container.Result = CallResult.Failed;
    }

    public override async void WriteAllBytes(string filePath, byte[] bytes, Response container)
    {
      container.Result = CallResult.Failed;
    }

    /// <summary>
    /// Failed is what an existence check reports for "not found".
    /// </summary>
    public override async void FileExists(string filePath, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override async void DeleteFile(string filePath, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override async void DirectoryExists(string path, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override async void DirectoryCreate(string path, Response container)
    {
      container.Result = CallResult.Failed;
    }

    public override async void DirectoryDelete(string path, Response container)
    {
      container.Result = CallResult.Failed;
    }

  }
}
