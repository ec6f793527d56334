/*
 * Keeps game saves in the persistent data folder and mirrors them to iCloud. Each write gets a
 * fixed-size Tail appended to it, holding a content checksum, a UTC timestamp and the device name.
 * ContentWithTail splits and joins payload and tail, Tail packs the 276-byte block, and
 * CloudHistory keeps in PlayerPrefs the recent tails this device wrote or settled. When the cloud
 * becomes available or changes, the handler compares the master file's local and cloud tails. It
 * then does nothing, uploads the local copy, or asks the user which copy wins. While that sync
 * runs, the syncingCloud flag makes the read, write, delete and existence operations report
 * Failed.
 */
namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;
  using System;
  using System.Globalization;
  using System.IO;
  using UnityEngine;

  /// <summary>
  /// Per-file history kept under the key "CHK_" plus the file name, as a string of decimal entries
  /// each ending in '|', such as "123|4567|". Each entry is the checksum of a tail's 8 timestamp
  /// bytes, computed with the content checksum passed as the second argument. Two tails with the
  /// same content but different timestamps therefore give different entries.
  /// </summary>
  public static class CloudHistory
  {
    const char terminator = '|';    // separator for sequence of strings
    /// <summary>
    /// Only the newest 20 entries are kept: with 20 stored, adding a 21st drops the oldest.
    /// </summary>
    const int maximumCount = 20;
    static string GetPlayerPrefsKey(string fileName) { return "CHK_" + fileName; }

    public static bool ContainsChecksum(string fileName, Tail tail)
    {
      // ToBinary also encodes DateTimeKind, so the same instant stored as Utc and as Local yields
      // different bytes and a different entry.
      var timestampBytes = BitConverter.GetBytes(tail.timestamp.ToBinary());
      var timestampChecksum = Essentials.Math.Adler32.ComputeChecksum(timestampBytes, tail.contentChecksum);
      var key = GetPlayerPrefsKey(fileName);
      var contentTimeStampChecksumsString = PlayerPrefs.GetString(key, "");
      // The "d" format with the invariant culture gives plain digits, so entries compare the same
      // on any device locale.
      var entryWithTerminator = timestampChecksum.ToString("d", CultureInfo.InvariantCulture) + terminator;
      return Contains(contentTimeStampChecksumsString, entryWithTerminator);
    }

    /// <summary>
    /// Records a tail as synced: its entry (as in ContainsChecksum) is appended unless already
    /// there, and only the newest maximumCount entries are kept.
    /// </summary>
    public static void UpdateChecksum(string fileName, Tail tail)
    {
      var timestampBytes = BitConverter.GetBytes(tail.timestamp.ToBinary());
      var timestampChecksum = Essentials.Math.Adler32.ComputeChecksum(timestampBytes, tail.contentChecksum);
      var key = GetPlayerPrefsKey(fileName);
      var contentTimeStampChecksumsString = PlayerPrefs.GetString(key, "");
      var entryWithTerminator = timestampChecksum.ToString("d", CultureInfo.InvariantCulture) + terminator;
      // When the entry is already recorded, the early return keeps the order and avoids a
      // duplicate taking one of the 20 slots.
      if (Contains(contentTimeStampChecksumsString, entryWithTerminator))
        return;
      // RemoveEmptyEntries drops the empty piece after the final '|'. For example, "5|7|" plus
      // "9|" splits into 5, 7 and 9.
      var entries = (contentTimeStampChecksumsString + entryWithTerminator).Split(terminator, StringSplitOptions.RemoveEmptyEntries);
      // With 23 entries, start is 3 and entries 3 to 22 are kept. With 20 or fewer, start is 0 and
      // nothing is dropped.
      var start = Math.Max(0, entries.Length - maximumCount);
      // The trailing '|' is added back so every entry, the last one included, ends in the
      // terminator that Contains searches for.
      PlayerPrefs.SetString(key, string.Join(terminator, entries, start, entries.Length - start) + terminator);
      // Saved at once so the history is on disk right after each sync step.
      PlayerPrefs.Save();
    }

    /// <summary>
    /// Matches only whole entries: a hit counts when it starts the string or follows '|'. For
    /// example, in "123|45|" the entry "23|" is found at index 1 after '1', so the search resumes
    /// at 4, finds nothing and returns false. An empty history returns false without searching.
    /// </summary>
    static bool Contains(string contentTimeStampChecksumsString, string entryWithTerminator)
    {
      int start = 0;
      while (start >= 0 && start < contentTimeStampChecksumsString.Length)
      {
        var index = contentTimeStampChecksumsString.IndexOf(entryWithTerminator, start, StringComparison.InvariantCulture);
        if (index == -1)
          return false;
        if (index == 0 || IsTerminator(contentTimeStampChecksumsString[index - 1]))
          return true;
        start = index + entryWithTerminator.Length;
      }
      return false;
    }

    static bool IsTerminator(char c)
    {
      return c == terminator;
    }
  }

  /// <summary>
  /// A save split into its payload and an optional Tail. The tail is null when the bytes carried
  /// none or it could not be parsed.
  /// </summary>
  public class ContentWithTail
  {
    public byte[] content;
    public Tail tail;

    /// <summary>
    /// The getter builds a new array of the payload followed by the 276-byte tail, so 1000 payload
    /// bytes give 1276. It throws InvalidOperationException when tail is null, so callers must set
    /// a tail first. The setter takes the last Tail.tailSize bytes as the tail and the rest as
    /// payload.
    /// </summary>
    public byte[] contentWithTail
    {
      get
      {
        if (tail == null)
          throw new InvalidOperationException();

        var contentWithTail = new byte[content.Length + Tail.tailSize];
        Array.Copy(content, contentWithTail, content.Length);
        Tail.Serialize(tail, contentWithTail, content.Length);
        return contentWithTail;
      }

      set
      {
        var contentLength = value.Length - Tail.tailSize;
        content = new byte[contentLength];
        Array.Copy(value, content, contentLength);
        tail = Tail.Deserialize(value, contentLength);
      }
    }

    /// <summary>
    /// Never returns null. Null input becomes an empty payload. A file without the header, or one
    /// whose tail fails to parse, is returned whole as payload with a null tail, so saves written
    /// without a tail still load.
    /// </summary>
    public static ContentWithTail GetContentWithTailOrWithout(byte[] file)
    {
      if (file == null)
        file = new byte[0];

      const bool log = true;

      if (!Tail.HasTail(file))
      {
        if (log)
          iCloudFileSystemHandler.Log("Could not find tail");
        return new ContentWithTail { content = file, tail = null };
      }

      // Parsing can still throw after the header matched, for example DateTime.FromBinary on an
      // out-of-range value, so it falls back to the tail-less result.
      try
      {
        return new ContentWithTail { contentWithTail = file };
      }
      catch
      {
        if (log)
          iCloudFileSystemHandler.Log("Could not parse tail");
        return new ContentWithTail { content = file, tail = null };
      }
    }

    public override string ToString()
    {
      // A missing tail shows as "? ? ?"; otherwise the byte count includes the 276 tail bytes.
      if (tail == null)
        return "? ? ? " + content.Length + " bytes";
      return tail.deviceName + " " + tail.timestamp.ToSortableUtcStringFast() + " " + tail.contentChecksum + "  " + contentWithTail.Length + " bytes";
    }

    /// <summary>
    /// Gives a tail-less payload a fresh tail from its own content, the current UTC time and this
    /// device, as is done before uploading it.
    /// </summary>
    public void SetLocalTail()
    {
      tail = new Tail
      {
        contentChecksum = Essentials.Math.Adler32.ComputeChecksum(content, 1),
        timestamp = DateTime.UtcNow,
        deviceName = Tail.GetDeviceName(),
      };
    }

    /// <summary>
    /// Keeps the existing content checksum and only restamps the time and device. This needs a
    /// non-null tail, which is why callers use SetLocalTail when there is none.
    /// </summary>
    public void UpdateTailToLocal()
    {
      tail.timestamp = DateTime.UtcNow;
      tail.deviceName = Tail.GetDeviceName();
    }
  }

  /// <summary>
  /// Base for the scene component that shows the conflict dialog. Its ShowDialog must set the
  /// response's Result: Succeeded takes the cloud file and Failed keeps the local one.
  /// </summary>
  public abstract class AiCloudDialogEventHandler : InitializationBehaviour, IiCloudDialogEventHandler
  {
    public abstract void ShowDialog(ContentWithTail localFile, ContentWithTail cloudFile, Response response);
  }
}

