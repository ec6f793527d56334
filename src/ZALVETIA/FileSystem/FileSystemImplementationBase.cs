/*
 * Abstract ScriptableObject base that lets each platform handler be created as a Unity asset and
 * still be used through IFileSystemImplementation. It adds no behaviour of its own: every member
 * is abstract, and each subclass supplies the storage-specific logic.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;
  using UnityEngine;

  public abstract class FileSystemImplementationBase : ScriptableObject, IFileSystemImplementation
  {
    public abstract string UserSpecificPath { get; }

    public abstract void DeInitialize(Response response);

    public abstract void DeleteFile(string filePath, Response response);

    public abstract void DirectoryCreate(string path, Response response);

    public abstract void DirectoryDelete(string path, Response response);

    public abstract void DirectoryExists(string path, Response response);

    public abstract void FileExists(string filePath, Response response);

    public abstract void Initialize(Response response);

    public abstract void ReadAllBytes(string filePath, Response_Data response);

    public abstract void WriteAllBytes(string filePath, byte[] bytes, Response response);
  }
}
