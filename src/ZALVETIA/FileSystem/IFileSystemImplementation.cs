/*
 * Defines the contract each platform storage handler implements. Results come back through the
 * passed Response, or through Response_Data for reads, rather than as return values. The handlers
 * in this code report existence checks as Succeeded or Failed. A second interface covers the
 * dialog that settles a local/cloud save conflict.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;

  public interface IFileSystemImplementation
  {
    string UserSpecificPath {get;}
    void Initialize(Response response);
    void DeInitialize(Response response);
    void WriteAllBytes(string filePath, byte[] bytes, Response response);
    void ReadAllBytes(string filePath, Response_Data response);
    void DeleteFile(string filePath, Response response);
    void FileExists(string filePath, Response response);
    void DirectoryCreate(string path, Response response);
    void DirectoryExists(string path, Response response);
    void DirectoryDelete(string path, Response response);
  }

  public interface IiCloudDialogEventHandler
  {
    /// <summary>
    /// The iCloud handler treats Succeeded as "take the cloud file" and Failed as "keep the local
    /// file".
    /// </summary>
    void ShowDialog(ContentWithTail localFile, ContentWithTail cloudFile, Response response);
  }
}