namespace ZALVETIA.FileSystem
{
  using ZALVETIA.Essentials;
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Threading.Tasks;
  using UnityEngine;

  /// <summary>
  /// Cloud-side store that iCloudFileSystemHandler uses through its prime31ICloud field for writes,
  /// reads, deletes, existence checks and the two change events. Names given to it are the same
  /// relative names used under the local user folder.
  /// </summary>
  public class Prime31ICloud : MonoBehaviour
  {
    public string icloudContainerPath { get; private set; }
    Boolean? isFileSystemAvailable;
    bool wasFileSystemAvailable;
    public event System.Action              FileSystemChanged;
    /// <summary>
    /// The handler subscribes to both events as sync triggers. The bool carries the new
    /// availability.
    /// </summary>
    public event System.Action<bool>        FileSystemAvailabilityChanged;
    public bool FileSystemIsAvailable { get { return false; } }
    bool isInitialized = false;

    void MakeSureiCloudManagerIsInitialized()
    {

    }

    public void Initialize()
    {
    }

    public void DeInitialize()
    {

    }

    public void WriteAllBytes(string filename, byte[] bytes)
    {
    }

    /// <summary>
    /// Reports through the response instead of a return value so the handler can await it.
    /// </summary>
    public async void ReadAllBytes(string filename, Response_Data response)
    {
      response.Result = CallResult.Failed;
    }

