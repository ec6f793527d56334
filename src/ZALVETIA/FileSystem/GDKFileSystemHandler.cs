/*
 * Handler with the fixed user path "Root". Initialize, DeInitialize, DirectoryCreate,
 * DirectoryExists, FileExists, DeleteFile and both byte transfers report Failed right away without
 * touching any storage.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;
  using System;

  public class GDKFileSystemHandler : FileSystemImplementationBase
  {
    public override string UserSpecificPath { get { return "Root"; } }

    public override void Initialize(Response response)
    {
      // Failed here is the only signal a caller gets that this handler cannot be set up.
      response.Result = CallResult.Failed;
    }

    public override void DeInitialize(Response response)
    {
      response.Result = CallResult.Failed;
    }

    public override void DirectoryCreate(string path, Response response)
    {
      response.Result = CallResult.Failed;
    }

    public override void DirectoryDelete(string path, Response response)
    {
      throw new NotImplementedException();
    }

    public override void DirectoryExists(string path, Response response)
    {
      // Because existence is reported as Succeeded or Failed, this reads the same as "directory
      // not there".
      response.Result = CallResult.Failed;
    }

    public override void FileExists(string filePath, Response response)
    {
      // As with DirectoryExists, Failed reads the same as "file not there".
      response.Result = CallResult.Failed;
    }

    public override void DeleteFile(string filePath, Response response)
    {
      response.Result = CallResult.Failed;
    }

    public override void ReadAllBytes(string filePath, Response_Data response)
    {
      response.Result = CallResult.Failed;
    }

    public override void WriteAllBytes(string filePath, byte[] bytes, Response response)
    {
      response.Result = CallResult.Failed;    
    }
  }
}