    public void Delete(string filename)
    {
    }

    public bool Exists(string filename)
    {
      return false;
    }
  }

  /// <summary>
  /// Fixed 276-byte block at the very end of a save: an 8-byte header, a 4-byte content checksum,
  /// an 8-byte timestamp from DateTime.ToBinary, then 256 bytes holding up to 64 device-name
  /// characters as UTF-32, zero-padded.
  /// </summary>
  public class Tail
  {
    const int headerSize = 8;
    const int checksumSize = sizeof(uint); // 4
    const int timestampSize = sizeof(long); // 8
    const int maximumDeviceNameLength = 64;
    /// <summary>
    /// Four bytes per UTF-32 character times 64 characters gives 256 bytes, so tailSize is 8 + 4 +
    /// 8 + 256 = 276.
    /// </summary>
    const int deviceNameSize = sizeof(UInt32) * maximumDeviceNameLength;
    public const int tailSize = headerSize + checksumSize + timestampSize + deviceNameSize;
    /// <summary>
    /// HasTail looks for these bytes at the start of the tail. Changing them would make existing
    /// saves read as tail-less.
    /// </summary>
    static readonly byte[] header = new byte[] {0xde, 0xad, 0xbe, 0xef, 0xde, 0xad, 0xc0, 0xde};
    /// <summary>
    /// Little-endian UTF-32 with no byte order mark and no exception on invalid characters, so
    /// every character takes exactly 4 bytes.
    /// </summary>
    static readonly System.Text.UTF32Encoding littleEndianUtf32Encoding = new System.Text.UTF32Encoding(false, false, false); 


    /// <summary>
    /// Checks only the 8 header bytes at length minus 276. For example, a 1000-byte file must carry
    /// the header at indices 724 to 731. Null or shorter input has no tail.
    /// </summary>
    public static bool HasTail(byte[] bytes)
    {
      if (bytes == null || bytes.Length < tailSize)
        return false;
      var headerStart = bytes.Length - (tailSize);
      for (var i = 0; i < header.Length; i++)
        if (bytes[headerStart + i] != header[i])
          return false;
      return true;
    }

    /// <summary>
    /// Reads fields at fixed offsets from startIndex: the checksum at +8, the timestamp at +12 and
    /// the name at +20. BitConverter uses the machine's byte order, as Serialize does. The zero
    /// padding is trimmed off the name.
    /// </summary>
    public static Tail Deserialize(byte[] bytes, int startIndex)
    {
      Tail tail = new Tail();
      var checksumStart = startIndex + headerSize;
      var timestampStart = checksumStart + checksumSize;
      var deviceNameStart = timestampStart + timestampSize;
      tail.contentChecksum = BitConverter.ToUInt32(bytes, checksumStart);
      tail.timestamp = DateTime.FromBinary(BitConverter.ToInt64(bytes, timestampStart));
      tail.deviceName = littleEndianUtf32Encoding.GetString(bytes, deviceNameStart, deviceNameSize).TrimEnd('\0');
      return tail;
    }

    /// <summary>
    /// Writes exactly tailSize bytes at startIndex into a buffer the caller has sized. The name is
    /// first encoded into a zeroed 256-byte array, so a shorter name leaves trailing zeros that
    /// Deserialize trims.
    /// </summary>
    public static void Serialize(Tail tail, byte[] buffer, int startIndex)
    {
      var index = startIndex;
      Array.Copy(header, 0, buffer, index, headerSize);
      index += headerSize;
      Array.Copy(BitConverter.GetBytes(tail.contentChecksum), 0, buffer, index, checksumSize);
      index += checksumSize;
      Array.Copy(BitConverter.GetBytes(tail.timestamp.ToBinary()), 0, buffer, index, timestampSize);
      index += timestampSize;
      var deviceName = new byte[deviceNameSize];
      littleEndianUtf32Encoding.GetBytes(tail.deviceName, 0, tail.deviceName.Length, deviceName, 0);
      Array.Copy(deviceName, 0, buffer, index, deviceNameSize);
    }

    string _deviceName;
    public string deviceName {
      get
      {
        return _deviceName;
      }

      set
      {
        if (value == _deviceName)
          return;
        // Names are cut to 64 UTF-16 characters, which encode to at most 256 UTF-32 bytes, so
        // Serialize can always fit them.
        _deviceName = value.Substring(0, Mathf.Min(value.Length, maximumDeviceNameLength));
      }
    }

    public uint contentChecksum;
    public DateTime timestamp;

    public static string GetDeviceName()
    {
      return SystemInfo.deviceName;
    }
  }

  public class iCloudFileSystemHandler : FileSystemImplementationBase
  {
    /// <summary>
    /// The one save file that sync compares and settles with the cloud. Other files are only
    /// mirrored when written.
    /// </summary>
    [SerializeField] string masterFile;
    [SerializeField] bool     enableCloud = true;
    /// <summary>
    /// Cached on first use. Backslashes become '/' and a trailing '/' is added, so file names can
    /// be appended directly and GetRelativePath can build URIs from the result.
    /// </summary>
    string _userSpecificPath;
    Prime31ICloud prime31ICloud;
    AiCloudDialogEventHandler dialogEventHandler;
    /// <summary>
    /// The content checksum of each file's last write in this session.
    /// </summary>
    readonly Dictionary<string, uint> previousContentChecksums = new Dictionary<string, uint>();
    /// <summary>
    /// True while a sync of the master file is running. Operations that find it set report Failed
    /// without touching any files.
    /// </summary>
    bool syncingCloud;
    public override string UserSpecificPath
    {
      get
      {
        if (String.IsNullOrEmpty(_userSpecificPath))
          _userSpecificPath = Application.persistentDataPath.Replace('\\', '/') + "/";
        return _userSpecificPath;
      }
    }

    /// <summary>
    /// Only logs and reports Failed. It has no await, so it finishes before returning.
    /// </summary>
    public override async void Initialize(Response container)
    {
      Log("Initializing iCloud Filesystem");
      container.Result = CallResult.Failed;
    }

    /// <summary>
    /// Both sync handlers are detached before the cloud wrapper shuts down, so its events can no
    /// longer start a sync.
    /// </summary>
    public override void DeInitialize(Response container)
    {
      prime31ICloud.FileSystemChanged             -= FileSystemBecameAvailableOrContentChanged;
      prime31ICloud.FileSystemAvailabilityChanged -= OnFileSystemAvailabilityChanged;
      prime31ICloud.DeInitialize();
      container.Result = CallResult.Succeeded;
    }

    /// <summary>
    /// Awaits the user's choice, then writes the same bytes to local and cloud so the next sync
    /// sees equal tails and stops at "Local == Cloud".
    /// </summary>
    async Task ShowDialog(ContentWithTail localFile, ContentWithTail cloudFile, bool isAfterInitialization)
    {
      Log("Showing dialog");
      Response             dialogResponse = new Response();
      dialogEventHandler.ShowDialog(localFile, cloudFile, dialogResponse);
      await dialogResponse;
      Log("Decision: " + (dialogResponse.Result == CallResult.Succeeded ? "use cloud-file" : "use local-file"));
      if (dialogResponse.Result == CallResult.Failed)
      {
        // Local → cloud
        Log("Local → Cloud");
        // The overwritten cloud version goes into history, so a later sync that still reads it
        // uploads the local copy instead of asking again.
        if (cloudFile.tail != null)
          CloudHistory.UpdateChecksum(masterFile, cloudFile.tail);

        // contentWithTail throws without a tail, so a tail-less local save gets one here.
        if (localFile.tail == null)
          localFile.SetLocalTail();

        WriteToCloudAndLocal(masterFile, localFile.contentWithTail);

        CloudHistory.UpdateChecksum(masterFile, localFile.tail);
      }
      else
      {
        // Cloud → local
        Log("Cloud → Local");

        // The cloud payload keeps its checksum but takes this device and the current time, so both
        // copies share one new tail.
        if (cloudFile.tail == null)
          cloudFile.SetLocalTail();
        else
          cloudFile.UpdateTailToLocal();

        WriteToCloudAndLocal(masterFile, cloudFile.contentWithTail);
        AppRestarter.Restart(0);
      }
    }


    public override void WriteAllBytes(string fileName, byte[] content, Response container)
    {
      // As in every file operation of this handler, a running sync makes the call report Failed
      // without touching anything.
      if (syncingCloud)
      {
        LogIgnoreBecauseOfState("WriteAllBytes");
        container.Result = CallResult.Failed;
        return;
      }
      // Writes are skipped when the content checksum matches the last write of this file in this
      // session and the file is still there.
      var newChecksum = Essentials.Math.Adler32.ComputeChecksum(content, 1);
      if (previousContentChecksums.TryGetValue(fileName, out var previousChecksum) && previousChecksum == newChecksum && File.Exists(UserSpecificPath + fileName))
      {
        Log("File has not changed.");
        container.Result = CallResult.Succeeded;
        return;
      }
      // The tail reuses newChecksum, so the content is hashed only once.
      var localFile = new ContentWithTail
      {
        content = content,
        tail = new Tail
        {
          contentChecksum = newChecksum,
          timestamp = DateTime.UtcNow,
          deviceName = Tail.GetDeviceName(),
        }
      };
      LogFile("Local", localFile);
      // Built once and used for both copies, so cloud and local bytes carry the identical tail.
      var contentWithTail = localFile.contentWithTail;
      // File.WriteAllBytes does not create folders, so the parent folder is made first.
      var folder = Path.GetDirectoryName(UserSpecificPath + fileName);
      if (!Directory.Exists(folder))
        Directory.CreateDirectory(folder);
      // The cloud write and the history entry happen only while the cloud is available; the local
      // write below always happens.
      if (prime31ICloud.FileSystemIsAvailable)
      {
        prime31ICloud.WriteAllBytes(fileName, contentWithTail);
        CloudHistory.UpdateChecksum(fileName, localFile.tail);
      }
      WriteToLocal(fileName, contentWithTail);
      // Recorded only after the local write, so a write that throws is not treated as unchanged on
      // the next call.
      previousContentChecksums[fileName] = newChecksum;
      container.Result = CallResult.Succeeded;
    }

    void WriteToLocal(string fileName, byte[] contentWithTail)
    {
      File.WriteAllBytes(UserSpecificPath + fileName, contentWithTail);
    }

    void WriteToCloudAndLocal(string filename, byte[] contentWithTail)
    {
      prime31ICloud.WriteAllBytes(filename, contentWithTail);
      WriteToLocal(filename, contentWithTail);
    }

    public override void ReadAllBytes(string fileName, Response_Data container)
    {
      if (syncingCloud)
      {
        LogIgnoreBecauseOfState("ReadAllBytes");
        container.Result = CallResult.Failed;
        return;
      }
      // The game gets its save back without the tail WriteAllBytes appended.
      container.Data = ContentWithTail.GetContentWithTailOrWithout(File.ReadAllBytes(UserSpecificPath + fileName)).content;
      container.Result = CallResult.Succeeded;
    }

    public override void DeleteFile(string fileName, Response container)
    {
      if (syncingCloud)
      {
        LogIgnoreBecauseOfState("DeleteFile");
        container.Result = CallResult.Failed;
        return;
      }
      var absolutePath = UserSpecificPath + fileName;
      // A missing local file counts as already deleted, and the cloud is not touched.
      if (!File.Exists(absolutePath))
      {
        container.Result = CallResult.Succeeded;
        return;
      }
      File.Delete(absolutePath);
      // The local file, the primary store, is gone; without the cloud there is nothing more to delete.
      if (!prime31ICloud.FileSystemIsAvailable)
      {
        container.Result = CallResult.Succeeded;
        return;
      }
      // The cloud is addressed by the path relative to the user folder, for example "saves/a.dat".
      var relativePath = GetRelativePath(absolutePath);
      Debug.Log("Cloud: Deleting " + relativePath.Quoted() + " " + DateTime.Now);
      prime31ICloud.Delete(relativePath);
      container.Result = CallResult.Succeeded;
    }

    public override void FileExists(string fileName, Response container)
    {
      if (syncingCloud)
      {
        LogIgnoreBecauseOfState("FileExists");
        container.Result = CallResult.Failed;
        return;
      }
      // Checks only the local copy.
      container.Result = File.Exists(UserSpecificPath + fileName) ? CallResult.Succeeded : CallResult.Failed;
    }

    public override void DirectoryCreate(string path, Response container)
    {
      if (syncingCloud)
      {
        LogIgnoreBecauseOfState("DirectoryCreate");
        container.Result = CallResult.Failed;
        return;
      }
      // CreateDirectory also makes any missing parent folders.
      if (!Directory.Exists(UserSpecificPath + path))
      {
        Directory.CreateDirectory(UserSpecificPath + path);
      }
      container.Result = CallResult.Succeeded;
    }

    public override void DirectoryExists(string path, Response container)
    {
      if (syncingCloud)
      {
        LogIgnoreBecauseOfState("DirectoryExists");
        container.Result = CallResult.Failed;
        return;
      }

      container.Result = Directory.Exists(UserSpecificPath + path) ? CallResult.Succeeded : CallResult.Failed;
    }

    public override void DirectoryDelete(string path, Response container)
    {
      if (syncingCloud)
      {
        LogIgnoreBecauseOfState("DirectoryDelete");
        container.Result = CallResult.Failed;
        return;
      }

      if (Directory.Exists(UserSpecificPath + path))
      {
      // Files are listed recursively and removed from the cloud one by one. This happens before
      // the local folder is deleted, because the list is built from the local files.
      var files = Directory.GetFiles(UserSpecificPath + path, "*", SearchOption.AllDirectories);
        foreach (var file in files)
        {
        var fileName = GetRelativePath(file);
          Log("Deleting " + fileName.Quoted() + " " + DateTime.Now);
          prime31ICloud.Delete(fileName);
        }
        // Passing true removes all local contents, subfolders included.
        Directory.Delete(UserSpecificPath + path, true);
      }
      container.Result = CallResult.Succeeded;
    }

    void OnFileSystemAvailabilityChanged(bool isAvailable)
    {
      // Only a change to available starts a sync; losing the cloud is just logged.
      if (isAvailable)
      {
        Log("Cloud became available");
        FileSystemBecameAvailableOrContentChanged();
      }
      else
      {
        Log("Cloud became unavailable");
      }
    }

    /// <summary>
    /// async void: exceptions are not seen by any caller. The finally block still clears
    /// syncingCloud. A missing local master file (a fresh install) reads as empty.
    /// </summary>
    async void FileSystemBecameAvailableOrContentChanged()
    {
      // A second trigger while a sync is running is dropped, not queued.
      if (syncingCloud)
        return;

      try
      {
        // The flag is set inside try, so every early return below and any exception still reach
        // the finally that clears it.
        syncingCloud = true;
        var localFile = ContentWithTail.GetContentWithTailOrWithout(File.Exists(UserSpecificPath + masterFile) ? File.ReadAllBytes(UserSpecificPath + masterFile) : null);
        LogFile("Local", localFile);
        // With no cloud master file yet, the local save, if there is one, is uploaded and recorded
        // without asking the user.
        if (!prime31ICloud.Exists(masterFile))
        {
          // upload, once there is a local save
          if (!File.Exists(UserSpecificPath + masterFile))
            return;
          // contentWithTail needs a tail, so one is created for a save that lacks it.
          if (localFile.tail == null)
            localFile.SetLocalTail();
          Log("Local → Cloud");
          WriteToCloudAndLocal(masterFile, localFile.contentWithTail);
          CloudHistory.UpdateChecksum(masterFile, localFile.tail);
          return;
        }

        // Download Cloud File
        Response_Data getCloudFileResponse = new Response_Data();
        prime31ICloud.ReadAllBytes(masterFile, getCloudFileResponse);
        // syncingCloud stays true during the await, so game reads and writes report Failed until
        // the sync ends.
        await getCloudFileResponse;
        var cloudFile = ContentWithTail.GetContentWithTailOrWithout(getCloudFileResponse.Data);
        LogFile("Cloud", cloudFile);
        // Equal means the same checksum and the same timestamp; the device name is not compared. A
        // missing tail on either side never counts as equal.
        if (localFile.tail != null && cloudFile.tail != null &&
            localFile.tail.contentChecksum == cloudFile.tail.contentChecksum &&
            localFile.tail.timestamp == cloudFile.tail.timestamp)
        {
          Log("Local == Cloud");
          return;
        }

        // A cloud version that this device already wrote or settled is older than the local copy
        // from this device's view, so the local copy is uploaded without asking.
        if (cloudFile.tail != null && CloudHistory.ContainsChecksum(masterFile, cloudFile.tail))
        {
          // Cloud != Local, but cloud file is in history.
          if (localFile.tail == null)
            localFile.SetLocalTail();
          Log("Local → Cloud");
          WriteToCloudAndLocal(masterFile, localFile.contentWithTail);
          CloudHistory.UpdateChecksum(masterFile, localFile.tail);
          return;
        }

        // Anything else is a real conflict and the user decides. The await keeps syncingCloud set
        // until the chosen copy has been written.
        await ShowDialog(localFile, cloudFile, true);
      }
      finally
      {
        syncingCloud = false;
      }
    }

    string GetRelativePath(string absolutePath)
    {
      // UserSpecificPath already ends in "/", so MakeRelativeUri drops the whole folder path.
      // Unescaping turns %20 back into spaces.
      var prefix = new Uri(UserSpecificPath, UriKind.Absolute);
      var path = new Uri(absolutePath, UriKind.Absolute);
      // MakeRelativeUri cannot relate URIs with different schemes, so this throws instead of
      // returning an absolute path.
      if (prefix.Scheme != path.Scheme)
        throw new ArgumentException();
      return Uri.UnescapeDataString(prefix.MakeRelativeUri(path).ToString());
    }

    /// <summary>
    /// Static so ContentWithTail can log with the same prefix.
    /// </summary>
    public static void Log(string s)
    {
      Debug.Log("[ICloudFileSystemHandler] " + s);
    }

    public static void LogError(string s)
    {
      Debug.LogError("[ICloudFileSystemHandler] " + s);
    }

    public void LogFile(string context, ContentWithTail contentWithTail)
    {
      Debug.Log("[ICloudFileSystemHandler] " + context + ": " + contentWithTail.ToString());
    }

    public void LogIgnoreBecauseOfState(string command)
    {
      Debug.Log("[ICloudFileSystemHandler] " + "ignoring " + command);
    }
  }
}
